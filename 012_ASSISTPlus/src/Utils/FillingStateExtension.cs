using ASSIST_Plus.Library;
using ASSIST_Plus.Library.FillingState;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Simulation;
using ASSIST_Plus.Simulation.Configurations;
using ASSIST_Plus.Simulation.Factories;
using ASSIST_Plus.Simulation.Instructions;
using ASSIST_Plus.Utility;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Utils
{
    /// <summary>
    /// Extension class for CalculateFillingState
    /// </summary>
    public static class FillingStateExtension
    {
        /// <summary>
        /// Berechnet den Füllstand aller Wells eines Decks
        /// </summary>
        /// <param name="config">config</param>
        /// <param name="reset">Setzt alle Füllstände auf 0</param>
        public static void CalculateFillingState(this AssistConfig config, bool reset = false)
        {
            if (config != null &&
                !config.Steps.IsNullOrEmpty())
            {
                // Wenn Füllstände nicht initalisiert sind
                // erstelle die Listen für die Belegung
                if (config.FillingStateInformation == null || reset)
                {
                    // CreateFillingLists already computes every step once, and the loop below
                    // resets and computes each step again.
                    CreateFillingLists(config);
                }

                if (!config.FillingStateInformation.IsNullOrEmpty())
                {
                    foreach (Step step in config.Steps)
                    {
                        FillingStateHelper.AddOrResetFillingState(config, step);
                        // Recomputed right after the reset for this step, so the stored changes
                        // reflect only the current instructions; without the reset, repeated calls
                        // would keep adding the same volumes.
                        SetStepFillingState(config, step);
                    }
                }
            }
        }

        /// <summary>
        /// Berechnet die Veränderung der Step Befüllung
        /// </summary>
        /// <param name="step"></param>
        public static void UpdateStepFillings(this Step step, AssistConfig config)
        {
            if (config != null &&
                 !config.Steps.IsNullOrEmpty())
            {
                // Wenn Füllstände nicht initalisiert sind
                // erstelle die Listen für die Belegung
                if (config.FillingStateInformation == null)
                {
                    // When the lists are first created, the changes for every step, including this
                    // one, are computed inside CreateFillingLists, so nothing more is needed here.
                    CreateFillingLists(config);
                }
                else if (step != null)
                {
                    // Suche die List für diesen Step
                    FillingStateHelper.AddOrResetFillingState(config, step);
                    // Only this step's entries are recalculated; the other steps keep their stored
                    // changes.
                    SetStepFillingState(config, step);
                }
            }
        }

        /// <summary>
        /// Erstellt die Listen für die Befüllung
        /// </summary>
        /// <remarks>Es wird die Anzahl der Position pro Step erzeugt</remarks>
        /// <param name="config">Config zum iterieren über Steps und Deck</param>
        private static void CreateFillingLists(this AssistConfig config)
        {
            foreach (var section in config.Deck.Sections.Where(s => s.Content != null))
            {
                var content = section.Content;

                if (!content.Wells.WellInformations.IsNullOrEmpty())
                {
                    // With portrait orientation the labware is turned, so its row and column
                    // counts swap on the deck; for a 8x12 plate turned to portrait, rows becomes
                    // 12 and collumns 8.
                    int rows = section.ContentOrientation == Orientation.Landscape ? content.Wells.RowCount : content.Wells.CollumnCount;
                    int collumns = section.ContentOrientation == Orientation.Landscape ? content.Wells.CollumnCount : content.Wells.RowCount;

                    if (config.FillingStateInformation == null)
                    {
                        // Created lazily, only once a section with wells is found; if no section
                        // has wells, the dictionary stays null and callers skip the calculation.
                        config.FillingStateInformation = new Dictionary<Section, Library.Labware.BaseObjects.Well[,]>();
                    }

                    // Kollumnen und Reihen umgekehrt!
                    config.FillingStateInformation[section] = new Library.Labware.BaseObjects.Well[collumns, rows];

                    // Danach wird die Matrix initialisiert
                    for (int row = 0; row < rows; row++)
                    {
                        // Wells are matched by CoordinatesCalc, which is taken as already adjusted
                        // for orientation, so Item1 is the column and Item2 the row in the turned
                        // matrix.
                        var wells = content.Wells.WellInformations.Where(w => w.CoordinatesCalc.Item2 == row).ToList();
                        for (int col = 0; col < collumns; col++)
                        {
                            // Mit Orientierung gibt es nur eine Position pro Koordinate
                            var well = wells.FirstOrDefault(w => w.CoordinatesCalc.Item1 == col);
                            if (well != null)
                            {
                                config.FillingStateInformation[section][col, row] = well;
                                // Each placed well gets a new list with one zero entry per step,
                                // in step order, so any volume it held before is discarded.
                                well.FillingStateList = new FillingStateList();
                                foreach (var step in config.Steps)
                                {
                                    well.FillingStateList.Add(new FillingState(step.ID, 0));
                                }
                            }
                            else
                            {
                                // dieser breakpoint sollte nicht ausgelöst werden.
                                if (System.Diagnostics.Debugger.IsAttached)
                                {
                                    // Breaks only under a debugger; without one, the matrix cell
                                    // stays null and later lookups skip it.
                                    System.Diagnostics.Debugger.Break();
                                }
                            }
                        }
                    }
                }
            }

            // Well Belegung aller Steps vorkalculieren 
            if (!config.FillingStateInformation.IsNullOrEmpty())
            {
                foreach (var step in config.Steps)
                {
                    SetStepFillingState(config, step);
                }
            }
        }

        private static void SetStepFillingState(AssistConfig config, Step step)
        {
            IInstructionFactory instrFactory = ApplicationSimulation.CreateInstructionFactory(config, step);
            if (instrFactory != null)
            {
                // The change tracker is paused so that building the simulation instructions does
                // not record edits on the step.
                step.DisableChangeTracker();
                var instructions = instrFactory.CreateInstructions(false).Item1;
                step.EnableChangeTracker();

                foreach (var instruction in instructions)
                {
                    List<int> volumes = null;
                    List<PipettePosition> pipettePositions = null;
                    List<ChannelConfiguration> channelConfigs = null;
                    switch (instruction)
                    {
                        // Berechne Volumen - Volumen Änderung wird anhand der Position und Detektions Haus Nr gewonnen
                        case AspirateInstruction aspirate:
                            // Aspiration takes liquid out of the well, so its volume is negated;
                            // dispensing adds it.
                            volumes = new List<int> { -1 * aspirate.Volume };
                            pipettePositions = new List<PipettePosition> { aspirate.Position };
                            channelConfigs = new List<ChannelConfiguration> { aspirate.Channels };
                            break;
                        case DispenseInstruction dispense:
                            volumes = new List<int> { dispense.Volume };
                            pipettePositions = new List<PipettePosition> { dispense.Position };
                            channelConfigs = new List<ChannelConfiguration> { dispense.Channels };
                            break;
                        case ManualFillingInstruction manualFilling:
                            volumes = manualFilling.VolumeList;
                            pipettePositions = manualFilling.PositionList;
                            channelConfigs = manualFilling.ChannelConfigList;
                            break;
                        default:
                            break;
                    }

                    // Instructions of other types leave all three lists null and are skipped here.
                    if (!pipettePositions.IsNullOrEmpty() && !channelConfigs.IsNullOrEmpty())
                    {
                        if (pipettePositions.Count != channelConfigs.Count || pipettePositions.Count != volumes.Count)
                        {
                            // Mismatched counts are tolerated as long as the positions that hold
                            // wells do not outnumber the channel configurations; the loop below
                            // still walks volumes and indexes the other two lists by that index.
                            if (pipettePositions.Count(i => i.Wells.Any()) > channelConfigs.Count)
                            {
                                // Dies sollte nie passieren, da die Simulation eine Fehlerabfrage hat.
                                throw new Exception("Fehler bei der Berechnung der Füllstände. Anzahl der Werte für Position, Channels und Volumen stimmen nicht überein.");
                            }
                        }

                        for (int i = 0; i < volumes.Count; i++)
                        {
                            if (channelConfigs[i] != null)
                            {
                                // Zero volumes are skipped, except for manual filling steps, where
                                // a zero volume still resets the well.
                                if (volumes[i] != 0 || step.Type == StepTypes.ManualFilling)
                                {
                                    // Alle Wells einer Position durchgehen - normalerweise ist eine Position aber einem Well
                                    foreach (var position in pipettePositions[i].Wells)
                                    {
                                        // Betroffene Wells basierend auf Step Width und Anzahl Channel ermitteln.
                                        // StepWidth * ChannelIndex = Offset
                                        for (int well = position.Item2; well <= (position.Item2 + (channelConfigs[i].ChannelCount - 1) * channelConfigs[i].StepWidth); well += channelConfigs[i].StepWidth)
                                        {
                                            // Wells dürfen auch out of bounds sein
                                            if (config.FillingStateInformation.TryGetValue(pipettePositions[i].Section, out var wells) &&
                                                wells.GetLength(0) > position.Item1 && wells.GetLength(1) > well)
                                            {
                                                var targetWell = wells[position.Item1, well];
                                                if (targetWell != null)
                                                {
                                                    // Every well in the matrix has an entry for each
                                                    // step ID from its creation, so fill is found for
                                                    // steps that existed then.
                                                    var fill = targetWell.FillingStateList.FirstOrDefault(f => f.StepID.Equals(step.ID));

                                                    if (step.Type == StepTypes.ManualFilling || step.Type == StepTypes.ManualFilling_First)
                                                    {
                                                        // Manual fillings set an absolute volume
                                                        // that replaces the running fill, so a later
                                                        // assignment within the step overwrites an earlier
                                                        // one instead of adding to it.
                                                        fill.ResetVolume = true;
                                                        fill.VolumeChange = volumes[i];

                                                    }
                                                    else
                                                    {
                                                        // Other steps add up, so several instructions on the
                                                        // same well within one step combine.
                                                        fill.VolumeChange += volumes[i];

                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
