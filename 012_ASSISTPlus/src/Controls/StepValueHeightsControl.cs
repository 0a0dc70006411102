/*
 * Lets the user edit the pipetting heights of one step attribute group in WPF: a start height, an
 * end height and a distance above the well bottom. It also draws a side view of the selected well,
 * with lines that can be dragged. StepValueHeightsControl_Loaded picks the deck section group and
 * the value group from SourceConfiguration and reads the WellBottomMinHeight item. It then calls
 * SetCurrentSection, which builds AllHeightElements through HeightCalculationHelper, selects the
 * matching wells and picks the editable CurrentHeightElements. CreateInfos redraws the canvas from
 * these elements and then writes them back as the Heights attribute. Drags from the sliders or
 * from canvas handles end in SetDragValue, and GetDragValue reads them back; heights are stored as
 * integers in hundredths and shown divided by 100.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Config;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Utils;
using ASSIST_Plus.Library.Labware.Reservoir;
using System.Windows.Shapes;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;

namespace ASSIST_Plus.Controls
{
    public class StepValueHeightsControl : StepValueHeightsBase
    {
        /// <summary>
        /// Names given to elements drawn on the info canvas. UpdateDragHandleStyles looks them up
        /// again, some with the suffixes "_Line", "_0" or "_1", so a name changed here must match
        /// the names the drawing helpers produce.
        /// </summary>
        protected const string BOTTOMOFFSET_HLINETOP = "BottomDistance_H_Line_Top";
        protected const string BOTTOMOFFSET_HLINEBOT = "BottomDistance_H_Line_Bottom";
        protected const string BOTTOMOFFSET_ARROWTOP = "BottomDistance_H_Line_Arrow_Top";
        protected const string BOTTOMOFFSET_ARROWBOT = "BottomDistance_H_Line_Arrow_Bot";
        protected const string BOTTOMOFFSET_VLINE = "BottomDistance_V_Line";
        /// <summary>
        /// Used as the notification name of the StartHeight property, as the name of the start
        /// height line on the canvas and as a localization key, so these three uses must stay
        /// identical.
        /// </summary>
        protected const string STARTHEIGHT_NAME = "StartHeight";

        /// <summary>
        /// When false, SetCurrentSection stops after rebuilding the height elements. It then leaves
        /// the well selection of the previous and the current section as it is.
        /// </summary>
        protected bool _showPlateForSelection = true;

        #region Import

        // Using a DependencyProperty as the backing store for AutomationIDHeightModFactorUpDown.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AutomationIDHeightModFactorUpDownProperty =
            DependencyProperty.Register("AutomationIDHeightModFactorUpDown", typeof(string), typeof(StepValueHeightsControl));

        // Using a DependencyProperty as the backing store for AutomationIDTipTravel.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AutomationIDTipTravelProperty =
            DependencyProperty.Register("AutomationIDTipTravel", typeof(string), typeof(StepValueHeightsControl));

        // Using a DependencyProperty as the backing store for AutomationIDHeights.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AutomationIDHeightsProperty =
            DependencyProperty.Register("AutomationIDHeights", typeof(string), typeof(StepValueHeightsControl));

        // Using a DependencyProperty as the backing store for AutomationIDStartHeightControl.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AutomationIDStartHeightControlProperty =
            DependencyProperty.Register("AutomationIDStartHeightControl", typeof(string), typeof(StepValueHeightsControl));

        // Using a DependencyProperty as the backing store for AutomationIDWellAboveBottomControl.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AutomationIDWellAboveBottomControlProperty =
            DependencyProperty.Register("AutomationIDWellAboveBottomControl", typeof(string), typeof(StepValueHeightsControl));
        #endregion

        #region Implementation

        // Using a DependencyProperty as the backing store for SourceConfiguration.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SourceConfigurationProperty =
            DependencyProperty.Register("SourceConfiguration", typeof(bool), typeof(StepValueHeightsControl),
            new PropertyMetadata(true, OnSourceConfigurationChanged));

        /// <summary>
        /// Runs the whole load logic again whenever SourceConfiguration changes, with null sender
        /// and arguments. This reloads the groups for the other side (source or target).
        /// </summary>
        private static void OnSourceConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is StepValueHeightsControl shc && e.NewValue is bool v)
            {
                shc.StepValueHeightsControl_Loaded(null, null);
            }
        }

        /// <summary>
        /// Gets or sets Source Configuration
        /// </summary>
        public bool SourceConfiguration
        {
            get { return (bool)GetValue(SourceConfigurationProperty); }
            set
            {
                // A binding writes the dependency property through SetValue and never calls this
                // setter, so these extra notifications are raised only on direct assignment. The
                // change callback runs in both cases.
                if (SourceConfiguration == value)
                {
                    return;
                }
                SetValue(SourceConfigurationProperty, value);
                OnPropertyChanged(nameof(HeightConfigType));
                OnPropertyChanged(nameof(SourceConfiguration));
            }
        }

        /// <summary>
        /// One HeightElement per well position. This list is what SaveValue writes to the Heights
        /// attribute.
        /// </summary>
        private List<HeightElement> _allHeightElements;
        /// <summary>
        /// all min/max heights
        /// </summary>
        public List<HeightElement> AllHeightElements
        {
            get { return _allHeightElements; }
            set
            {
                // Equals on two lists compares references. Assigning a new list with the same
                // content still notifies, while changes made inside the existing list raise
                // nothing.
                if (Equals(_allHeightElements, value))
                {
                    return;
                }

                _allHeightElements = value;
                OnPropertyChanged(nameof(EndHeight));
                OnPropertyChanged(nameof(AllHeightElements));
            }
        }

        /// <summary>
        /// The subset of AllHeightElements that is being edited. It holds either every element or
        /// just the first, depending on HeightConfigType, or the elements of the wells highlighted
        /// by a click.
        /// </summary>
        private List<HeightElement> _currentHeightElements;
        /// <summary>
        /// all currently active/highlighted min/max heights
        /// </summary>
        public List<HeightElement> CurrentHeightElements
        {
            get { return _currentHeightElements; }
            set
            {
                if (Equals(_currentHeightElements, value))
                {
                    return;
                }

                // Every derived property below reads from this list or from values tied to it, so
                // each one is announced again when the list is replaced.
                _currentHeightElements = value;
                OnPropertyChanged(STARTHEIGHT_NAME);
                OnPropertyChanged(nameof(EndHeight));
                OnPropertyChanged(nameof(TipTravel));
                OnPropertyChanged(nameof(StartHeightText));
                OnPropertyChanged(nameof(HeightConfigType));
                OnPropertyChanged(nameof(ElementBottom));
                OnPropertyChanged(nameof(ElementHeight));
                OnPropertyChanged(nameof(BottomDistanceMin));
                OnPropertyChanged(nameof(BottomDistanceMax));
                OnPropertyChanged(nameof(CurrentHeightElements));
            }
        }

        /// <summary>
        /// adapted height based on <see cref="WellBottomMinAttributeValue"/>
        /// </summary>
        public int BottomDistance
        {
            // The stored value is in hundredths, as GetDragValue shows by dividing by 100. The
            // result is 0 while no WellBottomMinHeight item has been loaded.
            get { return WellBottomMinAttributeValue?.GetValue<int>() ?? 0; }
            set
            {
                if (BottomDistance == value)
                {
                    return;
                }

                // The setter needs WellBottomMinAttributeValue to be loaded. It stores the value,
                // asks HeightCalculationHelper for the element range again, and raises every start
                // height that is below ElementBottom. It then recalculates all heights and
                // redraws, in that order, because CalculateHeights uses the corrected start
                // heights.
                WellBottomMinAttributeValue.SetValue(value);

                //recalculate minimum
                _elementRangeValues = HeightCalculationHelper.GetElementRange(CurrentStep, ValueStepGroup, Globals.Instance.CurrentConfig);

                //check if start height should be adapted:
                foreach (HeightElement h in AllHeightElements.Where(h => h.StartHeight < ElementBottom))
                {
                    // For example, if ElementBottom is 300 and an element has StartHeight 250,
                    // that start height becomes 300. Elements already at or above 300 keep their
                    // value.
                    h.StartHeight = ElementBottom;
                }

                //recalculate current heights
                HeightCalculationHelper.CalculateHeights(
                    AllHeightElements,
                    CurrentStep,
                    ValueStepGroup.Type,
                    CurrentSection,
                    TipTravel,
                    HeightConfigType,
                    ElementBottom,
                    ElementHeight,
                    Globals.Instance.CurrentConfig.Pipette.Channels);

                // CreateInfos redraws the side view and saves the recalculated elements to the
                // Heights attribute.
                CreateInfos();

                OnPropertyChanged(nameof(ElementBottom));
                OnPropertyChanged(STARTHEIGHT_NAME);
                OnPropertyChanged(nameof(BottomDistance));
            }
        }

        /// <summary>
        /// Indicator boolean to change between one and all heights
        /// </summary>
        public virtual bool HeightConfigType => ValueStepGroup?.GetValue<bool>(StepAttributeValueTypes.HeightConfigType) ??
                    false;

        /// <summary>
        /// gets the first start height value
        /// </summary>
        public virtual int StartHeight => CurrentHeightElements?.FirstOrDefault()?.StartHeight ?? 0;

        /// <summary>
        /// Chooses the label key: "StartHeight" while tip travel is on, otherwise
        /// "PipettingHeights".
        /// </summary>
        public string StartHeightText => TipTravel ? STARTHEIGHT_NAME : "PipettingHeights";

        /// <summary>
        /// gets the first end height value
        /// </summary>
        public virtual int EndHeight
        {
            get
            {
                // For a repeat dispense's aspiration group and a multi aspirate's dispense group
                // (one well used again and again), the end height is taken from the last element
                // of all heights. Otherwise it comes from the first highlighted element. The
                // result is 0 when there is no element.
                var obj = CurrentStep?.Type == StepTypes.RepeatDispense && ValueStepGroup?.Type == StepAttributeGroupTypes.Aspiration ||
                          CurrentStep?.Type == StepTypes.MultiAspirate && ValueStepGroup?.Type == StepAttributeGroupTypes.Dispense
                    ? AllHeightElements?.LastOrDefault()?.EndHeight : CurrentHeightElements?.FirstOrDefault()?.EndHeight;
                // A null from either branch, for example an empty list, gives 0.
                return obj ?? 0;
            }
        }

        /// <summary>
        /// indicator offset between startheight and endheight
        /// </summary>
        public virtual bool TipTravel => ValueStepGroup?.GetValue<bool>(StepAttributeValueTypes.TipTravel) ??
                    true;

        // BottomSafetyValueAttribute
        public NumericValueAttribute BottomSafetyValueAttribute
            => StepAttributeValueTypes.WellBottomMinHeight.GetAttribute<NumericValueAttribute>();

        // HeightsValueAttribute
        public NumericValueAttribute HeightsValueAttribute =>
            StepAttributeValueTypes.Heights.GetAttribute<NumericValueAttribute>();

        //WellBottomMinAttributeValue
        private StepAttributeValue _wellbottomMinAttributeValue1;
        /// <summary>
        /// The WellBottomMinHeight item of ValueStepGroup, assigned in
        /// StepValueHeightsControl_Loaded. BottomDistance reads and writes through it, so replacing
        /// it announces BottomDistance as well.
        /// </summary>
        public StepAttributeValue WellBottomMinAttributeValue
        {
            get { return _wellbottomMinAttributeValue1; }
            set
            {
                if (Equals(_wellbottomMinAttributeValue1, value))
                {
                    return;
                }

                _wellbottomMinAttributeValue1 = value;
                OnPropertyChanged(nameof(BottomDistance));
                OnPropertyChanged(nameof(WellBottomMinAttributeValue));
            }
        }

        private bool _heightControlVisibility;
        /// <summary>
        /// True only when the current section has content with at least one selected well. It is
        /// set only in StepValueHeightsControl_Loaded.
        /// </summary>
        public bool HeightControlVisibility
        {
            get { return _heightControlVisibility; }
            private set
            {
                if (_heightControlVisibility == value)
                {
                    return;
                }
                _heightControlVisibility = value;
                OnPropertyChanged(nameof(HeightControlVisibility));
            }
        }


        /// <summary>
        /// Gets or sets the AutomationID for HeightModFactorUpDown
        /// This is a <see cref="DependencyProperty"/>.
        /// </summary>
        public string AutomationIDHeightModFactorUpDown
        {
            // The automation ID properties here and below share one pattern. An ordinal comparison
            // skips unchanged values; otherwise the dependency property is written and a
            // notification is raised.
            get { return (string)GetValue(AutomationIDHeightModFactorUpDownProperty); }
            set
            {
                if (string.Equals(AutomationIDHeightModFactorUpDown, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(AutomationIDHeightModFactorUpDownProperty, value);
                OnPropertyChanged(nameof(AutomationIDHeightModFactorUpDown));
            }
        }

        /// <summary>
        /// Same pattern as AutomationIDHeightModFactorUpDown, for the tip travel part.
        /// </summary>
        public string AutomationIDTipTravel
        {
            get { return (string)GetValue(AutomationIDTipTravelProperty); }
            set
            {
                if (string.Equals(AutomationIDTipTravel, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(AutomationIDTipTravelProperty, value);
                OnPropertyChanged(nameof(AutomationIDTipTravel));
            }
        }
        public string AutomationIDHeights
        {
            get { return (string)GetValue(AutomationIDHeightsProperty); }
            set
            {
                if (string.Equals(AutomationIDHeights, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(AutomationIDHeightsProperty, value);
                OnPropertyChanged(nameof(AutomationIDHeights));
            }
        }
        public string AutomationIDStartHeightControl
        {
            get { return (string)GetValue(AutomationIDStartHeightControlProperty); }
            set
            {
                if (string.Equals(AutomationIDStartHeightControl, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(AutomationIDStartHeightControlProperty, value);
                OnPropertyChanged(nameof(AutomationIDStartHeightControl));
            }
        }
        public string AutomationIDWellAboveBottomControl
        {
            get { return (string)GetValue(AutomationIDWellAboveBottomControlProperty); }
            set
            {
                if (string.Equals(AutomationIDWellAboveBottomControl, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(AutomationIDWellAboveBottomControlProperty, value);
                OnPropertyChanged(nameof(AutomationIDWellAboveBottomControl));
            }
        }

        #endregion


        /// <summary>
        /// Both lists start empty rather than null. Code that runs before loading, such as the
        /// Count check in StepValueHeightsControl_Loaded, therefore finds an empty list.
        /// </summary>
        public StepValueHeightsControl()
        {
            DefaultStyleKey = typeof(StepValueHeightsControl);
            AllHeightElements = new List<HeightElement>();
            CurrentHeightElements = new List<HeightElement>();
        }

        /// <summary>
        /// Each template part is optional: every lookup is checked for null, and a missing part
        /// only skips its wiring.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ContentPresenterExtended sectionContentPresenter;
            if ((sectionContentPresenter = GetTemplateChild("SectionContent") as ContentPresenterExtended) != null)
            {
                // A click on the section content first moves focus to the hidden focus box. It
                // then changes CurrentHeightElements only if some highlighted well group has no
                // current element. With current [A] and highlighted [A, B], the current elements
                // become those of A and B. With current [A, B] and highlighted [A], or with
                // nothing highlighted, nothing changes, because All is true on an empty list.
                sectionContentPresenter.MouseLeftButtonUp += (o, e) =>
                {
                    if (GetTemplateChild("focusControl") is CheckBox focusBox)
                    {
                        focusBox.Focus();
                    }

                    List<WellGroup> highlightedList = CurrentSection.SectionContent.SelectedWells.Where(wg => wg.IsHighlighted).ToList();
                    if (!highlightedList.All(hw => CurrentHeightElements.Select(h => h.WellGroup).Contains(hw)))
                    {
                        CurrentHeightElements = AllHeightElements.Where(h => highlightedList.Contains(h.WellGroup)).ToList();
                        // The filling state of the first current well decides where CreateInfos
                        // draws the water lines.
                        _lastFillingState = GetFillingState(CurrentHeightElements?.FirstOrDefault()?.Well);
                        CreateInfos();
                    }
                };
            }

            Canvas infoCanvas;
            if ((infoCanvas = this.GetTemplateChild("infoCanvas") as Canvas) != null)
            {
                // Drawing uses actual sizes of the canvas and the viewbox. The load logic is
                // therefore run again when one of these parts becomes visible.
                infoCanvas.IsVisibleChanged += InfoCanvas_IsVisibleChanged;
            }
            Viewbox sideView2;
            if ((sideView2 = this.GetTemplateChild("sideView_Viewbox") as Viewbox) != null)
            {
                sideView2.IsVisibleChanged += SideView2_IsVisibleChanged;
            }

            StepValueNumericControl startHeight;
            if ((startHeight = this.GetTemplateChild("StartHeightControl") as StepValueNumericControl) != null)
            {
                // The slider events of both numeric controls are routed into the same drag
                // handling that the canvas handles use.
                startHeight.SliderStartMove += SliderStartMove;
                startHeight.SliderMoved += SliderMoved;
                startHeight.SliderEndMove += SliderEndMove;
            }
            StepValueNumericControl wellAboveBottom;
            if ((wellAboveBottom = this.GetTemplateChild("WellAboveBottomControl") as StepValueNumericControl) != null)
            {
                wellAboveBottom.SliderStartMove += SliderStartMove;
                wellAboveBottom.SliderMoved += SliderMoved;
                wellAboveBottom.SliderEndMove += SliderEndMove;
            }

            // When the template is applied to a control that is already loaded, the load logic
            // runs now so that the new template parts get filled and drawn.
            if (IsLoaded)
            {
                StepValueHeightsControl_Loaded(this, null);
            }
        }

        /// <summary>
        /// Reacts only when the part becomes visible, and checks IsVisible on the template part
        /// again before reloading.
        /// </summary>
        private void InfoCanvas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool b && b)
            {
                Canvas canvas = this.GetTemplateChild("infoCanvas") as Canvas;
                if (canvas != null && canvas.IsVisible)
                    StepValueHeightsControl_Loaded(null, null);
            }
        }

        private void SideView2_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool b && b)
            {
                Viewbox viewboxContent = this.GetTemplateChild("sideView_Viewbox") as Viewbox;
                if (viewboxContent != null && viewboxContent.IsVisible)
                    StepValueHeightsControl_Loaded(null, null);
            }
        }

        /// <summary>
        /// Clears the drag flags of the base class. It then maps the sender's name to a drag state;
        /// the names are the template part names wired in OnApplyTemplate. Any other sender, or one
        /// that is not a numeric control, gives HandleDragState.None.
        /// </summary>
        private void SliderStartMove(object sender, SliderMovementEventArgs e)
        {
            _dragIsTop = false;
            _dragIsHSlide = false;
            if (!(sender is StepValueNumericControl numericControl))
            {
                DragState = HandleDragState.None;
                return;
            }
            switch (numericControl.Name)
            {
                case "StartHeightControl":
                    DragState = HandleDragState.StartHeight;
                    break;
                case "WellAboveBottomControl":
                    DragState = HandleDragState.BottomDistance;
                    break;
                default:
                    DragState = HandleDragState.None;
                    break;
            }
            // Starts the shared drag with a position relative to this control and the viewbox
            // cached by CreateInfos.
            StepValueHeightsControl_TouchMouseDown(sender, e.GetPositionRelativeTo(this), _viewbox, DragState);
        }
        /// <summary>
        /// Moves and releases are passed on unchanged. The drag state chosen at the start decides
        /// what SetDragValue changes.
        /// </summary>
        private void SliderMoved(object sender, SliderMovementEventArgs e)
        {
            StepValueHeightsControl_TouchMouseMove(sender, e.GetPositionRelativeTo(this));
        }
        private void SliderEndMove(object sender, SliderMovementEventArgs e)
        {
            StepValueHeightsControl_TouchMouseUp(sender);
        }

        internal override void StepValueHeightsControl_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_Start, nameof(StepValueHeightsControl_Loaded));
            // Without a current step no groups are loaded, but the toggle, visibility and deck
            // preview below are still updated from whatever section is current.
            if (CurrentStep != null)
            {
                // The source configuration reads the source and aspiration groups. Otherwise the
                // target and dispense groups are read. Both groups must exist before values are
                // loaded.
                DeckSectionStepGroup = SourceConfiguration
                    ? CurrentStep?.GetValueGroup(StepAttributeGroupTypes.Source)
                    : CurrentStep.GetValueGroup(StepAttributeGroupTypes.Target);
                ValueStepGroup = SourceConfiguration
                    ? CurrentStep?.GetValueGroup(StepAttributeGroupTypes.Aspiration)
                    : CurrentStep.GetValueGroup(StepAttributeGroupTypes.Dispense);
                // WellBottomMinAttributeValue is assigned before SetCurrentSection, because
                // SetCurrentSection compares BottomDistance, which reads that item, with
                // BottomDistanceMin.
                if (DeckSectionStepGroup != null && ValueStepGroup != null)
                {
                    //get new value
                    WellBottomMinAttributeValue =
                        ValueStepGroup.GetValueItem(StepAttributeValueTypes.WellBottomMinHeight);
                    SetCurrentSection();
                    UpdateValues();
                }
            }

            StepValueToggleControl stepValueToggleControl;
            if (CurrentSection?.Content != null)
            {
                if ((stepValueToggleControl = this.GetTemplateChild("HeightConfigType") as StepValueToggleControl) != null)
                {
                    // Since && binds tighter than ||, the toggle is hidden for a reservoir with
                    // exactly one column, or for any labware with exactly one height element. In
                    // both cases the group is switched to editing all heights together.
                    if (CurrentSection.Content is Reservoir && CurrentSection.Content.Wells.CollumnCount == 1 ||
                        AllHeightElements.Count == 1)
                    {
                        ValueStepGroup.SetValue(StepAttributeValueTypes.HeightConfigType, true);
                        stepValueToggleControl.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        stepValueToggleControl.Visibility = Visibility.Visible;
                    }
                }
            }
            // For example, a section without content, or with no selected wells, gives false.
            HeightControlVisibility = CurrentSection != null && CurrentSection.SectionContent != null && CurrentSection.SectionContent.SelectedWells.Any();

            // Lets the deck preview refresh after the section and well selection may have changed.
            if (GetTemplateChild("DeckPreviewControl") is StepDeckPreviewControl deckPreview)
            {
                ((IExtendedLifecycle)deckPreview).Loaded();
            }


            Logger.Write(LogLevel.Debug, LogMessage.CONTROLS_MethodsLoaded_End, nameof(StepValueHeightsControl_Loaded));
        }

        /// <summary>
        /// Builds the height elements from the step, both groups and ElementBottom. It writes them
        /// to the Heights attribute, then computes their derived heights with the current tip
        /// travel and height mode settings.
        /// </summary>
        protected virtual List<HeightElement> GetAndInitDefaultHeightValues()
        {
            List<HeightElement> result = HeightCalculationHelper
                .GetAndInitHeightValues(CurrentStep, ValueStepGroup, DeckSectionStepGroup, ElementBottom);
            ValueStepGroup.SetValue(StepAttributeValueTypes.Heights, result);
            HeightCalculationHelper.CalculateHeights(result, CurrentStep, ValueStepGroup.Type, CurrentSection, TipTravel, HeightConfigType, ElementBottom, ElementHeight,
                Globals.Instance.CurrentConfig.Pipette.Channels);
            return result;
        }

        /// <summary>
        /// The previous section is captured before the base call changes CurrentSection, so that
        /// its selections can be cleared afterwards.
        /// </summary>
        protected override void SetCurrentSection()
        {
            Section prevSection = CurrentSection;
            base.SetCurrentSection();
            // A stored bottom distance below the minimum makes HeightCalculationHelper update the
            // safety distance on the step.
            if (BottomDistance < BottomDistanceMin)
            {
                //update safety distance
                HeightCalculationHelper.UpdateSafetyBottomDistance(CurrentStep, Globals.Instance.CurrentConfig);
            }
            // _supressRedraw is held true during the assignment, so the notifications raised by
            // the AllHeightElements setter do not start a drawing pass.
            _supressRedraw = true;
            AllHeightElements = GetAndInitDefaultHeightValues();
            _supressRedraw = false;

            if (!_showPlateForSelection) return;
            // A source deck group selects source wells, and any other group type selects target
            // wells.
            WellSelection wellSelection = DeckSectionStepGroup.Type == StepAttributeGroupTypes.Source
                ? WellSelection.Source
                : WellSelection.Target;
            // The old section loses its selected wells, its previous-step selection and its
            // spacing before the new section is filled.
            prevSection?.SectionContent?.SelectedWells?.Clear();
            prevSection?.SectionContent?.PrevStepSelectedWells?.Clear();
            if (prevSection?.SectionContent != null)
                prevSection.SectionContent.SelectedSpacing = null;

            // The rest needs a section with content and a selected deck element; otherwise the
            // height elements stay unlinked to any well group.
            if (CurrentSection != null && SelectedDeckContentElement != null && CurrentSection.Content != null)
            {
                IDeckContent content = CurrentSection.Content;
                CurrentSection.SectionContent.SelectedWells.Clear();

                // A group without a stored selection is treated as an empty selection.
                SelectionElement sourceTargetSelection = DeckSectionStepGroup.GetValue<SelectionElement>(StepAttributeValueTypes.Selection)
                                                         ?? new SelectionElement();
                var wells = sourceTargetSelection.Wells;
                var direction = sourceTargetSelection.WorkingDirection;

                SpacingInformation spacing = null;
                // Spacing options are computed from the pipette only when the section has none
                // yet.
                if (CurrentSection.SectionContent.AvailableSpacing == null ||
                    !CurrentSection.SectionContent.AvailableSpacing.Any())
                    CurrentSection.SectionContent.CalcSpacing(Globals.Instance.CurrentConfig?.Pipette,
                        CurrentSection.ContentOrientation, content);

                // A spacing is rebuilt from the stored group only when the selection holds wells.
                if (wells?.Count > 0)
                {
                    spacing = new SpacingInformation(DeckSectionStepGroup, content.Wells,
                        CurrentSection.ContentOrientation);
                }

                // The spacing is kept only if it is one of the available options. Otherwise the
                // first option is used, which is null when there are none.
                if (spacing == null || !(CurrentSection.SectionContent.AvailableSpacing?.Contains(spacing) ?? false))
                    spacing = CurrentSection.SectionContent.AvailableSpacing?.FirstOrDefault();
                List<WellGroup> selectedWells =
                    SourceTargetSelectionControl.CreateSelectedWellGroups(wellSelection, CurrentStep.Type, content, wells,
                        spacing);
                // The chosen groups are marked selected, and every well of the content that is not
                // in any chosen group has its state reset.
                selectedWells.ForEach(wg => wg.IsSelected = true);
                CurrentSection.SectionContent.PrevStepSelectedWells.Clear();
                CurrentSection.Content.Wells.WellInformations.Except(selectedWells.SelectMany(wg => wg.Wells))
                    .ForEach(w => w.ResetState());
                CurrentSection.SectionContent.SelectedWells.AddRange(selectedWells);
                CurrentSection.SectionContent.SelectedSpacing = spacing;

                //Update HeightElements
                CurrentHeightElements.Clear();
                CurrentSection.SectionContent.SampleCount = 1;
                // Each element is linked to the selected group whose identifier well has the
                // element's coordinates. An element with no match gets a null group and is never
                // highlighted.
                AllHeightElements.ForEach(h => h.WellGroup = selectedWells
                    .FirstOrDefault(sw => sw.IdentifierWell.CoordinatesCalc.Equals(h.Well)));

                // For example, with 8 elements the current list holds all 8 when HeightConfigType
                // is true, and only the first otherwise.
                if (HeightConfigType)
                    CurrentHeightElements = AllHeightElements.ToList();
                else
                    CurrentHeightElements = AllHeightElements.Take(1).ToList();

                // Marks the section's selected groups that belong to the elements now being
                // edited.
                HighlightCurrentHeights();
            }
        }

        /// <summary>
        /// Draws only when the selected element has measurements with SingleHeight above 0 and
        /// there is at least one height element. It also returns early when a canvas part is
        /// missing or the scale is not positive.
        /// </summary>
        protected override void CreateInfos()
        {
            if (SelectedDeckContentElement?.Measurements != null && SelectedDeckContentElement.Measurements.SingleHeight > 0 && !AllHeightElements.IsNullOrEmpty())
            {
                Measurements labMeasurements = SelectedDeckContentElement.Measurements;
                // Widths in pixels of the side columns for labels and lines, and of the outer
                // margin.
                const int width = 175;
                const int margin = 25;

                Canvas infoCanvas =
                    this.Template.FindName("infoCanvas", this) as Canvas;
                // The viewbox is cached in _viewbox, which SliderStartMove passes into the drag
                // handling.
                Viewbox sideView = _viewbox = this.Template.FindName("sideView_Viewbox", this) as Viewbox;

                if (infoCanvas == null || sideView == null)
                {
                    return;
                }

                FrameworkElement viewboxContent = sideView.Child as FrameworkElement;
                double scale = CalculateScale(sideView, viewboxContent);
                if (scale <= 0)
                {
                    return;
                }

                Canvas sideView2 = viewboxContent.FindChild<Canvas>("SideView_Canvas");
                // The section depth in scaled units. Every height below is scaled and then reduced
                // by this value.
                double empty2 = (CurrentSection?.Depth ?? 0) * scale;
                // Centers the side view vertically in the info canvas.
                double bottom = infoCanvas.ActualHeight / 2 - sideView.ActualHeight / 2;
                Canvas.SetBottom(sideView, bottom);
                infoCanvas.Margin = new Thickness(width, margin * 2 + Measurements.CalcPixel(500 * scale, 1), width, margin);


                // Named elements and the template controls stay on the canvas. Every unnamed
                // element from an earlier pass is removed, so repeated redraws do not pile up
                // shapes.
                List<UIElement> toRemove = new List<UIElement>();
                foreach (object o in infoCanvas.Children)
                {
                    if (o is StepValueNumericControl || o is ContentControl || o is Viewbox)
                    {
                    }
                    else if (string.IsNullOrEmpty((o as FrameworkElement)?.Name))
                    {
                        toRemove.Add(o as UIElement);
                    }
                }

                toRemove.ForEach(o =>
                {
                    infoCanvas.Children.Remove(o);
                });

                // The well floor level: the labware's single height less the well depth converted
                // by CalcPixel. With no filling state, both water lines stay at this level.
                double yValueEmptyPosition = labMeasurements.SingleHeight -
                                             Measurements.CalcPixel(SelectedDeckContentElement.Wells.Depth);

                double yValueFillingStart = yValueEmptyPosition, yValueFillingEnd = yValueEmptyPosition;
                // Mix groups draw the start volume. Aspiration and dispense groups draw the end
                // volume; in a Mix step, the SourceMix dispense volume of the first element's well
                // is added. For example, an end volume of 100 and a mix volume of 50 give 150.
                // Other group types leave both volumes at 0.
                if (_lastFillingState != null)
                {
                    int start = 0, end = 0;
                    switch (ValueStepGroup.Type)
                    {
                        case StepAttributeGroupTypes.SourceMix:
                        case StepAttributeGroupTypes.TargetMix:
                            start = end = _lastFillingState.StartVolume;
                            break;
                        case StepAttributeGroupTypes.Aspiration:
                        case StepAttributeGroupTypes.Dispense:
                            if (CurrentStep.Type == StepTypes.Mix)
                            {
                                StepAttributeGroup mixSource =
                                    CurrentStep.GetValueGroup(StepAttributeGroupTypes.SourceMix);

                                if (mixSource != null)
                                {
                                    int vol = mixSource.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume)
                                        ?.FirstOrDefault(
                                            v =>
                                                v.Well?.Item1 == AllHeightElements.FirstOrDefault()?.Well?.Item1 &&
                                                v.Well?.Item2 == AllHeightElements.FirstOrDefault()?.Well?.Item2)
                                        ?.Volume ?? 0;
                                    start = end = _lastFillingState.EndVolume + vol;
                                }
                            }
                            else
                            {
                                start = end = _lastFillingState.EndVolume;
                            }

                            break;
                    }

                    yValueFillingStart = yValueEmptyPosition + Measurements.CalcPixel(Well.CalculateFillingHeight(
                        SelectedDeckContentElement.Wells, start));
                    yValueFillingEnd = yValueEmptyPosition + Measurements.CalcPixel(Well.CalculateFillingHeight(
                        SelectedDeckContentElement.Wells, end));
                    // Both levels are kept between 0 and CalcPixel(ElementHeight - 500).
                    yValueFillingStart = Math.Max(Math.Min(yValueFillingStart, Measurements.CalcPixel(ElementHeight - 500)), 0);
                    yValueFillingEnd = Math.Max(Math.Min(yValueFillingEnd, Measurements.CalcPixel(ElementHeight - 500)), 0);


                }


                // Water lines are drawn only when the side view canvas has an explicit height.
                if (sideView2 != null && !double.IsNaN(sideView2.Height))
                {
                    int diameter = 0;
                    // A portrait oriented reservoir is drawn with its length as the width, and
                    // other labware with its well size. The value is halved to a radius and
                    // widened by one pixel.
                    if (SelectedDeckContentElement is Reservoir reservoir &&
                        reservoir.Wells.WellInformations?.FirstOrDefault()?.Orientation ==
                        ASSIST_Plus.Library.Labware.Deck.Orientation.Portrait)
                    {
                        diameter = reservoir.Wells.Length;
                    }
                    else
                    {
                        diameter = SelectedDeckContentElement.Wells.Size;
                    }
                    // The width is halved with integer division and converted, then one pixel is
                    // added. A size of 81 gives 40 before CalcPixel.
                    AddWaterLines(sideView2,
                        yValueFillingStart,
                        yValueFillingEnd,
                        Measurements.CalcPixel(diameter / 2) + 1);

                    // A vertical line through the middle of the info canvas, spanning the height
                    // of the side view.
                    AddLine(infoCanvas, "waterline", infoCanvas.ActualWidth / 2, bottom,
                        infoCanvas.ActualWidth / 2,
                        bottom + sideView.ActualHeight, HandleDragState.None, false,
                        true, true, 2);
                }

                // For example, StartHeight 300, scale 0.5 and empty2 20 give a rounded value of
                // 130, which is then converted by CalcPixel and shifted by bottom.
                double startHeightPixelValue = Math.Round(StartHeight * scale - empty2);
                string startHeightName = STARTHEIGHT_NAME;
                if (!double.IsNaN(startHeightPixelValue))
                {
                    var startHeightLine = AddLineWithDragHandle(infoCanvas, STARTHEIGHT_NAME, -width + 175,
                        Measurements.CalcPixel(startHeightPixelValue) + bottom - 0.5,
                        infoCanvas.ActualWidth / 2,
                        Measurements.CalcPixel(startHeightPixelValue) + bottom - 0.5, HandleDragState.StartHeight);

                    // Handle events are attached only when the helper reports that it created a
                    // drag handle.
                    if (startHeightLine.dragHandle)
                    {
                        AddHandleEvents(infoCanvas,
                            startHeightLine.handle, 
                            HandleDragState.StartHeight);
                    }

                    StepValueNumericControl startHeigth = GetTemplateChild("StartHeightControl") as StepValueNumericControl;
                    AddInfoText(infoCanvas, startHeightName.GetLocalizedString(), -width + margin,
                        Measurements.CalcPixel(startHeightPixelValue) - 1 + bottom, "StartHeightControl", false);

                    // Refreshing the binding target makes the numeric box show the value that was
                    // just drawn.
                    startHeigth?.GetBindingExpression(StepValueNumericControl.CurrentValueProperty)?.UpdateTarget();
                }

                // The end height line and its label are drawn only while tip travel is on. Unlike
                // the start height, its pixel value is not rounded.
                if (TipTravel)
                {
                    double endHeightPixelValue = EndHeight * scale - empty2;
                    string endHeightName = "EndHeight";
                    if (!double.IsNaN(endHeightPixelValue))
                    {
                        AddLine(infoCanvas, null, infoCanvas.ActualWidth / 2,
                            Measurements.CalcPixel(endHeightPixelValue) + bottom, infoCanvas.ActualWidth + width,
                            Measurements.CalcPixel(endHeightPixelValue) + bottom, HandleDragState.None,
                            false, true, true, 2);

                        TextBlock endHeigth = GetTemplateChild("EndHeightControl") as TextBlock;
                        AddInfoText(infoCanvas, endHeightName.GetLocalizedString(), -width,
                            Measurements.CalcPixel(endHeightPixelValue) + bottom, "EndHeightControl", true);

                        endHeigth?.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
                    }
                }

                // The well floor is computed as labware height less well depth plus section depth.
                // For example, 1440 - 1100 + 200 = 540, which is then scaled and shifted like the
                // other heights.
                double wellBottomPixelValue = Math.Round(ElementBottom * scale - empty2);
                string wellBottomName = "WellBottomMinHeight";

                double wellBottomStartHeightValue = (SelectedDeckContentElement?.Measurements?.HeightMM ?? 0) -
                                                    (SelectedDeckContentElement?.Wells?.Depth ?? 0) +
                                                    (CurrentSection?.Depth ?? 0);
                wellBottomStartHeightValue = wellBottomStartHeightValue * scale - empty2;

                if (!double.IsNaN(wellBottomPixelValue))
                {
                    // the line between the bottom and wellBottomMinHeight
                    var lineWithDragHandle1 = AddLineWithDragHandle(infoCanvas, BOTTOMOFFSET_HLINETOP,
                        infoCanvas.ActualWidth / 2, Measurements.CalcPixel(wellBottomPixelValue)
                        + bottom + 0.5, infoCanvas.ActualWidth + width - 150,
                        Measurements.CalcPixel(wellBottomPixelValue)
                        + bottom + 0.5, HandleDragState.BottomDistance);
                    if (lineWithDragHandle1.dragHandle)
                    {
                        AddHandleEvents(infoCanvas,
                            lineWithDragHandle1.handle,
                            HandleDragState.BottomDistance);
                    }


                    //the line where the dragHandle can be dragged
                    AddLine(infoCanvas, BOTTOMOFFSET_HLINEBOT, infoCanvas.ActualWidth / 2,
                        Measurements.CalcPixel(wellBottomStartHeightValue)
                        + bottom, infoCanvas.ActualWidth - ((infoCanvas.ActualWidth - sideView.ActualWidth) / 2),
                        Measurements.CalcPixel(wellBottomStartHeightValue)
                        + bottom, HandleDragState.BottomDistance);
                    //only draw line and arrows if gap is big enough, else make invisible to allow drag event!
                    if (Measurements.CalcPixel(wellBottomPixelValue - wellBottomStartHeightValue) > 10)
                    {
                        // For example, with a gap of 25 pixels, the vertical line and both arrows
                        // are drawn. With a gap of 8, the else branch removes them.
                        AddLine(infoCanvas, BOTTOMOFFSET_VLINE,
                            infoCanvas.ActualWidth - 0.1 * sideView.ActualWidth - ((infoCanvas.ActualWidth - sideView.ActualWidth) / 2),
                            Measurements.CalcPixel(wellBottomPixelValue)
                            + bottom, infoCanvas.ActualWidth - 0.1 * sideView.ActualWidth - ((infoCanvas.ActualWidth - sideView.ActualWidth) / 2),
                            Measurements.CalcPixel(wellBottomStartHeightValue) + bottom,
                            HandleDragState.BottomDistance, false, true);

                        AddArrow(infoCanvas, BOTTOMOFFSET_ARROWTOP,
                            infoCanvas.ActualWidth - 0.1 * sideView.ActualWidth - ((infoCanvas.ActualWidth - sideView.ActualWidth) / 2),
                            Measurements.CalcPixel(wellBottomPixelValue)
                            + bottom, true, false,
                            HandleDragState.BottomDistance);
                        AddArrow(infoCanvas, BOTTOMOFFSET_ARROWBOT,
                            infoCanvas.ActualWidth - 0.1 * sideView.ActualWidth - ((infoCanvas.ActualWidth - sideView.ActualWidth) / 2),
                            Measurements.CalcPixel(wellBottomStartHeightValue)
                            + bottom, true, true,
                            HandleDragState.BottomDistance);
                    }
                    else
                    {
                        // Removes any vertical line and arrow strokes left from an earlier pass.
                        // The names are the arrow constants with "_0" and "_1" appended, the same
                        // ones UpdateDragHandleStyles looks up.
                        new List<FrameworkElement> {
                            infoCanvas.FindChild<Line>("BottomDistance_H_Line_Arrow_Top_0"),
                            infoCanvas.FindChild<Line>("BottomDistance_H_Line_Arrow_Top_1"),
                            infoCanvas.FindChild<Line>("BottomDistance_H_Line_Arrow_Bot_0"),
                            infoCanvas.FindChild<Line>("BottomDistance_H_Line_Arrow_Bot_1"),
                            infoCanvas.FindChild<Line>(BOTTOMOFFSET_VLINE) }.Where(e => e != null)
                            .ForEach(e => infoCanvas.Children.Remove(e));
                    }

                    StepValueNumericControl wellAboveBottom = GetTemplateChild("WellAboveBottomControl") as StepValueNumericControl;
                    // The label is lifted by the height of the numeric control, so it sits above
                    // the bottom distance line.
                    AddInfoText(infoCanvas, wellBottomName.GetLocalizedString(), -width,
                        Measurements.CalcPixel(wellBottomPixelValue) - (wellAboveBottom?.ActualHeight ?? 0) + 1 + bottom,
                        "WellAboveBottomControl", true);
                    wellAboveBottom?.GetBindingExpression(StepValueNumericControl.CurrentValueProperty)?.UpdateTarget();

                }


                // Saving writes Heights back to the step. _supressRedraw is set around the
                // save so the write does not start another drawing pass from inside this one.
                _supressRedraw = true;
                SaveValue();
                _supressRedraw = false;
            }
        }

        protected override void SetDragValue(object sender, object newValue)
        {
            switch (DragState)
            {
                case HandleDragState.StartHeight:
                    // The start height is scaled the same way as the bottom distance, so a drag
                    // value of 2.5 is stored as 250. It is not clipped here; CalculateHeights
                    // keeps it between ElementBottom and ElementHeight.
                    int startHeight = (int)((double)newValue * 100);
                    CurrentHeightElements.ForEach(h => h.StartHeight = startHeight);
                    HeightCalculationHelper.CalculateHeights(AllHeightElements, CurrentStep, ValueStepGroup.Type, CurrentSection, TipTravel,
                        HeightConfigType, ElementBottom, ElementHeight, Globals.Instance.CurrentConfig.Pipette.Channels);
                    CreateInfos();
                    // The start height and end height displays are announced again, since both
                    // depend on the recalculated elements.
                    OnPropertyChanged(STARTHEIGHT_NAME);
                    OnPropertyChanged(nameof(EndHeight));
                    break;
                case HandleDragState.BottomDistance:
                    // The drag value is scaled to hundredths and truncated, then clipped to
                    // BottomDistanceMin and BottomDistanceMax. For example, 1.234 becomes 123. The
                    // BottomDistance setter then recalculates and redraws.
                    int currentHeightValue = (int)ExtendedMath.Clip((int)((double)newValue * 100), BottomDistanceMin, BottomDistanceMax);
                    BottomDistance = currentHeightValue;
                    break;
            }
        }

        /// <summary>
        /// The reverse of SetDragValue: a stored 250 is returned as 2.5. With no drag state, null
        /// is returned.
        /// </summary>
        protected override object GetDragValue(object sender)
        {
            switch (DragState)
            {
                case HandleDragState.StartHeight:
                    return StartHeight / 100.0;
                case HandleDragState.BottomDistance:
                    return BottomDistance / 100.0;
                case HandleDragState.None:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes the whole list, including the elements that are not being edited. Without a value
        /// group nothing is stored.
        /// </summary>
        protected override void SaveValue()
        {
            if (ValueStepGroup != null)
            {
                ValueStepGroup.SetValue(StepAttributeValueTypes.Heights,
                    AllHeightElements);
            }
        }

        /// <summary>
        /// A selected group is highlighted exactly when some current element is linked to it; every
        /// other group is unhighlighted.
        /// </summary>
        private void HighlightCurrentHeights()
        {
            CurrentSection.SectionContent.SelectedWells.ForEach(group => group.IsHighlighted =
                CurrentHeightElements.Any(h => h.WellGroup != null &&
                                               h.WellGroup.Equals(group)));
        }

        /// <summary>
        /// Collects the parts of the start height handle and of the bottom distance handle by their
        /// canvas names. A part that is not found stays in the list as null. The active handle is
        /// highlighted and the other faded, and with no drag both are reset.
        /// </summary>
        protected override void UpdateDragHandleStyles()
        {
            var infoCanvas = this.GetTemplateChild("infoCanvas") as Canvas;
            var startHeight = this.GetTemplateChild("StartHeightControl") as FrameworkElement;
            var startHeightTextBlock = startHeight?.FindChild<TextBlock>();
            var topChildren = new List<FrameworkElement>()
            {
                startHeight,
                infoCanvas?.FindChild<Line>(STARTHEIGHT_NAME + "_Line")
            };
            var wellAboveBottom = this.GetTemplateChild("WellAboveBottomControl") as FrameworkElement;
            var wellAboveBottomTextBlock = wellAboveBottom?.FindChild<TextBlock>();
            var bottomChildren = new List<FrameworkElement>()
            {
                wellAboveBottom,
                infoCanvas?.FindChild<Line>(BOTTOMOFFSET_HLINETOP + "_Line"),
                infoCanvas?.FindChild<Line>(BOTTOMOFFSET_HLINEBOT),
                infoCanvas?.FindChild<Line>(BOTTOMOFFSET_ARROWTOP + "_0"),
                infoCanvas?.FindChild<Line>(BOTTOMOFFSET_ARROWTOP + "_1"),
                infoCanvas?.FindChild<Line>(BOTTOMOFFSET_ARROWBOT + "_0"),
                infoCanvas?.FindChild<Line>(BOTTOMOFFSET_ARROWBOT + "_1"),
                infoCanvas?.FindChild<Line>(BOTTOMOFFSET_VLINE)
            };


            switch (DragState)
            {
                case HandleDragState.None:
                    ResetDragHandle(topChildren, startHeightTextBlock);
                    ResetDragHandle(bottomChildren, wellAboveBottomTextBlock);
                    break;
                case HandleDragState.StartHeight:
                    HightlightDragHandle(topChildren, startHeightTextBlock);
                    VanishDragHandle(bottomChildren, wellAboveBottomTextBlock);
                    break;
                case HandleDragState.BottomDistance:
                    VanishDragHandle(topChildren, startHeightTextBlock);
                    HightlightDragHandle(bottomChildren, wellAboveBottomTextBlock);
                    break;
            }
        }


        #region IExtendedLifecycle
        /// <summary>
        /// The ValueStepGroup binding is refreshed before the load logic runs, so that the groups
        /// are read from the current value. The lifecycle call is then passed on to each template
        /// part and to the section content.
        /// </summary>
        protected override void IExtendedLifecycle_Loaded()
        {
            base.IExtendedLifecycle_Loaded();
            this.GetBindingExpression(ValueStepGroupProperty)?.UpdateTarget();
            StepValueHeightsControl_Loaded(null, null);
            (this.GetTemplateChild("HeightModFactorUpDown") as IExtendedLifecycle)?.Loaded();
            (this.GetTemplateChild("TipTravel") as IExtendedLifecycle)?.Loaded();
            (this.GetTemplateChild("HeightConfigType") as IExtendedLifecycle)?.Loaded();
            ((this.GetTemplateChild("SideViewOnePresenter") as ContentPresenterExtended)?.Content as IExtendedLifecycle)?.Loaded();
            (this.GetTemplateChild("StartHeightControl") as IExtendedLifecycle)?.Loaded();
            (this.GetTemplateChild("WellAboveBottomControl") as IExtendedLifecycle)?.Loaded();
            (this.GetTemplateChild("DeckPreviewControl") as IExtendedLifecycle)?.Loaded();
            if (GetTemplateChild("SectionContent") is ContentPresenterExtended sectionContentPresenter)
            {
                (sectionContentPresenter.Content as IExtendedLifecycle)?.Loaded();
            }
        }

        /// <summary>
        /// Passes the unload on to the same template parts as IExtendedLifecycle_Loaded, after the
        /// base class.
        /// </summary>
        protected override void IExtendedLifecycle_Unloaded()
        {
            base.IExtendedLifecycle_Unloaded();
            (this.GetTemplateChild("HeightModFactorUpDown") as IExtendedLifecycle)?.Unloaded();
            (this.GetTemplateChild("TipTravel") as IExtendedLifecycle)?.Unloaded();
            (this.GetTemplateChild("HeightConfigType") as IExtendedLifecycle)?.Unloaded();
            ((this.GetTemplateChild("SideViewOnePresenter") as ContentPresenterExtended)?.Content as IExtendedLifecycle)?.Unloaded();
            (this.GetTemplateChild("StartHeightControl") as IExtendedLifecycle)?.Unloaded();
            (this.GetTemplateChild("WellAboveBottomControl") as IExtendedLifecycle)?.Unloaded();
            (this.GetTemplateChild("DeckPreviewControl") as IExtendedLifecycle)?.Unloaded();
            if (GetTemplateChild("SectionContent") is ContentPresenterExtended sectionContentPresenter)
            {
                (sectionContentPresenter.Content as IExtendedLifecycle)?.Unloaded();
            }
        }

        /// <summary>
        /// Disposes the same template parts and the section content after the base class. Parts
        /// that are missing or not disposable are skipped.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            (this.GetTemplateChild("HeightModFactorUpDown") as IDisposable)?.Dispose();
            (this.GetTemplateChild("TipTravel") as IDisposable)?.Dispose();
            (this.GetTemplateChild("HeightConfigType") as IDisposable)?.Dispose();
            ((this.GetTemplateChild("SideViewOnePresenter") as ContentPresenterExtended)?.Content as IDisposable)?.Dispose();
            (this.GetTemplateChild("StartHeightControl") as IDisposable)?.Dispose();
            (this.GetTemplateChild("WellAboveBottomControl") as IDisposable)?.Dispose();
            (this.GetTemplateChild("DeckPreviewControl") as IDisposable)?.Dispose();
            if (GetTemplateChild("SectionContent") is ContentPresenterExtended sectionContentPresenter)
            {
                (sectionContentPresenter.Content as IDisposable)?.Dispose();
            }
        }

        #endregion
    }
}
