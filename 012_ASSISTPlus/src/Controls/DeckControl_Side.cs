/*
 * Draws a side view of a deck: for each section of the bound Deck that has content, a
 * DeckSectionSideViewControl is placed absolutely on the templated footprint Canvas. Setting Deck
 * subscribes this control to the deck's property changes, its Sections collection changes and each
 * section's property changes. Each of these routes into CreateSections, which reconciles the
 * canvas children with the sections that currently hold content. AddSectionControl turns deck and
 * section measurements into pixel positions and grows the canvas height to fit. Nothing is drawn
 * until both Deck is set and the template has been applied.
 */
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    /// <summary>   Side view of a <see cref="Deck"/>. </summary>
    /// <remarks>   2020-08-26. </remarks>
    [TemplatePart(Name = "DeckControl_Outline", Type = typeof(Canvas))]
    [TemplatePart(Name = "DeckControl_Footprint", Type = typeof(Canvas))]
    public sealed class DeckControl_Side : UserControl
    {
        /// <summary>   The deck property. </summary>
        /// <remarks>   2020-08-26. </remarks>
        public static readonly DependencyProperty DeckProperty = DependencyProperty.Register("Deck", typeof(Deck), typeof(DeckControl_Side), new PropertyMetadata(DeckChanged));

        /// <summary>
        /// Gets or sets the deck shown by this control.
        /// </summary>
        /// <value> The deck. </value>
        public Deck Deck { get { return GetValue(DeckProperty) as Deck; } set { SetValue(DeckProperty, value); } }

        /// <summary>   Gets or sets the section groups. </summary>
        /// <value> The section groups. </value>
        public ObservableCollection<SectionGroup> SectionGroups { get; set; } = new ObservableCollection<SectionGroup>();

        /// <summary>   Gets the deck control footprint. </summary>
        /// <value> The deck control footprint. </value>
        private Canvas DeckControl_Footprint
        {
            // Returns null until the template is applied, and callers treat that null as "not
            // ready yet".
            get { return (Canvas)GetTemplateChild("DeckControl_Footprint"); }
        }

        public DeckControl_Side()
        {
            DefaultStyleKey = typeof(DeckControl_Side);
        }

        /// <summary>   Executes the 'template applied' action. </summary>
        /// <remarks>   2020-08-26. </remarks>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Deck may already have been set before the template existed, and CreateSections then
            // returned early, so the sections are built here.
            CreateSections();
        }

        /// <summary>   Decks changed. </summary>
        /// <remarks>   2020-08-26. </remarks>
        /// <param name="obj">      The object that was changed. </param>
        /// <param name="args">     Event information to send to registered event handlers. </param>
        private static void DeckChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // A null new value is ignored, so clearing Deck leaves the controls already drawn in
            // place.
            if (obj is DeckControl_Side deckControl && args.NewValue != null)
            {
                if (args.NewValue is Deck deck)
                {
                    deck.PropertyChanged += deckControl.DeckControl_PropertyChanged;
                    deck.Sections.CollectionChanged += deckControl.DeckSections_CollectionChanged;

                    // Remove old existing sections
                    deckControl.DeckControl_Footprint?.Children.OfType<DeckSectionSideViewControl>().ToList().ForEach(i => deckControl.DeckControl_Footprint.Children.Remove(i));
                    // The footprint now holds no section controls, so CreateSections takes its
                    // full-build branch.
                    deckControl.CreateSections();

                    // Remove old event handlers and set new
                    foreach (var section in deckControl.Deck.Sections)
                    {
                        // Removing the handler before adding it keeps a section that is seen again
                        // from getting a second subscription.
                        section.PropertyChanged -= deckControl.Section_PropertyChanged;
                        section.PropertyChanged += deckControl.Section_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>   Decks control property changed. </summary>
        /// <remarks>   2020-08-26. </remarks>
        /// <param name="sender">   Source of the event. </param>
        /// <param name="e">        Property changed event information. </param>
        private void DeckControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Replacing the whole Sections value is handled the same way as a change inside it.
            if (e.PropertyName == nameof(Deck.Sections))
            {
                CreateSections();
            }
        }

        private void DeckSections_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.NewItems != null)
            {
                foreach (Section section in args.NewItems)
                {
                    // Only added items are subscribed, with the same remove-then-add pattern so a
                    // handler is never attached twice.
                    section.PropertyChanged -= Section_PropertyChanged;
                    section.PropertyChanged += Section_PropertyChanged;
                }
            }
            CreateSections();
        }

        private void Section_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Content matters here, because CreateSections draws a section only
            // while its Content is non-null.
            if (e.PropertyName.Equals(nameof(Section.Content)))
            {
                CreateSections();
            }
        }

        private void CreateSections()
        {
            // Either missing piece makes drawing impossible, so the call is skipped; the next
            // trigger or OnApplyTemplate redraws.
            if (Deck == null || DeckControl_Footprint == null) { return; }

            // Takes a snapshot list, so the lazy queries below keep reading this list while
            // Children is being changed.
            List<DeckSectionSideViewControl> existingSections = DeckControl_Footprint.Children.OfType<DeckSectionSideViewControl>().ToList();
            // With no controls yet, every section with content is built; the stable OrderBy moves
            // empty sections first, but those are skipped anyway.
            if (existingSections.Count == 0)
            {
                foreach (Section section in Deck.Sections.OrderBy(s => s.Content != null))
                {
                    if (section.Content != null)
                    {
                        DeckSectionSideViewControl sectionControl = new DeckSectionSideViewControl
                        {
                            Section = section,
                            AllowDrop = AllowDrop
                        };
                        AddSectionControl(sectionControl);
                    }
                }
            }
            else
            {
                // A control is dropped if its section lost its content or is no longer in
                // Deck.Sections, matched with Equals.
                IEnumerable<DeckSectionSideViewControl> removeControls = existingSections.Where(c => c.Section.Content == null || !Deck.Sections.Any(s => s.Equals(c.Section)));
                IEnumerable<Section> addSections = Deck.Sections.Where(s => s.Content != null && !existingSections.Any(c => c.Section.Equals(s)));
                // When nothing has changed the canvas is left untouched and no section is re-laid
                // out.
                if (removeControls.Any() || addSections.Any())
                {
                    foreach (DeckSectionSideViewControl control in removeControls)
                    {
                        DeckControl_Footprint.Children.Remove(control);
                    }
                    foreach (Section section in addSections)
                    {
                        DeckSectionSideViewControl sectionControl = new DeckSectionSideViewControl
                        {
                            Section = section
                        };
                        AddSectionControl(sectionControl);
                    }
                }
            }
        }

        /// <summary>
        /// Must be called after Section is set on the control, because the section's content and
        /// position are read from it.
        /// </summary>
        private void AddSectionControl(DeckSectionSideViewControl sectionControl)
        {
            Section section = sectionControl.Section;
            double tipOffset = 0;
            // Only Reservoir, Tubeholder and Plate content adds a height; any other content type
            // leaves tipOffset at 0.
            switch (section.Content)
            {
                case Reservoir reservoirTipBox:
                    ReservoirMeasurements resTipBoxMeasure = reservoirTipBox.Measurements;
                    tipOffset = resTipBoxMeasure.Height;
                    break;
                case Tubeholder tubeHolderTipBox:
                    TubeholderMeasurements tubeholderTipBoxMeasure = tubeHolderTipBox.Measurements;
                    tipOffset = tubeholderTipBoxMeasure.Height;
                    break;
                case Plate plateTipBox:
                    PlateMeasurements plateTipBoxMeasure = plateTipBox.Measurements;
                    tipOffset = plateTipBoxMeasure.Height;
                    break;
            }
            //Calculate absolute pixel start point from the depth of the deck
            double begin = Measurements.CalcPixel(Deck.Depth, 1);
            //calculate end point offset 
            double end = Measurements.CalcPixel(-section.Depth, 1);
            // For example, with begin 300, end -40 and tipOffset 100, the height is 300 + max(140,
            // 0) = 440; a negative difference adds nothing.
            double footprintHight = begin + Math.Max(tipOffset - end, 0);
            // The height only ever grows, and NaN (no height set yet) is always replaced, so the
            // tallest section decides the canvas height.
            if (double.IsNaN(DeckControl_Footprint.Height) || footprintHight > DeckControl_Footprint.Height)
            { DeckControl_Footprint.Height = footprintHight; }

            //Draw sectionControl as absolut item in deckControl_footprint canvas
            DeckControl_Footprint.Children.Add(sectionControl);
            // Horizontal placement comes from the section's X location run through the same pixel
            // conversion.
            Canvas.SetLeft(sectionControl, Measurements.CalcPixel(section.Location_X, 1));
            // The bottom offset is the deck depth in pixels minus the converted negative section
            // depth, matching begin and end above.
            Canvas.SetBottom(sectionControl, begin - end);
            // Z-index 10 draws sections above any other canvas child that has a lower index.
            Canvas.SetZIndex(sectionControl, 10);
        }
    }

    /// <summary>
    /// Hosts a single Section in the side view; its template is expected to provide the EdgeBorder
    /// and SectionContent parts.
    /// </summary>
    [TemplatePart(Name = "EdgeBorder", Type = typeof(Border))]
    [TemplatePart(Name = "SectionContent", Type = typeof(ContentPresenterExtended))]
    public sealed class DeckSectionSideViewControl : UserControl
    {
        /// <summary>
        /// No change callback is registered, so assigning a new Section does not move the control
        /// on the canvas.
        /// </summary>
        public static readonly DependencyProperty SectionProperty = DependencyProperty.Register("Section", typeof(Section), typeof(DeckSectionSideViewControl));

        public DeckSectionSideViewControl()
        {
            DefaultStyleKey = typeof(DeckSectionSideViewControl);
        }

        public Section Section { get { return GetValue(SectionProperty) as Section; } set { SetValue(SectionProperty, value); } }

        public DeckContentControl_Side_Base ContentItem
        {
            get
            {
                // Yields null before the template is applied, or when the presenter's content is
                // not a DeckContentControl_Side_Base.
                ContentPresenterExtended contentPresenters = GetTemplateChild("SectionContent") as ContentPresenterExtended;
                return contentPresenters?.Content as DeckContentControl_Side_Base;
            }
        }
    }
}
