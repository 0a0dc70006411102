/*
 * Supplies tube-holder measurements and draws their side views as WPF path geometry in pixels,
 * with y growing downward from the tube tops at 0 to the holder's base at Height. The constructor
 * presets the height. CreateSideViewGeometry returns the full profile, tracing from the
 * bottom-left corner round the rails, up and down every tube of a row or column, and back.
 * CreateSingleSideViewGeometry draws one tube between two stretches of plate top and stores the
 * result, its height and its length on the instance instead of returning them.
 */
namespace ASSIST_Plus.Library.Labware.Tubeholder
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using ASSIST_Plus.Library.Enums;
    using ASSIST_Plus.Library.Labware.BaseObjects;
    using ASSIST_Plus.Library.Labware.Deck;
    using ASSIST_Plus.Library.Labware.Plate;

    /// <summary>
    /// Describes <see cref="TubeholderMeasurements"/> labware messurements.
    /// </summary>
    /// <seealso cref="ASSIST_Plus.Library.Labware.Plate.PlateMeasurements" />
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    public class TubeholderMeasurements : PlateMeasurements, INotifyPropertyChanged
    {
        /// <summary>
        /// Heigth of the labware [µm].
        /// </summary>
        public const int TUBEHOLDER_HEIGHT = 2500;

        /// <summary>
        /// Faktor by which the tube height is multiplied.
        /// </summary>
        public const double TUBE_OVER_PLATE_FAKTOR = 0.25;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="TubeholderMeasurements"/> Klasse.
        /// </summary>
        public TubeholderMeasurements()
        {
            // _doRedraw is cleared around the height assignment and restored afterwards, so
            // whatever the HeightMM setter does with that flag sees it off while the object is
            // being built.
            this._doRedraw = false;
            this.HeightMM = TubeholderMeasurements.TUBEHOLDER_HEIGHT;
            this._doRedraw = true;
        }

        /// <summary>
        /// Creates a new figure side view [pixel].
        /// </summary>
        /// <param name="wellConfig">The well configuration.</param>
        /// <param name="orientation">The orientation.</param>
        /// <returns>A new figure side view of labware [pixel].</returns>
        protected override PathGeometry CreateSideViewGeometry(PlateWellConfiguration wellConfig, Orientation orientation)
        {
            // Flange sizes, well depth and well size go through the same CalcPixel call. Height,
            // FootprintLength, FootprintWidth and C_BOTTOM_SHAPE_RADIUS are used without
            // conversion.
            double overhang = Measurements.CalcPixel(FLANGE_HEIGHT, 1);
            double rail = Measurements.CalcPixel(FLANGE_WIDTH, 1);
            double wellDepth = Measurements.CalcPixel(wellConfig.Depth, 1);
            double wellDiameter = Measurements.CalcPixel(wellConfig.Size, 1);
            // The plate top sits a quarter of the way down from y 0, so the tubes show above it;
            // with Height 100 this line is at y 25.
            double wellOverTeaboardFaktor = (Height) * TubeholderMeasurements.TUBE_OVER_PLATE_FAKTOR;

            List<PathSegment> shapeSegments = new List<PathSegment>();

            //Start
            Point p1 = new Point(0, Height);

            //top
            Point p2 = new Point(0, Height - overhang);
            // Starting at the bottom-left corner, the outline climbs the flange, steps in by one
            // rail width and rises to the plate top, where the tube loop begins.
            shapeSegments.Add(new LineSegment(p2, true));

            //start left handle
            Point p3 = new Point(rail, Height - overhang);
            shapeSegments.Add(new LineSegment(p3, true));
            Point p4 = new Point(rail, ((Height) * TubeholderMeasurements.TUBE_OVER_PLATE_FAKTOR));
            shapeSegments.Add(new LineSegment(p4, true));

            // The radius stays in measurement units so it can be combined with the offset and gap
            // before the single CalcPixel conversion below.
            double wellRadius = (wellConfig.Size / 2.0);

            int numberOfWells;
            int gap;
            double firstwellOffset;
            double footprint;
            // Landscape lays tubes out along the columns and the footprint length, Portrait along
            // the rows and the footprint width; any other value throws, so no geometry is
            // returned.
            switch(orientation)
            {
                case Orientation.Landscape:
                    numberOfWells = wellConfig.CollumnCount;
                    gap = wellConfig.CollumnGap;
                    firstwellOffset = wellConfig.FirstHolePosition.X;
                    footprint = this.FootprintLength;
                    break;
                case Orientation.Portrait:
                    numberOfWells = wellConfig.RowCount;
                    gap = wellConfig.RowGap;
                    firstwellOffset = wellConfig.FirstHolePosition.Y;
                    footprint = this.FootprintWidth;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(orientation), orientation,
                        $"Die Orientierung '{orientation}' wird für die Seitenansicht von '{nameof(Tubeholder)}' nicht unterstützt.");
            }

            //draw wells horizontal    
            for (int i = 0; i < numberOfWells; i++)
            {
                // Tube i spans its centre minus and plus the radius, with centre = first offset +
                // i × gap; with offset 14, size 9 and gap 9, tube 1 runs from 18.5 to 27.5 before
                // conversion.
                double leftPosition = Measurements.CalcPixel(firstwellOffset - wellRadius + (i*gap), 1);
                double rightPosition = Measurements.CalcPixel(firstwellOffset + wellRadius + (i*gap), 1);

                // Each tube starts at the plate top on its left edge. The move up to y 0 is
                // unstroked and the return is stroked, so the wall above the plate is drawn once
                // and the path is back on the plate top to descend into the tube.
                Point pWellLeft = new Point(leftPosition, wellOverTeaboardFaktor);
                shapeSegments.Add(new LineSegment(pWellLeft, true));

                Point pWellTop = new Point(leftPosition, 0);
                shapeSegments.Add(new LineSegment(pWellTop, false));
                shapeSegments.Add(new LineSegment(pWellLeft, true));

                // wellDepth is measured from y 0, the tube top, so every bottom shape ends at that
                // y. A shape not listed adds no bottom, and the path runs straight across at the
                // plate top.
                switch (wellConfig.BottomShape)
                {
                    case WellBottomShape.Square:
                        Point pWellBottomLeft = new Point(leftPosition, wellDepth);
                        shapeSegments.Add(new LineSegment(pWellBottomLeft, true));

                        Point pWellBottomRight = new Point(rightPosition, wellDepth);
                        shapeSegments.Add(new LineSegment(pWellBottomRight, true));
                        break;

                    case WellBottomShape.Circle:
                        // The arc ends at the same y as it starts and its chord equals the
                        // diameter, so the counterclockwise sweep forms a half circle whose lowest
                        // point reaches wellDepth.
                        double arcY = wellDepth - (wellDiameter / 2);
                        Point pWellArcLeft = new Point(leftPosition, arcY);
                        shapeSegments.Add(new LineSegment(pWellArcLeft, true));

                        Point pWellArcBottom = new Point(rightPosition, arcY);
                        shapeSegments.Add(new ArcSegment(pWellArcBottom, new Size(wellDiameter/2, wellDiameter/2), 0, false,
                            SweepDirection.Counterclockwise, true));

                        break;

                    case WellBottomShape.VShape:
                        // The straight wall stops VShapeDepth above the bottom, then two lines
                        // meet below the tube's centre at wellDepth.
                        double Deph = wellDepth - (Measurements.CalcPixel(wellConfig.VShapeDepth, 1));
                        Point pWellPVBottom = new Point(leftPosition, Deph); //first point before the V
                        shapeSegments.Add(new LineSegment(pWellPVBottom, true));

                        Point pWellBottom = new Point(Measurements.CalcPixel(firstwellOffset + (i * gap), 1), wellDepth); //lowest point in 'V'
                        shapeSegments.Add(new LineSegment(pWellBottom, true));

                        Point pWellPVRight = new Point(rightPosition, Deph);
                        shapeSegments.Add(new LineSegment(pWellPVRight, true));

                        break;

                    case WellBottomShape.CShape:

                        // The C bottom is a flat floor with rounded corners: the wall stops one
                        // radius above wellDepth, a quarter arc turns onto the floor, a line
                        // crosses it and a second quarter arc rises to the right wall.
                        double radi = C_BOTTOM_SHAPE_RADIUS;
                        double arcYc = wellDepth - radi;

                        Point pWellArcLeftc = new Point(leftPosition, arcYc); //first point befor the C
                        shapeSegments.Add(new LineSegment(pWellArcLeftc, true));

                        Point pWellArcBottomC1 = new Point(leftPosition + radi, wellDepth); //lowest left point in 'C'
                        shapeSegments.Add(
                            new ArcSegment(pWellArcBottomC1, new Size(radi, radi), 0, false, SweepDirection.Counterclockwise, true));

                        Point pWellArcBottomMerge = new Point(rightPosition - radi, (wellDepth)); //lowest right point in 'C'
                        shapeSegments.Add(new LineSegment(pWellArcBottomMerge, true));

                        Point pWellArcBottomC2 = new Point(rightPosition, arcYc); //last point after the 'C'
                        shapeSegments.Add(
                            new ArcSegment(pWellArcBottomC2, new Size(radi, radi), 0, false, SweepDirection.Counterclockwise, true));

                        break;
                }
                // Mirrors the left wall: the right wall above the plate is stroked upward, and the
                // unstroked move back down returns the path to the plate top for the next tube.
                Point pWellBottomRightAbove = new Point(rightPosition, wellOverTeaboardFaktor);
                shapeSegments.Add(new LineSegment(pWellBottomRightAbove, true));

                Point pWellBottomRightTop = new Point(rightPosition, 0);
                shapeSegments.Add(new LineSegment(pWellBottomRightTop, true));
                shapeSegments.Add(new LineSegment(pWellBottomRightAbove, false));
            }

            //1. close all walls of 'U' shape
            Point p5 = new Point(footprint - rail, ((Height) * TubeholderMeasurements.TUBE_OVER_PLATE_FAKTOR));
            shapeSegments.Add(new LineSegment(p5, true));

            Point p6 = new Point(footprint - rail, Height - overhang);
            shapeSegments.Add(new LineSegment(p6, true));
            Point p7 = new Point(footprint, Height - overhang);
            shapeSegments.Add(new LineSegment(p7, true));
            Point p8 = new Point(footprint, Height);
            shapeSegments.Add(new LineSegment(p8, true));

            //2. close bottom of 'U'
            shapeSegments.Add(new LineSegment(p1, true));

            PathGeometry shapeGeometry = new PathGeometry();
            // The path begins at p1 and ends there, so the closed figure is one outline holding
            // rails, tubes and base.
            shapeGeometry.Figures.Add(new PathFigure(p1, shapeSegments, true));

            return shapeGeometry;
        }

        /// <summary>
        /// Creates a new figure side view for a single well [pixel].
        /// </summary>
        /// <param name="wellConfig">The well configuration.</param>
        protected override void CreateSingleSideViewGeometry(PlateWellConfiguration wellConfig)
        {
            double wellOverhang = Measurements.CalcPixel(wellConfig.Depth, 1);
            double wellDiameter = Measurements.CalcPixel(wellConfig.Size, 1);
            double wellOverTeaboardFaktor = (Height) * TubeholderMeasurements.TUBE_OVER_PLATE_FAKTOR;
            // The chained assignment records the view height in SingleHeight and uses it as the y
            // of the base.
            double overhang = this.SingleHeight = this.Height;

            List<PathSegment> shapeSegments = new List<PathSegment>();

            //Start
            Point p1 = new Point(0, overhang);

            //top
            Point p2 = new Point(0, wellOverTeaboardFaktor);
            // From the bottom-left corner the outline rises straight to the plate top, with no
            // flange or rail in the single view.
            shapeSegments.Add(new LineSegment(p2, true));

            // The pixel width of the gap between two wells, CollumnGap - Size, used as the left
            // edge of the well.
            double wellLeftX = Measurements.CalcPixel(wellConfig.CollumnGap - wellConfig.Size, 1);
            // The right edge is the left edge plus the converted well size; CollumnGap 9 and Size
            // 7 give edges at the pixel values of 2 and 2 + 7.
            double overWellPosition = wellLeftX + Measurements.CalcPixel(wellConfig.Size, 1);
            // The tube walls are drawn 2 pixels thick: the outline goes up the outer side at
            // wellLeftX - 2, across at y 0 and down the inner side at wellLeftX before entering
            // the bottom shape.
            Point pWellLeft = new Point(wellLeftX - 2, wellOverTeaboardFaktor);
            shapeSegments.Add(new LineSegment(pWellLeft, true));

            Point pWellTopLeft = new Point(wellLeftX -2, 0);
            shapeSegments.Add(new LineSegment(pWellTopLeft, true));
            Point pWellTopRight = new Point(wellLeftX, 0);
            shapeSegments.Add(new LineSegment(pWellTopRight, true));
            Point pWellRight = new Point(wellLeftX, wellOverTeaboardFaktor);
            shapeSegments.Add(new LineSegment(pWellRight, true));

            // The bottom shapes match the full view but lie between wellLeftX and
            // overWellPosition, with the V point and the arc centred between them.
            switch (wellConfig.BottomShape)
            {
                case WellBottomShape.Square:
                    Point pWellBottomLeft = new Point(wellLeftX, wellOverhang);
                    shapeSegments.Add(new LineSegment(pWellBottomLeft, true));

                    Point pWellBottomRight = new Point(overWellPosition, wellOverhang);
                    shapeSegments.Add(new LineSegment(pWellBottomRight, true));                    
                    break;

                case WellBottomShape.Circle:
                    double arcY = wellOverhang - wellDiameter/2;
                    Point pWellArcLeft = new Point(wellLeftX, arcY);
                    shapeSegments.Add(new LineSegment(pWellArcLeft, true));

                    Point pWellArcBottom = new Point(overWellPosition, arcY);
                    shapeSegments.Add(new ArcSegment(pWellArcBottom, new Size(wellDiameter/2, wellDiameter/2), 0, false,
                        SweepDirection.Counterclockwise, true));

                    break;

                case WellBottomShape.VShape:
                    double Deph = wellOverhang - Measurements.CalcPixel(wellConfig.VShapeDepth, 1);
                    Point pWellPVLeft = new Point(wellLeftX, Deph);
                    shapeSegments.Add(new LineSegment(pWellPVLeft, true));

                    Point pWellBottom = new Point(wellLeftX + wellDiameter / 2, wellOverhang);
                    shapeSegments.Add(new LineSegment(pWellBottom, true));

                    Point pWellPVRight = new Point(overWellPosition, Deph);
                    shapeSegments.Add(new LineSegment(pWellPVRight, true));

                    break;

                case WellBottomShape.CShape:
                    double radi = C_BOTTOM_SHAPE_RADIUS;
                    double arcYc = wellOverhang - radi;

                    Point pWellArcLeftc = new Point(wellLeftX, arcYc);
                    shapeSegments.Add(new LineSegment(pWellArcLeftc, true));

                    Point pWellArcBottomC1 = new Point(wellLeftX + (radi), wellOverhang);
                    shapeSegments.Add(new ArcSegment(pWellArcBottomC1, new Size(radi, radi), 0, false, SweepDirection.Counterclockwise, true));

                    Point pWellArcBottomMerge = new Point(overWellPosition - radi, (wellOverhang));
                    shapeSegments.Add(new LineSegment(pWellArcBottomMerge, true));

                    Point pWellArcBottomC2 = new Point(overWellPosition, arcYc);
                    shapeSegments.Add(new ArcSegment(pWellArcBottomC2, new Size(radi, radi), 0, false, SweepDirection.Counterclockwise, true));

                    break;

            }

            //right
            Point pWellDO = new Point(overWellPosition, wellOverTeaboardFaktor);
            // Back at the plate top on the right, the wall is again drawn 2 pixels thick, ending
            // at overWellPosition + 2.
            shapeSegments.Add(new LineSegment(pWellDO, true));

            Point pWellTopDO = new Point(overWellPosition, 0);
            shapeSegments.Add(new LineSegment(pWellTopDO, true));
            Point pWellTopNext = new Point(overWellPosition + 2, 0);
            shapeSegments.Add(new LineSegment(pWellTopNext, true));
            Point pWellNext = new Point(overWellPosition + 2, wellOverTeaboardFaktor);
            shapeSegments.Add(new LineSegment(pWellNext, true));

            // The view is as wide as the tube plus the left margin twice, so the tube sits
            // centred; with margin 2 and size 7 the length is 11, also stored in
            // SingleFootprintLength.
            double length = this.SingleFootprintLength = wellLeftX + Measurements.CalcPixel(wellConfig.Size, 1) + wellLeftX;
            
            Point pNEXTAbove = new Point(length, wellOverTeaboardFaktor);
            shapeSegments.Add(new LineSegment(pNEXTAbove, true));
            Point pNEXT = new Point(length, overhang);
            shapeSegments.Add(new LineSegment(pNEXT, true));

            // The return to the start corner is an unstroked segment, so the base line is left out
            // of the outline.
            shapeSegments.Add(new LineSegment(p1, false));

            PathGeometry shapeGeometry = new PathGeometry();
            shapeGeometry.Figures.Add(new PathFigure(p1, shapeSegments, true));

            // The geometry is stored on the instance instead of returned, alongside SingleHeight
            // and SingleFootprintLength set above.
            this.SingleSideView = shapeGeometry;
        }
    }
}
