/*
 * Manages a group of deck sections that can hold one piece of labware between them, and exposes
 * bindable position, width, scale and content properties for the deck display. Setters raise
 * PropertyChanged for themselves and for every computed property that reads them, and the computed
 * getters read the shared Sections list on each access. CalculatePossibleSections matches an
 * item's footprint against each section and then filters the matches by the selected pipette's
 * channels and spacing. SetContent picks from the PossibleSections property, so that list must
 * already hold pairs for the element before it is called. CheckSectionValid reruns the calculation
 * for whatever content is currently placed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;

namespace ASSIST_Plus.Library.Labware.Deck
{
    public class SectionGroup : INotifyPropertyChanged, IDisposable
    {
        #region Fields

        /// <summary>
        /// Scale factor per deck control type, filled through SetScaleFactor; it starts empty, and
        /// Dispose sets it to null.
        /// </summary>
        private Dictionary<DeckControlType, double> scaleFactors = new Dictionary<DeckControlType, double>();
        private string name;
        private List<Section> sections;
        private List<Pair<Section, Orientation>> possibleSections;
        private double scaleFactor;
        private double printScaleFactor;
        /// <summary>
        /// Unscaled X position; PosX and PrintPosX multiply it by ScaleFactor and PrintScaleFactor
        /// respectively.
        /// </summary>
        private int posXReal;
        /// <summary>
        /// Unscaled width; Width and PrintWidth derive from it the same way PosX and PrintPosX
        /// derive from posXReal.
        /// </summary>
        private int widthReal;
        private bool isOpen;
        private bool isSelected;

        #endregion

        #region Constructor

        #endregion

        #region Methods

        #region Properties for Binding

        /// <summary>
        ///     Get/Sets the Name.
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set
            {
                if (string.Equals(this.name, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        ///     Get/Sets the Sections.
        /// </summary>
        public List<Section> Sections
        {
            get { return this.sections; }
            set
            {
                // Equals on two lists compares references, so assigning a new list with the same
                // items still raises the notifications, while adding to or removing from the
                // existing list raises none.
                if (Equals(this.sections, value))
                {
                    return;
                }
                this.sections = value;
                // Every property named here computes its value from Sections on each get, so all
                // of them are re-announced when the list is replaced.
                this.OnPropertyChanged("CurrentSection");
                this.OnPropertyChanged("IsMouseOver");
                this.OnPropertyChanged("IsActive");
                this.OnPropertyChanged("ContentName");
                this.OnPropertyChanged("ExtendedContentName");
                this.OnPropertyChanged("Sections");
            }
        }

        /// <summary>
        ///     Get/Sets the PossibleSections.
        /// </summary>
        public List<Pair<Section, Orientation>> PossibleSections
        {
            get { return this.possibleSections; }
            set
            {
                if (Equals(this.possibleSections, value))
                {
                    return;
                }
                this.possibleSections = value;
                this.OnPropertyChanged("PossibleSections");
            }
        }

        /// <summary>
        ///     Get/Sets the ScaleFactor.
        /// </summary>
        public double ScaleFactor
        {
            get { return this.scaleFactor; }
            set
            {
                // The comparison is an exact double match; any different value re-announces PosX
                // and Width, which are computed from it.
                if (this.scaleFactor == value)
                {
                    return;
                }
                this.scaleFactor = value;
                this.OnPropertyChanged("PosX");
                this.OnPropertyChanged("Width");
                this.OnPropertyChanged("ScaleFactor");
            }
        }

        public Dictionary<DeckControlType, double> ScaleFactors
        {
            get { return this.scaleFactors; }
            set
            {
                if (Equals(this.scaleFactors, value))
                {
                    return;
                }
                this.scaleFactors = value;
                this.OnPropertyChanged("ScaleFactors");
            }
        }

        /// <summary>
        ///     Get/Sets the ScaleFactor to print the deck.
        /// </summary>
        public double PrintScaleFactor
        {
            get { return this.printScaleFactor; }
            set
            {
                if (this.printScaleFactor == value)
                {
                    return;
                }
                this.printScaleFactor = value;
                this.OnPropertyChanged("PrintPosX");
                this.OnPropertyChanged("PrintWidth");
                this.OnPropertyChanged("PrintScaleFactor");
            }
        }

        /// <summary>
        ///     Get the PrintPosX property, which is PosXReal Scaled with PrintScaleFactor.
        /// </summary>
        public int PrintPosX
        {
            // The int cast truncates toward zero, e.g. PosXReal 101 with PrintScaleFactor 0.5
            // gives 50.5 and returns 50.
            get { return (int) (this.PosXReal*this.PrintScaleFactor); }
        }

        /// <summary>
        ///     Get the PrintWidth property, which is WidthReal Scaled with PrintScaleFactor.
        /// </summary>
        public int PrintWidth
        {
            get { return (int) (this.WidthReal*this.PrintScaleFactor); }
        }

        /// <summary>
        ///     Get the PosX property, which is PosXReal Scaled with ScaleFactor.
        /// </summary>
        public int PosX
        {
            // Example: PosXReal 300 with ScaleFactor 0.25 gives 75; Width uses the same formula
            // with WidthReal.
            get { return (int) (this.PosXReal*this.ScaleFactor); }
        }

        /// <summary>
        ///     Get/Sets the PosXReal.
        /// </summary>
        public int PosXReal
        {
            get { return this.posXReal; }
            set
            {
                if (this.posXReal == value)
                {
                    return;
                }
                this.posXReal = value;
                this.OnPropertyChanged("PosX");
                this.OnPropertyChanged("PrintPosX");
                this.OnPropertyChanged("PosXReal");
            }
        }

        /// <summary>
        ///     Get the Width property, which is WidthReal Scaled with ScaleFactor.
        /// </summary>
        public int Width
        {
            get { return (int) (this.WidthReal*this.ScaleFactor); }
        }

        /// <summary>
        ///     Get/Sets the WidthReal.
        /// </summary>
        public int WidthReal
        {
            get { return this.widthReal; }
            set
            {
                if (this.widthReal == value)
                {
                    return;
                }
                this.widthReal = value;
                this.OnPropertyChanged("Width");
                this.OnPropertyChanged("PrintWidth");
                this.OnPropertyChanged("WidthReal");
            }
        }

        /// <summary>
        ///     Get the Current Section of the SectionGroup.
        /// </summary>
        public Section CurrentSection
        {
            // The first section with non-null Content, or null when every section is empty; LINQ
            // throws ArgumentNullException if Sections is null.
            get { return this.Sections.FirstOrDefault(i => i.Content != null); }
        }

        /// <summary>
        ///     Get/Sets the IsOpen.
        /// </summary>
        public bool IsOpen
        {
            get { return this.isOpen; }
            set
            {
                if (this.isOpen == value)
                {
                    return;
                }
                this.isOpen = value;
                this.OnPropertyChanged(nameof(this.IsOpen));
            }
        }

        /// <summary>
        ///     Get/Sets the IsSelected.
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                if (this.isSelected == value)
                {
                    return;
                }
                this.isSelected = value;
                this.OnPropertyChanged(nameof(this.IsSelected));
            }
        }

        /// <summary>
        ///     Get/Sets the IsMouseOver.
        /// </summary>
        public string IsMouseOver
        {
            // Exposes the highlight state as the string "True" or "False", taken from the first
            // section only; a null or empty Sections list yields "False".
            get { return (this.Sections?.FirstOrDefault()?.IsHighlighted == true).ToString(); }
            set
            {
                // The comparison is ordinal, so "true" differs from "True" and passes this check;
                // bool.TryParse then accepts it case-insensitively.
                if (string.Equals(this.IsMouseOver, value, StringComparison.Ordinal))
                {
                    return;
                }
                {
                    var mouseOver = false;
                    // A value that does not parse as a bool leaves every section's highlight
                    // unchanged, but the change notification below is still raised.
                    if (bool.TryParse(value, out mouseOver))
                    {
                        this.Sections.ForEach(s => s.IsHighlighted = mouseOver);
                    }
                }
                this.OnPropertyChanged(nameof(this.IsMouseOver));
            }
        }

        /// <summary>
        ///     Gets the IsActive.
        /// </summary>
        public bool IsActive
        {
            // True only when Sections is non-null and no section holds content; an empty list
            // counts as active because All returns true on no elements.
            get { return this.Sections?.All(s => s.Content == null) == true; }
        }

        /// <summary>
        ///     Gets the ContentName.
        /// </summary>
        public string ContentName
        {
            // Occupancy is tested through Content, while the name comes from LabwareContent of
            // that same section; the result is an empty string when nothing is placed.
            get { return this.Sections?.FirstOrDefault(s => s.Content != null)?.LabwareContent?.Name ?? string.Empty; }
        }

        /// <summary>
        ///     Gets the ExtendedContentName.
        /// </summary>
        public string ExtendedContentName
        {
            get
            {
                var section = this.Sections?.FirstOrDefault(s => s.Content != null);
                // When no section is occupied, the whole conditional chain is null and the volume
                // falls back to 0.
                var wellVolume = section?.Content.Wells.NominalWellVolume ?? 0;
                // With no occupied section the conversion call yields null, which concatenates as
                // empty, so the result is ContentName followed by " - ", i.e. " - " alone.
                return this.ContentName + " - " + section?.ConvertToUNIT(section, wellVolume);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Raised when a PropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Manually invokes the Property Changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public void InvokePropertyChanged(string propertyName)
        {
            // Raises the same event as OnPropertyChanged, but it is not virtual, so overrides of
            // OnPropertyChanged do not see the notifications that SetContent sends through here.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe between the null check
            // and the call from nulling the delegate.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        ///     Calculates the possible sections for an IDeckContent.
        /// </summary>
        public List<Pair<Section, Orientation>> CalculatePossibleSections(IDeckContent item,
            Pipette.Pipette selectedPipette)
        {
            // A new list is built on each call and the PossibleSections property is not assigned
            // here; a null item returns this list empty.
            var possibleSections = new List<Pair<Section, Orientation>>();
            if (item != null)
            {
                double sectionRatio = 0;
                double contentRatio = 0;
                // A ratio above 1 means the footprint is longer than it is wide, e.g. length 128
                // and width 86 give about 1.49.
                contentRatio = item.Measurements.FootprintLengthMM/ (double)item.Measurements.FootprintWidthMM;
                foreach (var section in this.Sections)
                {
                    sectionRatio = section.Length/(double) section.Width;
                    double xDiffWithBothLandscape = 0;
                    double yDiffWithBothLandscape = 0;
                    // When section and item point the same way, length is compared to length and
                    // width to width; otherwise the item is compared rotated. A ratio of exactly 1
                    // on either side takes the rotated branch. Example: section 120×80 (ratio 1.5)
                    // and item 80×120 (ratio about 0.67) compare 80 with 80 and 120 with 120,
                    // giving differences 0 and 0.
                    if ((sectionRatio > 1 && contentRatio > 1) || 
                        (sectionRatio < 1 && contentRatio < 1))
                    {
                        xDiffWithBothLandscape = Math.Abs(item.Measurements.FootprintLengthMM - section.Length);
                        yDiffWithBothLandscape = Math.Abs(item.Measurements.FootprintWidthMM - section.Width);
                    }
                    else
                    {
                        xDiffWithBothLandscape = Math.Abs(item.Measurements.FootprintLengthMM - section.Width);
                        yDiffWithBothLandscape = Math.Abs(item.Measurements.FootprintWidthMM - section.Length);
                    }
                    // Both differences must be within SECTION_SIZE_TOLERANZ, in whatever units the
                    // footprint and the section sizes share.
                    if (xDiffWithBothLandscape <= SECTION_SIZE_TOLERANZ && yDiffWithBothLandscape <= SECTION_SIZE_TOLERANZ)
                    {
                        // A square section accepts both orientations. A same-shaped match becomes
                        // Landscape, and any other match becomes Portrait, including a square item
                        // in a non-square section.
                        if (sectionRatio == 1)
                        {
                            possibleSections.Add(new Pair<Section, Orientation>(section, Orientation.Landscape));
                            possibleSections.Add(new Pair<Section, Orientation>(section, Orientation.Portrait));
                        }
                        else if ((sectionRatio > 1 && contentRatio > 1) ||
                                 (sectionRatio < 1 && contentRatio < 1)) 
                        {
                            possibleSections.Add(new Pair<Section, Orientation>(section, Orientation.Landscape));
                        }
                        else
                        {
                            possibleSections.Add(new Pair<Section, Orientation>(section, Orientation.Portrait));
                        }                        
                    }
                }
                if (selectedPipette != null)
                {
                    // Iterating over a ToList copy lets Remove act on possibleSections without
                    // breaking the enumeration.
                    foreach (var possibleSection in possibleSections.ToList())
                    {
                        if (item is Reservoir.Reservoir)
                        {
                            var reservoir = (Reservoir.Reservoir)item;

                            // For multi-column reservoirs, Landscape falls through to the
                            // pickup-zone check below, while Portrait is settled inside the switch
                            // by continue and never reaches that check. Single-column reservoirs
                            // go straight to the pickup-zone check.
                            if (reservoir.Wells.CollumnCount > 1)
                            {
                                switch (possibleSection.Item2)
                                {
                                    case Orientation.Landscape:
                                        break;
                                    case Orientation.Portrait:
                                        // Portrait is kept only if the pipette's channels fit into
                                        // the columns and the column gap lies within
                                        // MinSpacing..MaxSpacing inclusive. Example: 8 channels,
                                        // 12 columns and gap 9 with spacing 9..9 is kept.
                                        if (selectedPipette.Channels > reservoir.Wells.CollumnCount)
                                        {
                                            possibleSections.Remove(possibleSection);
                                            continue;
                                        }
                                        
                                        var collumnGap = item.Wells.CollumnGap;
                                        if (selectedPipette.MinSpacing <= collumnGap && selectedPipette.MaxSpacing >= collumnGap)
                                        {
                                            continue;
                                        }
                                        possibleSections.Remove(possibleSection);
                                        continue;
                                    default:
                                        continue;
                                }
                            }
                            if (!reservoir.CheckPipettePickupZone(selectedPipette, possibleSection.Item2))
                            {
                                possibleSections.Remove(possibleSection);
                            }
                        }
                        else
                        {
                            // Landscape lines the channels up along the rows and Portrait along
                            // the columns. Example: on 8 rows × 12 columns, a 12-channel pipette
                            // is removed in Landscape (12 > 8) but passes this check in Portrait
                            // (12 ≤ 12).
                            int dimension = possibleSection.Item2 == Orientation.Landscape
                                            ? item.Wells.RowCount
                                            : item.Wells.CollumnCount;
                            if (selectedPipette.Channels > dimension)
                            {
                                possibleSections.Remove(possibleSection);
                            }
                            else
                            {
                                int spacing = possibleSection.Item2 == Orientation.Landscape
                                              ? item.Wells.RowGap
                                              : item.Wells.CollumnGap;
                                // A pipette whose PipetteDefaultVolume is 125000 is excluded from
                                // any labware with 384 wells (RowCount × CollumnCount), whatever
                                // the spacing.
                                if(selectedPipette.PipetteDefaultVolume == 125000 && (item.Wells.RowCount * item.Wells.CollumnCount) == 384)
                                {
                                    possibleSections.Remove(possibleSection);
                                }
                                else if (selectedPipette.MinSpacing == selectedPipette.MaxSpacing)
                                {
                                    // With a fixed-spacing pipette, the spacing must be a whole
                                    // multiple of the well gap, e.g. 9 % 9 = 0 is kept and 9 % 4 =
                                    // 1 is removed. A gap of 0 makes the integer modulo throw
                                    // DivideByZeroException.
                                    if (selectedPipette.MaxSpacing % spacing != 0)
                                    {
                                        possibleSections.Remove(possibleSection);
                                    }
                                }
                                else
                                {
                                    bool matched = false;
                                    // For an adjustable pipette, any integer spacing in
                                    // MinSpacing..MaxSpacing that is a multiple of the gap keeps
                                    // the pair. Example: range 9..20 with gap 9 matches at 9 and
                                    // 18, while gap 25 matches nothing and the pair is removed.
                                    // The loop does not stop at the first match.
                                    for (int i = selectedPipette.MinSpacing; i <= selectedPipette.MaxSpacing; i++)
                                    {
                                        if (i % spacing == 0)
                                        {
                                            matched = true;
                                        }
                                    }
                                    if (!matched)
                                    {
                                        possibleSections.Remove(possibleSection);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Pairs appear in Sections order, and a square section can contribute two entries.
            return possibleSections;
        }

        /// <summary>
        ///     Checks if the current XY-Position of the Content matches the valid sections.
        /// </summary>
        public bool CheckSectionValid(Pipette.Pipette selectedPipette)
        {
            // With no occupied section, the content passed on is null, so the calculation returns
            // an empty list and the check below returns false.
            var currentSection = this.Sections.FirstOrDefault(s => s.Content != null);
            var currentContent = currentSection?.Content;
            var possibleSections = this.CalculatePossibleSections(currentContent, selectedPipette);
            // The placement is valid only if some computed pair matches both the occupied section
            // and the orientation stored on it.
            if (possibleSections.All(ps => !Equals(ps.Item1, currentSection)
                                           || ps.Item2 != currentSection.ContentOrientation))
            {
                return false;
            }
            return true;
        }

        #region Methods - Public

        /// <summary>
        ///     Sets the Content to the Sections.
        /// </summary>
        /// <param name="selectedElement">IDeckContent to Set</param>
        /// <param name="section">Pair of Section and Orientation. Optional.</param>
        public void SetContent(IDeckContent selectedElement, Pair<Section, Orientation> section = null)
        {
            if (selectedElement != null)
            {
                // Each section's labware is disposed and removed first, so at most one section
                // holds content after this call.
                this.Sections.ForEach(s =>
                {
                    s.LabwareContent.DisposeIfNotNull();
                    s.LabwareContent = null;
                });

                // A missing pair, or one that Pair.Equals does not find in PossibleSections, is
                // replaced by the first possible section. PossibleSections must therefore hold at
                // least one pair, because the chosen pair is dereferenced below.
                if (section == null
                    || !this.PossibleSections.Any(s => s.Equals(section)))
                {
                    section = this.PossibleSections.FirstOrDefault();
                }

                IDeckContent dropElement = null;
                double sectionRatio = section.Item1.Length / (double)section.Item1.Width;
                double elementRatio = selectedElement.Measurements.FootprintLength / selectedElement.Measurements.FootprintWidth;
                // The section receives the result of Clone<T> for the matched concrete type rather
                // than selectedElement itself; any type other than plate, reservoir or tube holder
                // throws NotImplementedException.
                switch (selectedElement)
                {
                    case Plate.Plate plate:
                        dropElement = selectedElement.Clone<Plate.Plate>();
                        break;
                    case Reservoir.Reservoir reservoir:
                        dropElement = selectedElement.Clone<Reservoir.Reservoir>();
                        break;
                    case Tubeholder.Tubeholder tubeholder:
                        dropElement = selectedElement.Clone<Tubeholder.Tubeholder>();
                        break;
                    default:
                        throw new NotImplementedException("Typ unbekannt. Klonen nicht möglich.");
                }
                // The stored orientation is what CheckSectionValid later compares against the
                // computed pairs.
                section.Item1.ContentOrientation = section.Item2;
                
                // The as cast stores null if the cloned element is not a LabwareBase.
                section.Item1.LabwareContent = dropElement as LabwareBase;
                this.InvokePropertyChanged("CurrentSection");
            }
            else
            {
                // Passing null empties every section, disposing any labware it held.
                this.Sections.ForEach(i =>
                {
                    i.LabwareContent.DisposeIfNotNull();
                    i.LabwareContent = null;
                });
            }
            // These computed properties depend on section contents and are re-announced in both
            // branches; CurrentSection is announced only when content was placed.
            this.InvokePropertyChanged("IsActive");
            this.InvokePropertyChanged("ContentName");
            this.InvokePropertyChanged("ExtendedContentName");
        }

        /// <summary>
        ///     Sets the scale factor for a <see cref="DeckControlType" />.
        /// </summary>
        public void SetScaleFactor(DeckControlType type, double scaleFactor)
        {
            // Recreates the dictionary if it has been set to null, for example by Dispose. The
            // indexer adds a new entry or overwrites the existing one for the type, and
            // ScaleFactor itself is not changed.
            if (this.ScaleFactors == null)
            {
                this.ScaleFactors = new Dictionary<DeckControlType, double>();
            }
            this.ScaleFactors[type] = scaleFactor;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.ScaleFactors)));
        }

        public void Dispose()
        {
            // Subscribers are dropped first, so the property setter below raises no notifications
            // while state is torn down.
            this.PropertyChanged = null;
            this.ScaleFactors.Clear();
            this.ScaleFactors = null;
            // The lists are cleared in place, so any other holder of these same list references
            // also sees them emptied.
            this.PossibleSections?.Clear();
            this.Sections?.Clear();
        }

        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Maximum allowed difference for each footprint dimension in CalculatePossibleSections.
        /// </summary>
        public const int SECTION_SIZE_TOLERANZ = 1000;
    }
}
