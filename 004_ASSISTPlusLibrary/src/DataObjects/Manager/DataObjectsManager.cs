/*
 * Turns an AssistConfig, a deck and a list of protocol steps into flat row objects for tables
 * whose multi-line cells use HTML line breaks. It produces equipment rows, deck labware rows,
 * per-step summaries of wells, volumes and heights, per-step settings split into nine tabs, manual
 * filling volumes, and groups of four steps for an overview. SetDeckLabwareData has to run first,
 * because the deck it stores is what every section lookup reads. SetSteps then walks the steps in
 * order; for each step that is not a manual filling, GetStepSummeryValues and GetStepSettingValues
 * copy attributes into private fields, and the row builders read those fields back. The fields are
 * scratch state overwritten step by step, so calls on one instance must not interleave.
 */
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Library.Helper;

namespace ASSIST_Plus.Library.DataObjects.Manager
{
    ///<summary>
    ///Performs all DataObject tasks.
    ///</summary>
    public sealed class DataObjectsManager : IDisposable
    {
        #region Fields
        /// <summary>
        /// Called once for every manual filling row created. It must be assigned before manual
        /// filling steps are processed: invoking a null delegate throws, and SetManualFillingData
        /// then logs the error and returns null.
        /// </summary>
        public static Func<ManualFillingStep, int> _stepMethodsColorFunction;
        /// <summary>
        /// Source wells of the current step as pair coordinates, filled by GetStepSummeryValues.
        /// SetPipettingSummaryData removes entries as rows consume them, so the list must be
        /// re-read for every step.
        /// </summary>
        private List<Pair<int, int>> _stepSource;
        /// <summary>
        /// Volume elements of the current step. Each one becomes one summary row and, outside
        /// multi-aspirate steps, also supplies its own target well.
        /// </summary>
        private List<VolumeElement> _stepVolume;
        /// <summary>
        /// Target wells of the current step. Mix steps make one summary row per entry;
        /// multi-aspirate steps use only the first entry.
        /// </summary>
        private List<Pair<int, int>> _stepTarget;

        /// <summary>
        /// Deck sections the current step aspirates from and dispenses to, found by index in the
        /// stored deck. They are null when the selection's index is negative or beyond the deck's
        /// sections.
        /// </summary>
        private Section _sourcePosition;
        private Section _targetPosition;

        /// <summary>
        /// Display texts built by GetStepSettingValues and its helpers. The multi-line ones join
        /// values with Environment.NewLine, one value per label that PipettingSettingsValues builds
        /// for the same tab, so both sides must keep the same line count and order. Fields a step
        /// type does not set keep the previous step's text; the tabs that PipettingSettingsValues
        /// marks as not applying for that type are the ones that would read them.
        /// </summary>
        private string _volumeType;
        private string _lastDispenseToType;
        private string _pipettingSpeeds;
        private string _pipettingHeightsSource;
        private string _pipettingHeightsTarget;
        private string _tipChange;
        private string _mixSource;
        private string _mixTarget;
        private string _tipTouch;
        private string _message;
        private string _delay;
        private string _variousSource;
        private string _variousTarget;
        /// <summary>
        /// Set by PipettingSettingsValues for each tab and copied into the settings row. It is true
        /// when the tab carries nothing for the current step type and false when the tab has
        /// content.
        /// </summary>
        private bool rowVisibilityFlag;
        /// <summary>
        /// Deck stored by SetDeckLabwareData and read by GetSection, so summary, dilute and manual
        /// filling code depend on a prior call.
        /// </summary>
        private Deck _deck;
        /// <summary>
        /// Output of PipettingSettingsValues for one tab, read right after the call by
        /// SetPipettingSettingsData. The single-value pair and the source/target pairs are
        /// alternatives: split tabs fill the source/target texts and leave the single pair empty,
        /// and the other tabs do the reverse.
        /// </summary>
        private string _setValueText;
        private string _setValueSourceText;
        private string _setValueTargetText;
        private string _functionText;
        private string _functionSourceText;
        private string _functionTargetText;
        /// <summary>
        /// Start heights per volume row, in hundredths of a millimetre, taken from the aspiration
        /// and dispense height lists. GetStepSummeryValues replaces them per step and sets them to
        /// null when the step has no such list.
        /// </summary>
        private List<int> _sourceHeightsList = new List<int>();
        private List<int> _targetHeightsList = new List<int>();
        /// <summary>
        /// Whether source or target mixing is on for the current step. PipettingSettingsValues uses
        /// them to choose between the full seven-label mix column and a single label.
        /// </summary>
        private bool _sourceMixActive;
        private bool _targetMixActive;
        /// <summary>
        /// Spacing of the source and target labware. Its WellDiff times (channels − 1) is added to
        /// a well's second coordinate to find the well under the last channel.
        /// </summary>
        private SpacingInformation _sourceSpacingInformation;
        private SpacingInformation _targetSpacingInformation;
        /// <summary>
        /// Target height text of the row being built, in the "12.3 mm" form produced by
        /// ConvertIntToMM.
        /// </summary>
        private string _targetHeight;
        private string _sourceHeight;
        private bool _tipTouchActive;
        /// <summary>
        /// Height configuration flags read from the aspiration (source) and dispense (target)
        /// groups: true means a fixed height and false a variable height. The tip travel flags
        /// choose the labels of a fixed-height column in the heights tab.
        /// </summary>
        private bool _sourceHeightType;
        private bool _targetHeightFix;
        private bool _sourceHeightTipTravel;
        private bool _targetHeightTipTravel;
        /// <summary>
        /// True for liquid tip touch and false for side tip touch. Together with _tipTouchActive it
        /// decides whether the tip touch tab lists one, three or four labels.
        /// </summary>
        private bool _tipTouchType;
        /// <summary>
        /// Target mix volume in hundredths of a microlitre, shown by the Mix summary rows and in
        /// the target mix column.
        /// </summary>
        private int _mixStepTargetVolume;
        #endregion

