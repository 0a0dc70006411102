/*
 * Edits the mix heights of a pipetting step, as a variant of the general heights control. On load
 * it reads the value group type to choose the source or target side, takes the matching deck
 * section group and the aspiration or dispense well-bottom minimum, then selects the section and
 * shows every height element. A left click on the section content narrows the shown elements to
 * the highlighted well groups. Loaded, unloaded and dispose calls go to the base first, then to
 * four named template children that support them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;

namespace ASSIST_Plus.Controls
{
    public class StepValueMixHeightsControl : StepValueHeightsControl
    {

        public StepValueMixHeightsControl() : base()
        {
            // Set after the base constructor has run, so this value replaces whatever the base
            // constructor leaves.
            _showPlateForSelection = false;
        }

        #region Properties

        public override bool HeightConfigType => true;
        #endregion
        #region ReadOnlyProperties

        /// <summary>
        /// Start and end heights are read from the first height element only; a null or empty list
        /// gives 0.
        /// </summary>
        public override int StartHeight => AllHeightElements?.FirstOrDefault()?.StartHeight ?? 0;

        public override int EndHeight => AllHeightElements?.FirstOrDefault()?.EndHeight ?? 0;

        /// <summary>
        /// With no value group, tip travel reads as true.
        /// </summary>
        public override bool TipTravel => ValueStepGroup?.GetValue<bool>(StepAttributeValueTypes.TipTravel) ?? true;

        #endregion

        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var sectionContent = this.GetTemplateChild("SectionContent") as ContentPresenterExtended;
            if (sectionContent != null)
            {
                sectionContent.MouseLeftButtonUp += (o, e) =>
                {
                    // The highlighted well groups come from the current section's selected wells,
                    // so CurrentSection must already be set when the click arrives.
                    var highlightedList = CurrentSection.SectionContent.SelectedWells.Where(wg => wg.IsHighlighted);
                    // Elements are rebuilt only when some highlighted group is not yet current.
                    // With current {A, B}, highlighting {B} changes nothing, while {B, C} keeps
                    // the elements of B and C and rebuilds the infos. An empty highlight also
                    // changes nothing, because All is true on an empty sequence.
                    if (!highlightedList.All(hw => CurrentHeightElements.Select(h => h.WellGroup).Contains(hw)))
                    {
                        CurrentHeightElements = AllHeightElements.Where(h => highlightedList.Contains(h.WellGroup)).ToList();
                        CreateInfos();
                    }
                };
            }
        }
        internal override void StepValueHeightsControl_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_Start, methodName: nameof(StepValueHeightsControl_Loaded));
            // Setup runs only when this value group belongs to the current step; otherwise the
            // previous values stay in place.
            if (CurrentStep != null && CurrentStep.ValueGroups.Contains(ValueStepGroup))
            {
                SourceConfiguration = ValueStepGroup.Type == StepAttributeGroupTypes.SourceMix;
                // The deck section group follows the source or target side of this value group.
                DeckSectionStepGroup = SourceConfiguration ? CurrentStep?.GetValueGroup(StepAttributeGroupTypes.Source) : CurrentStep?.GetValueGroup(StepAttributeGroupTypes.Target);
                // Heights are set up only while mixing is active on this value group.
                if (DeckSectionStepGroup != null && ValueStepGroup != null && ValueStepGroup.GetValue<bool>(StepAttributeValueTypes.MixActive))
                {
                    // The mix groups take the well-bottom minimum of the aspiration or dispense
                    // group on the same side; for any other type the value is left as it was.
                    switch (ValueStepGroup.Type)
                    {
                        case StepAttributeGroupTypes.SourceMix:
                            WellBottomMinAttributeValue = CurrentStep.GetValueGroup(StepAttributeGroupTypes.Aspiration)?.GetValueItem(StepAttributeValueTypes.WellBottomMinHeight);
                            break;
                        case StepAttributeGroupTypes.TargetMix:
                            WellBottomMinAttributeValue = CurrentStep.GetValueGroup(StepAttributeGroupTypes.Dispense)?.GetValueItem(StepAttributeValueTypes.WellBottomMinHeight);
                            break;
                    }

                    // The section is selected first, then every height element is made current
                    // before the values are updated.
                    SetCurrentSection();
                    CurrentHeightElements = AllHeightElements;
                    UpdateValues();
                }
            }

            // The deck preview is loaded even when the setup above was skipped.
            if (this.GetTemplateChild("DeckPreviewControl") is StepDeckPreviewControl deckControl)
            {
                ((IExtendedLifecycle)deckControl).Loaded();
            }
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_End, methodName: nameof(StepValueHeightsControl_Loaded));
        }

        /// <summary>
        /// The base runs first; template children that are missing or do not implement the
        /// lifecycle interface are skipped.
        /// </summary>
        protected override void IExtendedLifecycle_Loaded()
        {
            base.IExtendedLifecycle_Loaded();
            if (this.GetTemplateChild("TipTravel") is IExtendedLifecycle  tipTravelControl)
            {
                tipTravelControl.Loaded();
            }

            if (this.GetTemplateChild("DeckPreviewControl") is IExtendedLifecycle deckControl)
            {
                deckControl.Loaded();
            }

            if (this.GetTemplateChild("StartHeightControl") is IExtendedLifecycle startHeightControl)
            {
                startHeightControl.Loaded();
            }


            if (this.GetTemplateChild("WellAboveBottomControl") is IExtendedLifecycle wellAboveBottomControl)
            {
                wellAboveBottomControl.Loaded();
            }
        }

        protected override void IExtendedLifecycle_Unloaded()
        {
            // The children are unloaded in the same order as they are loaded.
            base.IExtendedLifecycle_Unloaded();
            if (this.GetTemplateChild("TipTravel") is IExtendedLifecycle tipTravelControl)
            {
                tipTravelControl.Unloaded();
            }

            if (this.GetTemplateChild("DeckPreviewControl") is IExtendedLifecycle deckControl)
            {
                deckControl.Unloaded();
            }

            if (this.GetTemplateChild("StartHeightControl") is IExtendedLifecycle startHeightControl)
            {
                startHeightControl.Unloaded();
            }

            if (this.GetTemplateChild("WellAboveBottomControl") is IExtendedLifecycle wellAboveBottomControl)
            {
                wellAboveBottomControl.Unloaded();
            }
        }

        public override void Dispose()
        {
            // The base is disposed first, then each of the four children that implements
            // IDisposable.
            base.Dispose();

            if (this.GetTemplateChild("TipTravel") is System.IDisposable tipTravelControl)
            {
                tipTravelControl.Dispose();
            }

            if (this.GetTemplateChild("DeckPreviewControl") is System.IDisposable deckControl)
            {
                deckControl.Dispose();
            }

            if (this.GetTemplateChild("StartHeightControl") is System.IDisposable startHeightControl)
            {
                startHeightControl.Dispose();
            }

            if (this.GetTemplateChild("WellAboveBottomControl") is System.IDisposable wellAboveBottomControl)
            {
                wellAboveBottomControl.Dispose();
            }
        }
    }
}
