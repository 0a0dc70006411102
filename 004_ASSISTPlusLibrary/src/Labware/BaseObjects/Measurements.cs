/*
 * Keeps a labware item's sizes as integer values in properties named with MM and mirrors each one
 * into a pixel value for drawing, at a fixed scale of 0.05 pixels per unit. Measurements<W>
 * combines those sizes with a well configuration to build WPF path geometries: a rounded flange
 * outline, side views, single-well shapes and the positions of row and column labels. Generated
 * geometry and lists are cached, either on this object or on the well configuration, and are
 * rebuilt only when they are missing or while edit mode is on. DrawingBaseObject supplies the
 * edit-mode flag and a redraw event that is raised only in edit mode. SpacingInformation turns a
 * selected spacing into a count of well gaps for a given orientation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;

namespace ASSIST_Plus.Library.Labware.BaseObjects
{
    /// <summary>
    /// Abstract base holding the three integer sizes, their pixel mirrors and the cached
    /// geometries; equality and hashing look only at HeightMM, FootprintLengthMM and
    /// FootprintWidthMM.
    /// </summary>
    public abstract class Measurements : DrawingBaseObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Inset of the flange outline from each footprint edge, in the same units as the MM
        /// properties; CalcPixel turns 127 into 6.35 pixels.
        /// </summary>
        public const int FLANGE_WIDTH = 127;

        public const int FLANGE_HEIGHT = 241;

        /// <summary>
        /// Corner radius of the flange outline in the same units; CalcPixel turns 200 into 10
        /// pixels.
        /// </summary>
        public const int CORNER_RADIUS = 200;

        /// <summary>
        /// Pixels per unit; 0.05 is 1/20, which is why CalcMM multiplies by 20 to undo it.
        /// </summary>
        public const double FACTOR_MM_TO_PIXEL = 0.05;

        /// <summary>
        /// Names that make ConfigPropertyChanged call InvokeRedrawNeeded.
        /// </summary>
        public static List<string> REDRAW_PROPERTIES = new List<string> { "FootprintLengthMM", "FootprintWidthMM", "HeightMM"};

        private int _footPrintLengthMM;

        /// <summary>
        /// Pixel form of FootprintLengthMM, refreshed by that setter and left out of XML so only
        /// the integer is stored; CreateFlangeGeometry uses it as the horizontal extent.
        /// </summary>
        [XmlIgnore]
        public double FootprintLength
        {
            get { return _footprintLength; }
            set
            {
                // Exact double comparison, so any differing value, however small the difference,
                // is stored and announced.
                if (_footprintLength == value)
                {
                    return;
                }

                _footprintLength = value;
                this.OnPropertyChanged("FootprintLength");
            }
        }

        [XmlIgnore]
        public double SingleFootprintLength
        {
            get { return _singleFootprintLength; }
            set
            {
                if (_singleFootprintLength == value)
                {
                    return;
                }

                _singleFootprintLength = value;
                this.OnPropertyChanged("SingleFootprintLength");
            }
        }

        /// <summary>
        /// Serialized length; the setter stores the value, announces it, recomputes FootprintLength
        /// (which raises its own notification) and then calls InvokePropertyChanged. Listeners
        /// therefore see the integer change before the pixel one. Example: 12780 gives
        /// FootprintLength 639.
        /// </summary>
        [XmlElement]
        public int FootprintLengthMM
        {
            get { return _footPrintLengthMM; }
            set
            {
                if (_footPrintLengthMM != value)
                {
                    // Chained assignment stores the field and keeps a local copy in one step.
                    int newValue = _footPrintLengthMM = value;
                    this.OnPropertyChanged("FootprintLengthMM");
                    this.FootprintLength = CalcPixel(newValue);
                    InvokePropertyChanged("FootprintLengthMM");
                }
            }
        }

        private int _footprintWidthMM;

        /// <summary>
        /// Pixel form of FootprintWidthMM; CreateFlangeGeometry uses it as the vertical extent.
        /// </summary>
        [XmlIgnore]
        public double FootprintWidth
        {
            get { return _footprintWidth; }
            set
            {
                if (_footprintWidth == value)
                {
                    return;
                }

                _footprintWidth = value;
                this.OnPropertyChanged("FootprintWidth");
            }
        }

        /// <summary>
        /// Same sequence as FootprintLengthMM, feeding FootprintWidth; 8550 becomes 427.5 pixels.
        /// </summary>
        [XmlElement]
        public int FootprintWidthMM
        {
            get { return _footprintWidthMM; }
            set
            {
                if (_footprintWidthMM != value)
                {
                    int newValue = _footprintWidthMM = value;
                    this.OnPropertyChanged("FootprintWidthMM");
                    this.FootprintWidth = CalcPixel(newValue);
                    InvokePropertyChanged("FootprintWidthMM");
                }
            }
        }

        private int _heightMM;

        /// <summary>
        /// Pixel form of HeightMM, refreshed by that setter.
        /// </summary>
        [XmlIgnore]
        public double Height
        {
            get { return _height; }
            set
            {
                if (_height == value)
                {
                    return;
                }

                _height = value;
                this.OnPropertyChanged("Height");
            }
        }

        [XmlIgnore]
        public double SingleHeight
        {
            get { return _singleHeight; }
            set
            {
                if (_singleHeight == value)
                {
                    return;
                }

                _singleHeight = value;
                this.OnPropertyChanged("SingleHeight");
            }
        }

        /// <summary>
        /// Same sequence as the other two sizes; GetClearHeight starts from this integer value, not
        /// from the pixel Height.
        /// </summary>
        [XmlElement]
        public int HeightMM
        {
            get { return _heightMM; }
            set
            {
                if (_heightMM != value)
                {
                    int newValue = _heightMM = value;
                    this.OnPropertyChanged("HeightMM");
                    this.Height = CalcPixel(newValue);
                    InvokePropertyChanged("HeightMM");
                }
            }
        }

        /// <summary>
        /// Rounded outline built by CreateFlangeGeometry. Equals on a PathGeometry compares
        /// references, because DependencyObject seals it that way, so any new instance is stored
        /// and announced even if it draws the same shape.
        /// </summary>
        [XmlIgnore]
        public PathGeometry Flange
        {
            get { return _flange; }
            set
            {
                if (Equals(_flange, value))
                {
                    return;
                }

                _flange = value;
                this.OnPropertyChanged("Flange");
            }
        }

        /// <summary>
        /// Landscape side view, filled by CreateSideViewGeometry(W) through the abstract overload.
        /// </summary>
        [XmlIgnore]
        public PathGeometry SideView
        {
            get { return _sideView; }
            set
            {
                if (Equals(_sideView, value))
                {
                    return;
                }

                _sideView = value;
                this.OnPropertyChanged("SideView");
            }
        }

        /// <summary>
        /// Portrait side view, filled alongside SideView but checked separately.
        /// </summary>
        [XmlIgnore]
        public PathGeometry SideViewPortrait
        {
            get { return _sideViewPortrait; }
            set
            {
                if (Equals(_sideViewPortrait, value))
                {
                    return;
                }

                _sideViewPortrait = value;
                this.OnPropertyChanged("SideViewPortrait");
            }
        }

        /// <summary>
        /// Filled by the abstract CreateSingleSideViewGeometry when CalculateMeasurements is asked
        /// for one item only.
        /// </summary>
        [XmlIgnore]
        public PathGeometry SingleSideView
        {
            get { return _singleSideView; }
            set
            {
                if (Equals(_singleSideView, value))
                {
                    return;
                }

                _singleSideView = value;
                this.OnPropertyChanged("SingleSideView");
            }
        }

        private double _footprintLength, _singleFootprintLength, _footprintWidth, _height, _singleHeight;

        private PathGeometry _flange, _sideView, _sideViewPortrait, _singleSideView;

        /// <summary>
        /// Scales by 0.05 and an optional factor: 1000 with factor 1 gives 50, and with factor 2
        /// gives 100.
        /// </summary>
        public static double CalcPixel(double size, double faktor = 1.0)
        {
            return size * FACTOR_MM_TO_PIXEL * faktor;
        }

        /// <summary>
        /// Inverse of CalcPixel for the same factor: 50 pixels with factor 1 gives 1000, and 100
        /// pixels with factor 2 gives 1000. A factor of 0 makes 1.0 / factor infinite, so the
        /// result is infinite or NaN.
        /// </summary>
        public static double CalcMM(double pixelSize, double factor = 1.0)
        {
            return (pixelSize * 20) * (1.0 / factor);
        }

        /// <summary>
        /// Sums HeightMM, the clearance height from the global parameters and the section depth,
        /// skipping whichever argument is null. Example: 1430 + 500 + 200 = 2130.
        /// </summary>
        public int GetClearHeight(StepAttributeGroup globalParameters, Section section)
        {
            int height = HeightMM;
            if (globalParameters != null)
                height += globalParameters.GetValue<int>(StepAttributeValueTypes.ClearanceHeight);
            if (section != null)
                height += section.Depth;
            return height;
        }

        /// <summary>
        /// Builds one well labelled 'A' and 0 with a shape in local coordinates from the origin,
        /// scaled by faktor, unlike CreateWellGeometries which uses the plain scale.
        /// </summary>
        public virtual Well CreateSingleWellGeometry(WellConfigurationBase config, double faktor)
        {
            Well well = new Well('A', 0, config);
            // Offsets the shape by half the difference between gap and well size so it sits
            // centred in one grid cell; a gap of 900 and a size of 700 give an offset of 100,
            // which is 5 pixels at faktor 1.
            well.Location = new Point(CalcPixel(((config.CollumnGap - config.Size) / 2), faktor), CalcPixel(((config.RowGap - config.Size) / 2), faktor));
            switch (config.Shape)
            {
                // Two clockwise half-circle arcs, top to bottom and back, each with a radius of
                // half the size; a size of 700 gives a 35-pixel diameter at faktor 1.
                case WellShape.Circle:
                    double start = 0;
                    double end = CalcPixel(config.Size, faktor);
                    double mid = CalcPixel((config.Size / 2), faktor);
                    Point top = new Point(mid, start);
                    Point bottom = new Point(mid, end);

                    double rad = CalcPixel((config.Size / 2), faktor);

                    List<PathSegment> segments = new List<PathSegment>();
                    segments.Add(new ArcSegment(bottom, new Size(rad, rad), 0.0, false, SweepDirection.Clockwise, true));
                    segments.Add(new ArcSegment(top, new Size(rad, rad), 0.0, false, SweepDirection.Clockwise, true));
                    PathFigure figure = new PathFigure(top, segments, true);
                    var geo = new PathGeometry();
                    geo.Figures.Add(figure);
                    well.Data = geo;
                    break;

                // Four lines from the origin, the last returning to the start; the figure is not
                // flagged closed, so that last line draws the closing edge. Any other shape value
                // leaves Data unset.
                case WellShape.Square:
                    double ystart = 0;
                    double xstart = 0;
                    Point start2 = new Point(xstart, ystart);
                    double len = CalcPixel(config.Size, faktor);

                    List<PathSegment> segments2 = new List<PathSegment>();
                    segments2.Add(new LineSegment(new Point(xstart + len, ystart), true));
                    segments2.Add(new LineSegment(new Point(xstart + len, ystart + len), true));
                    segments2.Add(new LineSegment(new Point(xstart, ystart + len), true));
                    segments2.Add(new LineSegment(new Point(xstart, ystart), true));
                    PathFigure figure2 = new PathFigure(start2, segments2, false);

                    var geo2 = new PathGeometry();
                    geo2.Figures.Add(figure2);
                    well.Data = geo2;
                    break;
            }

            return well;
        }

        /// <summary>
        /// Forwards to the base handler only for the three size properties, and asks for a redraw
        /// only for names in REDRAW_PROPERTIES; changes to any other property do neither here.
        /// </summary>
        protected override void ConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HeightMM" || e.PropertyName == "FootprintWidthMM" || e.PropertyName == "FootprintLengthMM")
            {
                base.ConfigPropertyChanged(sender, e);
            }
            if (REDRAW_PROPERTIES.Contains(e.PropertyName))
            {
                this.InvokeRedrawNeeded();
            }
        }

        /// <summary>
        /// Multiplication binds tighter than ^, so this is width XOR (length * height): width 3,
        /// length 2 and height 5 give 3 ^ 10 = 9. It uses the same three fields as Equals, so equal
        /// objects hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.FootprintWidthMM ^ this.FootprintLengthMM * this.HeightMM;
        }

        /// <summary>
        /// Compares the three sizes only, so any two Measurements objects with the same sizes are
        /// equal whatever their subclass or geometry.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            Measurements other = obj as Measurements;
            if (other != null)
            {
                return
                    this.HeightMM == other.HeightMM
                    && this.FootprintLengthMM == other.FootprintLengthMM
                    && this.FootprintWidthMM == other.FootprintWidthMM;
            }

            return false;
        }

        /// <summary>
        /// Disposes the base first, then clears each geometry through its setter, so a non-null
        /// geometry raises a change notification as it becomes null.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Flange = null;
            SideView = null;
            SideViewPortrait = null;
            SingleSideView = null;
        }

        protected Measurements()
        {
        }
    }

    /// <summary>
    /// Generic layer that ties geometry building to the well configuration type W; subclasses
    /// supply the side-view drawing.
    /// </summary>
    public abstract class Measurements<W> : Measurements
        where W : WellConfigurationBase
    {
        /// <summary>
        /// Builds the flange when needed and, if a configuration is given, either the single side
        /// view or both orientations. _doRedraw is off for the whole run, so setters that reach
        /// InvokeRedrawNeeded meanwhile raise nothing. An exception part way leaves it off.
        /// </summary>
        public virtual void CalculateMeasurements(W wellConfig, bool showOneItemOnly = false)
        {
            _doRedraw = false;
            CreateFlangeGeometry();

            if (wellConfig != null)
            {
                if (showOneItemOnly)
                {
                    CreateSingleSideViewGeometry(wellConfig);
                }
                else
                {
                    CreateSideViewGeometry(wellConfig);
                }
            }
            _doRedraw = true;
        }

        private void CreateFlangeGeometry()
        {
            // Reuses the existing outline unless edit mode forces a rebuild; FootprintLength and
            // FootprintWidth must be set first because they define the right and bottom edges.
            if (Flange == null || _editMode)
            {
                List<PathSegment> segments = new List<PathSegment>();
                // Outer edges lie FLANGE_WIDTH inside the footprint and corners start
                // CORNER_RADIUS further in. With FootprintLength 639, top1 is 6.35, top2 16.35,
                // right1 632.65 and right2 622.65.
                double top1 = Measurements.CalcPixel(Measurements.FLANGE_WIDTH);
                double top2 = top1 + Measurements.CalcPixel(Measurements.CORNER_RADIUS);
                double right1 = this.FootprintLength - Measurements.CalcPixel(Measurements.FLANGE_WIDTH);
                double right2 = right1 - Measurements.CalcPixel(Measurements.CORNER_RADIUS);
                double radius = Measurements.CalcPixel(Measurements.CORNER_RADIUS);
                Point line1 = new Point(right2, top1);
                ArcSegment arc1 = new ArcSegment(new Point(right1, top2), new Size(radius, radius),
                                             0.0, false, SweepDirection.Clockwise, true);
                segments.Add(new LineSegment(line1, true));
                segments.Add(arc1);

                double bottom1 = this.FootprintWidth - Measurements.CalcPixel(Measurements.FLANGE_WIDTH);
                double bottom2 = bottom1 - Measurements.CalcPixel(Measurements.CORNER_RADIUS);
                Point line2 = new Point(right1, bottom2);
                ArcSegment arc2 = new ArcSegment(new Point(right2, bottom1), new Size(radius, radius),
                                             0.0, false, SweepDirection.Clockwise, true);
                segments.Add(new LineSegment(line2, true));
                segments.Add(arc2);

                double left1 = Measurements.CalcPixel(Measurements.FLANGE_WIDTH);
                double left2 = left1 + Measurements.CalcPixel(Measurements.CORNER_RADIUS);
                Point line3 = new Point(left2, bottom1);
                ArcSegment arc3 = new ArcSegment(new Point(left1, bottom2), new Size(radius, radius),
                                        0.0, false, SweepDirection.Clockwise, true);
                segments.Add(new LineSegment(line3, true));
                segments.Add(arc3);

                Point line4 = new Point(left1, top2);
                ArcSegment arc4 = new ArcSegment(new Point(left2, top1), new Size(radius, radius),
                                        0.0, false, SweepDirection.Clockwise, true);
                segments.Add(new LineSegment(line4, true));
                segments.Add(arc4);

                var geo = new PathGeometry();
                // The path starts just right of the top-left corner and runs clockwise: top line,
                // arc, right line, arc, bottom line, arc, left line and a final arc back to the
                // start.
                geo.Figures.Add(new PathFigure(new Point(left2, top1), segments, true));

                this.Flange = geo;
            }
        }

        /// <summary>
        /// Numbers columns 1 to CollumnCount and places each label at the left edge of its well:
        /// first hole X plus index times gap minus half the size. Example: X 1438, gap 900, size
        /// 700, index 1 gives 1988, so 99.4 pixels. The list is stored on wellConfig and returned
        /// unchanged until edit mode forces a rebuild.
        /// </summary>
        public List<Pair<int, double>> CreateCollumnIdentifier(W wellConfig)
        {
            if (wellConfig.CollumnIdentifier.IsNullOrEmpty() || _editMode)
            {
                List<Pair<int, double>> collumnIdentifier = new List<Pair<int, double>>();
                for (int collumn = 0; collumn < wellConfig.CollumnCount; collumn++)
                {
                    int number = collumn + 1;
                    double x = Measurements.CalcPixel(wellConfig.FirstHolePosition.X + (collumn * wellConfig.CollumnGap) - (wellConfig.Size / 2));
                    collumnIdentifier.Add(new Pair<int,double>(number, x));
                }
                wellConfig.CollumnIdentifier = collumnIdentifier;
            }
            // Returns an empty list when the configuration still holds null.
            return wellConfig.CollumnIdentifier ?? new List<Pair<int, double>>();            
        }

        /// <summary>
        /// Same scheme as CreateCollumnIdentifier but vertical, using the top edge of each row of
        /// wells.
        /// </summary>
        public List<Pair<char,double>> CreateRowIdentifier(W wellConfig)
        {
            if (wellConfig.RowIdentifier.IsNullOrEmpty() || _editMode)
            {
                List<Pair<char, double>> rowIdentifier = new List<Pair<char, double>>(wellConfig.RowCount);
                for (int row = 0; row < wellConfig.RowCount; row++)
                {
                    // Letters wrap after Z: row 25 gives 'Z' and row 26 gives 'A' again.
                    char character = (char)((row % 26) + 'A');
                    double y = Measurements.CalcPixel(wellConfig.FirstHolePosition.Y + (row * wellConfig.RowGap) - (wellConfig.Size / 2));
                    rowIdentifier.Add(new Pair<char, double>(character, y));
                }
                wellConfig.RowIdentifier = rowIdentifier;
            }
            return wellConfig.RowIdentifier ?? new List<Pair<char, double>>();
        }

        /// <summary>
        /// Creates one Well per cell in row-major order, all columns of row A before row B, and
        /// caches the list on config. Each Location is half a gap before the hole centre, and the
        /// shape is drawn centred half a gap into local space. Example: X 1438, gap 900, index 0
        /// gives 49.4 plus 22.5, which is 71.9 = 1438 × 0.05.
        /// </summary>
        public virtual List<Well> CreateWellGeometries(W config)
        {
            if (config.WellInformations.IsNullOrEmpty() || _editMode)
            {
                List<Well> wells = new List<Well>();
                for (int row = 0; row < config.RowCount; row++)
                {
                    for (int collumn = 0; collumn < config.CollumnCount; collumn++)
                    {
                        // Rows become letters with the same wrap after Z as CreateRowIdentifier;
                        // columns are numbered from 1.
                        Well well = new Well((char)((row % 26) + 'A'), collumn + 1, config);
                        double x = Measurements.CalcPixel(config.FirstHolePosition.X + (collumn - 0.5) * config.CollumnGap);
                        double y = Measurements.CalcPixel(config.FirstHolePosition.Y + (row - 0.5) * config.RowGap);

                        well.Location = new Point(x, y);
                        wells.Add(well);

                        switch (config.Shape)
                        {
                            case WellShape.Circle:
                                double start = Measurements.CalcPixel((0.5 * config.RowGap - config.Size / 2));
                                double end = Measurements.CalcPixel((0.5 * config.RowGap + config.Size / 2));
                                double mid = Measurements.CalcPixel(0.5 * config.CollumnGap);
                                Point top = new Point(mid, start);
                                Point bottom = new Point(mid, end);

                                double rad = Measurements.CalcPixel((config.Size / 2));

                                List<PathSegment> segments = new List<PathSegment>();
                                segments.Add(new ArcSegment(bottom, new Size(rad, rad), 0.0, false, SweepDirection.Clockwise, true));
                                segments.Add(new ArcSegment(top, new Size(rad, rad), 0.0, false, SweepDirection.Clockwise, true));
                                PathFigure figure = new PathFigure(top, segments, true);

                                var geo = new PathGeometry();
                                geo.Figures.Add(figure);
                                well.Data = geo;
                                break;

                            // Square corners are offset by half the gap minus half the size, so
                            // the square is centred in its cell like the circle.
                            case WellShape.Square:
                                double ystart = Measurements.CalcPixel((0.5 * config.RowGap - config.Size / 2));
                                double xstart = Measurements.CalcPixel((0.5 * config.CollumnGap - config.Size / 2));
                                Point start2 = new Point(xstart, ystart);
                                double len = Measurements.CalcPixel(config.Size);

                                List<PathSegment> segments2 = new List<PathSegment>();
                                segments2.Add(new LineSegment(new Point(xstart + len, ystart), true));
                                segments2.Add(new LineSegment(new Point(xstart + len, ystart + len), true));
                                segments2.Add(new LineSegment(new Point(xstart, ystart + len), true));
                                segments2.Add(new LineSegment(new Point(xstart, ystart), true));
                                PathFigure figure2 = new PathFigure(start2, segments2, false);

                                var geo2 = new PathGeometry();
                                geo2.Figures.Add(figure2);
                                well.Data = geo2;
                                break;
                        }
                    }
                }
                config.WellInformations = wells;
            }
            // Returns an empty list when the configuration still holds null.
            return config.WellInformations ?? new List<Well>();
        }

        /// <summary>
        /// Subclasses draw the side outline for the given orientation.
        /// </summary>
        protected abstract PathGeometry CreateSideViewGeometry(W wellConfig, Orientation orientation);

        /// <summary>
        /// Fills each orientation only if it is missing or edit mode is on, checked independently,
        /// so one may be reused while the other is built.
        /// </summary>
        protected void CreateSideViewGeometry(W wellConfig)
        {
            if (this.SideView == null || _editMode)
            {
                this.SideView = CreateSideViewGeometry(wellConfig,Orientation.Landscape);
            }

            if (this.SideViewPortrait == null || _editMode)
            {
                this.SideViewPortrait = CreateSideViewGeometry(wellConfig, Orientation.Portrait);
            }
        }

        protected abstract void CreateSingleSideViewGeometry(W wellConfig);
    }

    /// <summary>
    /// Supplies the edit-mode flag, which forces cached geometry to be rebuilt in
    /// Measurements&lt;W&gt; and gates RedrawNeeded, plus the redraw event itself.
    /// </summary>
    public class DrawingBaseObject : LabwareBase, IEditableDrawingObject
    {
        public DrawingBaseObject()
        {
        }

        protected bool _editMode;
        /// <summary>
        /// Starts true; CalculateMeasurements clears it while it builds geometry.
        /// </summary>
        protected bool _doRedraw = true;

        public event EventHandler RedrawNeeded;

        /// <summary>
        /// Write-only; raises a notification only when the value actually changes.
        /// </summary>
        public virtual bool EditMode
        {
            set
            {
                if (_editMode == value)
                {
                    return;
                }

                _editMode = value;
                this.OnPropertyChanged("EditMode");
            }
        }

        /// <summary>
        /// All three must hold: redraw not suspended, at least one subscriber, and edit mode on.
        /// Outside edit mode size changes never raise RedrawNeeded.
        /// </summary>
        protected virtual void InvokeRedrawNeeded()
        {
            if (_doRedraw && this.RedrawNeeded != null && _editMode)
            {
                this.RedrawNeeded.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Drops every subscriber after the base disposal so the event no longer holds their
        /// references.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            RedrawNeeded = null;
        }
    }

    /// <summary>
    /// A spacing value plus the number of well gaps it spans for one orientation; compared by
    /// value.
    /// </summary>
    public class SpacingInformation
    {
        public int Spacing { get; private set; }

        /// <summary>
        /// Divides by 100 and rounds to one decimal: 900 gives "9 mm" and 450 gives "4.5 mm"; the
        /// decimal separator follows the current culture.
        /// </summary>
        public string SpacingText { get { return String.Format("{0} mm", Math.Round(Spacing / 100.0, 1)); } }

        public int WellDiff { get; private set; }

        /// <summary>
        /// Chooses the image by WellDiff, so a WellDiff of 2 gives a path ending in "2.png".
        /// </summary>
        public string ImageSource { get { return @"/VIALAB;component/Images/Steps/Spacing/" + WellDiff.ToString() + ".png"; } }


        /// <summary>
        /// Stores both values as given, with no checks.
        /// </summary>
        public SpacingInformation(int spacing, int wellCount)
        {
            this.Spacing = spacing;
            this.WellDiff = wellCount;
        }

        /// <summary>
        /// Reads the spacing from the group's selection element; if the group or its selection is
        /// null, it falls back to the spacing of a newly built SelectionElement.
        /// </summary>
        public SpacingInformation(StepAttributeGroup group, WellConfigurationBase wellConfig, Orientation orientation)
        {
            int spacing = group?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection)?.Spacing ?? new SelectionElement().Spacing;
            int spacingCount = 1;
            // A spacing of -1 means none was chosen; the else branch then uses one gap of the
            // current orientation.
            if (spacing != -1)
            {
                // A reservoir with a single row in landscape or a single column in portrait always
                // counts as one step, whatever the spacing.
                if (wellConfig is ReservoirWellConfiguration)
                {
                    if (((orientation == Orientation.Landscape && wellConfig.RowCount == 1)) || 
                        (orientation == Orientation.Portrait && wellConfig.CollumnCount == 1))
                    {
                        spacingCount = 1;
                    }
                    else
                    {
                        // Integer division truncates: a spacing of 1800 with a gap of 900 gives 2,
                        // and 1350 gives 1. A gap of 0 throws DivideByZeroException.
                        spacingCount = spacing / (orientation == Orientation.Landscape ? wellConfig.RowGap : wellConfig.CollumnGap); 
                    }
                }
                else
                {
                    spacingCount = spacing / (orientation == Orientation.Landscape ? wellConfig.RowGap : wellConfig.CollumnGap);
                }
            }
            else
            {
                // Landscape uses RowGap and portrait uses CollumnGap, so the spacing equals
                // exactly one step.
                spacing = orientation == Orientation.Landscape ? wellConfig.RowGap : wellConfig.CollumnGap;
                spacingCount = 1;
            }
            this.Spacing = spacing;
            this.WellDiff = spacingCount;
        }

        /// <summary>
        /// Same rules as the group constructor, but the spacing is passed in directly.
        /// </summary>
        public SpacingInformation(int spacingValue, WellConfigurationBase wellConfig, Orientation orientation)
        {
            int spacingCount = 1;
            if (spacingValue != -1)
            {
                if (wellConfig is ReservoirWellConfiguration)
                {
                    if (((orientation == Orientation.Landscape && wellConfig.RowCount == 1)) ||
                        (orientation == Orientation.Portrait && wellConfig.CollumnCount == 1))
                    {
                        spacingCount = 1;
                    }
                    else
                    {
                        spacingCount = spacingValue / (orientation == Orientation.Landscape ? wellConfig.RowGap : wellConfig.CollumnGap);
                    }
                }
                else
                {
                    spacingCount = spacingValue / (orientation == Orientation.Landscape ? wellConfig.RowGap : wellConfig.CollumnGap);
                }
            }
            else
            {
                spacingValue = orientation == Orientation.Landscape ? wellConfig.RowGap : wellConfig.CollumnGap;
                spacingCount = 1;
            }
            this.Spacing = spacingValue;
            this.WellDiff = spacingCount;
        }

        /// <summary>
        /// XOR of the two fields that Equals compares, so equal objects hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Spacing ^ this.WellDiff;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;

            SpacingInformation other = obj as SpacingInformation;
            if (other != null)
            {
                return this.Spacing == other.Spacing && this.WellDiff == other.WellDiff;
            }

            return false;
        }
    }
}