        #region Ctor
        /// <summary>
        /// Keeps the configuration whose pipette, tip and deck feed the equipment rows and whose
        /// channel count sizes every well range.
        /// </summary>
        public DataObjectsManager(AssistConfig config)
        {
            Context = config;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Result lists. Each Set* method replaces its list with a new one, so a StepObject built
        /// earlier keeps the lists that were current when it was made.
        /// </summary>
        public List<Pipetting> PipettingList { get; set; }
        public List<DeckLabware> DeckList { get; set; }
        public List<StepObject> StepList { get; set; }
        public List<PipettingSummery> PipettingStepList { get; set; }
        public List<string> TabHeaderList { get; set; }
        public List<PipettingSettings> PipettingSettingsList { get; set; }
        public List<ManualFillingStep> ManualFillingList { get; set; }
        public List<List<StepObject>> SplittedStepsList { get; set; }
        public List<OverviewStepObject> OverviewStepList { get; set; }
        /// <summary>
        /// Copied into each settings row as TextVisibilityFlag. It is true for the heights, mix and
        /// offset tabs, which show separate source and target columns, and false for single-value
        /// tabs. When a tab does not apply to a step, the flag is left as the previous tab set it.
        /// </summary>
        public bool RowVisibilityForSpecialSteps { get; set; }
        internal AssistConfig Context { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Builds three equipment rows in fixed order: pipette, tip and deck, all taken from the
        /// configuration. Any exception, for instance from a null pipette in the configuration, is
        /// logged and null is returned instead of a list.
        /// </summary>
        public IEnumerable<Pipetting> SetPipettingLabwareData()
        {
            try
            {
                PipettingList = new List<Pipetting>();

                var pipetting = new Pipetting()
                {
                    Type = "Pipette",
                    Name = FullChannelDescription(Context.Pipette.LabwareReportName),
                    Manufacturer = Context.Pipette.Manufacturer,
                    PartNumber = Context.Pipette.PartNumber

                };

                PipettingList.Add(pipetting);

                var pipettingTip = new Pipetting()
                {
                    Type = "Pipette Tip",
                    Name = Context.Tip.Name,
                    Manufacturer = Context.Tip.Manufacturer,
                    PartNumber = Context.Tip.PartNumber

                };
                PipettingList.Add(pipettingTip);

                var deck = new Pipetting()
                {
                    Type = "Deck",
                    Name = Context.Deck.Name,
                    Manufacturer = Context.Deck.Manufacturer,
                    PartNumber = Context.Deck.PartNumber

                };
                PipettingList.Add(deck);

                return PipettingList;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, LogMessage.DATAOBJECT_GetTabelInfoFailed);
                return null;
            }
        }

        /// <summary>
        /// Splits StepList into consecutive groups of four for the overview, keeping the same
        /// groups in SplittedStepsList and wrapping each in an OverviewStepObject. For example, ten
        /// steps give groups of 4, 4 and 2. When StepList is null, nothing is rebuilt and whatever
        /// OverviewStepList held before is returned.
        /// </summary>
        public IEnumerable<OverviewStepObject> SetTrimmedOverViewMethodData()
        {
            try
            {
                if (StepList != null)
                {
                    int take = 4, skip = 0;

                    OverviewStepList = new List<OverviewStepObject>();
                    SplittedStepsList = new List<List<StepObject>>();
                    while (skip < StepList.Count)
                    {
                        var stepItems = StepList
                            .Skip(skip)
                            .Take(skip + take > StepList.Count ? StepList.Count - skip : take)
                            .ToList();

                        skip = skip + take;
                        SplittedStepsList.Add(stepItems);
                        var oject = new OverviewStepObject()
                        {
                            OverviewStepList = stepItems

                        };
                        OverviewStepList.Add(oject);
                     }
                }
                return OverviewStepList;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, LogMessage.DATAOBJECT_GetTabelInfoFailed);
                return null;
            }
        }
        /// <summary>
        /// Get the data from the protocol steps
        /// </summary>
        /// <param name="steps"></param>
        /// <returns>Item of model StepObject</returns>
        public IEnumerable<StepObject> SetSteps(ObservableCollection<Step> steps)
        {
            // Rebuilds StepList from scratch, numbering steps from 1. Manual filling steps only
            // rebuild ManualFillingList; every other step rebuilds the pipetting summary and then
            // the settings. That order matters, because the dilute settings read the target
            // spacing and section that the summary has just stored. Each StepObject holds
            // whichever lists are current, so a manual filling step points at the last pipetting
            // lists built, and a pipetting step points at the last manual filling list, or null if
            // none was built yet.
            try
            {
                StepList = new List<StepObject>();
                var count = 0;

                foreach (var item in steps)
                {
                    var hasDescription = false;
                    var description = String.Empty;

                    count += 1;

                    if (item.Type == StepTypes.ManualFilling_First || item.Type == StepTypes.ManualFilling)
                    {
                        SetManualFillingData(item);
                    }
                    else
                    {
                        SetPipettingSummaryData(item);
                        SetPipettingSettingsData(item);
                    }

                    // Descriptions over 20 characters are shortened for the table and end with
                    // "...". They are cut at the first line break if it falls within the first 20
                    // characters, otherwise after 20 characters; "Add buffer\nthen mix well"
                    // becomes "Add buffer...". Shorter descriptions leave Description empty and
                    // are flagged only through HasDescription, while the full text always goes to
                    // HtmlDescription with line breaks turned into <br>.
                    if (!string.IsNullOrEmpty(item.Description))
                    {
                        hasDescription = true;

                        if (item.Description.Length > 20)
                        {
                            var firstTwoLineBreakIndex = item.Description.IndexOf("\n");
                            if (firstTwoLineBreakIndex >= 0 && firstTwoLineBreakIndex < 20)
                            {
                                description = item.Description.Substring(0, item.Description.IndexOf("\n")) + "...";
                            }
                            else
                            {
                                description = item.Description.Substring(0, 20) + "...";
                            }
                        }
                    }

                    // The short name is a resource key built from the step type; for a Mix step
                    // the key is "Steps_Mix_ShortText".
                    var name = Library.GetLocalizedString("Steps_" + item.Type + "_ShortText");
                    var stepObject = new StepObject()
                    {
                        Step = item,
                        PipettingList = PipettingStepList,
                        ManualFillingList = ManualFillingList,
                        SettingsList = PipettingSettingsList,
                        Description = description,
                        HtmlDescription = item.Description?.Replace("\n", "<br>") ?? string.Empty,
                        HasDescriptionDots = false,
                        Counter = count,
                        HasDescription = hasDescription,
                        ImageSource = item.ImageSource,
                        Name = name

                    };

                    StepList.Add(stepObject);
                }

                return StepList;
            }
            catch (Exception ex)
            {
                // A failure in any step discards the whole result: StepList keeps the steps built
                // so far, but null is returned.
                Logger.Exception(ex, LogMessage.DATAOBJECT_GetTabelInfoFailed);
                return null;
            }
        }
        /// <summary>
        /// Set the protocol steps values for the pipetting summary
        /// </summary>
        /// <param name="step"></param>
        /// <returns>Item of model StepObject</returns>
        public IEnumerable<PipettingSummery> SetMixPipettingSummaryData(Step step)
        {
            // Mix steps have no source, so one row is made per target well. Each row shows the
            // target mix volume in microlitres without a unit, plus the first target start height.
            // ColumnVisibilityFlag is true here and false in the general summary, which tells the
            // two row kinds apart. Reservoir targets show "-" for the well range.
            try
            {
                PipettingStepList = new List<PipettingSummery>();
                var stepCounter = 0;

                foreach (var item in _stepTarget)
                {
                    stepCounter += 1;

                    var pairTarget = null as Pair<int, char>;
                    var pairTargetRightSide = null as Pair<int, char>;
                    var targetPosition = "-";

                    _targetHeight = ConvertIntToMM(_targetHeightsList.FirstOrDefault()) ?? "";

                    pairTarget = Well.ConvertToReal(item, _targetPosition.ContentOrientation, _targetPosition.Content.Wells);
                    // The right-hand well is the one under the last channel: the second coordinate
                    // moves by WellDiff for each further channel, so with 8 channels and WellDiff
                    // 1 it lies 7 positions on. Both wells are converted to display pairs and
                    // printed with the char part before the number.
                    pairTargetRightSide = Well.ConvertToReal(new Pair<int, int>(item.Item1, item.Item2 +_targetSpacingInformation.WellDiff * (Context.Pipette.Channels -1)), _targetPosition.ContentOrientation, _targetPosition.Content.Wells);
                    if (!(_targetPosition.Content is Reservoir))
                    {
                        targetPosition = $"{pairTarget.Item2}{pairTarget.Item1}-{pairTargetRightSide.Item2}{pairTargetRightSide.Item1}";
                    }

                    var summery = new PipettingSummery()
                    {
                        StepId = step.ID,
                        Volume = ConvertToUnit(null, _mixStepTargetVolume),
                        TargetRowAndColumn = targetPosition,
                        TargetStartHeight = _targetHeight,
                        TargetPosition = _targetPosition.Name,
                        StepCounter = stepCounter,
                        ColumnVisibilityFlag = true
                    };

                    PipettingStepList.Add(summery);
                }

                return PipettingStepList;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, LogMessage.DATAOBJECT_GetTabelInfoFailed);
                return null;
            }
        }

