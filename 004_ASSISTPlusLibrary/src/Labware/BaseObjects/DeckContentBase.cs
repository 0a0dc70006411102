/*
 * Provides a base for deck items that pair a well configuration with a measurements object, and
 * the parameterless constructor creates both. The property setters move the RedrawNeeded
 * subscription from the old child to the new one. A redraw request from either child therefore
 * runs InvokeRedrawNeeded, which in edit mode recalculates measurements from the wells before
 * raising the base redraw. Edit mode, unsaved-change checks, equality and disposal all reach both
 * children. Well creation builds geometries through the measurements, then stamps the requested
 * orientation onto wells that have none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Utility;
using System.Windows;
using System.Xml.Serialization;

namespace ASSIST_Plus.Library.Labware.BaseObjects
{
    public abstract class DeckContentBase<W, M>
        : DrawingBaseObject, IDeckContent
        where W : WellConfigurationBase, new()
        where M : Measurements<W>, new()
    {

        #region Fields

        private M _measurements;
        private W _wells;

        #endregion

        #region Constructor

        public DeckContentBase()
        {
            Measurements = new M();
            Wells = new W();
        }

        /// <summary>
        /// When isNew is false this behaves exactly like the parameterless constructor; when true
        /// the status starts as New.
        /// </summary>
        public DeckContentBase(bool isNew = false)
            : this()
        {
            if(isNew)
                CurrentStatus = Logic.Enums.ChangeStatus.New;
        }

        #endregion

        #region Properties
        [XmlElement]
        public M Measurements
        {
            get { return _measurements; }
            set
            {
                // Assigning an equal value returns here, so the handler is not moved and no change
                // notification fires.
                if (Equals(_measurements, value))
                    return;

                // Unhooking the old instance stops its redraw requests from reaching this object
                // once it is replaced.
                if (_measurements != null)
                    _measurements.RedrawNeeded -= Property_RedrawNeeded;

                _measurements = value;
                // The change is raised under both the interface-qualified name and the plain
                // property name.
                OnPropertyChanged("ASSIST_Plus.Library.Labware.BaseObjects.IDeckContent.Measurements");
                OnPropertyChanged("Measurements");

                if (value != null)
                {
                    InvokePropertyChanged(nameof(Measurements));
                    value.RedrawNeeded += Property_RedrawNeeded;
                }
            }
        }

        [XmlElement]
        public W Wells
        {
            get { return _wells; }
            set
            {
                if (Equals(_wells, value))
                    return;

                if (_wells != null)
                    _wells.RedrawNeeded -= Property_RedrawNeeded;

                _wells = value;
                OnPropertyChanged("ASSIST_Plus.Library.Labware.BaseObjects.IDeckContent.Wells");
                // SortVolume is derived from Wells, so it is announced whenever Wells changes.
                OnPropertyChanged(nameof(SortVolume));
                OnPropertyChanged("Wells");

                if (value != null)
                {
                    InvokePropertyChanged(nameof(Wells));
                    value.RedrawNeeded += Property_RedrawNeeded;
                }
            }
        }

        #endregion

        #region EditMode
        public override bool EditMode
        {
            set
            {
                _editMode = value;
                // Both children are dereferenced directly, so they must be set; after Dispose both
                // are null.
                Wells.EditMode = value;
                Measurements.EditMode = value;
            }
        }
        #endregion


        #region Interface
        Measurements IDeckContent.Measurements
        {
            get { return Measurements; }
        }

        WellConfigurationBase IDeckContent.Wells
        {
            get { return Wells; }
        }

        [XmlIgnore]
        public int SortVolume => Wells?.NominalWellVolume ?? 0;


        public Point GetFirstHolePositionByOrientation(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.Landscape:
                {
                    // 边
                    return Wells.FirstHolePosition;
                }

                // Rotates the first hole position: new X is the old Y, and new Y is measured from
                // the far footprint edge. For example, length 127.76, 12 columns, gap 9 and first
                // X 14.38 give 127.76 - (11*9 + 14.38) = 14.38, which is truncated to 14.
                case Orientation.Portrait:
                {
                    // 边
                    return new Point(Wells.FirstHolePosition.Y,
                        (int)(Measurements.FootprintLengthMM -
                              ((Wells.CollumnCount - 1) * Wells.CollumnGap + Wells.FirstHolePosition.X)));
                }
                default:
                {
                    // Any orientation other than Landscape or Portrait throws.
                    throw new NotImplementedException("Orientierungstyp wird nicht unterstützt.");
                }
            }
        }

        public List<Well> CreateWells(Orientation orientation)
        {
            // Geometries are built first, and only wells whose orientation is still null receive
            // the argument, so earlier assignments are kept; the returned list may be null or
            // empty.
            Measurements.CreateWellGeometries(Wells);
            if (!Wells.WellInformations.IsNullOrEmpty())
                Wells.WellInformations
                    .Where(w => w.Orientation == null)
                    .ForEach(i => i.Orientation = orientation);
            return Wells.WellInformations;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Deleted always counts as unsaved. Changed, New and Saved count as unsaved if the own
        /// flag or either child reports changes, with a null child counting as unchanged. Any other
        /// status returns false.
        /// </summary>
        public override bool UnsavedChanges()
        {
            switch (CurrentStatus)
            {
                case Logic.Enums.ChangeStatus.Deleted:
                    return true;
                case Logic.Enums.ChangeStatus.Changed:
                case Logic.Enums.ChangeStatus.New:
                case Logic.Enums.ChangeStatus.Saved:
                    if(!_unsavedChanges)
                        if(!(Measurements?.UnsavedChanges() ?? false))
                            if(!(Wells?.UnsavedChanges() ?? false))
                                return false;
                    return true;
                default:
                    return false;
            }
        }
        protected override void InvokeRedrawNeeded()
        {
            // Recalculation happens before the base event, so redraw listeners see updated
            // measurements; outside edit mode, or with a missing child, only the event fires.
            if (Measurements != null && Wells != null && _editMode)
                Measurements.CalculateMeasurements(Wells);

            base.InvokeRedrawNeeded();
        }

        #endregion


        private void Property_RedrawNeeded(object sender, EventArgs e)
        {
            InvokeRedrawNeeded();
        }

        #region Object Overrides
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }


        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                DeckContentBase<W, M> test;
                if ((test = obj as DeckContentBase<W, M>) != null)
                {
                    // With a missing child the comparison is false even against the same instance.
                    if (Wells == null || Measurements == null)
                        return false;

                    if(!Wells.Equals(test.Wells))
                        return false;

                    if (!Measurements.Equals(test.Measurements))
                        return false;

                    return true;
                }
            }

            return false;
        }

        #region IDisposable
        /// <summary>
        /// Assigning null goes through the setters, which unhook the redraw handlers and raise
        /// change notifications.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Wells.DisposeIfNotNull();
            Wells = null;
            Measurements.DisposeIfNotNull();
            Measurements = null;
        }
        #endregion

        #endregion
    }
}
