using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.MovementCalculation;
using ASSIST_Plus.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace ASSIST_Plus.Library.Labware.Deck
{
    public class SectionContent : IDisposable, INotifyPropertyChanged
    {
        private ObservableCollection<WellGroup> _selectedWells;
        private ObservableCollection<WellGroup> _prevSelectedWells;

        private ObservableCollection<SpacingInformation> _availableSpacing;
        private SpacingInformation _selectedSpacing;
        private int _sampleCount;
        private PipetteMovementArea _movementArea;

        public Action<object, EventArgs> SelectedWellsChanged; 
        public Action<object, EventArgs> SelectedWellsManuallyChanged; 
        public Action<object, int> SelectedSpacingChanged; 

        public SectionContent()
        {
            SelectedWells = new ObservableCollection<WellGroup>();
            PrevStepSelectedWells = new ObservableCollection<WellGroup>();

            AvailableSpacing = new ObservableCollection<SpacingInformation>();

            MovementArea = new PipetteMovementArea();

            // Subscribers are notified before removed wells are disposed, so handlers can still
            // read them. Clear() raises a Reset with no OldItems, so wells removed that way are
            // not disposed here.
            SelectedWells.CollectionChanged += (o, e) =>
            {
                SelectedWellsChanged?.Invoke(this, e);

                // dispose the removed wells
                if (e.OldItems != null)
                {
                    foreach (var oi in e.OldItems)
                    {
                        ((WellGroup)oi).Dispose();
                    }
                }
            };

            // Membership in this collection is mirrored into each well's IsPrevious flag whenever
            // items are added or removed one by one.
            PrevStepSelectedWells.CollectionChanged += (o, e) =>
            {
                if (e.NewItems != null)
                    foreach (var item in e.NewItems)
                        ((WellGroup)item).IsPrevious = true;

                if (e.OldItems != null)
                    foreach (var item in e.OldItems)
                        ((WellGroup)item).IsPrevious = false;
            };
        }

        /// <summary>
        /// All the well groups the user has manually selected
        /// </summary>
        public ObservableCollection<WellGroup> SelectedWells
        {
            get => _selectedWells;
            private set
            {
                if (Equals(_selectedWells, value)) return;
                _selectedWells = value;
                OnPropertyChanged("SelectedWells");
            }
        }

        /// <summary>
        /// All the well groups that have previously been selected manually by the user
        /// </summary>
        public ObservableCollection<WellGroup> PrevStepSelectedWells
        {
            get => _prevSelectedWells;
            private set
            {
                if (Equals(_prevSelectedWells, value)) return;
                _prevSelectedWells = value;
                OnPropertyChanged("PrevStepSelectedWells");
            }
        }

        /// <summary>
        /// A list containing the different available spacings
        /// </summary>
        public ObservableCollection<SpacingInformation> AvailableSpacing
        {
            get => _availableSpacing;
            private set
            {
                if (Equals(_availableSpacing, value)) return;
                _availableSpacing = value;
                // SelectedSpacingIndex is raised as well because it is a position in this list and
                // changes when the list is replaced.
                OnPropertyChanged("SelectedSpacingIndex");
                OnPropertyChanged("AvailableSpacing");
            }
        }

        /// <summary>
        /// The selected spacing of the content
        /// </summary>
        public SpacingInformation SelectedSpacing
        {
            get => _selectedSpacing;
            set
            {
                if (Equals(_selectedSpacing, value)) return;
                _selectedSpacing = value;
                OnPropertyChanged("SelectedSpacingIndex");
                OnPropertyChanged("SelectedSpacing");
            }
        }

        /// <summary>
        /// This is the index which is based on the position in the list of AvailableSpacing. The only reason for this is for data binding on the user controls. 
        /// </summary>
        public int SelectedSpacingIndex
        {
            // Returns -1 when SelectedSpacing is null or not in the list, and 0 only when
            // AvailableSpacing itself is null.
            get => AvailableSpacing?.IndexOf(SelectedSpacing) ?? 0;
            set
            {
                if (SelectedSpacingIndex == value) return;
                // An index outside the list gives null, which clears the selection. The event then
                // reports the re-read index, which is -1 in that case rather than the requested
                // value.
                SelectedSpacing = AvailableSpacing?.ElementAtOrDefault(value);
                SelectedSpacingChanged?.Invoke(this, SelectedSpacingIndex);
                OnPropertyChanged("SelectedSpacingIndex");
            }
        }

        /// <summary>
        /// How many of the deck content concurrent sample section aspect will the user need to select.
        /// </summary>
        public int SampleCount
        {
            get => _sampleCount;
            set
            {
                if (_sampleCount == value) return;
                _sampleCount = value;
                OnPropertyChanged("SampleCount");
            }
        }

        /// <summary>
        /// The overall movement area of the pipette for the user selection
        /// </summary>
        public PipetteMovementArea MovementArea
        {
            get => _movementArea;
            set
            {
                if (Equals(_movementArea, value)) return;
                _movementArea = value;
                OnPropertyChanged("MovementArea");
            }
        }

        /// <summary>
        /// Calculates all the possible spacings of the content
        /// </summary>
        /// <param name="currentPipette">The given pipette</param>
        /// <param name="orientation">The orientation of the pipette</param>
        /// <param name="content">The content in which the pipette will interact with</param>
        public void CalcSpacing(Pipette.Pipette currentPipette, Orientation orientation, IDeckContent content)
        {
            // With no pipette, the current AvailableSpacing is left unchanged.
            if (currentPipette == null) return;

            var possibleSpacing = new List<SpacingInformation>();

            // we need to handle a reservoir differently since it has defined columns and rows on to of its orientation
            // we handle them that its row orientation doesn't matter so same as a plate with orientation by column
            if (content is Reservoir.Reservoir)
            {
                // Along rows, or with one column, a reservoir allows only the pipette's minimum
                // spacing at step 1.
                if (orientation == Orientation.Landscape || content.Wells.CollumnCount == 1)
                {
                    possibleSpacing.Add(new SpacingInformation(currentPipette.MinSpacing, 1));
                }
                else
                {
                    // The candidate step k starts at 1 and stays below the well count. The spacing
                    // is k times the gap. Example: 12 columns, gap 9, 8 channels, spacing range 9
                    // to 20. k=1 gives 9 and is kept. k=2 gives 18, but 8×2=16 > 12, so it is
                    // skipped. k=3 gives 27 > 20, which stops the loop. The result is one spacing
                    // of 9 with step 1.
                    for (var pipetteChannelLoop = 1; pipetteChannelLoop < content.Wells.CollumnCount; pipetteChannelLoop++)
                    {
                        var currentChannelJump = pipetteChannelLoop * content.Wells.CollumnGap;

                        // A smaller k is still too narrow for the pipette, so only this k is
                        // skipped. The spacing grows with k, so the first spacing over MaxSpacing
                        // ends the search.
                        if (currentPipette.MinSpacing > currentChannelJump) continue;
                        if (currentPipette.MaxSpacing < currentChannelJump) break;

                        // Every channel must land on a well. Channels × step must not exceed the
                        // number of wells along the axis.
                        if (currentPipette.Channels * pipetteChannelLoop > content.Wells.CollumnCount)
                            continue;

                        possibleSpacing.Add(new SpacingInformation(currentChannelJump, pipetteChannelLoop));
                    }
                }
            }
            else
            {
                var wellCount = orientation == Orientation.Landscape ? content.Wells.RowCount : content.Wells.CollumnCount;
                var wellGap = orientation == Orientation.Landscape ? content.Wells.RowGap : content.Wells.CollumnGap;

                for (var pipetteChannelLoop = 1; pipetteChannelLoop < wellCount; pipetteChannelLoop++)
                {
                    var currentChannelJump = pipetteChannelLoop * wellGap;

                    if (currentPipette.MinSpacing > currentChannelJump) continue;
                    if (currentPipette.MaxSpacing < currentChannelJump) break;

                    if (currentPipette.Channels * pipetteChannelLoop > wellCount)
                        continue;

                    possibleSpacing.Add(new SpacingInformation(currentChannelJump, pipetteChannelLoop));
                }
            }

            // The list is replaced rather than refilled. SelectedSpacing is kept as is, and its
            // index is looked up again in the new list.
            AvailableSpacing = new ObservableCollection<SpacingInformation>(possibleSpacing);
        }

        /// <summary>
        /// Clears the users previous well selection
        /// </summary>
        public void ClearPrevSelection()
        {
            // The flags are reset by hand first because Clear() raises a Reset with no OldItems,
            // so the handler below would never set IsPrevious back to false.
            foreach (var s in PrevStepSelectedWells)
                s.IsPrevious = false;

            PrevStepSelectedWells.Clear();
        }

        public void Dispose()
        {
            // Outside callbacks are detached before the collections are torn down.
            SelectedSpacingChanged = null;
            SelectedWellsChanged = null;
            SelectedWellsManuallyChanged = null;

            AvailableSpacing.DisposeList();
            AvailableSpacing = null;

            PrevStepSelectedWells.DisposeList();
            PrevStepSelectedWells = null;

            SelectedWells.DisposeList();
            SelectedWells = null;
        }

        #region Extensions

        /// <summary>
        /// Event raised when any property of the class has been updated
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoked when the PropertyChanged event has been raised
        /// </summary>
        /// <param name="propertyName">The class property which was changed</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that an unsubscribe between the null check and
            // the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