        /// <summary>
        /// Builds the summary rows of one step. The well and volume fields are cleared and re-read
        /// first, so no value from the previous step survives; Message and Delay steps leave them
        /// null and produce an empty list. Mix steps are handed to SetMixPipettingSummaryData,
        /// whose new list becomes PipettingStepList and is returned here. Every other type makes
        /// one row per volume element, with source well, target well, start heights and volume.
        /// </summary>
        public IEnumerable<PipettingSummery> SetPipettingSummaryData(Step step)
        {
            try
            {
                PipettingStepList = new List<PipettingSummery>();
                var stepCounter = 0;

                _stepSource = null;
                _stepTarget = null;
                _stepVolume = null;

                GetStepSummeryValues(step);

                if (step.Type == StepTypes.Mix)
                {
                    SetMixPipettingSummaryData(step);
                }
                else if (step.Type != StepTypes.ManualFilling_First && step.Type != StepTypes.ManualFilling)
                {
                    // These carry the previous row's target into the next iteration. Dilute steps
                    // use them so that each row after the first aspirates from the well the row
                    // before dispensed into.
                    var pairOldTarget = null as Pair<int, char>;
                    var pairOldTargetRightSide = null as Pair<int, char>;
                    var oldTargetPosition = string.Empty;
                    var oldTargetHeight = string.Empty;

                    foreach (var item in _stepVolume ?? new List<VolumeElement>())
                    {
                        stepCounter += 1;

                        var sourceRowAndColumn = "-";
                        var targetPosition = "-";
                        var sourcePosition = _sourcePosition.Name;
                        var sourceCurrentHeight = _sourceHeight;
                        var pairSource = null as Pair<int, char>;
                        var pairSourceRightSide = null as Pair<int, char>;
                        var pairTarget = null as Pair<int, char>;
                        var pairTargetRightSide = null as Pair<int, char>;

                        // Source wells are consumed front to back, and each one is removed only
                        // while more than one remain, so the last source well is reused for any
                        // further volumes. For example, two source wells and three volumes give
                        // s1, s2, s2.
                        var stepSource = _stepSource.FirstOrDefault();

                        // Heights are matched to rows by index and fall back to the first height
                        // when the list is shorter, so a single stored height applies to every
                        // row.
                        var sourceHeight = stepCounter - 1 < _sourceHeightsList.Count
                            ? _sourceHeightsList[stepCounter - 1]
                            : _sourceHeightsList.FirstOrDefault();
                        
                        var targetHeight = stepCounter - 1 < _targetHeightsList.Count
                            ? _targetHeightsList[stepCounter - 1]
                            : _targetHeightsList.FirstOrDefault();

                        // A repeat dispense aspirates once, so every row shows the first source
                        // height. A multi-aspirate dispenses into one target, so every row shows
                        // the first target height.
                        if(step.Type == StepTypes.RepeatDispense)
                        {
                            sourceHeight = _sourceHeightsList.FirstOrDefault();
                        }
                        else if(step.Type == StepTypes.MultiAspirate)
                        {
                            targetHeight = _targetHeightsList.FirstOrDefault();
                        }

                        if (_stepSource.Count > 1)
                        {
                            _stepSource.Remove(stepSource);
                        }

                        // Heights are stored in hundredths of a millimetre; 1234 is shown as "12.3
                        // mm".
                        sourceCurrentHeight = ConvertIntToMM(sourceHeight) ?? "";
                        _targetHeight = ConvertIntToMM(targetHeight) ?? "";

                        pairSource = Well.ConvertToReal(stepSource, _sourcePosition.ContentOrientation, _sourcePosition.Content.Wells);
                        pairSourceRightSide = Well.ConvertToReal(new Pair<int, int>(stepSource.Item1, stepSource.Item2 + _sourceSpacingInformation.WellDiff * (Context.Pipette.Channels - 1)), _sourcePosition.ContentOrientation, _sourcePosition.Content.Wells);

                        if (_sourcePosition != null && _targetPosition != null && item.Well != null)
                        {
                            // Multi-aspirate rows all point at the first target well; other step
                            // types take the target well from the volume element itself.
                            if (step.Type == StepTypes.MultiAspirate)
                            {
                                var stepTarget = _stepTarget.FirstOrDefault();
                                pairTarget = Well.ConvertToReal(stepTarget, _targetPosition.ContentOrientation, _targetPosition.Content.Wells);
                                pairTargetRightSide = Well.ConvertToReal(new Pair<int, int>(stepTarget.Item1, stepTarget.Item2 + _targetSpacingInformation.WellDiff * (Context.Pipette.Channels - 1)), _targetPosition.ContentOrientation, _targetPosition.Content.Wells);
                            }
                            else
                            {
                                pairTarget = Well.ConvertToReal(item.Well, _targetPosition.ContentOrientation, _targetPosition.Content.Wells);
                                pairTargetRightSide = Well.ConvertToReal(new Pair<int, int>(item.Well.Item1, item.Well.Item2 + _targetSpacingInformation.WellDiff * (Context.Pipette.Channels - 1)), _targetPosition.ContentOrientation, _targetPosition.Content.Wells);

                                // Serial dilution: the first row takes its source from the source
                                // selection, shown as "-" for a reservoir. Each later row shows
                                // the previous row's target well range, height and section name as
                                // its source, so targets A1, A2, A3 give sources from the
                                // selection, then A1, then A2.
                                if (step.Type == StepTypes.Dilute)
                                {
                                    if(stepCounter != 1)
                                    {
                                        sourceRowAndColumn = $"{pairOldTarget.Item2}{pairOldTarget.Item1}-{pairOldTargetRightSide.Item2}{pairOldTargetRightSide.Item1}";
                                        sourceCurrentHeight = oldTargetHeight;
                                        sourcePosition = oldTargetPosition;
                                    }
                                    else if(!(_sourcePosition.Content is Reservoir))
                                    {
                                        sourceRowAndColumn = $"{pairSource.Item2}{pairSource.Item1}-{pairSourceRightSide.Item2}{pairSourceRightSide.Item1}";
                                    }
                                }
                            }

                            // Non-dilute source text: a single-column reservoir keeps "-", a
                            // portrait reservoir shows only the first well, and everything else
                            // shows the range from the first channel's well to the last channel's
                            // well. Dilute rows are skipped here because their source was set
                            // above.
                            if (!(_sourcePosition.Content is Reservoir reservoir) || reservoir.Wells.CollumnCount != 1)
                            {
                                if (step.Type != StepTypes.Dilute)
                                { 
                                    if (_sourcePosition.Content is Reservoir && _sourcePosition.ContentOrientation == Orientation.Portrait)
                                    {
                                        sourceRowAndColumn = $"{pairSource.Item2}{pairSource.Item1}";
                                    }
                                    else
                                    {
                                        sourceRowAndColumn = $"{pairSource.Item2}{pairSource.Item1}-{pairSourceRightSide.Item2}{pairSourceRightSide.Item1}";
                                    }
                                }
                            }
                            // The target follows the same rule: "-" for a single-column reservoir,
                            // one well for a portrait reservoir, otherwise a range.
                            if (!(_targetPosition.Content is Reservoir targetReservoir) || targetReservoir.Wells.CollumnCount != 1)
                            {
                                if (_targetPosition.Content is Reservoir && _targetPosition.ContentOrientation == Orientation.Portrait)
                                {
                                    targetPosition = $"{pairTarget.Item2}{pairTarget.Item1}";
                                }
                                else
                                {
                                    targetPosition = $"{pairTarget.Item2}{pairTarget.Item1}-{pairTargetRightSide.Item2}{pairTargetRightSide.Item1}";
                                }
                            }

                            var summery = new PipettingSummery()
                            {
                                StepId = step.ID,
                                Volume = ConvertToUnit(null, item.Volume),
                                SourceRowAndColumn = sourceRowAndColumn,
                                TargetRowAndColumn = targetPosition,
                                SourceStartHeight = sourceCurrentHeight,
                                TargetStartHeight = _targetHeight,
                                SourcePosition = sourcePosition,
                                TargetPosition = _targetPosition.Name,
                                StepCounter = stepCounter,
                                ColumnVisibilityFlag = false
                            };

                            PipettingStepList.Add(summery);

                            // Remember this row's target so the next dilute row can use it as its
                            // source.
                            if (step.Type == StepTypes.Dilute)
                            {
                                pairOldTarget = pairTarget;
                                pairOldTargetRightSide = pairTargetRightSide;
                                oldTargetPosition = _targetPosition.Name;
                                oldTargetHeight = _targetHeight;

                            }
                        }
                        else
                            Logger.Write(LogLevel.Error, LogMessage.DATAOBJECT_MissingValues, formatParameter:
                                $"Config {Context.DisplayFileName}: Der Wert der Decksektionpositionierung für den Step {step.Name} mit der ID {step.ID} ist null.");
                    }
                }

                return PipettingStepList;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, LogMessage.DATAOBJECT_GetTabelInfoFailed);
                return null;
            }
        }

        /// <summary>
        /// Rebuilds ManualFillingList for one manual filling step. If the volumes cannot be read or
        /// the color delegate is missing, the exception is logged and null is returned, while
        /// ManualFillingList stays as the new, partly filled list.
        /// </summary>
        public IEnumerable<ManualFillingStep> SetManualFillingData(Step step)
        {
            try
            {
                ManualFillingList = new List<ManualFillingStep>();

                GetManualFillingStepSettingsValues(step);

                return ManualFillingList;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, LogMessage.DATAOBJECT_GetValuesFaild, "ManualFilling-Step Table");
                return null;
            }
        }

        /// <summary>
        /// Builds one settings row per tab header for the step. GetStepSettingValues must fill the
        /// text fields first; PipettingSettingsValues is then called with tab numbers 1 to 9 in
        /// header order, so the header list and the switch cases must stay in the same order. The
        /// header list is built once and reused for later steps. A ManualFilling_First step gets an
        /// empty list.
        /// </summary>
        public IEnumerable<PipettingSettings> SetPipettingSettingsData(Step step)
        {
            try
            {
                PipettingSettingsList = new List<PipettingSettings>();
                var tabCounter = 0;

                GetStepSettingValues(step);

                if (TabHeaderList == null || TabHeaderList.Count == 0)
                {
                    CreateSectionHeaderList();
                }

                if (step.Type != StepTypes.ManualFilling_First)
                {
                    foreach (var item in TabHeaderList)
                    {
                        tabCounter += 1;

                        // Each call overwrites the shared output fields, so the row must be built
                        // from them before the next tab is processed.
                        PipettingSettingsValues(tabCounter, step);

                        var settings = new PipettingSettings()
                        {
                            TabHeader = item,
                            FunctionHeader = _functionText,
                            FunctionSource = _functionSourceText,
                            FunctionTarget = _functionTargetText,
                            SetValueSource = _setValueSourceText,
                            SetValueTarget = _setValueTargetText,
                            SetValue = _setValueText,
                            RowVisibilityFlag = rowVisibilityFlag,
                            TextVisibilityFlag = RowVisibilityForSpecialSteps

                        };

                        PipettingSettingsList.Add(settings);
                    }
                }

                return PipettingSettingsList;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, LogMessage.DATAOBJECT_GetTabelInfoFailed);
                return null;
            }
        }

        /// <summary>
        /// Stores the deck for all later section lookups and makes one row per section that holds
        /// labware, skipping empty sections. The name adds the nominal well volume: a reservoir
        /// with 2500000 shows " - 25 ml", and other labware with 20000 shows " - 200 µl".
        /// </summary>
        public IEnumerable<DeckLabware> SetDeckLabwareData(Deck deck)
        {
            try
            {
                DeckList = new List<DeckLabware>();
                _deck = deck;

                foreach (var item in deck.Sections)
                {
                    if (item.LabwareContent != null)
                    {
                        var volume = string.Empty;
                        var labwareSingleWellVolume = item.Content.Wells.NominalWellVolume;
                        var strDeckType = LabwareTypeToString(item);
                        volume = ConvertToUnit(item, labwareSingleWellVolume, true);

                        var deckSection = new DeckLabware()
                        {
                            Position = item.Name,
                            Type = strDeckType,
                            Name = item.LabwareContent.Name + " - " + volume,
                            Manufacturer = item.LabwareContent.Manufacturer,
                            PartNumber = item.LabwareContent.PartNumber,
                            Description = item.LabwareContent.Description ,               
                        };

                        DeckList.Add(deckSection);
                    }
                }

                return DeckList;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, LogMessage.DATAOBJECT_GetTabelInfoFailed);
                return null;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Fills the output fields for one tab of the settings table, numbered 1 to 9 as in
        /// CreateSectionHeaderList: volumes, speeds, heights, tip change, mix, tip touch, offsets,
        /// message, delay. The source and target texts are cleared first, so single-value tabs
        /// leave them empty. Tabs 1 to 3 do not apply to Message, Delay and Mix steps, tabs 4 to 7
        /// do not apply to Message and Delay, tab 8 applies only to Message and tab 9 only to
        /// Delay.
        /// </summary>
        public void PipettingSettingsValues(int counter, Step step)
        {
            var setValueData = string.Empty;
            var functionData = string.Empty;
            _functionSourceText = string.Empty;
            _functionTargetText = string.Empty;
            _setValueSourceText = string.Empty;
            _setValueTargetText = string.Empty;

            switch (counter)
            {
                case 1:
                    if (step.Type == StepTypes.Message || step.Type == StepTypes.Delay || step.Type == StepTypes.Mix)
                    {
                        rowVisibilityFlag = true;
                    }
                    else
                    {
                        rowVisibilityFlag = false;
                        // Dilute steps show where the last aspiration goes instead of the volume
                        // type.
                        if (step.Type == StepTypes.Dilute)
                        {
                            functionData = Library.GetLocalizedString("LastAspirationBackTo");
                            setValueData = _lastDispenseToType;
                        }
                        else
                        {
                            functionData = Library.GetLocalizedString("Reporting_Function_Volumes");
                            setValueData = _volumeType;
                        }
                    }
                    break;
                case 2:
                    if (step.Type == StepTypes.Message || step.Type == StepTypes.Delay || step.Type == StepTypes.Mix)
                    {
                        rowVisibilityFlag = true;
                    }
                    else
                    {
                        RowVisibilityForSpecialSteps = false;
                        rowVisibilityFlag = false;
                        // Five labels matching the five lines of _pipettingSpeeds: aspiration
                        // speed and delay, dispense speed and delay, and slow exit.
                        functionData = Library.GetLocalizedString(StepAttributeValueTypes.AspirationSpeed.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.AspirationDelay.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.DispenseSpeed.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.DispenseDelay.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.SlowLiquidExit.ToString());
                        setValueData = _pipettingSpeeds;
                    }
                    break;
                case 3:
                    if (step.Type == StepTypes.Message || step.Type == StepTypes.Delay || step.Type == StepTypes.Mix)
                    {
                        rowVisibilityFlag = true;
                    }
                    else
                    {
                        RowVisibilityForSpecialSteps = true;
                        rowVisibilityFlag = false;

                        // Starts with the four-label fixed-height column. A variable height drops
                        // the start height to match its three value lines, and a fixed height
                        // without tip travel uses the section heights label as the third line. The
                        // target column follows the same scheme.
                        var functionSource = Library.GetLocalizedString("HeightConfigType") + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTravel.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.StartHeight.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.WellBottomMinHeight.ToString());
                        var functionTarget = functionSource;

                        if (_sourceHeightType == false)
                        {
                            functionSource = Library.GetLocalizedString("HeightConfigType") + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTravel.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.WellBottomMinHeight.ToString());
                        }
                        else if (_sourceHeightTipTravel == false)
                        {
                            functionSource = Library.GetLocalizedString("HeightConfigType") + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTravel.ToString()) + Environment.NewLine + Library.GetLocalizedString("Reporting_Section_Heights") + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.WellBottomMinHeight.ToString());
                        }
                        if (_targetHeightFix == false)
                        {
                            functionTarget = Library.GetLocalizedString("HeightConfigType") + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTravel.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.WellBottomMinHeight.ToString());
                        }
                        else if (_targetHeightTipTravel == false)
                        {
                            functionTarget = Library.GetLocalizedString("HeightConfigType") + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTravel.ToString()) + Environment.NewLine + Library.GetLocalizedString("Reporting_Section_Heights")  +Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.EndHeight.ToString());
                        }

                        // Split tabs convert their line breaks to <br/>; an empty value text would
                        // show as "Error".
                        _functionSourceText = NewLineToHTMLBreak(functionSource);
                        _functionTargetText = NewLineToHTMLBreak(functionTarget);
                        _setValueSourceText = NewLineToHTMLBreak(_pipettingHeightsSource);
                        _setValueTargetText = NewLineToHTMLBreak(_pipettingHeightsTarget);
                        functionData = string.Empty;
                        setValueData = string.Empty;
                    }
                    break;
                case 4:
                    if (step.Type == StepTypes.Message || step.Type == StepTypes.Delay)
                    {
                        rowVisibilityFlag = true;
                    }
                    else
                    {
                        RowVisibilityForSpecialSteps = false;
                        rowVisibilityFlag = false;
                        functionData = Library.GetLocalizedString(StepAttributeValueTypes.TipChange.ToString());
                        setValueData = _tipChange;
                    }
                    break;
                case 5:
                    if (step.Type == StepTypes.Message || step.Type == StepTypes.Delay)
                    {
                        rowVisibilityFlag = true;
                    }
                    else
                    {
                        RowVisibilityForSpecialSteps = true;
                        rowVisibilityFlag = false;

                        // Seven labels matching the seven value lines of an active mix. The source
                        // column of a Mix step, or any inactive mix, shows only the MixActive
                        // label next to its single "No" line.
                        functionData = Library.GetLocalizedString(StepAttributeValueTypes.MixActive.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.MixVolume.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.MixCycles.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.MixSpeed.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTravel.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.StartHeight.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.EndHeight.ToString());
                        var functionMax = Library.GetLocalizedString(StepAttributeValueTypes.MixActive.ToString());
                        if (_sourceMixActive == true && step.Type != StepTypes.Mix)
                        {
                            _functionSourceText = NewLineToHTMLBreak(functionData);
                        }
                        else
                        {
                            _functionSourceText = NewLineToHTMLBreak(functionMax);
                        }
                        if (_targetMixActive == true)
                        {
                            _functionTargetText = NewLineToHTMLBreak(functionData);
                        }
                        else
                        {
                            _functionTargetText = NewLineToHTMLBreak(functionMax);
                        }

                        _setValueSourceText = NewLineToHTMLBreak(_mixSource);
                        _setValueTargetText = NewLineToHTMLBreak(_mixTarget);
                        functionData = string.Empty;
                        setValueData = string.Empty;
                    }
                    break;
                case 6:
                    if (step.Type == StepTypes.Message || step.Type == StepTypes.Delay)
                    {
                        rowVisibilityFlag = true;
                    }
                    else
                    {
                        RowVisibilityForSpecialSteps = false;
                        rowVisibilityFlag = false;
                        // Dilute steps have no tip touch content: both texts are null and the tab
                        // is marked as not applying.
                        if (step.Type == StepTypes.Dilute)
                        {
                            functionData = null;
                            setValueData = null;
                            rowVisibilityFlag = true;
                        }
                        else
                        {
                            // Liquid tip touch lists active, type and height; side tip touch adds
                            // the distance before the height. These labels match the value lines
                            // built in GetStepSettingValues.
                            if (_tipTouchActive == true)
                            {
                                if (_tipTouchType == true)
                                {
                                    functionData = Library.GetLocalizedString(StepAttributeValueTypes.TipTouchActive.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTouchType.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTouchHeight.ToString());
                                }
                                else
                                {
                                    functionData = Library.GetLocalizedString(StepAttributeValueTypes.TipTouchActive.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTouchType.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTouchDistance.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.TipTouchHeight.ToString());
                                }
                            }
                            else
                            {
                                functionData = Library.GetLocalizedString(StepAttributeValueTypes.TipTouchActive.ToString());
                            }

                            setValueData = _tipTouch;
                        }
                    }
                    break;
                case 7:
                    if (step.Type == StepTypes.Message || step.Type == StepTypes.Delay)
                    {
                        rowVisibilityFlag = true;
                    }
                    else
                    {
                        RowVisibilityForSpecialSteps = true;
                        rowVisibilityFlag = false;
                        // When all four offsets are zero, both texts are empty and the tab is
                        // marked as not applying.
                        if (_variousTarget == string.Empty && _variousSource == string.Empty)
                        {
                            rowVisibilityFlag = true;
                        }
                        else
                        {

                            var functionSource = Library.GetLocalizedString(StepAttributeValueTypes.OffsetX.ToString()) + Environment.NewLine +
                                   Library.GetLocalizedString(StepAttributeValueTypes.OffsetY.ToString());
                            var functionTarget = Library.GetLocalizedString(StepAttributeValueTypes.OffsetX.ToString()) + Environment.NewLine +
                                   Library.GetLocalizedString(StepAttributeValueTypes.OffsetY.ToString());

                            _functionSourceText = NewLineToHTMLBreak(functionSource);
                            _functionTargetText = NewLineToHTMLBreak(functionTarget);
                            _setValueSourceText = NewLineToHTMLBreak(_variousSource);
                            _setValueTargetText = NewLineToHTMLBreak(_variousTarget);
                            functionData = string.Empty;
                            setValueData = string.Empty;
                        }
                    }
                    break;
                case 8:
                    // Message and delay tabs start as not applying and switch on only for their
                    // own step type.
                    RowVisibilityForSpecialSteps = false;
                    rowVisibilityFlag = true;
                    if (step.Type == StepTypes.Message)
                    {
                        functionData = Library.GetLocalizedString(StepAttributeValueTypes.Message1.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.Message2.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.Message3.ToString());
                        setValueData = _message;
                        rowVisibilityFlag = false;
                    }
                    break;
                case 9:
                    RowVisibilityForSpecialSteps = false;
                    rowVisibilityFlag = true;
                    if (step.Type == StepTypes.Delay)
                    {
                        functionData = Library.GetLocalizedString(StepAttributeValueTypes.DelayTime.ToString()) + Environment.NewLine + Library.GetLocalizedString(StepAttributeValueTypes.ContinueOnRun.ToString());
                        setValueData = _delay;
                        rowVisibilityFlag = false;
                    }
                    break;
            }
            // Copied last, so every case, including those that set nothing, leaves a defined value
            // (empty or null) in the single-value pair.
            _functionText = functionData;
            _setValueText = setValueData;
        }

        /// <summary>
        /// Replaces every occurrence of "CH" with " channels", so "8CH" becomes "8 channels"; text
        /// without "CH" is returned unchanged.
        /// </summary>
        private string FullChannelDescription(string text)
        {
            if (text.Contains("CH"))
            {
                return text.Replace("CH", " channels");
            }

            return text;
        }

        /// <summary>
        /// Returns the localized labware type label; sections holding any other content get an
        /// empty string.
        /// </summary>
        private string LabwareTypeToString(Section deckSection)
        {
            var labwareType = string.Empty;

            if (deckSection.Content is Plate)
            {
                labwareType =  Library.GetLocalizedString("Control_LabwareList_Header_Plate");
            }
            else if (deckSection.Content is Reservoir)
            {
                labwareType = Library.GetLocalizedString("Control_LabwareList_Header_Reservoir");
            }
            else if (deckSection.Content is Tubeholder)
            {
                labwareType = Library.GetLocalizedString("Control_LabwareList_Header_Tubeholder");
            }

            return labwareType;
        }

        /// <summary>
        /// Tab headers in the order in which PipettingSettingsValues numbers its cases, starting at
        /// 1.
        /// </summary>
        private void CreateSectionHeaderList()
        {
            TabHeaderList = new List<string>();
            TabHeaderList.Add(Library.GetLocalizedString("Reporting_Section_Volumes"));
            TabHeaderList.Add(Library.GetLocalizedString("Reporting_Section_Speeds"));
            TabHeaderList.Add(Library.GetLocalizedString("Reporting_Section_Heights"));
            TabHeaderList.Add(Library.GetLocalizedString("Reporting_Section_TipChange"));
            TabHeaderList.Add(Library.GetLocalizedString("Reporting_Section_Mix"));
            TabHeaderList.Add(Library.GetLocalizedString("Reporting_Section_TipTouch"));
            TabHeaderList.Add(Library.GetLocalizedString("Reporting_Section_AdvancedVerious"));
            TabHeaderList.Add(Library.GetLocalizedString("Reporting_Section_Message"));
            TabHeaderList.Add(Library.GetLocalizedString("Reporting_Section_Delay"));
        }

        /// <summary>
        /// A null value gives an empty string, true gives the localized yes and false the localized
        /// no.
        /// </summary>
        private string ConvertBoolToYesNo(bool? boolValue)
        {
            var result = Library.GetLocalizedString("Common_No");
            if (boolValue != null)
            {
                {
                    if (boolValue == true)
                    {
                        result = Library.GetLocalizedString("Common_Yes");
                    }
                }

                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Converts hundredths of a millimetre to text rounded to one decimal: 1234 gives "12.3 mm"
        /// and null gives "0 mm". Decimal rounding goes to even, so 1225 gives "12.2 mm".
        /// </summary>
        private string ConvertIntToMM(int? milimeter)
        {
            decimal mmValue = 0;

            if (milimeter != null)
            {
                mmValue = milimeter.Value / 100M;
            }

            return $"{Math.Round(mmValue, 1)} mm";
        }

        /// <summary>
        /// Looks up a deck section by index. A null index becomes -1, and both that and an index
        /// past the end yield null rather than throwing.
        /// </summary>
        private Section GetSection(int? intPosition, Deck deck)
        {
            return deck.Sections.ElementAtOrDefault(intPosition ?? -1);
        }

        /// <summary>
        /// Converts value from unit µl to ml
        ///
        /// </summary>
        /// <param name="section">Deck.Section</param>
        /// <param name="value">Any value in units µl</param>
        /// <param name="withUnitDisplay">Returns string with unit</param>
        /// <returns>Any value in units µl or ml</returns>
        private string ConvertToUnit(Section section, int? value, bool? withUnitDisplay = false)
        {
            // The divisor depends on the section. Reservoirs convert hundredths of a microlitre to
            // millilitres by dividing by 100000, so 2500000 gives 25 ml. Anything else, including
            // a null section, converts to microlitres by dividing by 100, so 20000 gives 200 µl.
            // Both round to two decimals, and the unit is appended only when withUnitDisplay is
            // true.
            if (section?.Content is Reservoir)
            {
                decimal mlValue = 0;
                if (value != null)
                {
                    mlValue = value.Value / 100000M;
                }

                if (withUnitDisplay == true)
                {
                    return $"{Math.Round(mlValue, 2)} ml";
                }
                else
                {
                    return $"{Math.Round(mlValue, 2)}"; 
                }

            }
            else
            {
                decimal ulValue = 0;
                if (value != null)
                {
                    ulValue = value.Value / 100M;
                }

                if (withUnitDisplay == true)
                {
                    return $"{Math.Round(ulValue, 2)} µl";
                }
                else
                {
                    return $"{Math.Round(ulValue, 2)}";
                }
            }
        }

        /// <summary>
        /// True maps to liquid, false to side, and null to an empty string.
        /// </summary>
        private string ConvertBoolToTipTouchType(bool? value)
        {
            var type = string.Empty;
            if (value != null)
            {
                if (value != true)
                {
                    type = Library.GetLocalizedString("TipTouchType_Side");
                }
                else
                {
                    type = Library.GetLocalizedString("TipTouchType_Liquid");
                }
            }

            return type;
        }

        /// <summary>
        /// True maps to fixed volume, false to variable volume, and null to an empty string.
        /// </summary>
        private string ConvertBoolToVolumeType(bool? value)
        {
            var type = string.Empty;
            if (value != null)
            {
                if (value == true)
                {
                    type = Library.GetLocalizedString("VolumeConfigType_FixVolume");
                }
                else
                {
                    type = Library.GetLocalizedString("VolumeConfigType_VariableVolume");
                }
            }

            return type;
        }

        /// <summary>
        /// True maps to fixed height, false to variable height, and null to an empty string.
        /// </summary>
        private string ConvertBoolToHeightType(bool? value)
        {
            var type = string.Empty;
            if (value != null)
            {
                if (value != true)
                {
                    type = Library.GetLocalizedString("HeightConfigType_VariableHeight");
                }
                else
                {
                    type = Library.GetLocalizedString("HeightConfigType_FixHeight");
                }
            }

            return type;
        }

        /// <summary>
        /// Replaces every Environment.NewLine with &lt;br/&gt; for HTML display. Null or empty
        /// input returns the literal text "Error", which then appears in the cell.
        /// </summary>
        private string NewLineToHTMLBreak(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                return text.Replace(Environment.NewLine ?? "", "<br/>");
            }

            return "Error";
        }

        /// <summary>
        /// Joins the three message lines, using "-" for any line or group that is missing, so tab 8
        /// always gets three value lines for its three labels.
        /// </summary>
        private void GetMessageStepSettingsValues(Step messageStep)
        {
            var group = messageStep.GetValueGroup(StepAttributeGroupTypes.Message);
            var line1 = group?.GetValue<string>(StepAttributeValueTypes.Message1) ?? "-";
            var line2 = group?.GetValue<string>(StepAttributeValueTypes.Message2) ?? "-";
            var line3 = group?.GetValue<string>(StepAttributeValueTypes.Message3) ?? "-";

            _message = $"{line1}{Environment.NewLine}{line2}{Environment.NewLine}{line3}";
        }

        /// <summary>
        /// Delay time and the continue-on-run flag as two lines; a missing group gives "0" and the
        /// localized no.
        /// </summary>
        private void GetDelayStepSettingsValues(Step delayStep)
        {
            var group = delayStep.GetValueGroup(StepAttributeGroupTypes.Delay);
            var time = group?.GetValue<int>(StepAttributeValueTypes.DelayTime) ?? 0;
            var continueOnRun = group?.GetValue<bool>(StepAttributeValueTypes.ContinueOnRun) ?? false;

            _delay = $"{time}{Environment.NewLine}" + ConvertBoolToYesNo(continueOnRun);
        }

        /// <summary>
        /// Builds the first-tab value of a dilute step. When the last aspiration goes to waste, the
        /// text lists the setting, the waste section, its well range and the waste height on
        /// separate lines, and a reservoir waste shows "-" for the wells. The right-hand waste well
        /// is computed with the target spacing and section stored by GetStepSummeryValues, so the
        /// summary must already have run for this step. Any other setting is shown as stored, or as
        /// "-" when missing.
        /// </summary>
        private void GetDiluteStepSettingsValues(Step diluteStep)
        {
            var group = diluteStep.GetValueGroup(StepAttributeGroupTypes.Pipetting);
            var lastDispenseToType = group?.GetValue<string>(StepAttributeValueTypes.LastAspirationBackTo) ?? "-";
            // The setting is stored as text and compared with the name of the Waste group type.
            if (lastDispenseToType == StepAttributeGroupTypes.Waste.ToString())
            {
                var wellCoordinates = "-";
                var pairTarget = null as Pair<int, char>;
                var pairTargetRightSide = null as Pair<int, char>;
                var wasteGroup = diluteStep.GetValueGroup(StepAttributeGroupTypes.Waste);
                var height = wasteGroup?.GetValue<int>(StepAttributeValueTypes.WasteHeight);
                var selection = wasteGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();

                var pairSelection = selection?.Wells.FirstOrDefault();
                var deckSection = GetSection(selection?.DeckSection, _deck);
                pairTarget = Well.ConvertToReal(pairSelection, deckSection.ContentOrientation, deckSection.Content.Wells);
                pairTargetRightSide = Well.ConvertToReal(new Pair<int, int>(pairSelection.Item1, pairSelection.Item2 + _targetSpacingInformation.WellDiff * (Context.Pipette.Channels - 1)), _targetPosition.ContentOrientation, _targetPosition.Content.Wells);
                if (!(deckSection.Content is Reservoir))
                {
                    wellCoordinates = $"{pairTarget.Item2}{pairTarget.Item1}-{pairTargetRightSide.Item2}{pairTargetRightSide.Item1}";
                }
                _lastDispenseToType = $"{lastDispenseToType}{Environment.NewLine}{Library.GetLocalizedString("Reporting_DeckPosition")}: {deckSection.Name}" +
                                      $"{Environment.NewLine}{Library.GetLocalizedString("Steps_TabHeader_ManualVolumeWells")}: {wellCoordinates}" +
                                      $"{Environment.NewLine}{Library.GetLocalizedString("Library_Reservoir_Config_Height")}: {ConvertIntToMM(height)}";
            }
            else
            {
                _lastDispenseToType = lastDispenseToType ?? "";
            }
        }

        /// <summary>
        /// Turns the manual volumes into rows, keeping one row per distinct volume text; an element
        /// whose section index is missing or out of range uses section 0 to choose the unit. The
        /// volume is converted only when its color index is not already queued, and the queued
        /// color index goes to one well only. For color 3, 5000 and two wells in a plate: the first
        /// well gets color 3 and "50 µl", the second gets color 0 and the same text, and only the
        /// first is kept.
        /// </summary>
        private void GetManualFillingStepSettingsValues(Step manualStep)
        {
            var manualfillingSteps = manualStep.GetValueGroup(StepAttributeGroupTypes.ManualVolume);
            var manualVolume = manualfillingSteps.GetValue<List<ManualVolumeElement>>(StepAttributeValueTypes.ManualVolume);

            if (manualVolume == null)
            {
                manualVolume = new List<ManualVolumeElement>();
            }

            var volumesPerSections = new List<Tuple<int, string>>();

            foreach (var item in manualVolume)
            {
                var section = GetSection(item.Section, _deck) ?? GetSection(0, _deck);
                var manualFillingVolume = string.Empty;

                if (volumesPerSections.Any(i => i.Item1 == item.ColorIndex) == false)
                {
                    manualFillingVolume = ConvertToUnit(section, item.Volume, true);

                    volumesPerSections.Add(new Tuple<int, string>(item.ColorIndex, manualFillingVolume ?? ""));
                }

                foreach (var well in item.WellCoordinates)
                {
                    var manualFillingStep = new ManualFillingStep()
                    {
                        ColorIndex = volumesPerSections.Select(i => i.Item1).FirstOrDefault(),
                        Volume = manualFillingVolume ?? ""
                    };
                    if (volumesPerSections.Count > 0)
                    {
                        volumesPerSections.RemoveAt(0);
                    }
                    // The delegate sees every created row, including rows dropped as duplicates
                    // just below.
                    _stepMethodsColorFunction(manualFillingStep);
                    // Rows are de-duplicated by volume text alone, so two colors with the same
                    // volume share one row.
                    if (ManualFillingList.Any(c => c.Volume == manualFillingVolume) == false)
                    {
                        ManualFillingList.Add(manualFillingStep);

                    }


                }
            }
        }

        /// <summary>
        /// Reads the wells, volumes, sections, spacing and start heights that the summary rows
        /// need. Message and Delay steps return at once, leaving the fields as the caller cleared
        /// them. Mix steps skip the source side, so the source fields keep the previous step's
        /// values.
        /// </summary>
        private void GetStepSummeryValues(Step step)
        {
            if (step.Type == StepTypes.Message || step.Type == StepTypes.Delay)
            {
                return;
            }

            var pipettingGroup = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);

            _stepVolume = pipettingGroup?.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume) ?? new List<VolumeElement>();
            if (step.Type != StepTypes.Mix)
            {
                var sourceGroup = step.GetValueGroup(StepAttributeGroupTypes.Source);
                var sourceSelection = sourceGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
                // ToList gives a separate list, so the removals in SetPipettingSummaryData leave
                // the step's own selection untouched.
                _stepSource = sourceSelection.Wells.ToList();

                // The spacing falls back to section 0 when the source index is negative, while
                // _sourcePosition below uses the raw index and is null in that case.
                var section = sourceSelection.DeckSection >= 0 ? GetSection(sourceSelection.DeckSection, _deck) : GetSection(0, _deck);

                _sourceSpacingInformation = new SpacingInformation(sourceGroup, section.Content?.Wells, section.ContentOrientation);

                _sourcePosition = GetSection(sourceSelection.DeckSection, _deck);
                var sourceHeightsList = step.GetValueGroup(StepAttributeGroupTypes.Aspiration)?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights);
                // Only start heights are kept; a missing aspiration height list leaves the field
                // null.
                _sourceHeightsList = sourceHeightsList != null ? sourceHeightsList.Select(i => i.StartHeight).ToList() : null;
            }

            var targetGroup = step.GetValueGroup(StepAttributeGroupTypes.Target);
            var targetSelection = targetGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
            _stepTarget = targetSelection.Wells.ToList();
            var tSection = GetSection(targetSelection.DeckSection, _deck);

            _targetSpacingInformation = new SpacingInformation(targetGroup, tSection.Content.Wells, tSection.ContentOrientation);

            _targetPosition = GetSection(targetSelection.DeckSection, _deck);
            // Pipetting steps read target heights from the dispense group; Mix steps have no
            // dispense group and fall back to the target mix group.
            var targetHeightList = (step.GetValueGroup(StepAttributeGroupTypes.Dispense) ?? step.GetValueGroup(StepAttributeGroupTypes.TargetMix))?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights);
            _targetHeightsList = targetHeightList != null ? targetHeightList.Select(i => i.StartHeight).ToList() : null;
            // Mix rows take this as their volume. The settings, which also set it, are read after the summary.
            _mixStepTargetVolume = step.GetValueGroup(StepAttributeGroupTypes.TargetMix)?.GetValue<int>(StepAttributeValueTypes.MixVolume) ?? 0;
        }

        /// <summary>
        /// Copies a step's settings into the text fields the tabs read, in the units the tables
        /// show. Message and Delay steps fill only their own texts, Mix steps skip volume type,
        /// speeds, heights and source mix, and manual filling steps set nothing. Any exception is
        /// logged with the step type and swallowed, so fields set before the failure hold the new
        /// step's values and the rest still hold the previous step's.
        /// </summary>
        private void GetStepSettingValues(Step step)
        {
            var aspiration = step.GetValueGroup(StepAttributeGroupTypes.Aspiration);
            var dispense = step.GetValueGroup(StepAttributeGroupTypes.Dispense);

            try
            {
                if (step.Type != StepTypes.ManualFilling_First && step.Type != StepTypes.ManualFilling)
                {
                    if (step.Type == StepTypes.Message)
                    {
                        GetMessageStepSettingsValues(step);
                    }
                    else if (step.Type == StepTypes.Delay)
                    {
                        GetDelayStepSettingsValues(step);
                    }
                    else
                    {
                        if (step.Type != StepTypes.Mix)
                        {
                            // A missing pipetting group counts as variable volume.
                            var volumeConfigType = step.GetValueGroup(StepAttributeGroupTypes.Pipetting)?.GetValue<bool>(StepAttributeValueTypes.VolumeConfigType) ?? false;
                            _volumeType = ConvertBoolToVolumeType(volumeConfigType) ?? "";

                            if (step.Type == StepTypes.Dilute)
                            {
                                GetDiluteStepSettingsValues(step);
                            }
                        }

                        if (step.Type != StepTypes.Mix)
                        {
                            var pipettingGroup = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);
                            var aspirationSpeed = pipettingGroup?.GetValue<int>(StepAttributeValueTypes.AspirationSpeed) ?? 0;
                            var aspirationDelay = pipettingGroup?.GetValue<int>(StepAttributeValueTypes.AspirationDelay) ?? 0;
                            var dispenseSpeed = pipettingGroup?.GetValue<int>(StepAttributeValueTypes.DispenseSpeed) ?? 0;
                            var dispenseDelay = pipettingGroup?.GetValue<int>(StepAttributeValueTypes.DispenseDelay) ?? 0;
                            var slowExit = pipettingGroup?.GetValue<bool>(StepAttributeValueTypes.SlowLiquidExit) ?? false;

                            // Five lines in the order of the tab 2 labels: aspiration speed,
                            // aspiration delay, dispense speed, dispense delay, and slow exit as
                            // yes or no.
                            _pipettingSpeeds = $"{aspirationSpeed}{Environment.NewLine}{aspirationDelay}{Environment.NewLine}{dispenseSpeed}{Environment.NewLine}{dispenseDelay}{Environment.NewLine}" + ConvertBoolToYesNo(slowExit);
                        }

                        if (step.Type != StepTypes.Mix)
                        {
                            var sourceHeightTest = aspiration?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
                            // Only the first start height appears in the heights tab; an empty
                            // list gives 0.
                            var sourceStartHeight = sourceHeightTest?.Select(i => i.StartHeight).FirstOrDefault() ?? 0;
                            _sourceHeightType = aspiration?.GetValue<bool>(StepAttributeValueTypes.HeightConfigType) ?? false;
                            _sourceHeightTipTravel = aspiration?.GetValue<bool>(StepAttributeValueTypes.TipTravel) ?? false;
                            var sourceWellBottomMinHeight = aspiration?.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight) ?? 0;

                            var targetHeightTest = dispense?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
                            var targetStartHeight = targetHeightTest?.Select(i => i.StartHeight).FirstOrDefault() ?? 0;
                            _targetHeightFix = dispense?.GetValue<bool>(StepAttributeValueTypes.HeightConfigType) ?? false;
                            _targetHeightTipTravel = dispense?.GetValue<bool>(StepAttributeValueTypes.TipTravel) ?? false;
                            var targetWellBottomMinHeight = dispense?.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight) ?? 0;

                            // A variable height lists type, tip travel and well bottom minimum,
                            // three lines in all. A fixed height also lists the first start height
                            // before the minimum, giving four lines. All heights are in hundredths
                            // of a millimetre.
                            if (_sourceHeightType == false)
                            {
                                _pipettingHeightsSource = ConvertBoolToHeightType(_sourceHeightType) + Environment.NewLine + ConvertBoolToYesNo(_sourceHeightTipTravel) +
                                                          Environment.NewLine + ConvertIntToMM(sourceWellBottomMinHeight);
                            }
                            else
                            {
                                _pipettingHeightsSource = ConvertBoolToHeightType(_sourceHeightType) + Environment.NewLine + ConvertBoolToYesNo(_sourceHeightTipTravel) +
                                                          Environment.NewLine + ConvertIntToMM(sourceStartHeight) + Environment.NewLine + ConvertIntToMM(sourceWellBottomMinHeight);
                            }
                            if (_targetHeightFix == false)
                            {
                                _pipettingHeightsTarget = ConvertBoolToHeightType(_targetHeightFix) + Environment.NewLine + ConvertBoolToYesNo(_targetHeightTipTravel) +
                                                          Environment.NewLine + ConvertIntToMM(targetWellBottomMinHeight);
                            }
                            else
                            {
                                _pipettingHeightsTarget = ConvertBoolToHeightType(_targetHeightFix) + Environment.NewLine + ConvertBoolToYesNo(_targetHeightTipTravel) +
                                                          Environment.NewLine + ConvertIntToMM(targetStartHeight) + Environment.NewLine + ConvertIntToMM(targetWellBottomMinHeight);
                            }
                        }

                        // The tip change value goes through TipChangeAttributeHelper together with
                        // the step type; a missing value is passed as "-".
                        var tipChanged = TipChangeAttributeHelper.ConvertToDisplayText(
                            step.GetValueGroup(StepAttributeGroupTypes.Tips)?.GetValue<string>(StepAttributeValueTypes.TipChange) ?? "-",
                            step.Type,
                            null);
                        _tipChange = tipChanged ?? "";

                        if (step.Type != StepTypes.Mix)
                        {
                            var sourceMixGroup = step.GetValueGroup(StepAttributeGroupTypes.SourceMix);
                            var sourceMixActive = sourceMixGroup?.GetValue<bool>(StepAttributeValueTypes.MixActive) ?? false;

                            // An active source mix produces seven lines: active, volume in µl,
                            // cycles, speed, tip travel, first start height, and the aspiration
                            // group's well bottom minimum. An inactive source mix, or the source
                            // of a Mix step, gives just the localized no.
                            if (sourceMixActive == true)
                            {
                                _sourceMixActive = true;
                                var sourceMixVolume = sourceMixGroup?.GetValue<int>(StepAttributeValueTypes.MixVolume) ?? 0;
                                var sourceMixCycles = sourceMixGroup?.GetValue<int>(StepAttributeValueTypes.MixCycles) ?? 0;
                                var sourceMixSpeed = sourceMixGroup?.GetValue<int>(StepAttributeValueTypes.MixSpeed) ?? 0;
                                var sourceMixHeightTest = sourceMixGroup?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
                                var sourceMixStartHeight = sourceMixHeightTest?.Select(i => i.StartHeight).FirstOrDefault() ?? 0;
                                var sourceMixWellBottomMinHeight = aspiration?.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight) ?? 0;
                                var sourceMixTipTravel = sourceMixGroup?.GetValue<bool>(StepAttributeValueTypes.TipTravel) ?? false;

                                _mixSource = ConvertBoolToYesNo(sourceMixActive) + Environment.NewLine + ConvertToUnit(null, sourceMixVolume, true) + Environment.NewLine +
                                             sourceMixCycles + Environment.NewLine + sourceMixSpeed + Environment.NewLine + ConvertBoolToYesNo(sourceMixTipTravel) + Environment.NewLine
                                             + ConvertIntToMM(sourceMixStartHeight) + Environment.NewLine + ConvertIntToMM(sourceMixWellBottomMinHeight);
                            }
                            else
                            {
                                _sourceMixActive = false;
                                _mixSource = ConvertBoolToYesNo(sourceMixActive) ?? "";
                            }
                        }
                        else
                        {
                            _mixSource = ConvertBoolToYesNo(false) ?? "";
                        }

                        var targetMixGroup = step.GetValueGroup(StepAttributeGroupTypes.TargetMix);
                        var targetMixActive = targetMixGroup?.GetValue<bool>(StepAttributeValueTypes.MixActive) ?? false;

                        // An active target mix produces the same seven lines, with the minimum
                        // height taken from the dispense group instead of the aspiration group.
                        if (targetMixActive)
                        {
                            _targetMixActive = true;
                            _mixStepTargetVolume = targetMixGroup?.GetValue<int>(StepAttributeValueTypes.MixVolume) ?? 0;
                            var targetMixCycles = targetMixGroup?.GetValue<int>(StepAttributeValueTypes.MixCycles) ?? 0;
                            var targetMixSpeed = targetMixGroup?.GetValue<int>(StepAttributeValueTypes.MixSpeed) ?? 0;
                            var targetMixHeightTest = targetMixGroup?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
                            var targetMixStartHeight = targetMixHeightTest?.Select(i => i.StartHeight).FirstOrDefault() ?? 0;
                            var targetMixTipTravel = targetMixGroup?.GetValue<bool>(StepAttributeValueTypes.TipTravel) ?? false;
                            var targetMixWellBottomMinHeight = dispense?.GetValue<int>(StepAttributeValueTypes.WellBottomMinHeight) ?? 0;

                            _mixTarget = ConvertBoolToYesNo(targetMixActive) + Environment.NewLine + ConvertToUnit(null, _mixStepTargetVolume, true) + Environment.NewLine + targetMixCycles +
                                         Environment.NewLine + targetMixSpeed + Environment.NewLine + ConvertBoolToYesNo(targetMixTipTravel) + Environment.NewLine + ConvertIntToMM(targetMixStartHeight)
                                         + Environment.NewLine + ConvertIntToMM(targetMixWellBottomMinHeight);
                        }
                        else
                        {
                            _targetMixActive = false;
                            _mixTarget = ConvertBoolToYesNo(targetMixActive) ?? "";
                        }

                        var tipTouchGroup = step.GetValueGroup(StepAttributeGroupTypes.TipTouchTarget);
                        var tipTouchActive = tipTouchGroup?.GetValue<bool>(StepAttributeValueTypes.TipTouchActive) ?? false;
                        // Liquid tip touch (type true) gives three lines: active, type and height.
                        // Side tip touch adds the distance before the height. An inactive tip
                        // touch gives just the localized no.
                        if (tipTouchActive)
                        {
                            _tipTouchActive = true;
                            _tipTouchType = tipTouchGroup?.GetValue<bool>(StepAttributeValueTypes.TipTouchType) ?? false;
                            var tipTouchDistance = tipTouchGroup?.GetValue<int>(StepAttributeValueTypes.TipTouchDistance) ?? 0;
                            var tipTouchHeight = tipTouchGroup?.GetValue<int>(StepAttributeValueTypes.TipTouchHeight) ?? 0;
                            if (_tipTouchType)
                            {
                                _tipTouch = ConvertBoolToYesNo(tipTouchActive) + Environment.NewLine + ConvertBoolToTipTouchType(_tipTouchType) + Environment.NewLine + ConvertIntToMM(tipTouchHeight);
                            }
                            else
                            {
                                _tipTouch = ConvertBoolToYesNo(tipTouchActive) + Environment.NewLine + ConvertBoolToTipTouchType(_tipTouchType) + Environment.NewLine + ConvertIntToMM(tipTouchDistance) + Environment.NewLine + ConvertIntToMM(tipTouchHeight);
                            }
                        }
                        else
                        {
                            _tipTouchActive = false;
                            _tipTouch = ConvertBoolToYesNo(tipTouchActive) ?? "";
                        }

                        var sourceSelectElement = step.GetValueGroup(StepAttributeGroupTypes.Source);
                        var sourceVariousX = sourceSelectElement?.GetValue<int?>(StepAttributeValueTypes.OffsetX) ?? 0;
                        var sourceVariousY = sourceSelectElement?.GetValue<int?>(StepAttributeValueTypes.OffsetY) ?? 0;

                        var targetSelectElement = step.GetValueGroup(StepAttributeGroupTypes.Target);
                        var targetVariousX = targetSelectElement?.GetValue<int?>(StepAttributeValueTypes.OffsetX) ?? 0;
                        var targetVariousY = targetSelectElement?.GetValue<int?>(StepAttributeValueTypes.OffsetY) ?? 0;

                        // When all offsets are zero, both texts stay empty, which tab 7 treats as
                        // nothing to show. Otherwise both columns list X and Y as millimetre
                        // texts, even if only one side is non-zero.
                        if (sourceVariousX == 0 && sourceVariousY == 0 && targetVariousX == 0 && targetVariousY == 0)
                        {
                            _variousSource = string.Empty;
                            _variousTarget = string.Empty;
                        }
                        else
                        {
                            _variousSource = ConvertIntToMM(sourceVariousX) + Environment.NewLine + ConvertIntToMM(sourceVariousY);
                            _variousTarget = ConvertIntToMM(targetVariousX) + Environment.NewLine + ConvertIntToMM(targetVariousY);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only logs; callers continue with whatever fields were already set.
                Logger.Exception(ex, LogMessage.DATAOBJECT_GetValuesFaild, "den Schritt " + step?.Type);
            }
        }
        #endregion
    }
}
