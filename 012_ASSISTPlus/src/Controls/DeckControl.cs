/*
 * Draws a deck's sections as DeckSectionControl children on a template canvas and groups
 * same-named sections into SectionGroup objects, which the user edits with labware. Changes to the
 * deck rebuild the section controls with CreateSections and the groups with CreateSectionGroups:
 * setting the Deck property, changes to its Sections collection, and a replaced "Sections"
 * property all do this. In Material and Library modes, a section's Content change also checks for
 * overlaps with other sections. The commands built in OnApplyTemplate let a bound group be filled
 * through a labware dialog, moved between its possible placements, cleared or zoomed. When steps
 * exist, CheckContentChange confirms through Globals.Instance before content changes, then clears
 * or adjusts the steps. Scale factors are taken from the width of the template's Viewbox and
 * pushed into every group.
 */
using ASSIST_Plus.Controls.Helper;
using ASSIST_Plus.Data;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.ContentChange;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Converter;
using ASSIST_Plus.Themes;
using ASSIST_Plus.Utils;
using ASSIST_Plus.ViewModels.Dialogs;
using ASSIST_Plus.Views.Dialogs;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Section = ASSIST_Plus.Library.Labware.Deck.Section;
using Orientation = ASSIST_Plus.Library.Labware.Deck.Orientation;
using System.Timers;
using System.Windows.Threading;
using Complex = ASSIST_Plus.Utility.BuisnessObjects.Complex;
using ASSIST_Plus.Attribute;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Only the footprint canvas is declared as a template part, but the code also looks up
    /// DeckControl_ViewBox and DeckControl_Zoom by name, and GetTemplateChild yields null for any
    /// part the template lacks.
    /// </summary>
    [TemplatePart(Name = "DeckControl_Footprint", Type = typeof(Canvas))]
    public sealed class DeckControl : UserControl, IDisposable, IExtendedLifecycle
    {
        #region Attributes

        /// <summary>
        /// DeckChanged subscribes to each new non-null deck and rebuilds all section controls and
        /// groups. A null value is ignored.
        /// </summary>
        public static readonly DependencyProperty DeckProperty = DependencyProperty.Register(
            "Deck",
            typeof(Deck),
            typeof(DeckControl),
            new PropertyMetadata(DeckChanged));

        /// <summary>
        /// Chooses the behaviour throughout. Material and Library keep the controls in step with
        /// the section list and check overlaps when content is placed. Other types rebuild controls
        /// as content appears or disappears. Print removes the footprint stroke and uses the print
        /// scale factor.
        /// </summary>
        public static readonly DependencyProperty DeckControlTypeProperty = DependencyProperty.Register(
            "DeckControlType",
            typeof(DeckControlType),
            typeof(DeckControl));

        /// <summary>
        /// The callback highlights the matching section control only while CanSelectSection is
        /// true. Setting null leaves the current highlights in place.
        /// </summary>
        public static readonly DependencyProperty SelectedSectionProperty = DependencyProperty.Register(
            "SelectedSection",
            typeof(Section),
            typeof(DeckControl),
            new PropertyMetadata(OnSelectedSectionChanged));

        /// <summary>
        /// When true, clicking a section or running EditContentCommand opens the labware dialog.
        /// When false, CanSelectSection decides whether the click selects the group instead.
        /// </summary>
        public static readonly DependencyProperty CanEditSectionProperty = DependencyProperty.Register(
            "CanEditSection",
            typeof(bool),
            typeof(DeckControl), new PropertyMetadata(true));

        /// <summary>
        /// Any change, in either direction, clears every section highlight and resets
        /// SelectedSection to null.
        /// </summary>
        public static readonly DependencyProperty CanSelectSectionProperty = DependencyProperty.Register(
            "CanSelectSection",
            typeof(bool),
            typeof(DeckControl), new PropertyMetadata(false, OnCanSelectSectionChanged));

        /// <summary>
        /// No default is given, so this starts as Visibility.Visible. Scale factors are only
        /// computed while it is Visible, so the callback recomputes them on every change.
        /// </summary>
        public static readonly DependencyProperty GroupAreaVisibilityProperty = DependencyProperty.Register(
            "GroupAreaVisibility",
            typeof(Visibility),
            typeof(DeckControl), new PropertyMetadata(OnGroupVisibilityChanged));

        public static readonly DependencyProperty IsZoomingProperty = DependencyProperty.Register(
            "IsZooming",
            typeof(bool),
            typeof(DeckControl), new PropertyMetadata(false));

        /// <summary>
        /// When true, CheckSectionChange returns null straight away and clears no wells.
        /// </summary>
        public static readonly DependencyProperty MultiSectionSelectionProperty = DependencyProperty.Register(
            "MultiSectionSelection",
            typeof(bool),
            typeof(DeckControl), new PropertyMetadata(false));

        /// <summary>
        /// When true, controls are created for empty sections as well as filled ones. It also
        /// affects the counts that decide whether controls are added or removed.
        /// </summary>
        public static readonly DependencyProperty ShowEmptySectionsProperty = DependencyProperty.Register(
            "ShowEmptySections",
            typeof(bool),
            typeof(DeckControl), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowNameProperty = DependencyProperty.Register(
            "ShowName",
            typeof(bool),
            typeof(DeckControl), new PropertyMetadata(false));

        /// <summary>
        /// When true, CreateSectionGroups builds nothing for an empty group list unless recreate is
        /// passed.
        /// </summary>
        public static readonly DependencyProperty ShowPreviewModeProperty = DependencyProperty.Register(
            "ShowPreviewMode",
            typeof(bool),
            typeof(DeckControl), new PropertyMetadata(false));

        public static readonly DependencyProperty PreviewModeSelectionBrushProperty = DependencyProperty.Register(
            "PreviewModeSelectionBrush",
            typeof(Brush),
            typeof(DeckControl));

        /// <summary>
        /// SelectionMode.ManualFilling switches CheckSectionChange to highlighted wells and skips
        /// its confirmation dialog.
        /// </summary>
        public static readonly DependencyProperty WellSelectionModeProperty = DependencyProperty.Register(
            "WellSelectionMode",
            typeof(SelectionMode?),
            typeof(DeckControl));

        /// <summary>
        /// Collapsed by default.
        /// </summary>
        public static readonly DependencyProperty ZoomButtonVisibilityProperty = DependencyProperty.Register(
            "ZoomButtonVisibility",
            typeof(Visibility),
            typeof(DeckControl), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Reentrancy guard for Section_PropertyChanged. While set, any Content notification raised
        /// as the handler clears other sections' labware is not handled again. The finally block
        /// always resets it.
        /// </summary>
        private bool _preventMultipleSectionRedraw = false;

        #endregion Attributes
        #region Events

        /// <summary>
        /// Raised after every zoom toggle through a short one-shot timer, on the dispatcher thread.
        /// </summary>
        public event EventHandler<ZoomChangedEventArgs> ZoomChanged;

        #endregion Events

        #region Properties

        public Deck Deck 
        { 
            get { return GetValue(DeckProperty) as Deck; } 
            set { SetValue(DeckProperty, value); } 
        }

        public DeckControlType DeckControlType
        {
            get { return (DeckControlType)GetValue(DeckControlTypeProperty); }
            set { SetValue(DeckControlTypeProperty, value); }
        }

        public Library.Labware.Deck.Section SelectedSection
        { 
            get { return GetValue(SelectedSectionProperty) as Section; } 
            set { SetValue(SelectedSectionProperty, value); } 
        }
        
        public bool CanEditSection 
        {
            get { return (bool)GetValue(CanEditSectionProperty); } 
            set { SetValue(CanEditSectionProperty, value); } 
        }
        
        public bool CanSelectSection 
        {
            get { return (bool)GetValue(CanSelectSectionProperty); } 
            set { SetValue(CanSelectSectionProperty, value); } 
        }
        
        public Visibility GroupAreaVisibility 
        {
            get { return (Visibility)GetValue(GroupAreaVisibilityProperty); } 
            set { SetValue(GroupAreaVisibilityProperty, value); } 
        }

        public bool IsZooming
        {
            get { return (bool)GetValue(IsZoomingProperty); }
            set { SetValue(IsZoomingProperty, value); }
        }

        public bool MultiSectionSelection
        {
            get { return (bool)GetValue(MultiSectionSelectionProperty); }
            set { SetValue(MultiSectionSelectionProperty, value); }
        }
        
        public bool ShowEmptySections 
        {
            get { return (bool)GetValue(ShowEmptySectionsProperty); } 
            set { SetValue(ShowEmptySectionsProperty, value); } 
        }
        
        public bool ShowName 
        {
            get { return (bool)GetValue(ShowNameProperty); } 
            set { SetValue(ShowNameProperty, value); } 
        }

        public bool ShowPreviewMode 
        {
            get { return (bool)GetValue(ShowPreviewModeProperty); } 
            set { SetValue(ShowPreviewModeProperty, value); } 
        }

        public Brush PreviewModeSelectionBrush 
        {
            get { return (Brush)GetValue(PreviewModeSelectionBrushProperty); } 
            set { SetValue(PreviewModeSelectionBrushProperty, value); } 
        }

        public SelectionMode? WellSelectionMode
        {
            get { return (SelectionMode?)GetValue(WellSelectionModeProperty); }
            set { SetValue(WellSelectionModeProperty, value); }
        }

        public Visibility ZoomButtonVisibility
        {
            get { return (Visibility)GetValue(ZoomButtonVisibilityProperty); }
            set { SetValue(ZoomButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// These four commands stay null until OnApplyTemplate runs. SectionControl_SelectSection
        /// checks EditContentCommand for null before using it.
        /// </summary>
        public ICommand DeleteContentCommand { get; private set; }

        public ICommand EditContentCommand { get; private set; }

        public ICommand SwitchSectionCommand { get; private set; }

        public ICommand ZoomContentCommand { get; private set; }

        /// <summary>
        /// Looked up again on every access and null before the template is applied, which is why
        /// most callers test it.
        /// </summary>
        private Canvas DeckControl_Footprint => (Canvas)GetTemplateChild("DeckControl_Footprint");

        private Canvas DeckControl_GroupContainer => (Canvas)GetTemplateChild("DeckControl_GroupContainer");

        /// <summary>
        /// 0 in Print mode and 2 in every other mode.
        /// </summary>
        public int FootprintStrokeThickness
        {
            get
            {
                if (DeckControlType == DeckControlType.Print)
                {
                    return 0;
                }

                return 2;
            }
        }

        /// <summary>
        /// Both factors start at 1, are recalculated by CalcScaleFactor, and are copied into every
        /// SectionGroup that CreateSectionGroups builds.
        /// </summary>
        private double _printScaleFactor = 1;

        private double _scaleFactor = 1;

        /// <summary>
        /// Position among the footprint's section controls from which the zoomed control was taken,
        /// so zooming out puts it back at the same child index.
        /// </summary>
        private int ZoomedSectionNumber { get; set; }

        /// <summary>
        /// Set only while zoomed. At that time the control sits in the zoom presenter instead of
        /// the footprint, so GetSectionControl returns it as a fallback.
        /// </summary>
        private DeckSectionControl ZoomedSectionControl { get; set; }

        #endregion Properties

        #region Methods

        public DeckControl()
        {
            // Points WPF at the theme style keyed by this type, which supplies the template with
            // the named parts.
            DefaultStyleKey = typeof(DeckControl);
        }

        /// <summary>
        /// Builds the commands, creates the section controls and then the groups, restores the
        /// highlight for SelectedSection and hooks Loaded. Each run replaces the command instances.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Editing a group is allowed only in Material mode while the group area is Visible.
            // Section clicks reuse this same check.
            EditContentCommand = new RelayCommand(SetSectionGroupContent,
                                      obj =>
                                          DeckControlType == DeckControlType.Material &&
                                          GroupAreaVisibility == Visibility.Visible);

            SwitchSectionCommand = new RelayCommand(SwitchContentSection, CanSwitchContentSection);

            DeleteContentCommand = new RelayCommand(DeleteContent, CanDeleteContent);

            ZoomContentCommand = new RelayCommand(ZoomContent);

            // Sections come first, then groups. Rebuilding the groups does not depend on the
            // controls.
            CreateSections();
            CreateSectionGroups();

            // Restores the highlight that OnSelectedSectionChanged could not set earlier, when the
            // footprint did not exist yet.
            if (SelectedSection != null && CanSelectSection)
            {
                DeckControl_Footprint.Children.OfType<DeckSectionControl>().ForEach(i => i.IsSelected = false);
                DeckSectionControl selectedControl = DeckControl_Footprint.Children.OfType<DeckSectionControl>().FirstOrDefault(i => i.Section == SelectedSection);
                if (selectedControl != null)
                {
                    selectedControl.IsSelected = true;
                }
            }

            // DeckControl_Loaded repeats the section build if it found no controls earlier, and
            // attaches the Viewbox size handling.
            Loaded += DeckControl_Loaded;
        }

        /// <summary>
        /// Runs the same work as the routed Loaded event, with null arguments, and then lets every
        /// current section control run its own load handler.
        /// </summary>
        void IExtendedLifecycle.Loaded()
        {
            DeckControl_Loaded(this, null);

            // ToList takes a snapshot, so the handlers can change the canvas children without
            // affecting the loop.
            DeckControl_Footprint.Children.OfType<DeckSectionControl>().ToList().ForEach(s => s.DeckSectionControl_Loaded(this, null));
        }

        void IExtendedLifecycle.Unloaded()
        {
        }

        /// <summary>
        /// Runs only for a non-null new deck. It hooks the deck's property and collection changes,
        /// disposes the existing section controls, subscribes to section changes in non-editing
        /// modes, then rebuilds controls and groups.
        /// </summary>
        private static void DeckChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is DeckControl deckControl
                && args.NewValue != null)
            {
                if (args.NewValue is Deck deck)
                {
                    deck.PropertyChanged += deckControl.DeckControl_PropertyChanged;
                    deck.Sections.CollectionChanged += deckControl.DeckSections_CollectionChanged;

                    // The footprint is null before the template is applied. The controls are then
                    // created later by OnApplyTemplate.
                    if (deckControl.DeckControl_Footprint != null)
                    {
                        foreach (DeckSectionControl sControl in deckControl.DeckControl_Footprint.Children.OfType<DeckSectionControl>().ToList())
                        {
                            sControl.Dispose();
                        }
                    }

                    // Only non-editing types listen here. The -= before += keeps one subscription
                    // per section when the same deck is assigned again.
                    if (deckControl.DeckControlType != DeckControlType.Material
                        && deckControl.DeckControlType != DeckControlType.Library)
                    {
                        foreach (Section section in deckControl.Deck.Sections)
                        {
                            section.PropertyChanged -= deckControl.Section_PropertyChanged;
                            section.PropertyChanged += deckControl.Section_PropertyChanged;
                        }
                    }

                    deckControl.CreateSections();
                    deckControl.CreateSectionGroups();
                }
            }
        }

        /// <summary>
        /// Clears all highlights on the canvas, if it exists, and always drops the selected section
        /// whenever selection is turned on or off.
        /// </summary>
        private static void OnCanSelectSectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DeckControl deckControl = d as DeckControl;
            Canvas footPrintControl = deckControl.DeckControl_Footprint;
            if (footPrintControl != null)
            {
                footPrintControl.Children.OfType<DeckSectionControl>().ForEach(i => i.IsSelected = false);
            }
            deckControl.SelectedSection = null;
        }

        /// <summary>
        /// Recomputes the scale only if the template has a Viewbox, because CalcScaleFactor reads
        /// its width.
        /// </summary>
        private static void OnGroupVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DeckControl deckControl)
            {
                if (deckControl.GetTemplateChild("DeckControl_ViewBox") is Viewbox viewBox)
                {
                    deckControl.CalcScaleFactor(viewBox);
                }
            }
        }

        /// <summary>
        /// A null new value is ignored, and so is a section without a control. In both cases the
        /// old highlight remains.
        /// </summary>
        private static void OnSelectedSectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DeckControl deckControl && e.NewValue != null)
            {
                if (e.NewValue is Section section && 
                    deckControl.DeckControl_Footprint != null && 
                    deckControl.CanSelectSection)
                {
                    deckControl.DeckControl_Footprint.Children.OfType<DeckSectionControl>().ForEach(i => i.IsSelected = false);
                    DeckSectionControl selectedControl = deckControl.DeckControl_Footprint.Children.OfType<DeckSectionControl>().FirstOrDefault(i => i.Section == section);
                    
                    if (selectedControl != null)
                    {
                        selectedControl.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Marks a mouse-down as handled when the hit element has no DeckSectionControl ancestor,
        /// which stops it from bubbling further. Clicks inside a section control continue normally.
        /// A hit element that is not a DependencyObject is left unhandled.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            if (e.OriginalSource != null)
            {
                DependencyObject hitObject = e.OriginalSource as DependencyObject;
                // FindParent walks up from the element that was actually hit, so clicks on any
                // child of a section control count as inside it.
                if (hitObject != null && hitObject.FindParent<DeckSectionControl>() == null)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Does nothing without a deck. Otherwise it fills an empty footprint, hooks Viewbox
        /// resizing, subscribes to section changes in non-editing modes and reapplies the
        /// SelectedSection highlight.
        /// </summary>
        private void DeckControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Deck == null)
            {
                return;
            }

            // The rebuild happens only when the canvas has no section controls and at least one
            // would be shown. For example, with ShowEmptySections false and every section empty,
            // the count is 0 and nothing is built.
            if (DeckControl_Footprint != null && DeckControl_Footprint.Children.OfType<DeckSectionControl>().Count() == 0 && Deck.Sections.Count(i => i.Content != null || ShowEmptySections) > 0)
            {
                CreateSections();
                CreateSectionGroups();
            }

            if (GetTemplateChild("DeckControl_ViewBox") is Viewbox viewBox)
            {
                // Removing before adding keeps a single SizeChanged handler across repeated loads.
                viewBox.SizeChanged -= DeckControl_ViewBox_SizeChanged;
                viewBox.SizeChanged += DeckControl_ViewBox_SizeChanged;
                CalcScaleFactor(viewBox);
            }

            // Same subscription as in DeckChanged, covering a deck that was set before the
            // template existed.
            if (DeckControlType != DeckControlType.Material
                && DeckControlType != DeckControlType.Library)
            {
                foreach (Section section in Deck.Sections)
                {
                    section.PropertyChanged -= Section_PropertyChanged;
                    section.PropertyChanged += Section_PropertyChanged;
                }
            }

            if (SelectedSection != null && CanSelectSection)
            {
                DeckControl_Footprint.Children.OfType<DeckSectionControl>().ForEach(i => i.IsSelected = false);
                DeckSectionControl selectedControl = DeckControl_Footprint.Children.OfType<DeckSectionControl>().FirstOrDefault(i => i.Section == SelectedSection);

                if (selectedControl != null)
                {
                    selectedControl.IsSelected = true;
                }
            }
        }

        #region Trigger

        /// <summary>
        /// recreate forces CreateSectionGroups to discard the existing groups, so groups follow
        /// added or removed sections.
        /// </summary>
        private void DeckSections_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            CreateSections();
            CreateSectionGroups(true);
        }

        /// <summary>
        /// Covers the deck replacing its whole Sections property, which the collection handler
        /// attached to the old collection cannot see.
        /// </summary>
        private void DeckControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Sections")
            {
                CreateSections();
                CreateSectionGroups(true);
            }
        }

        private void DeckControl_ViewBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalcScaleFactor(sender as Viewbox);
        }

        /// <summary>
        /// Marks the routed event handled so the selection is not processed again by elements
        /// higher up.
        /// </summary>
        private void SectionControl_SectionSelected(object sender, RoutedEventArgs e)
        {
            SectionControl_SelectSection(sender);
            e.Handled = true;
        }

        /// <summary>
        /// With CanSelectSection set, only Library mode highlights the clicked control and
        /// publishes its section. Without it, a click edits the section's group when
        /// EditContentCommand allows that. A section that is in no group passes null, and
        /// SetSectionGroupContent ignores null.
        /// </summary>
        private void SectionControl_SelectSection(object sender)
        {
            if (sender is DeckSectionControl sectionControl)
            {
                if (CanSelectSection)
                {
                    if (DeckControlType == DeckControlType.Library)
                    {
                        DeckControl_Footprint.Children.OfType<DeckSectionControl>().ForEach(i => i.IsSelected = false);
                        sectionControl.IsSelected = true;
                        SelectedSection = sectionControl.Section;
                    }
                }
                else if (EditContentCommand != null && EditContentCommand.CanExecute(null))
                {
                    // Finds the group whose Sections list holds this exact section.
                    SectionGroup sectionGroup = Deck.SectionGroups.FirstOrDefault(i => i.Sections.Contains(sectionControl.Section));
                    SetSectionGroupContent(sectionGroup);
                }
            }
        }

        /// <summary>
        /// CurrentStatus changes are ignored entirely. Content changes that arrive outside the
        /// guard rebuild controls in non-editing modes. In Material and Library modes they resolve
        /// overlaps with other filled sections. In Library mode the groups are then recreated after
        /// any other property change.
        /// </summary>
        private void Section_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentStatus")
            {
                return;
            }
            if (_preventMultipleSectionRedraw == false && e.PropertyName == "Content")
            {
                try
                {
                    // Non-editing modes only add and remove controls for filled and empty
                    // sections, with no overlap check.
                    if (DeckControlType != DeckControlType.Library && DeckControlType != DeckControlType.Material)
                    {
                        CreateSections();
                    }
                    else
                    {
                        // The guard is set before any other section's labware is cleared. The
                        // dialog answer starts true and is replaced by the dialog's Closed handler
                        // with whether OK was pressed.
                        _preventMultipleSectionRedraw = true;
                        bool dialogResult = true;

                        Section section = (Section)sender;
                        HashSet<Section> redrawSections = new HashSet<Section>() { section };

                        // Only newly placed content can overlap. An emptied section just gets
                        // redrawn.
                        if (section.Content != null)
                        {
                            // The footprint rectangle uses Location_X and Location_Y as the
                            // corner, Length as the rectangle width and Width as its height.
                            Rect currentSection = new Rect(new Point(section.Location_X, section.Location_Y),
                                                           new Size(section.Length, section.Width));

                            // This is a deferred query. It is evaluated again each time Any,
                            // ForEach or Select enumerates it, and it compares only controls of
                            // other filled sections.
                            var overlappingSections = DeckControl_Footprint.Children
                                .OfType<DeckSectionControl>()
                                .Where(c =>
                                {
                                    if (c.Section != null && c.Section != section && c.Section.Content != null)
                                    {
                                        Rect compareSection = new Rect(new Point(c.Section.Location_X, c.Section.Location_Y),
                                                                       new Size(c.Section.Length, c.Section.Width));
                                        // Rect.Intersect returns Rect.Empty only when the
                                        // rectangles are apart. Sections that merely share an edge
                                        // give a zero-size rectangle and do not count as
                                        // overlapping, e.g. one at X 0 with Length 100 and another
                                        // at X 100.
                                        Rect overlap = Rect.Intersect(currentSection, compareSection);
                                        return overlap.Width > 0 && overlap.Height > 0;
                                    }

                                    return false;
                                });

                            // When overlaps exist, the user chooses whether to clear the other
                            // sections or to withdraw the content just placed.
                            if (overlappingSections.Any())
                            {
                                var dialog = new DialogParameters()
                                {
                                    Content = ControlExtensions.GetLocalizedString("Workspace_Deck_OverlappingSectionsDetected").Replace("$newline$", Environment.NewLine),
                                    Header = ControlExtensions.GetLocalizedString("Common_Warning"),
                                    CancelButtonContent = ControlExtensions.GetLocalizedString("Common_No"),
                                    OkButtonContent = ControlExtensions.GetLocalizedString("Common_Ok"),
                                    DialogStartupLocation = WindowStartupLocation.CenterOwner
                                };

                                dialog.Closed += (dialogSender, dialogArgs) => { dialogResult = dialogArgs.DialogResult == true; };
                                RadWindow.Confirm(dialog);

                                // OK keeps the new content. Each overlapping section's labware is
                                // disposed and cleared, the section joins the redraw set, and its
                                // group is told that IsActive and IsSelected changed.
                                if (dialogResult)
                                {
                                    overlappingSections.ForEach(s =>
                                    {
                                        SectionGroup sectionGroup = Deck.SectionGroups.FirstOrDefault(g => g.Sections.Contains(s.Section));

                                        s.Section.LabwareContent.DisposeIfNotNull();
                                        s.Section.LabwareContent = null;
                                        redrawSections.Add(s.Section);
                                        sectionGroup.InvokePropertyChanged("IsActive");
                                        sectionGroup.InvokePropertyChanged("IsSelected");
                                    });
                                }
                                else
                                {
                                    // Declining keeps the other sections and removes the new
                                    // labware from this section instead. The overlapping sections
                                    // are still redrawn so their stacking order is refreshed.
                                    redrawSections.AddRange(overlappingSections.Select(s => s.Section));

                                    section.LabwareContent.DisposeIfNotNull();
                                    section.LabwareContent = null;
                                }
                            }
                        }

                        // ReCreate Section (Blocks Event Handling)
                        CreateSections(redrawSections.ToArray());

                        // Get correct SectionGroup and update Content
                        SectionGroup updatedGroup = Deck.SectionGroups.FirstOrDefault(g => g.Sections.Contains(section));
                        // The changed section's group, if it has one, refreshes its active state
                        // and content names.
                        if (updatedGroup != null)
                        {
                            updatedGroup.InvokePropertyChanged("IsActive");
                            updatedGroup.InvokePropertyChanged("ContentName");
                            updatedGroup.InvokePropertyChanged("ExtendedContentName");
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Failures are only logged. The finally block still clears the guard, so later
                    // Content changes are handled again.
                    Logger.Exception(exception);
                }
                finally
                {
                    _preventMultipleSectionRedraw = false;
                }
            }

            // Library mode regenerates the groups after every change other than CurrentStatus,
            // including changes made by the block above.
            if (DeckControlType == DeckControlType.Library)
            {
                CreateSectionGroups(true);
            }
        }
        
        #endregion Trigger

        #region Logic

        /// <summary>
        /// Scale equals the Viewbox's actual width divided by the footprint canvas's actual width.
        /// For example, a 600 wide Viewbox over a 1200 wide canvas gives 0.5. A zero canvas width
        /// gives Infinity, or NaN if both widths are zero, and throws no exception.
        /// </summary>
        private void CalcScaleFactor(Viewbox viewBox)
        {
            if (Deck != null)
            {
                // Non-print modes also require the control itself to be Visible. Print mode
                // ignores the control's visibility. With the group area hidden, both factors keep
                // their last values.
                if (GroupAreaVisibility == Visibility.Visible && DeckControlType != DeckControlType.Print && Visibility == Visibility.Visible)
                {
                    double parentWidth = viewBox.ActualWidth;
                    double canvasWidth = DeckControl_Footprint.ActualWidth;
                    // The result is stored both on each group and through SetScaleFactor, which
                    // also receives the mode.
                    _scaleFactor = parentWidth / canvasWidth;

                    Deck.SectionGroups.ForEach(sg =>
                    {
                        sg.ScaleFactor = _scaleFactor;
                        sg.SetScaleFactor(DeckControlType, _scaleFactor);
                    });
                }
                else if (GroupAreaVisibility == Visibility.Visible && DeckControlType == DeckControlType.Print)
                {
                    // Print mode keeps a separate factor, so printing does not disturb the
                    // on-screen scale.
                    double parentWidth = viewBox.ActualWidth;
                    double canvasWidth = DeckControl_Footprint.ActualWidth;
                    _printScaleFactor = parentWidth / canvasWidth;

                    Deck.SectionGroups.ForEach(sg =>
                    {
                        sg.PrintScaleFactor = _printScaleFactor;
                        sg.SetScaleFactor(DeckControlType, _printScaleFactor);
                    });
                }
            }
        }

        /// <summary>
        /// True only for a group where some section holds content and some possible placement's
        /// section holds content in that placement's orientation.
        /// </summary>
        private bool CanDeleteContent(object obj)
        {
            if (obj is SectionGroup section)
            {
                return
                (
                    section.Sections?.Any(s => s.Content != null) == true
                    && section.PossibleSections?.Any(s => s.Item1.Content != null && s.Item1.ContentOrientation == s.Item2) == true
                );
            }

            return false;
        }

        /// <summary>
        /// Switching needs more than one placement. A null PossibleSections makes the comparison
        /// false.
        /// </summary>
        private bool CanSwitchContentSection(object obj)
        {
            if (obj is SectionGroup section)
            {
                return section.PossibleSections?.Count > 1;
            }

            return false;
        }

        /// <summary>
        /// Clears a group's labware. When steps exist, it first confirms through CheckContentChange
        /// with no new item and no target. GetRequiredChangeActions treats that case as a deletion,
        /// so the user is asked whether the steps should be deleted.
        /// </summary>
        private void DeleteContent(object obj)
        {
            if (obj is SectionGroup section)
            {
                // Check If Content Is Referenced By Step (Different ViewModel Directly Interacts With AssistConfig Model)
                if (Globals.Instance.CurrentConfig?.Steps?.IsNullOrEmpty() == false)
                {
                    // Finds the placement that currently holds content in its own orientation. If
                    // none matches, the result is -1 and nothing is deleted.
                    int currentIndex = section.PossibleSections.FindIndex(s => s.Item1.Content != null && s.Item1.ContentOrientation == s.Item2);

                    if (currentIndex < 0 || currentIndex >= section.PossibleSections.Count)
                    {
                        return;
                    }
                    
                    var currentSelected = section.PossibleSections[currentIndex];

                    // Steps refer to sections by their index in the current config's deck, so that
                    // list is searched here rather than this control's Deck.
                    var currentToDelete = Globals.Instance.CurrentConfig.Deck.Sections.IndexOf(currentSelected.Item1);

                    if (CheckContentChange(currentToDelete, null, currentSelected, null) == false)
                    {
                        return;
                    }
                }

                // Every section of the group is disposed and emptied. Then the possible placements
                // are cleared, the config is flagged as changed, and bindings are refreshed.
                section.Sections?.ForEach(s =>
                {
                    s.LabwareContent.DisposeIfNotNull();
                    s.LabwareContent = null;
                });

                section.PossibleSections.Clear();
                Globals.Instance.CurrentConfig?.SetDeckContentChanged();
                section.InvokePropertyChanged("IsActive");
                section.InvokePropertyChanged("ContentName");
                section.InvokePropertyChanged("ExtendedContentName");
            }
        }

        /// <summary>
        /// Without a redraw list, the first call creates the controls and later calls add or remove
        /// them to match the sections. With a list, only Z order is adjusted, and no control is
        /// created or removed. Finally every control's section is resubscribed exactly once.
        /// </summary>
        private void CreateSections(Section[] sectionsToRedraw = null)
        {
            if (Deck != null && DeckControl_Footprint != null)
            {
                // Prevent removal of selected sections by blocking All PropertyChanged-Updates
                if (sectionsToRedraw == null || sectionsToRedraw.Length == 0)
                {
                    List<DeckSectionControl> existingSections = DeckControl_Footprint.Children.OfType<DeckSectionControl>().ToList();
                    
                    // First build. Sections are ordered with empty ones first, because false sorts
                    // before true. For example, empty A, filled B and empty C are added as A, C,
                    // B, so filled controls come later among equal Z indexes.
                    if (existingSections.Count == 0)
                    {
                        foreach (Section section in Deck.Sections.OrderBy(s => s.Content != null))
                        {
                            if (section.Content != null || ShowEmptySections)
                            {
                                var dsControl = new DeckSectionControl()
                                {
                                    Section = section,
                                    AllowDrop = AllowDrop
                                };

                                dsControl.SectionSelected += SectionControl_SectionSelected;
                                DeckControl_Footprint.Children.Add(dsControl);
                                Panel.SetZIndex(dsControl, 10);
                            }
                        }
                    }
                    else
                    {
                        // Non-editing modes compare against a snapshot. Controls whose section
                        // became empty are disposed, and controls are added for filled sections
                        // that have none. Only the first build copies AllowDrop.
                        if (DeckControlType != DeckControlType.Material && DeckControlType != DeckControlType.Library)
                        {
                            // Both queries are deferred over the snapshot list existingSections,
                            // so they see the controls that were present on entry.
                            IEnumerable<DeckSectionControl> toRemove = existingSections.Where(c => c.Section.Content == null);
                            IEnumerable<Section> sectionsToCreate = Deck.Sections.Where(s => s.Content != null && !existingSections.Any(c => c.Section != null && c.Section.Equals(s)));

                            if (toRemove.Any() || sectionsToCreate.Any())
                            {
                                foreach (DeckSectionControl removeControl in toRemove)
                                {
                                    removeControl.Dispose();
                                }

                                foreach (Section section in sectionsToCreate)
                                {
                                    var dsControl = new DeckSectionControl()
                                    {
                                        Section = section
                                    };

                                    dsControl.SectionSelected += SectionControl_SectionSelected;
                                    DeckControl_Footprint.Children.Add(dsControl);
                                    Panel.SetZIndex(dsControl, 10);
                                }
                            }
                        }
                        else if (existingSections.Count < Deck.Sections.Count(i => i.Content != null || ShowEmptySections))
                        {
                            // Single-selection and section-monitor modes handle one section per
                            // call: a shortfall adds a control for the last deck section, and a
                            // surplus disposes the control of the deleted section, else the last
                            // control.
                            var section = new DeckSectionControl()
                            {
                                Section = Deck.Sections.Last()
                            };

                            section.SectionSelected += SectionControl_SectionSelected;
                            DeckControl_Footprint.Children.Add(section);
                            Panel.SetZIndex(section, 10);
                        }
                        else if (existingSections.Count > Deck.Sections.Count(i => i.Content != null || ShowEmptySections))
                        {
                            // Prefers the control whose section is no longer in the deck, compared
                            // by reference, and falls back to the last control.
                            DeckSectionControl section = existingSections.FirstOrDefault(c => !Deck.Sections.Any(s => ReferenceEquals(s, c.Section))) ?? existingSections.Last();
                            section.SectionSelected -= SectionControl_SectionSelected;
                            section.Dispose();
                        }
                    }
                }
                else
                {
                    // Selects the controls of the listed sections, with empty-section controls
                    // first, and resets them to Z index 10.
                    List<FrameworkElement> sectionSorted = new List<FrameworkElement>(DeckControl_Footprint.Children
                        .OfType<DeckSectionControl>()
                        .Where(ctrl => sectionsToRedraw.Any(s => ctrl.Section == s))
                        .OrderBy(s => s.Section.Content != null)
                        .ToList());

                    sectionSorted.OfType<DeckSectionControl>().ForEach(ctrl => Panel.SetZIndex(ctrl, 10));
                    sectionSorted.OfType<Border>().ForEach(ctrl => Panel.SetZIndex(ctrl, 1));
                    // Every filled-section control on the canvas is then raised to 50, so filled
                    // sections draw above the empty ones.
                    DeckControl_Footprint.Children.OfType<DeckSectionControl>().Where(s => s.Section != null && s.Section.Content != null).ForEach(ctrl => Panel.SetZIndex(ctrl, 50));
                }

                // The -= before += leaves each section with one handler, whether the control is
                // new or already existed.
                foreach (DeckSectionControl control in DeckControl_Footprint.Children.OfType<DeckSectionControl>())
                {
                    control.Section.PropertyChanged -= Section_PropertyChanged;
                    control.Section.PropertyChanged += Section_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Builds one group per distinct section name, in name order, spanning from the leftmost X
        /// to the rightmost X plus Length. If any differently named section starts strictly inside
        /// a span, all groups are discarded. Every name then gets an equal slot of the deck length.
        /// </summary>
        private void CreateSectionGroups(bool recreate = false)
        {
            if (Deck != null)
            {
                // The non-short-circuit | evaluates both sides. Groups are built either when none
                // exist outside preview mode, or when recreate is passed.
                if ((Deck.SectionGroups.IsNullOrEmpty() && !ShowPreviewMode) | recreate)
                {
                    Deck.SectionGroups.Clear();
                    bool multipleGroupContentFound = false;

                    // Create Logical Groups
                    foreach (var sectionGroup in Deck.Sections.OrderBy(i => i.Name).GroupBy(i => i.Name))
                    {
                        // Example: sections named A at X 0 with Length 150 and at X 150 with
                        // Length 150 give the span 0 to 300 and WidthReal 300.
                        int leftX = sectionGroup.Min(s => s.Location_X);
                        int rightX = sectionGroup.Max(s => s.Location_X + s.Length);

                        // The comparison is strict. With the span 0 to 300, a section named B at X
                        // 200 triggers the fallback, but one at X 300 or X 0 does not.
                        if (Deck.Sections.Where(s => s.Name != sectionGroup.Key).Any(s => s.Location_X > leftX && s.Location_X < rightX))
                        {
                            multipleGroupContentFound = true;
                            break;
                        }

                        SectionGroup newGroup = new SectionGroup
                        {
                            Name = sectionGroup.Key,
                            Sections = new List<Section>(sectionGroup),
                            PosXReal = leftX,
                            WidthReal = rightX - leftX,
                            PrintScaleFactor = _printScaleFactor,
                            ScaleFactor = _scaleFactor
                        };

                        // Placements are calculated from the first filled section's content and
                        // the current pipette. Empty groups keep PossibleSections unset.
                        if (sectionGroup.Any(i => i.Content != null))
                        {
                            newGroup.PossibleSections = newGroup.CalculatePossibleSections(sectionGroup.FirstOrDefault(i => i.Content != null).Content, Globals.Instance?.CurrentConfig?.Pipette);
                        }

                        Deck.SectionGroups.Add(newGroup);
                    }

                    // Check whether multiple groups specify content
                    if (multipleGroupContentFound)
                    {
                        
                        // Groups added before the break are cleared here too, so the fallback
                        // layout applies to every name.
                        Deck.SectionGroups.Clear();
                        // Integer division drops the remainder. With a deck Length of 1000 and 3
                        // names, each group is 333 wide, at 0, 333 and 666. At least one name
                        // exists here, because this branch is reached only from inside the loop.
                        int minWidth = Deck.Length / Deck.Sections.Select(s => s.Name).Distinct().Count();
                        int counter = 0;

                        foreach (var sectionGroup in Deck.Sections.OrderBy(s => s.Name).GroupBy(s => s.Name))
                        {
                            SectionGroup newGroup = new SectionGroup
                            {
                                Name = sectionGroup.Key,
                                Sections = new List<Section>(sectionGroup),
                                PosXReal = counter * minWidth,
                                WidthReal = minWidth,
                                PrintScaleFactor = _printScaleFactor,
                                ScaleFactor = _scaleFactor
                            };

                            if (sectionGroup.Any(s => s.Content != null))
                            {
                                newGroup.PossibleSections = newGroup.CalculatePossibleSections(sectionGroup.FirstOrDefault(s => s.Content != null).Content, Globals.Instance.CurrentConfig?.Pipette);
                            }

                            Deck.SectionGroups.Add(newGroup);

                            counter++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if selected well contain any content and asks if they will be removed if the Sections changes
        /// </summary>
        /// <param name="selectedSection"></param>
        /// <returns>True: Ok to Change; False: Do not change</returns>
        public bool? CheckSectionChange(DeckContentControl_Top_Base selectedSection, WellSelection currentSelection)
        {
            // Returns null when several sections may be selected, or when no other section holds
            // relevant wells. It returns true after those wells are cleared and false when the
            // user declines.
            if (!MultiSectionSelection)
            {
                bool ask = true;
                bool changeRequested = false;

                // Walks the filled sections and skips the one whose control shows selectedSection.
                // It stops at the first other section that needs a change.
                foreach (Section section in Deck.Sections.Where(i => i.Content != null))
                {
                    var contentItem = GetSectionControl(section)?.ContentItem;
                    // Sections with no control, or whose control has no content item, are skipped.
                    if ((contentItem != null) && (!contentItem.Equals(selectedSection)))
                    {
                        // Manual filling reacts to highlighted wells. Other modes react to wells
                        // that carry the same selection kind as currentSelection.
                        if (WellSelectionMode == SelectionMode.ManualFilling)
                        {
                            if (section.SectionContent.SelectedWells.Any(w => w.IsHighlighted))
                            {
                                changeRequested = true;
                                break;
                            }
                        }
                        else if (section.SectionContent.SelectedWells.Any(w => w.Selection == currentSelection))
                        {
                            changeRequested = true;
                            break;
                        }
                    }
                }

                // Manual filling proceeds without asking. Other modes show a Yes/No warning, and
                // only Yes proceeds.
                if (changeRequested)
                {
                    if (WellSelectionMode == SelectionMode.ManualFilling)
                    {
                        ask = true;
                    }
                    else
                    {
                        RadConfirmExtended confirm = new RadConfirmExtended("Common_Warning", 
                                                                            "Methods_SourceTarget_SelectedSectionChangeWarning", 
                                                                            DialogButtons.Yes | DialogButtons.No,
                                                                            true);
                        confirm.ShowDialogExtended();
                        ask = confirm.DialogResult == true;
                    }
                }
                else
                {
                    return null;
                }

                // The clearing pass covers every filled section, including the one being selected,
                // and touches only wells whose Selection equals currentSelection.
                if ((changeRequested ==true)  && ask)
                {
                    foreach (Section section in Deck.Sections.Where(i => i.Content != null))
                    {
                        // ToList copies the matches, so removing wells from SelectedWells inside
                        // the loop is allowed.
                        foreach (WellGroup wg in section.SectionContent.SelectedWells
                                                        .Where(s => s.Selection == currentSelection)
                                                        .ToList())
                        {
                            if (WellSelectionMode == SelectionMode.ManualFilling)
                            {
                                wg.IsHighlighted = false;
                                if (wg.IsSelected == false)
                                {
                                    section.SectionContent.SelectedWells.Remove(wg);
                                }
                            }
                            else
                            {
                                wg.IsSelected = false;
                                wg.Selection = WellSelection.None;
                                section.SectionContent.SelectedWells.Remove(wg);
                            }
                        }
                    }

                    return true;
                }

                // Reached only when a change was found and the user declined it.
                return false;
            }

            return null;
        }

        /// <summary>
        /// Returns true when nothing needs asking, or when the user accepts the change. Accepting
        /// either clears all steps and the methods control cache, or applies the listed step
        /// modifications. Declining returns false, and the caller then leaves the content as it
        /// was.
        /// </summary>
        private bool CheckContentChange(int currentSectionIndex, IDeckContent selectedItem, Pair<Section, Orientation> currentSelected, Pair<Section, Orientation> selectedItemSection)
        {
            // Only a section that steps still use triggers the check. An unused section passes
            // straight through to return true.
            bool stepsDeleted = CheckIfSectionUsed(currentSectionIndex);
            bool askContentChange = false;
            List<ContentChangeAction> changeActions = new List<ContentChangeAction>();

            if (stepsDeleted)
            {
                (askContentChange, changeActions) = GetRequiredChangeActions(selectedItem, currentSelected, selectedItemSection);
            }

            // The message lists either the step deletion or each distinct change action, never
            // both.
            if (askContentChange || changeActions.Any())
            {
                var action = new StringBuilder();
                action.AppendLine(ControlExtensions.GetLocalizedString("Material_Change_Labware"));
                action.AppendLine(string.Empty);
                action.AppendLine(ControlExtensions.GetLocalizedString("Material_Change_AdditionalAutomaticChanges"));
                if (askContentChange)
                {
                    action.AppendFormat("- {0}{1}",
                                        ControlExtensions.GetLocalizedString("Material_Change_StepsDeleted"),
                                        Environment.NewLine);
                }
                else
                {
                    // Duplicates are removed and the list is sorted in enum order. Each action
                    // reads the text stored under Material_Change_ followed by the action name,
                    // for example Material_Change_Heights.
                    changeActions = changeActions.Distinct().OrderBy(a => a).ToList();
                    foreach (var a in changeActions)
                    {
                        action.AppendFormat("- {0}{1}",
                                            ControlExtensions.GetLocalizedString(string.Format("Material_Change_{0}", a)),
                                            Environment.NewLine);
                    }
                }

                // On a negative answer, execution falls through to return false.
                if (Globals.Instance.AskMaterialChange(action.ToString()))
                {
                    if (askContentChange)
                    {
                        Globals.Instance.CurrentConfig.ClearSteps();
                        MethodsTabContentConverter.ClearControlCache();
                    }
                    else if (changeActions.Any())
                    {
                        ContentChangeHelper.ModifySteps(changeActions, Globals.Instance.CurrentConfig, Globals.Instance.CurrentConfig.Pipette, currentSelected.Item1, selectedItem);
                    }

                    return true;
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A step group uses the section only when its selection points at this index and names at
        /// least one well. A missing selection becomes an empty element, which names no wells and
        /// so returns false.
        /// </summary>
        private bool CheckIfSectionUsed(int index, Step step, StepAttributeGroupTypes groupType)
        {
            StepAttributeGroup group = step.GetValueGroup(groupType);

            if (group != null)
            {
                // DeckSection holds the section index within the deck, and Wells lists the
                // selected well coordinate pairs.
                Complex.SelectionElement sourceElement = group.GetValue<Complex.SelectionElement>(StepAttributeValueTypes.Selection) ?? new Complex.SelectionElement();

                int sourceIndex = sourceElement.DeckSection;
                List<Pair<int, int>> wells = sourceElement.Wells;

                if (sourceIndex == index && !wells.IsNullOrEmpty())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Delay and Message steps never count. Manual filling steps are checked through their
        /// manual volume wells. Dilute adds its waste wells, and all types check source and
        /// target.
        /// </summary>
        private bool CheckIfSectionUsed(int currentSectionIndex)
        {
            // Returns at the first step found that uses the section.
            foreach (Step step in Globals.Instance.CurrentConfig.Steps)
            {
                if (step.Type != StepTypes.Delay && step.Type != StepTypes.Message)
                {
                    if (step.Type == StepTypes.ManualFilling || step.Type == StepTypes.ManualFilling_First)
                    {
                        var group = step.GetValueGroup(StepAttributeGroupTypes.ManualVolume);
                        if (group != null)
                        {
                            var manVolumes = group.GetValue<List<Complex.ManualVolumeElement>>(StepAttributeValueTypes.ManualVolume) ?? new List<Complex.ManualVolumeElement>();
                            foreach (var mv in manVolumes)
                            {
                                if (!mv.WellCoordinates.IsNullOrEmpty() && mv.Section == currentSectionIndex)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Source and Target are checked for every other step type, and Waste is
                        // added for Dilute.
                        List<StepAttributeGroupTypes> checkGroups = new List<StepAttributeGroupTypes>()
                        {
                            StepAttributeGroupTypes.Source,
                            StepAttributeGroupTypes.Target
                        };

                        if (step.Type == StepTypes.Dilute)
                        {
                            checkGroups.Add(StepAttributeGroupTypes.Waste);
                        }

                        foreach (StepAttributeGroupTypes groupType in checkGroups)
                        {
                            if (CheckIfSectionUsed(currentSectionIndex, step, groupType))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Lists every library plate, reservoir and tubeholder under its header. Each item's
        /// IsValid is set to whether it has at least one placement in this group, and invalid items
        /// are listed too. A category is added only when the library holds items of that kind.
        /// </summary>
        private SelectLabwareComponentViewModel.SelectableLabwareComponent[] GetAvailableLabwareItems(SectionGroup sectionGroup)
        {
            var availableSelectableComponents = new List<SelectLabwareComponentViewModel.SelectableLabwareComponent>();

            #region Plates

            var alreadyAddedPlates = new List<Plate>();
            // IsValid is written on the library objects themselves, so the flag reflects the last
            // group checked.
            foreach (var plate in Globals.Instance.Library.Plates)
            {
                var possibleSections = sectionGroup.CalculatePossibleSections(plate, Globals.Instance.CurrentConfig.Pipette);
                plate.IsValid = possibleSections.Any();
                alreadyAddedPlates.Add(plate);
            }
            if (alreadyAddedPlates.Any())
            {
                availableSelectableComponents.Add(new SelectLabwareComponentViewModel.SelectableLabwareComponent("Library_Plate_Header", alreadyAddedPlates, typeof(Plate)));
            }

            #endregion

            #region Reservoir

            var alreadyAddedReservoirs = new List<Reservoir>();
            foreach (var reservoir in Globals.Instance.Library.Reservoirs)
            {
                var possibleSections = sectionGroup.CalculatePossibleSections(reservoir, Globals.Instance.CurrentConfig.Pipette);
                reservoir.IsValid = possibleSections.Any();
                alreadyAddedReservoirs.Add(reservoir);
            }
            if (alreadyAddedReservoirs.Any())
            {
                availableSelectableComponents.Add(new SelectLabwareComponentViewModel.SelectableLabwareComponent("Library_Reservoir_Header", alreadyAddedReservoirs, typeof(Reservoir)));
            }

            #endregion

            #region Tubeholder

            var alreadyAddedTubeholders = new List<Tubeholder>();
            foreach (var tubeholder in Globals.Instance.Library.Tubeholders)
            {
                var possibleSections = sectionGroup.CalculatePossibleSections(tubeholder, Globals.Instance.CurrentConfig.Pipette);
                tubeholder.IsValid = possibleSections.Any();
                alreadyAddedTubeholders.Add(tubeholder);
            }
            if (alreadyAddedTubeholders.Any())
            {
                availableSelectableComponents.Add(new SelectLabwareComponentViewModel.SelectableLabwareComponent("Library_Tubeholder_Header", alreadyAddedTubeholders, typeof(Tubeholder)));
            }

            #endregion

            return availableSelectableComponents.ToArray();
        }

        /// <summary>
        /// Decides how steps must follow a content change. Deletion, moving to another section, a
        /// different content type or a different well grid means the steps are deleted. Compatible
        /// replacements yield only targeted actions.
        /// </summary>
        private (bool askContentChange, List<ContentChangeAction> changeActions) GetRequiredChangeActions(IDeckContent selectedItem, Pair<Section, Orientation> currentSelected, Pair<Section, Orientation> selectedItemSection)
        {
            bool askContentChange = false;
            List<ContentChangeAction> changeActions = new List<ContentChangeAction>();

            // No new item and no target is the delete case.
            if (selectedItem == null && selectedItemSection == null)
            {
                askContentChange = true;
            }
            else if (!selectedItemSection.Item1.Equals(currentSelected.Item1))
            {
                // Moved To Other Section
                askContentChange = true;
            }
            else
            {
                IDeckContent currentContent = currentSelected.Item1.Content;

                // Compares exact runtime types, so any type difference counts as incompatible.
                // Matching types other than the three handled in the switch produce no action.
                if (currentContent.GetType().Equals(selectedItem.GetType()))
                {
                    switch (selectedItem)
                    {
                        case Plate newPlate:
                        case Tubeholder newTubeholder:
                            // Plates and tubeholders must match in column and row counts and gaps.
                            // Example: an 8 by 12 plate of 300 µl wells replaced by an 8 by 12
                            // plate of 200 µl wells with the same depth and height yields only
                            // ContentVolume.
                            if (currentContent.Wells.CollumnCount != selectedItem.Wells.CollumnCount
                                || currentContent.Wells.RowCount != selectedItem.Wells.RowCount
                                || currentContent.Wells.RowGap != selectedItem.Wells.RowGap
                                || currentContent.Wells.CollumnGap != selectedItem.Wells.CollumnGap)
                            {
                                askContentChange = true;
                            }
                            else
                            {
                                // Only a smaller nominal volume needs a volume action. A larger
                                // one keeps the existing volumes.
                                if (currentContent.Wells.NominalWellVolume > selectedItem.Wells.NominalWellVolume)
                                {
                                    changeActions.Add(ContentChangeAction.ContentVolume);
                                }

                                if (currentContent.Wells.Depth != selectedItem.Wells.Depth
                                    || currentContent.Measurements.HeightMM != selectedItem.Measurements.HeightMM)
                                {
                                    changeActions.Add(ContentChangeAction.Heights);
                                }
                            }

                            break;

                        case Reservoir newReservoir:

                            if (currentContent.Wells.CollumnCount != selectedItem.Wells.CollumnCount)
                            {
                                askContentChange = true;
                            }
                            else
                            {
                                if (currentContent.Wells.NominalWellVolume > selectedItem.Wells.NominalWellVolume)
                                {
                                    changeActions.Add(ContentChangeAction.ContentVolume);
                                }

                                if (currentContent.Wells.Depth != selectedItem.Wells.Depth
                                    || currentContent.Measurements.HeightMM != selectedItem.Measurements.HeightMM)
                                {
                                    changeActions.Add(ContentChangeAction.Heights);
                                }

                                // Reservoirs also need an Offset action when the new wells are
                                // smaller in size or in length than the current ones.
                                if (currentContent.Wells.Size > selectedItem.Wells.Size
                                    || (currentContent.Wells as ReservoirWellConfiguration).Length > newReservoir.Wells.Length)
                                {
                                    changeActions.Add(ContentChangeAction.Offset);
                                }
                            }

                            break;
                    }
                }
                else
                {
                    // Ask
                    askContentChange = true;
                }
            }

            return (askContentChange, changeActions);
        }

        #endregion Logic

        #region Images

        /// <summary>
        /// Returns the first footprint control whose section equals the argument. When the flag is
        /// true, only a control whose section has at least one selected well matches. If nothing
        /// matches, it falls back to the zoomed control, which is null when not zoomed. While
        /// zoomed, any unmatched section gets the zoomed control.
        /// </summary>
        public DeckSectionControl GetSectionControl(Section section, bool onlyWithoutSelection = false)
        {
            var sectionControl = DeckControl_Footprint.Children.OfType<DeckSectionControl>().FirstOrDefault(s => s.Section.Equals(section) && (!onlyWithoutSelection || s.Section.SectionContent.SelectedWells.Any())) ?? ZoomedSectionControl;

            return sectionControl;
        }

        #endregion Images

        #region SectionObjects
        #region Logic

        /// <summary>
        /// Applies the dialog's choice to the group. The popup always closes, and nothing else
        /// happens unless result is true and an element was chosen.
        /// </summary>
        private void SetContent(bool result, SectionGroup sectionGroup, Pair<Section, Orientation> currentSelected, SelectLabwareComponentViewModel viewModel)
        {
            sectionGroup.IsOpen = false;

            if (result && viewModel.SelectedElement != null)
            {
                sectionGroup.PossibleSections = sectionGroup.CalculatePossibleSections(viewModel.SelectedElement as IDeckContent, Globals.Instance.CurrentConfig.Pipette);

                // No placement fits the chosen item, so a warning is shown and the group's content
                // is left untouched.
                if (sectionGroup.PossibleSections.Count == 0 && viewModel.SelectedElement != null)
                {
                    new RadConfirmExtended("Common_Warning", "Warning_NoPossibleSectionAvailable", DialogButtons.Ok, true).ShowDialogExtended();
                    return;
                }

                if (currentSelected != null)
                {
                    if (Globals.Instance.CurrentConfig?.Steps?.IsNullOrEmpty() == false)
                    {
                        // Keeps the current placement when it is still possible, and otherwise
                        // targets the first possible one. Steps referring to the old section are
                        // judged against that target.
                        Pair<Section, Orientation> selectedItemSection = !sectionGroup.PossibleSections.Any(s => s.Equals(currentSelected)) ? sectionGroup.PossibleSections.FirstOrDefault() : currentSelected;

                        // Steps refer to sections by their position in the current config's deck.
                        int currentSectionIndex = Globals.Instance.CurrentConfig.Deck.Sections.IndexOf(currentSelected.Item1);

                        if (CheckContentChange(currentSectionIndex, viewModel.SelectedElement as IDeckContent, currentSelected, selectedItemSection) == false)
                        {
                            return;
                        }
                    }
                }

                // currentSelected is null for a group that was empty. SetContent then chooses the
                // placement.
                sectionGroup.SetContent(viewModel.SelectedElement as IDeckContent, currentSelected);
                Globals.Instance.CurrentConfig.SetDeckContentChanged();

                // Takes the placement that now holds content and falls back to the previous one.
                Pair<Section, Orientation> newSelectedOrientation = sectionGroup.PossibleSections
                                                                                .Where(s => s.Item1.Content != null)
                                                                                .FirstOrDefault() ?? currentSelected;
                
                if (newSelectedOrientation != null && newSelectedOrientation.Item1.Content != null)
                {
                    MethodsTabContentConverter.ClearCurrentControl();

                    LabwareModelToUIConverter.UpdateControlCache(newSelectedOrientation.Item1);
                    // Wells are created in that placement's orientation after the control caches
                    // are refreshed. Then the simulation is flagged for reset.
                    newSelectedOrientation.Item1.Content.CreateWells(newSelectedOrientation.Item2);

                    Globals.Instance.CurrentConfig.ResetSimulation = true;
                }

                // Filling state and step validation are refreshed after any applied selection,
                // even when no placement ended up filled.
                Globals.Instance.CurrentConfig.CalculateFillingState(true);
                Globals.Instance.CurrentConfig.Steps.ForEach(s => s.ValidateStepTabs());
            }
        }

        /// <summary>
        /// With editing allowed, opens the labware dialog for the group. Otherwise, with selection
        /// allowed, it marks only this group as selected and publishes its filled section, which is
        /// null for an empty group.
        /// </summary>
        private void SetSectionGroupContent(object obj)
        {
            if (obj is SectionGroup sectionGroup)
            {
                // The first filled section and its orientation describe the current content. An
                // empty group passes null labware to the dialog.
                Section currentSelected = sectionGroup.Sections.FirstOrDefault(s => s.Content != null);
                Pair<Section, Orientation> currentSelectedOrientation = currentSelected == null ? null : new Pair<Section, Orientation>(currentSelected, currentSelected.ContentOrientation);

                if (CanEditSection)
                {
                    // The view model's DoClose and the dialog's close callback can both fire for
                    // one dialog, for example when DoClose closes the window. The flag makes
                    // SetContent run only once.
                    bool alreadyClosed = false;

                    sectionGroup.IsOpen = true;

                    var dialog = new SelectLabwareComponentWindow();
                    var viewModel = new SelectLabwareComponentViewModel(currentSelectedOrientation?.Item1?.LabwareContent, false, GetAvailableLabwareItems(sectionGroup));

                    viewModel.DoClose += (sender, result) =>
                    {
                        if (alreadyClosed == false)
                        {
                            alreadyClosed = true;
                            SetContent(result, sectionGroup, currentSelectedOrientation, viewModel);
                            dialog.Close();
                        }
                    };

                    dialog.ShowDialogExtended(viewModel, (sender, result) =>
                    {
                        if (alreadyClosed == false)
                        {
                            alreadyClosed = true;
                            // Closing with nothing selected counts as a positive result.
                            // SetContent then sees no SelectedElement and only closes the group's
                            // popup.
                            SetContent(result.DialogResult == true || (viewModel.SelectedElement == null), sectionGroup, currentSelectedOrientation, viewModel);
                        }
                    });
                }
                else if (CanSelectSection)
                {
                    Deck.SectionGroups.ForEach(g => g.IsSelected = false);
                    sectionGroup.IsSelected = true;
                    SelectedSection = currentSelectedOrientation?.Item1;
                }
            }
        }

        /// <summary>
        /// Moves the group's content to the next possible placement, wrapping around. The content
        /// object is read first, then every placement section is emptied and the content is placed
        /// in the next one.
        /// </summary>
        private void SwitchContentSection(object obj)
        {
            if (obj is SectionGroup section)
            {
                int currentOrientation = section.PossibleSections.FindIndex(s => s.Item1.Content != null && s.Item1.ContentOrientation == s.Item2);
                if (currentOrientation < 0)
                {
                    return;
                }
                var currentSection = section.PossibleSections[currentOrientation];

                IDeckContent currentSectionContent = section.PossibleSections[currentOrientation].Item1.Content;

                // Example: with 3 placements and the content at index 2, the next index is 3,
                // which wraps to 0.
                currentOrientation++;
                if (currentOrientation == section.PossibleSections.Count)
                {
                    currentOrientation = 0;
                }
                var nextSection = section.PossibleSections[currentOrientation];

                if (Globals.Instance.CurrentConfig?.Steps?.IsNullOrEmpty() == false)
                {
                    int currentSectionIndex = Globals.Instance.CurrentConfig.Deck.Sections.IndexOf(currentSection.Item1);

                    if (CheckContentChange(currentSectionIndex, currentSectionContent, currentSection, nextSection) == false)
                    {
                        return;
                    }
                }

                // Clearing every placement first leaves the content in a single section after
                // SetContent.
                section.PossibleSections.ForEach(i => i.Item1.LabwareContent = null);
                section.SetContent(currentSectionContent, nextSection);
                Globals.Instance.CurrentConfig?.SetDeckContentChanged();

                // Both the old and the new section refresh their cached UI, because one lost
                // content and the other gained it.
                LabwareModelToUIConverter.UpdateControlCache(currentSection.Item1);
                LabwareModelToUIConverter.UpdateControlCache(nextSection.Item1);

                if (section != null)
                {
                    section.InvokePropertyChanged("IsActive");
                    section.InvokePropertyChanged("ContentName");
                    section.InvokePropertyChanged("ExtendedContentName");
                }
            }
        }

        #endregion Logic

        #endregion SectionObjects

        #region Zoom

        /// <summary>
        /// Toggles zoom. Zooming in moves the group's filled-section control from the footprint
        /// canvas into the DeckControl_Zoom presenter. Zooming out puts it back at its old child
        /// index. Either way, ZoomChanged follows through a one-shot timer.
        /// </summary>
        internal void ZoomContent(object obj)
        {
            var canvas = Template.FindName("DeckControl_Footprint", this) as Canvas;
            var targetCanvas = Template.FindName("DeckControl_Zoom", this) as ContentPresenter;

            List<DeckSectionControl> sectionControls = canvas.FindChildren<DeckSectionControl>().ToList();

            if (IsZooming == false)
            {
                // IndexOf returns -1 when the group has no filled section or that section has no
                // control on the canvas.
                ZoomedSectionNumber = sectionControls
                    .IndexOf(sectionControls.FirstOrDefault(i => i.Section.Equals((obj as SectionGroup).Sections.FirstOrDefault(s => s.Content != null))));

                // A group without a shown filled section has nothing to zoom.
                if (ZoomedSectionNumber >= 0
                    && targetCanvas.Content == null)
                {
                    // Zooming in also requires an empty presenter, so a second zoom cannot replace
                    // the first.
                    IsZooming = true;

                    var source = sectionControls[ZoomedSectionNumber];

                    ZoomedSectionControl = source;

                    targetCanvas.DataContext = canvas.DataContext;
                    // A WPF element can have only one logical parent, so the control is removed
                    // from the canvas before it becomes the presenter's content.
                    canvas.Children.Remove(source);
                    targetCanvas.Content = source;

                    var target = source.FindChild<Border>();

                    // The negative margin of the inner Border shifts the content to the
                    // presenter's origin. For example, a Border margin of 20, 30 gives the control
                    // a margin of -20, -30, 0, 0.
                    source.Margin = new Thickness(-target.Margin.Left, -target.Margin.Top, 0, 0);
                }
            }
            else
            {
                // Zooming out runs whenever IsZooming is true, whatever obj is.
                IsZooming = false;

                ZoomedSectionControl = null;

                var source = (targetCanvas.Content as DeckSectionControl);
                source.Margin = new Thickness(0, 0, 0, 0);

                targetCanvas.Content = null;
                // Reinserting at the saved index restores the control's place among the canvas
                // children.
                canvas.Children.Insert(ZoomedSectionNumber, source);
            }

            // A System.Timers.Timer fires on a thread-pool thread, so the event is raised through
            // Application.Current.Dispatcher.Invoke. After zooming out, the presenter is empty and
            // the event carries a null control.
            var zoomTimer = new System.Timers.Timer(5) { AutoReset = false };
            zoomTimer.Elapsed += (o, e) =>
                                 {
                                     Application.Current.Dispatcher.Invoke(() =>
                                     {
                                         ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(targetCanvas.Content as DeckSectionControl, IsZooming));
                                     });
                                     zoomTimer.Dispose();
                                     zoomTimer = null;
                                 };
            zoomTimer.Start();
        }

        /// <summary>
        /// Zoom is true after zooming in and false after zooming out. Control is the zoomed section
        /// control, or null.
        /// </summary>
        public class ZoomChangedEventArgs : EventArgs
        {
            public ZoomChangedEventArgs(DeckSectionControl control, bool zoom)
            {
                Control = control;
                Zoom = zoom;
            }

            public bool Zoom { get; }

            public DeckSectionControl Control { get; }
        }

        #endregion Zoom

        /// <summary>
        /// Removes every binding on the control, disposes the section controls found beneath it and
        /// forgets the zoomed control.
        /// </summary>
        public void Dispose()
        {
            BindingOperations.ClearAllBindings(this);
            // ToList takes a snapshot first, so disposing the controls cannot disturb the
            // enumeration.
            this.FindChildren<DeckSectionControl>().ToList().ForEach(s => s.Dispose());
            ZoomedSectionControl = null;
        }

        #endregion Methods
    }
}
