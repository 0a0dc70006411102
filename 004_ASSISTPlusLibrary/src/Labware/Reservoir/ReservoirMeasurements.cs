/*
 * Builds the WPF geometries that draw a reservoir: per-well rectangles for the top view, vertical
 * pickup-zone lines, a side-view outline of the body in either orientation, a single-well side
 * view, and the liquid filling shapes. Lengths from the configuration are converted with
 * Measurements.CalcPixel, mostly at factor 1. The top-view wells, the pickup lines and the single
 * side view are built only while missing, unless _editMode forces a rebuild. Side views branch on
 * ReservoirType: Block cuts one trough per well, the V types cut one channel, and CUSTOM has no
 * shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Library.Labware.Reservoir
{
    public class ReservoirMeasurements : Measurements<ReservoirWellConfiguration>
    {
        /// <summary>
        /// Inset removed from both ends of a well's long side in GetPickupZoneCoordinates. It is
        /// added to configuration values directly, so it shares their units.
        /// </summary>
        public const int PICKUPZONE_EDGE_DISTANCE = 200;

        private PathGeometry _path_SideView_Filling_Portrait;
        private PathGeometry _path_Top_PickupZone;
        private PathGeometry _path_SideView_Filling;

        #region Geometry / Path

        [XmlIgnore]
        public PathGeometry Path_Top_PickupZone
        {
            get { return _path_Top_PickupZone; }
            // The setters are private, so these paths change only through the builders below and
            // through Dispose.
            private set
            {
                if (Equals(_path_Top_PickupZone, value)) { return; }
                _path_Top_PickupZone = value; OnPropertyChanged("Path_Top_PickupZone");
            }
        }

        [XmlIgnore]
        public PathGeometry Path_SideView_Filling
        {
            get
            {
                return _path_SideView_Filling;
            }
            private set
            {
                if (Equals(_path_SideView_Filling, value)) { return; }
                // Path_SideView_Filling_Portrait is notified as well, because its getter falls
                // back to this path.
                _path_SideView_Filling = value; OnPropertyChanged("Path_SideView_Filling_Portrait");
                OnPropertyChanged("Path_SideView_Filling");
            }
        }

        [XmlIgnore]
        public PathGeometry Path_SideView_Filling_Portrait
        {
            get
            {
                // While no Portrait filling has been stored, the Landscape filling is returned, so
                // bindings get a shape in either orientation.
                return _path_SideView_Filling_Portrait ?? Path_SideView_Filling;
            }
            private set
            {
                if (Equals(_path_SideView_Filling_Portrait, value)) { return; }
                _path_SideView_Filling_Portrait = value; OnPropertyChanged("Path_SideView_Filling_Portrait");
            }
        }



        #endregion






        /// <summary>
        /// Rebuilds the top-view wells when none exist yet or in edit mode, writes them into
        /// config.WellInformations, and refreshes the pickup-zone lines. Otherwise the stored list
        /// is returned unchanged and the pickup lines are left as they are. Each Well gets a row
        /// letter, a 1-based column, a pixel Location from its grid position, and a rectangle of
        /// Size by Length drawn from its own origin.
        /// </summary>
        public override List<Well> CreateWellGeometries(ReservoirWellConfiguration config)
        {
            if (config.WellInformations.IsNullOrEmpty() || _editMode) // Wenn die WellGeometrie null ist (also bei Start)
            {
                List<Well> newGeometry = new List<Well>();

                for (int row = 0; row < config.RowCount; row++)
                {
                    for (int collumn = 0; collumn < config.CollumnCount; collumn++)
                    {
                        // Example: FirstHolePosition.X 1000 and CollumnGap 900 place column 2 at
                        // 2800 before scaling. Rows step by RowGap in the same way.
                        var x = Measurements.CalcPixel(config.FirstHolePosition.X + (collumn * config.CollumnGap), 1);
                        var y = Measurements.CalcPixel((config.FirstHolePosition.Y + (row * config.RowGap)), 1);

                        // Row index 0 becomes 'A' through the ASCII offset 65, and row 1 becomes
                        // 'B'. Columns are numbered from 1.
                        var well = new Well((char)(row + 65), collumn + 1, config) { Location = new Point(x, y) };

                        // Every well in the grid gets the same rectangle; only Location differs
                        // between wells.
                        var width = Measurements.CalcPixel(config.Size, 1);
                        var height = Measurements.CalcPixel(config.Length, 1);

                        var lines = new List<PathSegment>();
                        lines.Add(new LineSegment(new Point(width, 0), true));
                        lines.Add(new LineSegment(new Point(width, height), true));
                        lines.Add(new LineSegment(new Point(0, height), true));
                        lines.Add(new LineSegment(new Point(0, 0), true));

                        // The figure is left open, but its last segment returns to the origin, so
                        // the outline is still a full rectangle.
                        var figure = new PathFigure(new Point(0, 0), lines, false);
                        var geometry = new PathGeometry();
                        geometry.Figures.Add(figure);

                        well.Data = geometry;
                        newGeometry.Add(well);
                    }
                }

                // The pickup lines are rebuilt right after the new wells. They are computed from
                // the configuration's positions and sizes, not from the Well objects.
                config.WellInformations = newGeometry;

                CreatePath_Top_LinesPickupZone(config);
            }

            // The null fallback means callers always receive a list.
            return config.WellInformations ?? new List<Well>();
        }

        /// <summary>
        /// Builds one well for a preview at scale faktor, centred in a cell one column pitch wide
        /// and one row pitch high by offsetting half the spare space on each axis. config must be a
        /// ReservoirWellConfiguration, because Length is read through a cast. Example: CollumnGap
        /// 900 and Size 800 give an X offset of 50 before scaling.
        /// </summary>
        public override Well CreateSingleWellGeometry(WellConfigurationBase config, double faktor)
        {
            var well = new Well('A', 0, config)
            {
                Location = new Point(
                    Measurements.CalcPixel((config.CollumnGap - config.Size) / 2, faktor),
                    Measurements.CalcPixel((config.RowGap - (config as ReservoirWellConfiguration).Length) / 2, faktor))
            };

            var width = Measurements.CalcPixel(config.Size, faktor);
            var height = Measurements.CalcPixel((config as ReservoirWellConfiguration).Length, faktor);
            // When the existing wells are in Portrait, the rectangle's width and height are
            // swapped. The Location offsets keep their Landscape axes.
            if (config.WellInformations?.FirstOrDefault()?.Orientation == Orientation.Portrait)
            {
                var t = width;
                width = height;
                height = t;
            }

            var lines = new List<PathSegment>();
            lines.Add(new LineSegment(new Point(width, 0), true));
            lines.Add(new LineSegment(new Point(width, height), true));
            lines.Add(new LineSegment(new Point(0, height), true));
            lines.Add(new LineSegment(new Point(0, 0), true));

            var figure = new PathFigure(new Point(0, 0), lines, false);
            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            well.Data = geometry;

            return well;
        }

        /// <summary>
        /// Traces the side outline of the reservoir body as one figure, with y growing downward
        /// from the top edge at 0. Landscape cuts along the columns using FootprintLengthMM, X
        /// offsets, Size and CollumnGap. Portrait cuts along the rows using FootprintWidthMM, Y
        /// offsets, Length and RowGap. The path is returned, not stored.
        /// </summary>
        protected override PathGeometry CreateSideViewGeometry(ReservoirWellConfiguration config, Orientation orientation)
        {
            #region Calc Coordinates

            // The top edge is inset by the flange width at both ends. The flange occupies the
            // bottom FLANGE_HEIGHT of the body.
            var wellStartX = Measurements.CalcPixel(FLANGE_WIDTH, 1);

            var flangeHeight = Measurements.CalcPixel(FLANGE_HEIGHT, 1);

            var footprintHeight = Measurements.CalcPixel(HeightMM, 1);

            var fillingHeight = Measurements.CalcPixel(config.Depth, 1);

            double footprintLenght;
            double wellStartY;
            double wellSize;
            int wellGap;
            int wellCount;

            switch (orientation)
            {
                case Orientation.Landscape:

                    footprintLenght = Measurements.CalcPixel(FootprintLengthMM, 1);

                    wellStartY = Measurements.CalcPixel(config.FirstHolePosition_X, 1);

                    wellSize = Measurements.CalcPixel(config.Size, 1);
                    wellGap = config.CollumnGap;
                    wellCount = config.CollumnCount;

                    break;

                case Orientation.Portrait:

                    footprintLenght = Measurements.CalcPixel(FootprintWidthMM, 1); ;

                    wellStartY = Measurements.CalcPixel(config.FirstHolePosition_Y, 1);

                    wellSize = Measurements.CalcPixel(config.Length, 1);
                    wellGap = config.RowGap;
                    wellCount = config.RowCount;

                    break;

                default: throw new ArgumentOutOfRangeException(nameof(orientation), orientation, $"Die Orientierung '{orientation}' wird für die Seitenansicht von '{nameof(Reservoir)}' nicht unterstützt.");
            }

            #endregion


            var path = new PathGeometry();
            // The figure starts at the left inset on the top edge. After the wells, the final
            // segments walk the right flange, the bottom and the left flange back to this point.
            var figure = new PathFigure { StartPoint = new Point(wellStartX, 0), IsClosed = true };

            path.Figures.Add(figure);

            // Linie bis zum ersten Wells
            figure.Segments.Add(new LineSegment(new Point(wellStartY, 0), true));

            // Wells are cut into the top edge down to fillingHeight. A Type not listed here adds
            // no well segments, so only the body outline is drawn.
            switch (config.Type)
            {
                case ReservoirType.Block:

                    #region Columns

                    // wellGap is still unscaled here, unlike wellStartY and wellSize, so it is
                    // converted once before the loop.
                    var colGapScaled = Measurements.CalcPixel(wellGap, 1);

                    // Each pass draws one trough: down the left wall, across the bottom, up the
                    // right wall, then along the top towards the next well.
                    for (int i = 0; i < wellCount; i++)
                    {
                        // Linie zum ersten Loch hoch
                        figure.Segments.Add(new LineSegment(
                            new Point(wellStartY + (i * colGapScaled), fillingHeight), true));

                        // Linie über die untere Oberfläche
                        figure.Segments.Add(new LineSegment(
                            new Point(wellStartY + (i * colGapScaled) + wellSize, fillingHeight), true));

                        // Loch
                        figure.Segments.Add(new LineSegment(
                            new Point(wellStartY + (i * colGapScaled) + wellSize, 0), true));

                        // Linie bis zum Beginn der 2. Säule
                        var lineLength = wellStartY + ((i + 1) * colGapScaled);

                        // Clamps the run after the last well to the right inset. Example: with
                        // wellStartY 100, a scaled gap of 90 and the inset at 300, the run after
                        // well 2 would reach 370 and is cut to 300.
                        lineLength = lineLength > footprintLenght - wellStartX
                            ? footprintLenght - wellStartX
                            : lineLength;

                        figure.Segments.Add(new LineSegment(new Point(lineLength, 0), true));
                    }

                    #endregion
                    break;
                // V types form a single channel. Landscape draws a V down to the midpoint at
                // fillingHeight; Portrait draws a flat-bottomed trough across the full well size.
                case ReservoirType.V_Shape_10: case ReservoirType.V_Shape_25: case ReservoirType.V_Shape_100:
                    #region Row

                    switch (orientation)
                    {
                        case Orientation.Landscape:

                            // Linie bis zum ersten Loch
                            figure.Segments.Add(
                                new LineSegment(new Point(wellStartY + (wellSize / 2), fillingHeight), true));

                            // Linie über die untere Oberfläche
                            figure.Segments.Add(new LineSegment(new Point(wellStartY + wellSize, 0), true));
                            
                            break;

                        case Orientation.Portrait:

                            // Linie bis zum Loch hoch
                            figure.Segments.Add(new LineSegment(new Point(wellStartY, fillingHeight), true));

                            // Linie über die untere Oberfläche
                            figure.Segments.Add(
                                new LineSegment(new Point(wellStartY + wellSize, fillingHeight), true));

                            figure.Segments.Add(new LineSegment(new Point(wellStartY + wellSize, 0), true));
                            break;


                        default: throw new ArgumentOutOfRangeException(nameof(orientation), orientation, $"Die Orientierung '{orientation}' wird für die Seitenansicht von '{nameof(Reservoir)}' nicht unterstützt.");

                    }



                    #endregion
                    break;

                case ReservoirType.CUSTOM:

                    #region Custom

                    // With a debugger attached, execution pauses and then continues with the
                    // outline only. Otherwise NotImplementedException is thrown.
                    if (Debugger.IsAttached) { Debugger.Break(); } else { throw new NotImplementedException(); }

                    #endregion
                    break;
            }


            // Linie bis zum letzen Wells
            figure.Segments.Add(new LineSegment(new Point(footprintLenght - wellStartX, 0), true));

            // Rechte obere Ecke
            figure.Segments.Add(new LineSegment(new Point(footprintLenght - wellStartX, footprintHeight - flangeHeight), true));

            // Rechte Unter Ecke
            figure.Segments.Add(new LineSegment(new Point(footprintLenght, footprintHeight - flangeHeight), true));

            // Rechte Unter Ecke
            figure.Segments.Add(new LineSegment(new Point(footprintLenght, footprintHeight), true));

            // Linke Unter Ecke
            figure.Segments.Add(new LineSegment(new Point(0, footprintHeight), true));

            // Linke obere Ecke
            figure.Segments.Add(new LineSegment(new Point(0, footprintHeight - flangeHeight), true));

            // Rechte obere Ecke
            figure.Segments.Add(new LineSegment(new Point(wellStartX, footprintHeight - flangeHeight), true));

            // Schließen
            figure.Segments.Add(new LineSegment(new Point(wellStartX, 0), true));

            return path;
        }

        /// <summary>
        /// Builds the side view of one well, centred between side margins, into SingleSideView, and
        /// records SingleHeight and SingleFootprintLength along the way. It runs only while
        /// SingleSideView is null or in edit mode. It returns without change when WellInformations
        /// is empty; otherwise the first well supplies the orientation.
        /// </summary>
        protected override void CreateSingleSideViewGeometry(ReservoirWellConfiguration config)
        {
            if (SingleSideView == null || _editMode) // Wenn die WellGeometrie null ist (also bei Start)
            {
                if (config.WellInformations.Count == 0)
                {
                    return;
                }

                #region Maßangaben

                var orientation = config.WellInformations[0].Orientation;

                // The side margin is the scaled space left beside the well, but at least 4.
                // Example: a scaled spare of 2 and a well size of 50 give offsetX 4 and a
                // footprint of 4 + 50 + 4 = 58.
                var offsetX = Math.Max(Measurements.CalcPixel(config.CollumnGap - config.Size, 1), 4);
                var footprintHeight = SingleHeight = Height;
                var fillingHeight = Measurements.CalcPixel(config.Depth, 1);
                // Landscape shows the well across its Size, Portrait across its Length.
                var wellSize = Measurements.CalcPixel(orientation == Orientation.Landscape ? config.Size : config.Length, 1);
                var footprintWidth = SingleFootprintLength = offsetX + wellSize + offsetX;

                #endregion

                var path = new PathGeometry();
                var figure = new PathFigure { StartPoint = new Point(0, 0), IsClosed = true };

                path.Figures.Add(figure);

                // Linie bis zum ersten Wells
                figure.Segments.Add(new LineSegment(new Point(offsetX, 0), true));

                // CUSTOM here only pauses an attached debugger and never throws, leaving the
                // outline without a well.
                switch (config.Type)
                {
                    case ReservoirType.V_Shape_10: case ReservoirType.V_Shape_25: case ReservoirType.V_Shape_100:

                        figure.Segments.Add(
                            new LineSegment(new Point(offsetX + wellSize / 2, fillingHeight), true));

                        figure.Segments.Add(
                            new LineSegment(new Point(offsetX + wellSize, 0), true));

                        break;

                    case ReservoirType.Block:
                        {

                            var wellGap = Measurements.CalcPixel(config.CollumnGap, 1);

                            // Linie zum ersten Loch hoch
                            figure.Segments.Add(new LineSegment(new Point(offsetX, fillingHeight), true));

                            // Linie über die untere Oberfläche
                            figure.Segments.Add(new LineSegment(new Point(offsetX + wellSize, fillingHeight),
                                true));

                            // Loch
                            figure.Segments.Add(new LineSegment(new Point(offsetX + wellSize, 0), true));

                            // Linie bis zum Beginn der 2. Säule
                            var lineLength = offsetX + wellGap;

                            // The run after the well heads for the next well's start but is
                            // clamped to the footprint width. Example: offsetX 4, wellSize 50 and
                            // a scaled gap of 60 reach 64, which is cut to 58.
                            lineLength = lineLength > footprintWidth
                                ? footprintWidth
                                : lineLength;

                            figure.Segments.Add(new LineSegment(new Point(lineLength, 0), true));
                        }
                        break;

                    case ReservoirType.CUSTOM:
                        {
                            #region Custom

                            if (Debugger.IsAttached) { Debugger.Break(); }

                            #endregion
                        }
                        break;
                }





                // Rechte obere Ecke
                figure.Segments.Add(new LineSegment(new Point(footprintWidth, 0), true));

                // Rechts unten
                figure.Segments.Add(new LineSegment(new Point(footprintWidth, footprintHeight), true));

                // Links unten
                figure.Segments.Add(new LineSegment(new Point(0, footprintHeight), true));

                // Begin
                figure.Segments.Add(new LineSegment(new Point(0, 0), true));

                // The path is published only after the figure is complete.
                SingleSideView = path;
                

            }
        }

        #region Filling

        /// <summary>
        /// Builds the filling for both orientations, so the Portrait path is stored explicitly
        /// rather than falling back to the Landscape one.
        /// </summary>
        private void CreateSideViewFillingGeometry(ReservoirWellConfiguration config)
        {
            CreateSideViewFillingGeometry(config, Orientation.Landscape);
            CreateSideViewFillingGeometry(config, Orientation.Portrait);
        }

        /// <summary>
        /// Creates the liquid shapes drawn inside the wells for one orientation and stores them in
        /// Path_SideView_Filling (Landscape) or Path_SideView_Filling_Portrait. The liquid surface
        /// sits a tenth of the well depth below the top edge and reaches down to fillingHeight. The
        /// axis choice per orientation matches CreateSideViewGeometry, so the filling lines up with
        /// the outline.
        /// </summary>
        private void CreateSideViewFillingGeometry(ReservoirWellConfiguration config, Orientation orientation)
        {
            var fillingHeight = Measurements.CalcPixel(config.Depth, 1);

            double wellStartY, wellSize;
            int wellGap, wellCount;
            switch (orientation)
            {
                case Orientation.Landscape:

                    wellStartY = Measurements.CalcPixel(config.FirstHolePosition_X, 1);

                    wellSize = Measurements.CalcPixel(config.Size, 1);
                    wellGap = config.CollumnGap;
                    wellCount = config.CollumnCount;

                    break;

                case Orientation.Portrait:

                    wellStartY = Measurements.CalcPixel(config.FirstHolePosition_Y, 1);

                    wellSize = Measurements.CalcPixel(config.Length, 1);
                    wellGap = config.RowGap;
                    wellCount = config.RowCount;

                    break;

                default: throw new ArgumentOutOfRangeException(nameof(orientation), orientation, $"Die Orientierung '{orientation}' wird für die Seitenansicht von '{nameof(Reservoir)}' nicht unterstützt.");

            }


            // All figures share one PathGeometry, so several wells render as a single shape.
            var path = new PathGeometry();

            switch (config.Type)
            {
                case ReservoirType.Block:

                    // Example: a Depth of 4000 puts the liquid surface at the scaled value of 400.
                    var marginTop = Measurements.CalcPixel(config.Depth * 0.1, 1);
                    var wellGapScaled = Measurements.CalcPixel(wellGap, 1);

                    for (int i = 0; i < wellCount; i++)
                    {
                        // One closed rectangle per well; IsClosed supplies the top side.
                        var wellFigure = new PathFigure
                        { StartPoint = new Point(wellStartY + (i * wellGapScaled), marginTop), IsClosed = true };

                        path.Figures.Add(wellFigure);

                        // Linie zum ersten Loch hoch
                        wellFigure.Segments.Add(new LineSegment(new Point(wellStartY + (i * wellGapScaled), fillingHeight), true));
                        wellFigure.Segments.Add(new LineSegment(new Point(wellStartY + (i * wellGapScaled) + wellSize, fillingHeight), true));
                        wellFigure.Segments.Add(new LineSegment(new Point(wellStartY + (i * wellGapScaled) + wellSize, marginTop), true)); 
                    }

                    break;

                case ReservoirType.V_Shape_10: case ReservoirType.V_Shape_25: case ReservoirType.V_Shape_100:

                    var marginTopRow = Measurements.CalcPixel(config.Depth * 0.1, 1);

                    var wellFigureRow = new PathFigure
                    { StartPoint = new Point(wellStartY, marginTopRow),  IsClosed = true };

                    path.Figures.Add(wellFigureRow);

                    // Landscape fills a triangle matching the V outline; Portrait fills a
                    // rectangle across the whole well size.
                    switch (orientation)
                    {
                        case Orientation.Landscape:
                            
                            wellFigureRow.Segments.Add(new LineSegment(new Point(wellStartY + (wellSize / 2), fillingHeight), true));
                            wellFigureRow.Segments.Add(new LineSegment(new Point(wellStartY + (wellSize), marginTopRow), true));

                            break;

                        case Orientation.Portrait:

                            // Linie bis zum ersten Loch hoch
                            wellFigureRow.Segments.Add(new LineSegment(new Point(wellStartY, fillingHeight), true));
                            wellFigureRow.Segments.Add(new LineSegment(new Point(wellStartY + wellSize, fillingHeight), true));
                            wellFigureRow.Segments.Add(new LineSegment(new Point(wellStartY + (wellSize), marginTopRow), true));
                            break;


                        default: throw new ArgumentOutOfRangeException(nameof(orientation), orientation, $"Die Orientierung '{orientation}' wird für die Seitenansicht von '{nameof(Reservoir)}' nicht unterstützt.");

                    }

                    break;

                case ReservoirType.CUSTOM:
                    // As in the full side view, CUSTOM pauses an attached debugger and otherwise
                    // throws.
                    if (Debugger.IsAttached) { Debugger.Break(); } else { throw new NotImplementedException(); }
                    break;
            }

            // Going through the setters raises change notifications for the bound filling paths.
            switch (orientation)
            {
                case Orientation.Landscape:
                    Path_SideView_Filling = path;
                    break;
                case Orientation.Portrait:
                    Path_SideView_Filling_Portrait = path;
                    break;
                default: throw new ArgumentOutOfRangeException(nameof(orientation), orientation, $"Die Orientierung '{orientation}' wird für die Seitenansicht von '{nameof(Reservoir)}' nicht unterstützt.");
            }
        }

        #endregion

        #region PickupZone Marking

        /// <summary>
        /// Draws one vertical line per column at the column centre, spanning the pickup zone,
        /// always using Landscape coordinates. It runs only while no path exists or in edit mode.
        /// The 1.5 is added after scaling, so the shift is in pixels.
        /// </summary>
        private void CreatePath_Top_LinesPickupZone(ReservoirWellConfiguration config)
        {
            if (Path_Top_PickupZone == null || _editMode)
            {
                var path = new PathGeometry();

                for (int collumn = 0; collumn < config.CollumnCount; collumn++)
                {
                    var tuple = GetPickupZoneCoordinates(config, collumn, Orientation.Landscape);

                    var x = tuple.Item1;
                    var minY = tuple.Item2;
                    var maxY = tuple.Item3;

                    var xScaled = Measurements.CalcPixel(x, 1) + 1.5;
                    var minYScaled = Measurements.CalcPixel(minY, 1);
                    var maxYScaled = Measurements.CalcPixel(maxY, 1);

                    var figure = new PathFigure { StartPoint = new Point(xScaled, minYScaled), IsClosed = false };

                    path.Figures.Add(figure);

                    figure.Segments.Add(new LineSegment(new Point(xScaled, maxYScaled), true));

                    path.Figures.Add(figure);
                }

                Path_Top_PickupZone = path;
            }
        }

        /// <summary>
        /// Returns one column's pickup line as (x, minY, maxY) in configuration units, truncated to
        /// int. x is the column centre, and the Y range is the well's long side shortened by
        /// PICKUPZONE_EDGE_DISTANCE at each end. Example for Landscape: FirstHolePosition_X 1000,
        /// Size 800, CollumnGap 900 and column 2 give x = 1000 + 400 + 1800 = 3200;
        /// FirstHolePosition_Y 500 and Length 7000 give minY 700 and maxY 7300.
        /// </summary>
        public (int, int, int) GetPickupZoneCoordinates(ReservoirWellConfiguration config, int collumn,
            Orientation orientation)
        {
            int x = 0;
            int minY = 0;
            int maxY = 0;

            switch (orientation)
            {
                case Orientation.Landscape:

                    x = (int)(config.FirstHolePosition_X + (config.Size / 2) + (collumn * config.CollumnGap)); // FirstHolePosition + Halbe Wellgröße + Spalte * Spaltenabstand

                    minY = (int)config.FirstHolePosition_Y + PICKUPZONE_EDGE_DISTANCE; // 2mm Kante
                    maxY = (int)config.FirstHolePosition_Y + config.Length - PICKUPZONE_EDGE_DISTANCE; // 2mm Kante

                    break;

                // Portrait uses Length for the centre offset and Size for the span. Any other
                // orientation returns (0, 0, 0).
                case Orientation.Portrait:

                    x = (int)(config.FirstHolePosition_X + (config.Length / 2) + (collumn * config.CollumnGap));  // FirstHolePosition + Halbe Wellgröße + Spalte * Spaltenabstand

                    minY = (int)config.FirstHolePosition_Y + PICKUPZONE_EDGE_DISTANCE; // 2mm Kante
                    maxY = (int)config.FirstHolePosition_Y + config.Size - PICKUPZONE_EDGE_DISTANCE; // 2mm Kante

                    break;

            }

            return (x, minY, maxY);
        }

        #endregion

        /// <summary>
        /// Releases the base resources, then clears the three cached paths through their setters.
        /// Each path that was set raises its change notification.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Path_SideView_Filling = null;
            Path_SideView_Filling_Portrait = null;
            Path_Top_PickupZone = null;
        }
    }
}
