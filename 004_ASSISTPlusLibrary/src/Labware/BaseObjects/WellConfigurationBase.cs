/*
 * Holds a well plate's grid layout (rows, columns, gaps, shape, size, depth, volume and first-hole
 * position) as XML-serialized properties that raise change notifications. Each setter returns
 * early when the value is unchanged, so no notification or redraw follows a no-op assignment.
 * ConfigPropertyChanged passes on only the names in REDRAW_PROPERTIES to the base and then
 * requests a redraw. The first-hole Point is serialized through a "x;y" text form and exposed as
 * separate X and Y values for binding. The computed well and identifier lists are not serialized,
 * are left out of Equals and are released in Dispose.
 */
namespace ASSIST_Plus.Library.Labware.BaseObjects
{
    using System.Windows;
    using System.Collections.Generic;
    using Enums;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System;
    using ASSIST_Plus.Utility.BuisnessObjects;
    using ASSIST_Plus.Utility;

    public class WellConfigurationBase : DrawingBaseObject
    {
        /// <summary>
        /// Names of properties whose changes force a redraw. SizeBottom, NominalWellVolume and
        /// FirstHolePositionText are absent, so their changes never redraw. FirstHolePosition is
        /// absent too, but its setter also raises the listed X and Y names.
        /// </summary>
        public static List<string> REDRAW_PROPERTIES = new List<string>()
        {
            nameof(BottomShape),
            nameof(CollumnCount),
            nameof(CollumnGap),
            nameof(Depth),
            nameof(FirstHolePosition_X),
            nameof(FirstHolePosition_Y),
            nameof(RowCount),
            nameof(RowGap),
            nameof(Shape),
            nameof(Size),
            nameof(VShapeDepth)
        };

        private WellBottomShape _bottomShape;
        private int _cols;
        private int _colGap;
        private int _depth;
        private int _nominalWellVolume;
        private int _vHeight;
        private Point _firstHolePosition;
        private int _rows;
        private int _rowGap;
        private WellShape _shape;
        private int _size;
        private int _sizeBottom;
        private List<Well> _wellInformations;
        private List<Pair<int, double>> _colIdentifier;
        private List<Pair<char, double>> _rowIdentifier;
        private string _iconWellCountText;

        [XmlElement()]
        public WellBottomShape BottomShape
        {
            get { return _bottomShape; }
            set
            {
                if (_bottomShape == value) return;
                _bottomShape = value;
                OnPropertyChanged(nameof(BottomShape));
            }
        }

        /// <summary>
        /// Number of collumns 
        /// </summary>
        [XmlElement()]
        public int CollumnCount
        {
            get { return _cols; }
            set
            {
                if (_cols == value) return;
                _cols = value;
                // Also notifies IconWellCountText so bindings re-read it; the base getter only
                // returns the stored text, so this does not recompute it unless a subclass
                // overrides the property.
                OnPropertyChanged("IconWellCountText");
                OnPropertyChanged("CollumnCount");
            }
        }

        /// <summary>
        /// Gap between with collumns
        /// </summary>
        [XmlElement()]
        public int CollumnGap
        {
            get { return _colGap; }
            set
            {
                if (_colGap == value) return;
                _colGap = value;
                OnPropertyChanged(nameof(CollumnGap));
            }
        }

        /// <summary>
        /// Depth of well
        /// </summary>
        [XmlElement()]
        public int Depth
        {
            get { return _depth; }
            set
            {
                if (_depth == value) return;
                _depth = value;
                OnPropertyChanged(nameof(Depth));
            }
        }

        /// <summary>
        /// how much volume is able to keep
        /// </summary>
        [XmlElement()]
        public virtual int NominalWellVolume
        {
            get { return _nominalWellVolume; }
            set
            {
                if (_nominalWellVolume == value) return;
                _nominalWellVolume = value;
                OnPropertyChanged(nameof(NominalWellVolume));
            }
        }

        [XmlElement()]
        public int VShapeDepth
        {
            get { return _vHeight; }
            set
            {
                if (_vHeight == value) return;
                _vHeight = value;
                OnPropertyChanged(nameof(VShapeDepth));
            }
        }

        [XmlIgnore()]
        public Point FirstHolePosition
        {
            get { return _firstHolePosition; }
            set
            {
                // Point equality compares X and Y by value, so assigning the same coordinates
                // raises nothing.
                if (_firstHolePosition.Equals(value)) return;
                _firstHolePosition = value;
                // Raising all four names keeps bindings to the Point, the X and Y parts and the
                // serialized text in step, whichever of them was set.
                OnPropertyChanged(nameof(FirstHolePosition_X));
                OnPropertyChanged(nameof(FirstHolePosition_Y));
                OnPropertyChanged(nameof(FirstHolePositionText));
                OnPropertyChanged(nameof(FirstHolePosition));
            }
        }

        [XmlIgnore()]
        public double FirstHolePosition_X
        {
            get { return FirstHolePosition.X; }
            set
            {
                if (FirstHolePosition_X == value) return;
                // The getter returns a copy of the struct, so changing X on it would be lost;
                // building a new Point and assigning it through FirstHolePosition stores it and
                // sends the notifications.
                FirstHolePosition = new Point(value, FirstHolePosition.Y);
                OnPropertyChanged(nameof(FirstHolePosition_X));
            }
        }

        [XmlIgnore()]
        public double FirstHolePosition_Y
        {
            get { return FirstHolePosition.Y; }
            set
            {
                if (FirstHolePosition_Y == value) return;
                FirstHolePosition = new Point(FirstHolePosition.X, value);
                OnPropertyChanged(nameof(FirstHolePosition_Y));
            }
        }

