/*
 * Fills config.FillingStateInformation with a column-by-row grid of wells for each deck section
 * that holds wells, and gives each well a zeroed filling state for the given step. An existing
 * state for the step is reset, while a new one is placed next to a neighbouring step's state so
 * each well's chain follows step order.
 */
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Utility;
using System;
using System.Linq;

namespace ASSIST_Plus.Library.FillingState
{
    public class FillingStateHelper
    {
        public static void AddOrResetFillingState(AssistConfig config, Step step)
        {
            foreach (Section s in config.Deck.Sections.Where(s => s.Content != null))
            {
                IDeckContent c = s.Content;
                // Important thing with Reservoirs, Rows and Collumns are inverted with portrait because the container/carrier is just turned for the 90 degree
                // even if in landscape all other things like wells arent inverted. Only the container itself is rotated.
                // All other Labware types have its wells ALWAYS inverted!
                if (!c.Wells.WellInformations.IsNullOrEmpty())
                {
                    // The grid below is indexed [column, row] using these orientation-adjusted
                    // counts, and each section's grid is replaced on every call.
                    int rows = s.ContentOrientation == Orientation.Landscape ? c.Wells.RowCount : c.Wells.CollumnCount;
                    int collums = s.ContentOrientation == Orientation.Landscape ? c.Wells.CollumnCount : c.Wells.RowCount;
                    if (config.FillingStateInformation == null)
                    {
                        config.FillingStateInformation = new System.Collections.Generic.Dictionary<Labware.Deck.Section, Well[,]>();
                    }

                    config.FillingStateInformation[s] = new Well[collums, rows];
                    for (int row = 0; row < rows; row++)
                    {
                        // Wells are matched by their calculated coordinates, Item2 as row and
                        // Item1 as column; cells with no matching well stay null.
                        var wellsInRow = c.Wells.WellInformations.Where(w => w.CoordinatesCalc.Item2 == row).ToList();
                        for (int col = 0; col < collums; col++)
                        {
                            var well = wellsInRow.FirstOrDefault(w => w.CoordinatesCalc.Item1 == col);
                            if (well != null)
                            {
                                config.FillingStateInformation[s][col, row] = well;
                                if (well.FillingStateList.IsNullOrEmpty())
                                {
                                    well.FillingStateList = new FillingStateList();
                                    well.FillingStateList.Add(new FillingState(step.ID, 0));
                                }
                                else
                                {
                                    FillingState fs = well.FillingStateList.FirstOrDefault(s => s.StepID.Equals(step.ID));
                                    if (fs != null)
                                    {
                                        // An existing state for this step is zeroed in place
                                        // rather than replaced, so its links to neighbouring
                                        // states stay intact.
                                        fs.VolumeChange = 0;
                                        fs.ResetVolume = false;
                                    }
                                    else
                                    {
                                        fs = new FillingState(step.ID, 0);
                                        // For a step at index 2 the new state goes after the state
                                        // of step 1; if that step has no state, AddAfter falls
                                        // back to appending.
                                        int stepIndex = config.Steps.IndexOf(step);
                                        if (stepIndex > 0)
                                        {
                                            well.FillingStateList.AddAfter(fs, config.Steps[stepIndex - 1]);
                                        }
                                        else if (stepIndex == 0 && config.Steps.Count > 1)
                                        {
                                            // A first step is placed before the state of the first
                                            // other step in the list, so it heads the chain.
                                            well.FillingStateList.AddBefore(fs, config.Steps.FirstOrDefault(s => !s.Equals(step)));
                                        }
                                        else
                                        {
                                            // Reached when the step is the only one or is not in
                                            // config.Steps (IndexOf gives -1), so the state is
                                            // simply appended.
                                            well.FillingStateList.Add(fs);
                                        }
                                    }
                                }
                            }
                            else if (System.Diagnostics.Debugger.IsAttached)
                            {
                                // A missing well only pauses an attached debugger; without one the
                                // cell is left empty and the loop goes on.
                                System.Diagnostics.Debugger.Break();
                            }
                        }
                    }
                }
            }
        }
    }
}
