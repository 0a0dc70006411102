using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace ASSIST_Plus.Library.Labware.BaseObjects
{
    /// <summary>
    /// Class for displaying groups of wells depending on the configuration of pipette channels and plate characteristics.
    /// </summary>
    public class WellGroup : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Count of channels
        /// </summary>
        public int ChannelCount { get; }

        private bool _isPrevious;
        private bool _isSelected;
        private bool _isHighlighted;
        private WellSelection _wellSelection;
        private SolidColorBrush _rainbowColorBrush;
        private SolidColorBrush _classicColorBrush;

        /// <summary>
        /// Well from which the group excised in main well.
        /// </summary>
        private Well _identifierWell;
        public Well IdentifierWell
        {
            get { return _identifierWell; }
            private set
            {
                if (Equals(_identifierWell, value))
                    return;

                _identifierWell = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Collection of present wells during group creation..
        /// </summary>
        private ReadOnlyCollection<Well> _wells;
        public ReadOnlyCollection<Well> Wells
        {
            get { return _wells; }
            private set
            {
                if (Equals(_wells, value))
                    return;

                _wells = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Inter-channel spacing.
        /// </summary>
        public SpacingInformation Spacing { get; }

        /// <summary>
        /// Well selection type.
        /// </summary>
        public WellSelection Selection
        {
            // While the stored value is Prev, the group reports None, so bindings and wells never
            // receive Prev as a selection.
            get { return _wellSelection == WellSelection.Prev ? WellSelection.None : _wellSelection; }
            set
            {
                // With Prev stored, setting None passes this check but fails the next one, because
                // Selection already reads None. The field then stays Prev until another value is
                // set.
                if (_wellSelection == value)
                    return;

                if (Selection != value)
                {
                    _wellSelection = value;
                    OnPropertyChanged();
                    // Wells is still null while a constructor sets this, so the wells are only
                    // given the value later, in CreateWells.
                    Wells?.ForEach(w => w.Selection = value);
                }
            }
        }

        /// <summary>
        /// A value of -1 means no integer spacing was given. CreateWells then only builds wells
        /// when Spacing is set.
        /// </summary>
        private int _spacingDiff = -1;

        /// <summary>
        /// A brush fill color. 
        /// </summary>
        public SolidColorBrush FillBrush
        {
            get { return _rainbowColorBrush; }
            set
            {
                if (Equals(_rainbowColorBrush, value))
                    return;

                if (FillBrush != value)
                {
                    _rainbowColorBrush = value;
                    OnPropertyChanged();
                    Wells?.ForEach(w => w.FillBrush = value);
                }
            }
        }

        /// <summary>
        /// Well group selection hint about previous selection.
        /// </summary>
        public bool IsPrevious
        {
            get { return _isPrevious; }
            set
            {
                if (_isPrevious == value)
                    return;

                if (IsPrevious != value)
                {
                    _isPrevious = value;
                    OnPropertyChanged();
                    Wells?.ForEach(w => w.IsPrevious = value);
                }
            }
        }

        /// <summary>
        /// Well group selection hint.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;

                if (IsSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged();
                    Wells?.ForEach(w => w.IsSelected = value);
                }
            }
        }

        /// <summary>
        /// Well group highlight hint.
        /// </summary>
        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                if (_isHighlighted == value)
                    return;

                if (IsHighlighted != value)
                {
                    _isHighlighted = value;
                    OnPropertyChanged();
                    Wells?.ForEach(w => w.IsHighlighted = value);
                }
            }
        }

        private int? _configurationVolume;
        public int? ConfigurationVolume
        {
            get { return _configurationVolume; }
            set
            {
                if (Equals(_configurationVolume, value))
                    return;

                _configurationVolume = value;
                OnPropertyChanged();
            }
        }

        private bool _forceLockWellPreviousState;
        /// <summary>
        /// Lock the state of wells
        /// Can use when we want to lock the state of wells regardless of what the main well is selected
        /// </summary>
        public bool ForceLockWellPreviousState
        {
            get { return _forceLockWellPreviousState; }
            set
            {
                if (_forceLockWellPreviousState == value)
                    return;

                _forceLockWellPreviousState = value;
                OnPropertyChanged();
            }
        }

        public override int GetHashCode()
        {
            // Only the identifier well is hashed. Groups that Equals treats as equal always share
            // it, so the hash stays consistent.
            return IdentifierWell?.GetHashCode() ?? 0;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            if (obj is WellGroup other)
            {
                if (IdentifierWell == null && other.IdentifierWell != null) return false;
                if (!Equals(IdentifierWell, other.IdentifierWell)) return false;
                if (!Spacing?.Equals(other.Spacing) ?? other.Spacing != null) return false;
                // Wells are compared in order, so the same wells in a different order do not count
                // as equal.
                if (Wells == null || other.Wells == null ? Wells != other.Wells : !Wells.SequenceEqual(other.Wells)) return false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Create an instance of the "well group" class. Use coordinates in the wells configuration to define which well will be the main well.
        /// </summary>
        /// <param name="idWellCoord">Coordinates in the wellGroup - the well to use to create the group</param>
        /// <param name="wellConfig">Containing configuration wells</param>
        /// <param name="channelCount">Number of channels that are using the wellGroup</param>
        /// <param name="spacing">Specify spacing between wells</param>
        public WellGroup(Pair<int, int> idWellCoord, WellConfigurationBase wellConfig, int channelCount, SpacingInformation spacing)
        {
            Well mainWell = null;
            // If no well matches the coordinates, nothing else is set. The group keeps a null
            // IdentifierWell, ChannelCount 0 and null Wells.
            if (wellConfig?.WellInformations?.IsNullOrEmpty() == false)
            {
                mainWell = wellConfig.WellInformations.Find(w => w.CoordinatesCalc.Equals(idWellCoord));
            }
            if (mainWell != null)
            {
                this.IdentifierWell = mainWell;
                this.ChannelCount = channelCount;
                this.Spacing = spacing;

                // Here the matching wells are only collected, and their state is left as it is.
                this.CreateWells(useSelected: true, @gatherOnly: true);
            }
        }

        /// <summary>
        /// Create an instance of the "well group" class. Use coordinates in the wells configuration to define which well will be the main well.
        /// </summary>
        /// <param name="idWellCoord">Coordinates in the wellGroup - the well to use to create the group</param>
        /// <param name="wellConfig">Containing configuration wells</param>
        /// <param name="channelCount">Number of channels that are using the wellGroup</param>
        /// <param name="spacing">Specify spacing between wells</param>
        /// <param name="selectionBrush">Select supplied wells.</param>
        /// <param name="fillBrush">Wells fill brush</param>
        public WellGroup(Pair<int, int> idWellCoord, WellConfigurationBase wellConfig, int channelCount, SpacingInformation spacing, WellSelection selectionBrush, SolidColorBrush fillBrush)
        {
            Well mainWell = null;
            if (wellConfig?.WellInformations?.IsNullOrEmpty() == false)
            {
                mainWell = wellConfig.WellInformations.Find(w => w.CoordinatesCalc.Equals(idWellCoord));
            }
            if (mainWell != null)
            {
                this.IdentifierWell = mainWell;
                this.ChannelCount = channelCount;
                this.Spacing = spacing;

                // Prev is written straight to the field so the brush is not applied. CreateWells
                // then leaves each well's selection and brush unchanged.
                if (selectionBrush != WellSelection.Prev)
                {
                    this.Selection = selectionBrush;
                    this.FillBrush = fillBrush;
                }
                else
                {
                    _wellSelection = selectionBrush;
                }

                this.CreateWells(useSelected: true, @gatherOnly: false);
            }
        }

        /// <summary>
        /// Create an instance of the "well group" class
        /// </summary>
        /// <param name="idWell">Containing well from which the group is excised</param>
        /// <param name="channelCount">Number of channels that are using the wellGroup</param>
        /// <param name="spacing">Specify spacing between wells</param>
        /// <param name="selectionBrush">Select supplied wells.</param>
        /// <param name="fillBrush">Wells fill brush</param>
        public WellGroup(Well idWell, int channelCount, SpacingInformation spacing, WellSelection selectionBrush, SolidColorBrush fillBrush = null, bool gatherOnly = false)
        {
            this.IdentifierWell = idWell;
            this.ChannelCount = channelCount;
            this.Spacing = spacing;
            if (selectionBrush != WellSelection.Prev)
            {
                this.Selection = selectionBrush;
                this.FillBrush = fillBrush;
            }
            else
            {
                _wellSelection = selectionBrush;
            }

            // useSelected is false here, so wells that are already selected are left out unless
            // the selection is Prev or ManualFilling.
            this.CreateWells(useSelected: false, @gatherOnly: @gatherOnly);
        }

        /// <summary>
        /// Create an instance of the "well group" class
        /// </summary>
        /// <param name="idWell">Containing well from which the group is excised</param>
        /// <param name="channelCount">Number of channels that are using the wellGroup</param>
        /// <param name="spacing">Specify spacing between wells</param>
        /// <param name="selectionBrush">Select supplied wells.</param>
        /// <param name="fillBrush">Wells fill brush</param>
        /// <param name="classicColorBrush">Wells classic color brush</param>
        public WellGroup(Well idWell, int channelCount, int spacing, WellSelection selectionBrush, SolidColorBrush fillBrush, SolidColorBrush classicColorBrush)
        {
            this.IdentifierWell = idWell;
            this.ChannelCount = channelCount;
            // This integer is only used when Spacing is null, which is always the case for this
            // constructor.
            this._spacingDiff = spacing;
            if (selectionBrush != WellSelection.Prev)
            {
                this.Selection = selectionBrush;
                this.FillBrush = fillBrush;
            }
            else
            {
                _wellSelection = selectionBrush;
            }

            this.CreateWells(useSelected: true, @gatherOnly: false);
        }

        /// <summary>
        /// Create a group of wells.
        /// </summary>
        private void CreateWells(bool useSelected, bool gatherOnly = false)
        {
            List<Well> tmp = new List<Well>();
            // Without Spacing and without a positive integer spacing, the group ends up with an
            // empty well list rather than null.
            if (Spacing != null || _spacingDiff > 0)
            {
                // The WellDiff of Spacing takes precedence over the integer spacing.
                int spacingDiff = Spacing?.WellDiff ?? _spacingDiff;

                // Only wells sharing the identifier well's first coordinate are candidates. A null
                // WellInformations yields no wells.
                var filterWells = IdentifierWell.WellConfiguration.WellInformations?
                    .Where(w => w.CoordinatesCalc.Item1 == IdentifierWell.CoordinatesCalc.Item1).ToList();

                // The loop takes ChannelCount steps of spacingDiff, one well per channel. For
                // example, 4 channels, spacing 2 and an identifier at second coordinate 1 give
                // offsets 1, 3, 5 and 7. A spacing or channel count of zero or less makes no
                // iterations.
                for (int i = 0; i < ChannelCount * spacingDiff; i += spacingDiff)
                {
                    // The group stops at the plate edge: RowCount bounds a landscape well and
                    // CollumnCount a portrait one. Channels past the edge get no well.
                    if (IdentifierWell.Orientation == Orientation.Landscape && (IdentifierWell.CoordinatesCalc.Item2 + i) >= IdentifierWell.WellConfiguration.RowCount)
                        break;

                    if (IdentifierWell.Orientation == Orientation.Portrait && (IdentifierWell.CoordinatesCalc.Item2 + i) >= IdentifierWell.WellConfiguration.CollumnCount)
                        break;

                    var well = filterWells?.Find(w => w.CoordinatesCalc.Item2 == IdentifierWell.CoordinatesCalc.Item2 + i);
                    if (well != null)
                    {
                        // This skips wells another selection already holds, unless useSelected is
                        // set or the selection is Prev or ManualFilling.
                        if (useSelected || !well.IsSelected || _wellSelection == WellSelection.Prev || _wellSelection == WellSelection.ManualFilling)
                        {
                            if (!gatherOnly)
                            {
                                if (IsSelected)
                                {
                                    well.IsSelected = true;
                                }

                                if (IsPrevious)
                                {
                                    well.IsPrevious = true;
                                }

                                if (IsHighlighted)
                                {
                                    well.IsHighlighted = true;
                                }

                                // With Prev the wells keep their own selection and brush, and only
                                // the flags above are copied.
                                if (_wellSelection != WellSelection.Prev)
                                {
                                    well.Selection = Selection;
                                    well.FillBrush = FillBrush;
                                }
                            }
                            tmp.Add(well);
                        }
                    }
                }
            }

            // Wells is replaced as a whole, so a single change notification covers the new set.
            this.Wells = tmp.AsReadOnly();
        }

        /// <summary>
        /// True when the supplied well group shares at least one well with this well group
        /// </summary>
        public bool Intersects(WellGroup other)
        {
            // A null group, or null Wells on either side, counts as no overlap.
            return other?.Wells?.Any(w => this.Wells?.Contains(w) ?? false) ?? false;
        }

        /// <summary>
        /// Repaint the expanded array wells with a new value for all variables.
        /// </summary>
        public void Refresh(bool onlyPrevious = false)
        {
            // Unlike CreateWells, this also writes false values, so wells are brought fully in
            // line with the group. While the group holds Prev, the wells receive None as their
            // selection.
            this.Wells?.ForEach(well =>
            {
                // With onlyPrevious set, only the IsPrevious hint is repainted.
                if (!onlyPrevious)
                {
                    well.IsSelected = this.IsSelected;
                    well.IsHighlighted = this.IsHighlighted;
                    well.Selection = this.Selection;
                    well.FillBrush = this.FillBrush;
                }
                // While the lock is set, each well's IsPrevious is kept as it is, whatever the
                // group's value.
                if (!ForceLockWellPreviousState)
                {
                    well.IsPrevious = this.IsPrevious;
                }
            });
        }

        public void Dispose()
        {
            // This raises PropertyChanged for both properties, so bound views see the group
            // emptied.
            this.IdentifierWell = null;
            this.Wells = null;
        }

        /// <summary>
        /// This keeps subscribed handlers out of binary serialization of the group.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