        [XmlElement()]
        public string FirstHolePositionText
        {
            // Formats with the current culture, so (12.5, 8) gives "12.5;8" where the decimal mark
            // is a point and "12,5;8" where it is a comma. The setter parses with the same
            // culture, so the round trip matches only when the culture is unchanged.
            get { return string.Format("{0};{1}", FirstHolePosition.X, FirstHolePosition.Y); }
            set
            {
                if (string.Equals(FirstHolePositionText, value)) return;
                var temp = value.Split(';');
                double x = 0;
                double y = 0;
                // With fewer than two parts the position falls back to (0, 0); parts after the
                // second are ignored. For example, "5" gives (0, 0).
                if (temp.Length>1)
                {
                    // A failed parse leaves that coordinate at 0 without an error, so "3;abc"
                    // gives (3, 0).
                    double.TryParse(temp[0], out x);
                    double.TryParse(temp[1], out y);
                }
                FirstHolePosition = new Point(x, y);
                OnPropertyChanged(nameof(FirstHolePositionText));
            }
        }

        /// <summary>
        /// Count of rows
        /// </summary>
        [XmlElement()]
        public int RowCount
        {
            get { return _rows; }
            set
            {
                if (_rows == value) return;
                _rows = value;
                OnPropertyChanged("IconWellCountText");
                OnPropertyChanged("RowCount");
            }
        }

        /// <summary>
        /// Gap between rows
        /// </summary>
        [XmlElement()]
        public int RowGap
        {
            get { return _rowGap; }
            set
            {
                if (_rowGap == value) return;
                _rowGap = value;
                OnPropertyChanged(nameof(RowGap));
            }
        }

        /// <summary>
        /// shape of well
        /// </summary>
        [XmlElement()]
        public WellShape Shape
        {
            get { return _shape; }
            set
            {
                if (_shape == value) return;
                _shape = value;
                OnPropertyChanged(nameof(Shape));
            }
        }

        /// <summary>
        /// Size of well
        /// </summary>
        [XmlElement()]
        public int Size
        {
            get { return _size; }
            set
            {
                if (_size == value) return;
                _size = value;
                OnPropertyChanged(nameof(Size));
            }
        }

        /// <summary>
        /// Size of the bottom of the well
        /// </summary>
        [XmlElement()]
        public int SizeBottom
        {
            get { return _sizeBottom; }
            set
            {
                if (_sizeBottom == value) return;
                _sizeBottom = value;
                OnPropertyChanged(nameof(SizeBottom));
            }
        }

        /// <summary>
        /// Contains the calculated well positionns
        /// </summary>
        [XmlIgnore()]
        public List<Well> WellInformations
        {
            get { return _wellInformations; }
            set
            {
                // List<T> does not override Equals, so this is a reference check. Changing the
                // existing list in place and assigning the same instance again raises no
                // notification.
                if (object.Equals(_wellInformations, value)) return;
                _wellInformations = value;
                OnPropertyChanged(nameof(WellInformations));
            }
        }

        [XmlIgnore()]
        public List<Pair<int, double>> CollumnIdentifier
        {
            get { return _colIdentifier; }
            set
            {
                if (object.Equals(_colIdentifier, value)) return;
                _colIdentifier = value;
                OnPropertyChanged(nameof(CollumnIdentifier));
            }
        }

        [XmlIgnore()]
        public List<Pair<char, double>> RowIdentifier
        {
            get { return _rowIdentifier; }
            set
            {
                if (object.Equals(_rowIdentifier, value)) return;
                _rowIdentifier = value;
                OnPropertyChanged(nameof(RowIdentifier));
            }
        } 

        [XmlIgnore()]
        public virtual string IconWellCountText
        {
            get
            {
                return _iconWellCountText;
            }
            set
            {
                if (string.Equals(_iconWellCountText, value)) return;
                _iconWellCountText = value;
                OnPropertyChanged(nameof(IconWellCountText));
            }
        }

        protected override void ConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names outside the list are dropped here entirely and never reach the base handler,
            // not only the redraw.
            if (REDRAW_PROPERTIES.Contains(e.PropertyName))
            {
                base.ConfigPropertyChanged(sender, e);
                InvokeRedrawNeeded();
            }
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so this is CollumnCount ^ (RowCount * Shape). With
            // 12 columns, 8 rows and a Shape value of 1 this is 12 ^ 8 = 4. It reads only fields
            // that Equals also compares, so equal objects hash alike.
            return CollumnCount ^ RowCount * (int)Shape;
        }

        public override bool Equals(object obj)
        {
            // The `as` cast accepts subclasses, so a derived configuration with the same layout
            // values counts as equal.
            if (Object.ReferenceEquals(this, obj)) return true;
            var that = obj as WellConfigurationBase;
            if (that != null)
            {
                // Only layout values are compared; SizeBottom, VShapeDepth, the icon text and the
                // computed lists do not affect equality.
                if (this.RowCount != that.RowCount) return false;
                if (this.RowGap != that.RowGap) return false;

                if (this.CollumnCount != that.CollumnCount) return false;
                if (this.CollumnGap != that.CollumnGap) return false;
                if (this.Shape != that.Shape) return false;
                if (this.Size != that.Size) return false;
                if (this.Depth != that.Depth) return false;
                if (this.BottomShape != that.BottomShape) return false;
                if (this.FirstHolePosition != that.FirstHolePosition) return false;
                if (this.NominalWellVolume != that.NominalWellVolume) return false;

                return true;
            }
            return false;
        }

        public override void Dispose()
        {
            // The base is disposed first, then each computed list is disposed and cleared through
            // its setter, which raises a change notification for it.
            base.Dispose();
            CollumnIdentifier.DisposeList();
            CollumnIdentifier = null;
            RowIdentifier.DisposeList();
            RowIdentifier = null;
            WellInformations.DisposeList();
            WellInformations = null;
        }
    }
}
