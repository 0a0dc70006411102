/*
 * Builds the WPF geometries that draw a plate of wells: an icon and two side views. For the icon,
 * CreateIconElements fills IconBorder, IconWellShape and IconBottomShape in turn, and each setter
 * raises PropertyChanged. The two side-view overrides are driven by the base class. They read the
 * PlateWellConfiguration's well size, gaps, depth and bottom shape, and turn model lengths into
 * pixels through CalcPixel. The _doRedraw flag is shared with the base and is cleared around each
 * batch of property writes here. Dispose releases the icon geometries after the base cleanup.
 */
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ASSIST_Plus.Library.Labware.Plate
{
	/// <summary>
	/// Specialises the base measurements for PlateWellConfiguration. Height, FootprintLength/Width,
	/// CalcPixel, FLANGE_HEIGHT/FLANGE_WIDTH, SingleSideView and _editMode are used here but not
	/// declared in this class.
	/// </summary>
	public class PlateMeasurements : Measurements<PlateWellConfiguration>
	{
		#region Constants

		/// <summary>
		/// Corner radius of the CShape well bottom in both side views. It is added and subtracted
		/// after CalcPixel, so it stays this many pixels whatever the plate's scale.
		/// </summary>
		public const Int32 C_BOTTOM_SHAPE_RADIUS = 5;

		// Values for deck create
		public const Int32 FOOTPRINT_LENGTH = 12776;

		/// <summary>
		/// These defaults are what every new instance starts with; the constructor copies them into
		/// FootprintLengthMM, FootprintWidthMM and HeightMM.
		/// </summary>
		public const Int32 FOOTPRINT_WIDTH = 8548;
		public const Int32 PLATE_HEIGHT = 1435;

		#endregion Constants

		#region Construct

		public PlateMeasurements() : base()
		{
			// The flag is off while the three base dimensions are written and set back on last.
			// Whatever the base does with _doRedraw therefore sees it cleared for this batch, and
			// every later change runs with it on.
			_doRedraw = false;

			FootprintLengthMM = FOOTPRINT_LENGTH;
			FootprintWidthMM = FOOTPRINT_WIDTH;
			HeightMM = PLATE_HEIGHT;

			_doRedraw = true;
		}

		#endregion Construct

		#region Properties

		#region IconBorder

		private PathGeometry _iconBorder;

		/// <summary>
		/// Closed outline rectangle of the icon. XmlIgnore keeps it, like the other two icon
		/// geometries, out of XML serialization, so a deserialized instance holds null here until
		/// CreateIconElements runs.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public PathGeometry IconBorder
		{
			get { return _iconBorder; }
			set
			{
				// object.Equals counts two nulls as equal and otherwise asks the old value.
				// Reassigning the same geometry, or null over null, therefore raises no
				// PropertyChanged.
				if (object.Equals(_iconBorder, value)) return;

				_iconBorder = value;
				OnPropertyChanged("IconBorder");
			}
		}

		#endregion IconBorder

		#region IconWellShape

		private PathGeometry _iconWellShape;

		/// <summary>
		/// Preview of the well outline as a 2×2 grid of circles or squares, built by
		/// CreateIconWellShapeGeometry.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public PathGeometry IconWellShape
		{
			get { return _iconWellShape; }
			set
			{
				if (object.Equals(_iconWellShape, value)) return;

				_iconWellShape = value;
				OnPropertyChanged("IconWellShape");
			}
		}

		#endregion IconWellShape

		#region IconBottomShape

		private PathGeometry _iconBottomShape;

		/// <summary>
		/// Cross-section of one well as an open polyline, built by CreateIconBottomShapeGeometry.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public PathGeometry IconBottomShape
		{
			get { return _iconBottomShape; }
			set
			{
				if (object.Equals(_iconBottomShape, value)) return;

				_iconBottomShape = value;
				OnPropertyChanged("IconBottomShape");
			}
		}

		#endregion IconBottomShape

		#endregion Properties

		#region Methods

		/// <summary>
		/// The border spans the full width and height. Both well drawings are passed half of each,
		/// so their coordinates fall within 0..width/2 and 0..height/2. Example: a 100 by 70 icon
		/// gives the well drawings 50 by 35 to work in.
		/// </summary>
		public void CreateIconElements(PlateWellConfiguration wellConfig, Double width, Double height)
		{
			_doRedraw = false;

			CreateIconBorderGeometry(width, height);
			CreateIconWellShapeGeometry(wellConfig, width / 2, height / 2);
			CreateIconBottomShapeGeometry(wellConfig, width / 2, height / 2);

			_doRedraw = true;
		}

		/// <summary>
		/// Closed rectangle starting at (0,0) and running through (width,0), (width,height) and
		/// (0,height) back to the start.
		/// </summary>
		private void CreateIconBorderGeometry(Double width, Double height)
		{
			List<PathSegment> pathSegments = new List<PathSegment>();

			Double top = 0;
			Double right = width;
			pathSegments.Add(new LineSegment(new Point(right, top), true));

			Double bottom = height;
			pathSegments.Add(new LineSegment(new Point(right, bottom), true));

			Double left = 0;
			pathSegments.Add(new LineSegment(new Point(left, bottom), true));
			pathSegments.Add(new LineSegment(new Point(left, top), true));

			PathGeometry geometry = new PathGeometry();
			geometry.Figures.Add(new PathFigure(new Point(left, top), pathSegments, true));

			IconBorder = geometry;
		}

		private void CreateIconWellShapeGeometry(PlateWellConfiguration wellConfig, Double width, Double height)
		{
			// yVal splits the height into seven units. rd is the horizontal inset that centres a
			// square of side height inside the wider area, and it goes negative if height exceeds
			// width. Both shapes fill the box from (rd + yVal, yVal) to (rd + 6·yVal, 6·yVal) with
			// two-unit shapes and one-unit gaps. Example: width 50, height 35 gives yVal 5 and rd
			// 7.5, so the grid spans x 12.5 to 37.5 and y 5 to 30.
			Double yVal = height / 7;
			Double rd = (width - height) / 2;

			PathGeometry geometry = new PathGeometry();
			{
				// Only Circle and Square have a case; any other value leaves the geometry with no
				// figures.
				switch (wellConfig.Shape)
				{
					case WellShape.Circle:
						// Each circle has radius yVal and is centred at (x, top + yVal). In the
						// example the centres are at x 17.5 and 32.5 and y 10 and 25.
						Double sideLength = yVal;
						Double doubleSL = sideLength * 2;

						Double topY = yVal;
						Double firstX = 2 * yVal + rd;

						// The second column and row lie three units on: one two-unit shape plus a
						// one-unit gap.
						Double secondX = firstX + 3 * yVal;
						Double secondY = topY + 3 * yVal;

						Point firstBody = new Point(firstX, topY);
						Point firstAcrBottom = new Point(firstX, topY + doubleSL);
						PathFigure circleFigure = new PathFigure();
						circleFigure.StartPoint = firstBody;
						circleFigure.IsClosed = true;
						geometry.Figures.Add(circleFigure);
						// The chord from top to bottom equals twice the radius, so each arc is an
						// exact half circle. Clockwise goes down the right side, and the second
						// arc returns up the left side.
						circleFigure.Segments.Add(new ArcSegment(firstAcrBottom, new Size(sideLength, sideLength), 0.0, false, SweepDirection.Clockwise, true));
						circleFigure.Segments.Add(new ArcSegment(firstBody, new Size(sideLength, sideLength), 0.0, false, SweepDirection.Clockwise, true));

						Point secondBody = new Point(secondX, topY);
						Point secondAcrBottom = new Point(secondX, topY + doubleSL);
						PathFigure secondFigure = new PathFigure();
						secondFigure.StartPoint = secondBody;
						secondFigure.IsClosed = true;
						geometry.Figures.Add(secondFigure);
						secondFigure.Segments.Add(new ArcSegment(secondAcrBottom, new Size(sideLength, sideLength), 0.0, false, SweepDirection.Clockwise, true));
						secondFigure.Segments.Add(new ArcSegment(secondBody, new Size(sideLength, sideLength), 0.0, false, SweepDirection.Clockwise, true));

						Point thirdBodyStart = new Point(secondX, secondY);
						Point thirdAcrBottom = new Point(secondX, secondY + doubleSL);
						PathFigure thirdFigure = new PathFigure();
						thirdFigure.StartPoint = thirdBodyStart;
						thirdFigure.IsClosed = true;
						geometry.Figures.Add(thirdFigure);
						thirdFigure.Segments.Add(new ArcSegment(thirdAcrBottom, new Size(sideLength, sideLength), 0.0, false, SweepDirection.Clockwise, true));
						thirdFigure.Segments.Add(new ArcSegment(thirdBodyStart, new Size(sideLength, sideLength), 0.0, false, SweepDirection.Clockwise, true));

						Point fourthBody = new Point(firstX, secondY);
						Point fourthAcrBottom = new Point(firstX, secondY + doubleSL);
						PathFigure fourFigure = new PathFigure();
						fourFigure.StartPoint = fourthBody;
						fourFigure.IsClosed = true;
						geometry.Figures.Add(fourFigure);
						fourFigure.Segments.Add(new ArcSegment(fourthAcrBottom, new Size(sideLength, sideLength), 0.0, false, SweepDirection.Clockwise, true));
						fourFigure.Segments.Add(new ArcSegment(fourthBody, new Size(sideLength, sideLength), 0.0, false, SweepDirection.Clockwise, true));
						break;

					case WellShape.Square:
						// The square side is 2·yVal with its left edge at yVal + rd, the same left
						// edge the circles reach, so both shapes occupy the same box.
						Double squareSideLength = yVal * 2;

						Double topSquareY = yVal;
						Double firstSquareX = yVal + rd;

						Double secondSquareX = firstSquareX + 3 * yVal;
						Double secondSquareY = topSquareY + 3 * yVal;

						Point firstSquareTL = new Point(firstSquareX, topSquareY);
						Point firstSquareTR = new Point(firstSquareX + squareSideLength, topSquareY);
						Point firstSquareBR = new Point(firstSquareX + squareSideLength, topSquareY + squareSideLength);
						Point firstSquareBL = new Point(firstSquareX, topSquareY + squareSideLength);
						PathFigure firstSquareFigure = new PathFigure();
						firstSquareFigure.StartPoint = firstSquareTL;
						firstSquareFigure.IsClosed = true;
						geometry.Figures.Add(firstSquareFigure);
						// Four lines back to the top-left corner, together with IsClosed, outline
						// each square.
						firstSquareFigure.Segments.Add(new LineSegment(firstSquareTR, true));
						firstSquareFigure.Segments.Add(new LineSegment(firstSquareBR, true));
						firstSquareFigure.Segments.Add(new LineSegment(firstSquareBL, true));
						firstSquareFigure.Segments.Add(new LineSegment(firstSquareTL, true));

						Point secondSquareTL = new Point(secondSquareX, topSquareY);
						Point secondSquareTR = new Point(secondSquareX + squareSideLength, topSquareY);
						Point secondSquareBR = new Point(secondSquareX + squareSideLength, topSquareY + squareSideLength);
						Point secondSquareBL = new Point(secondSquareX, topSquareY + squareSideLength);
						PathFigure secondSquareFigure = new PathFigure();
						secondSquareFigure.StartPoint = secondSquareTL;
						secondSquareFigure.IsClosed = true;
						geometry.Figures.Add(secondSquareFigure);
						secondSquareFigure.Segments.Add(new LineSegment(secondSquareTR, true));
						secondSquareFigure.Segments.Add(new LineSegment(secondSquareBR, true));
						secondSquareFigure.Segments.Add(new LineSegment(secondSquareBL, true));
						secondSquareFigure.Segments.Add(new LineSegment(secondSquareTL, true));

						Point thirdSqureTL = new Point(secondSquareX, secondSquareY);
						Point thirdSqureTR = new Point(secondSquareX + squareSideLength, secondSquareY);
						Point thirdSqureBR = new Point(secondSquareX + squareSideLength, secondSquareY + squareSideLength);
						Point thirdSqureBL = new Point(secondSquareX, secondSquareY + squareSideLength);
						PathFigure thirdSquareFigure = new PathFigure();
						thirdSquareFigure.StartPoint = thirdSqureTL;
						thirdSquareFigure.IsClosed = true;
						geometry.Figures.Add(thirdSquareFigure);
						thirdSquareFigure.Segments.Add(new LineSegment(thirdSqureTR, true));
						thirdSquareFigure.Segments.Add(new LineSegment(thirdSqureBR, true));
						thirdSquareFigure.Segments.Add(new LineSegment(thirdSqureBL, true));
						thirdSquareFigure.Segments.Add(new LineSegment(thirdSqureTL, true));

						Point fourthSquareTL = new Point(firstSquareX, secondSquareY);
						Point fourthSquareTR = new Point(firstSquareX + squareSideLength, secondSquareY);
						Point fourthSquareBR = new Point(firstSquareX + squareSideLength, secondSquareY + squareSideLength);
						Point fourthSquareBL = new Point(firstSquareX, secondSquareY + squareSideLength);
						PathFigure fourthSquareFigure = new PathFigure();
						fourthSquareFigure.StartPoint = fourthSquareTL;
						fourthSquareFigure.IsClosed = true;
						geometry.Figures.Add(fourthSquareFigure);
						fourthSquareFigure.Segments.Add(new LineSegment(fourthSquareTR, true));
						fourthSquareFigure.Segments.Add(new LineSegment(fourthSquareBR, true));
						fourthSquareFigure.Segments.Add(new LineSegment(fourthSquareBL, true));
						fourthSquareFigure.Segments.Add(new LineSegment(fourthSquareTL, true));
						break;
				}
			}

			IconWellShape = geometry;
		}

		/// <summary>
		/// Draws one well in cross-section as an open polyline. It runs from a short rim on the
		/// left, down the left wall, around the bottom and up the right wall, then to a short rim
		/// on the right.
		/// </summary>
		private void CreateIconBottomShapeGeometry(PlateWellConfiguration wellConfig, Double width, Double height)
		{
			// Same seven-unit scale and centring inset as the well-shape icon. LVar2 and LVar2_2
			// are the left and right wall x positions, mirrored about width/2 and 3·yVal apart.
			// Example: width 50, height 35 gives walls at 17.5 and 32.5 and rim ends at 12.5 and
			// 37.5.
			Double yVal = height / 7;
			Double rd = (width - height) / 2;

			Double LVar2 = 2 * yVal + rd;
			Double LVar2_2 = width - LVar2; //Wert am anderen Ende des Seitenaufriss'

			Point startPoint = new Point(yVal + rd, yVal);/*P1 - PolyLine Start*/
			Point bottomWellPoint2 = new Point(width - (yVal + rd), yVal);/*P2 - Acr Start*/
			Point firstWellPoint = new Point(LVar2, yVal);
			Point lastWellPoint = new Point(LVar2_2, yVal);

			List<PathSegment> bottomWellSeg = new List<PathSegment>();
			PathGeometry bottomWellGeo = new PathGeometry();

			// Each case below must end at (LVar2_2, yVal) so the right rim added after the switch
			// joins up. A bottom shape with no case leaves only a flat line across the top.
			bottomWellSeg.Add(new LineSegment(firstWellPoint, true));

			PathFigure pathFigure;
			switch (wellConfig.BottomShape)
			{

				case WellBottomShape.Circle:
					//P3
					Double wellLength_ = 1.5 * yVal;
					// height - yVal is the lowest y, since y grows downward. The walls are 3·yVal
					// apart, so an arc of radius 1.5·yVal between them is a half circle whose
					// bottom touches that line. In the example the walls end at y 22.5 and the arc
					// reaches 30.
					Double highestPoint = height - yVal;

					//P3
					Point arrowPointOne_ = new Point(LVar2, highestPoint - wellLength_);
					//P3,5
					Point arrowPointTwo_ = new Point(LVar2_2, highestPoint - wellLength_);
					//P4,6
					Point bottomPointTwo_ = new Point(LVar2_2, yVal);

					bottomWellSeg.Add(new LineSegment(arrowPointOne_, true));
					// Counterclockwise from the left wall to the right wall passes below the chord
					// in y-down coordinates, so the arc bulges downward.
					bottomWellSeg.Add(new ArcSegment(arrowPointTwo_, new Size(wellLength_, wellLength_), 0.0, false, SweepDirection.Counterclockwise, true));
					bottomWellSeg.Add(new LineSegment(bottomPointTwo_, true));
					break;
				case WellBottomShape.CShape:
					// Rounded corners of radius 0.1·height (3.5 in the example) join the walls to
					// a flat floor at height - yVal. Each arc's ends differ by that radius on both
					// axes, so each corner is a quarter circle.
					Double wellLengthC_ = 0.1 * height;
					Double highestPointC_ = height - yVal;

					Point shapeStart_ = new Point(LVar2, highestPointC_ - wellLengthC_);
					Point shapeArrowPnt_ = new Point(LVar2 + wellLengthC_, highestPointC_);
					Point arrowPointOneC_ = new Point(LVar2_2 - wellLengthC_, highestPointC_);
					Point shapeEndPntC_ = new Point(LVar2_2, highestPointC_ - wellLengthC_);
					Point shapeEndC_ = new Point(LVar2_2, yVal);

					bottomWellSeg.Add(new LineSegment(shapeStart_, true));
					bottomWellSeg.Add(new ArcSegment(shapeArrowPnt_, new Size(wellLengthC_, wellLengthC_), 0.0, false, SweepDirection.Counterclockwise, true));
					bottomWellSeg.Add(new LineSegment(arrowPointOneC_, true));
					bottomWellSeg.Add(new ArcSegment(shapeEndPntC_, new Size(wellLengthC_, wellLengthC_), 0.0, false, SweepDirection.Counterclockwise, true));
					bottomWellSeg.Add(new LineSegment(shapeEndC_, true));
					break;
				// Straight walls down to a flat floor at height - yVal.
				case WellBottomShape.Square:
					Double squareHighestPoint = height - yVal;

					Point squareArrowPntOne_ = new Point(LVar2, squareHighestPoint);
					Point squareArrowPntTwo_ = new Point(LVar2_2, squareHighestPoint);
					Point squareEndPoint_ = new Point(LVar2_2, yVal);
					bottomWellSeg.Add(new LineSegment(squareArrowPntOne_, true));
					bottomWellSeg.Add(new LineSegment(squareArrowPntTwo_, true));
					bottomWellSeg.Add(new LineSegment(squareEndPoint_, true));
					break;
				case WellBottomShape.VShape:
					Double vShapeHighestPoint = height - yVal;

					// The walls stop at height/2 and meet in a point at width/2 on the floor line.
					// In the example the walls end at y 17.5 and the tip is at (25, 30).
					Double half = width / 2;
					Double halfHeight = height / 2;

					Point vHalfStart_ = new Point(LVar2, halfHeight);
					Point vHalfEnd_ = new Point(LVar2_2, halfHeight);
					Point vShapeArrowPnt_ = new Point(half, vShapeHighestPoint);
					Point vShapeEndPntTwo = new Point(LVar2_2, yVal);

					bottomWellSeg.Add(new LineSegment(vHalfStart_, true));
					bottomWellSeg.Add(new LineSegment(vShapeArrowPnt_, true));
					bottomWellSeg.Add(new LineSegment(vHalfEnd_, true));
					bottomWellSeg.Add(new LineSegment(vShapeEndPntTwo, true));
					break;
			}

			// The right rim comes last, and the figure stays open (false), so no line runs back
			// across the top of the well.
			bottomWellSeg.Add(new LineSegment(bottomWellPoint2, true));
			pathFigure = new PathFigure(startPoint, bottomWellSeg, false);

			bottomWellGeo.Figures.Add(pathFigure);
			IconBottomShape = bottomWellGeo;
		}

		#endregion Methods

		#region Inherited Methods

		/// <summary>
		/// Outline of the whole plate seen from the side along one axis. It runs from the lower
		/// left corner up the left skirt and along the top, with a notch for each well. Then it
		/// goes down the right skirt and back to the start. The skirt step uses
		/// CalcPixel(FLANGE_HEIGHT) for height and CalcPixel(FLANGE_WIDTH) for width, the same on
		/// both ends.
		/// </summary>
		protected override PathGeometry CreateSideViewGeometry(PlateWellConfiguration wellConfig, Orientation orientation)
		{
			#region Implementation

			// y grows downward: y 0 is the top surface where the wells open, and Height is the
			// bottom edge, so well depths are measured down from 0.
			List<PathSegment> pathSegments = new List<PathSegment>();

			//A
			Point start = new Point(0, Height);
			// Flange sizes, well positions and depths pass through CalcPixel, but Height and the
			// footprint length are used as they stand.
			Point preCap = new Point(0, Height - CalcPixel(FLANGE_HEIGHT));
			pathSegments.Add(new LineSegment(preCap, true));

			//B
			Point preCap2 = new Point(CalcPixel(FLANGE_WIDTH), Height - CalcPixel(FLANGE_HEIGHT));
			pathSegments.Add(new LineSegment(preCap2, true));

			//C
			Point preCapStart = new Point(CalcPixel(FLANGE_WIDTH), 0);
			pathSegments.Add(new LineSegment(preCapStart, true));

			//E
			Double spacing;
			Int32 count;
			Double offset;
			// wellRadius is in model units, like offset and spacing, and is converted together
			// with them in the loop.
			Double wellRadius = wellConfig.Size / 2.0;
			Double footprintLength;

			// The orientation picks the axis the view runs along. Any value other than these two
			// throws before any geometry is returned.
			switch (orientation)
			{
				case Orientation.Landscape:
					spacing = wellConfig.CollumnGap;
					count = wellConfig.CollumnCount;
					offset = wellConfig.FirstHolePosition.X;
					footprintLength = FootprintLength;
					break;

				case Orientation.Portrait:
					spacing = wellConfig.RowGap;
					count = wellConfig.RowCount;
					offset = wellConfig.FirstHolePosition.Y;
					footprintLength = FootprintWidth;
					break;

				default:
					throw new ArgumentOutOfRangeException("orientation", orientation, String.Format("Die Orientierung '{0}' wird für die Seitenansicht von '{1}' nicht unterstützt.", orientation, "Plate"));
			}

			// One notch per well, centred at offset + i·spacing with edges one radius to either
			// side, converted after summing. Example: offset 14, spacing 9 and Size 6 make well 2
			// span 29 to 35 before CalcPixel. A count of zero leaves a flat top between the
			// flanges.
			for (var i = 0; i < count; i++)
			{
				//E
				Double xLeft = CalcPixel(offset - wellRadius + (i * spacing));
				Double xRight = CalcPixel(offset + wellRadius + (i * spacing));

				Point eVal1 = new Point(xLeft, 0);
				pathSegments.Add(new LineSegment(eVal1, true));

				// Each case runs from the top of the left wall down and ends at the bottom of the
				// right wall; the line after the switch climbs back to y 0. A bottom shape with no
				// case gives that well no notch.
				switch (wellConfig.BottomShape)
				{
					case WellBottomShape.Square:
						Point eVal1Square = new Point(xLeft, CalcPixel(wellConfig.Depth));
						pathSegments.Add(new LineSegment(eVal1Square, true));

						Point eVal2Square = new Point(xRight, CalcPixel(wellConfig.Depth));
						pathSegments.Add(new LineSegment(eVal2Square, true));
						break;

					case WellBottomShape.Circle:
						// The wall stops one well radius above Depth, so the downward-bulging arc
						// of that radius ends the well at about its full depth.
						Double height = CalcPixel((wellConfig.Depth - wellConfig.Size / 2));

						Point eVal1Circle = new Point(xLeft, height);
						pathSegments.Add(new LineSegment(eVal1Circle, true));

						Point eVal2Circle = new Point(xRight, height);
						pathSegments.Add(new ArcSegment(eVal2Circle, new Size(CalcPixel(wellRadius), CalcPixel(wellRadius)), 0, false, SweepDirection.Counterclockwise, true));
						break;

					case WellBottomShape.VShape:
						// The walls go down to Depth - VShapeDepth and then meet at the well
						// centre at full Depth.
						Double height2 = CalcPixel(wellConfig.Depth - wellConfig.VShapeDepth);

						Point eVal1VShape = new Point(xLeft, height2);
						pathSegments.Add(new LineSegment(eVal1VShape, true));

						Point eVal2VShape = new Point(CalcPixel(offset + (i * spacing)), CalcPixel(wellConfig.Depth));
						pathSegments.Add(new LineSegment(eVal2VShape, true));

						Point eVal3VShape = new Point(xRight, height2);
						pathSegments.Add(new LineSegment(eVal3VShape, true));
						break;

					case WellBottomShape.CShape:
						// The radius is subtracted after conversion, so the corners keep the same
						// pixel size at any scale.
						Double height3 = CalcPixel(wellConfig.Depth) - C_BOTTOM_SHAPE_RADIUS;

						Point eVal1CShape = new Point(xLeft, height3);
						pathSegments.Add(new LineSegment(eVal1CShape, true));

						Point eVal2CShape = new Point(xLeft + C_BOTTOM_SHAPE_RADIUS, CalcPixel(wellConfig.Depth));
						pathSegments.Add(new ArcSegment(eVal2CShape, new Size(C_BOTTOM_SHAPE_RADIUS, C_BOTTOM_SHAPE_RADIUS), 0, false, SweepDirection.Counterclockwise, true));

						Point eVal3CShape = new Point(xRight - C_BOTTOM_SHAPE_RADIUS, CalcPixel(wellConfig.Depth));
						pathSegments.Add(new LineSegment(eVal3CShape, true));

						Point eVal4CShape = new Point(xRight, height3);
						pathSegments.Add(new ArcSegment(eVal4CShape, new Size(C_BOTTOM_SHAPE_RADIUS, C_BOTTOM_SHAPE_RADIUS), 0, false, SweepDirection.Counterclockwise, true));
						break;
				}

				Point eValEnd = new Point(xRight, 0);
				pathSegments.Add(new LineSegment(eValEnd, true));
			}

			//F
			Point postPlateStart = new Point(footprintLength - CalcPixel(FLANGE_WIDTH), 0);
			pathSegments.Add(new LineSegment(postPlateStart, true));

			//G
			Point postPlateStart2 = new Point(footprintLength - CalcPixel(FLANGE_WIDTH), Height - CalcPixel(FLANGE_HEIGHT));
			pathSegments.Add(new LineSegment(postPlateStart2, true));

			//H
			Point postPlateCap2 = new Point(footprintLength, Height - CalcPixel(FLANGE_HEIGHT));
			pathSegments.Add(new LineSegment(postPlateCap2, true));

			//I
			Point postPlateCap1 = new Point(footprintLength, Height);
			pathSegments.Add(new LineSegment(postPlateCap1, true));

			//J
			pathSegments.Add(new LineSegment(start, true));

			return new PathGeometry()
			{
				Figures =
				{
					new PathFigure(start, pathSegments, true)
				}
			};

			#endregion Implementation
		}

		protected override void CreateSingleSideViewGeometry(PlateWellConfiguration wellConfig)
		{
			// The geometry is rebuilt only when none exists yet or while _editMode is set;
			// otherwise the stored SingleSideView is kept.
			if (SingleSideView == null || _editMode)
			{
				// This view has no flange step: both ends are straight sides of the full plate
				// height, which is also recorded in SingleHeight.
				Double height = SingleHeight = Height;     //Plate Höhe

				List<PathSegment> pathSegments = new List<PathSegment>();

				//A
				Point start = new Point(0, height);

				//C
				Point plateCapTop = new Point(0, 0);
				pathSegments.Add(new LineSegment(plateCapTop, true));

				//E
				Double xVal = CalcPixel(wellConfig.CollumnGap - wellConfig.Size, 1);
				// xVal, the left margin, is the column gap minus one well width, and xValTwo is
				// the right wall. Example: gap 9 and Size 6 put the left wall at CalcPixel(3, 1)
				// and the right wall CalcPixel(6, 1) further on.
				Double xValTwo = xVal + CalcPixel(wellConfig.Size, 1);

				//Start Punkt des Well's
				Point bottomWellPointTwo = new Point(xVal, 0.0);
				pathSegments.Add(new LineSegment(bottomWellPointTwo, true));

				// Same bottom shapes as the full side view, with xVal and xValTwo as the walls. A
				// bottom shape with no case leaves no notch.
				switch (wellConfig.BottomShape)
				{
					case WellBottomShape.Square:
						Point bottomWellSquareNodeLeft = new Point(xVal, CalcPixel(wellConfig.Depth));
						pathSegments.Add(new LineSegment(bottomWellSquareNodeLeft, true));

						Point bottomWellSquareNodeRight = new Point(xValTwo, CalcPixel(wellConfig.Depth));
						pathSegments.Add(new LineSegment(bottomWellSquareNodeRight, true));
						break;
					case WellBottomShape.Circle:
						Double acrCorrectedHeight = CalcPixel((wellConfig.Depth - wellConfig.Size / 2));

						Point bottomWellCircleLeft = new Point(xVal, acrCorrectedHeight);
						pathSegments.Add(new LineSegment(bottomWellCircleLeft, true));

						Point bottomWellCircleRight = new Point(xValTwo, acrCorrectedHeight);
						pathSegments.Add(new ArcSegment(bottomWellCircleRight, new Size(CalcPixel(wellConfig.Size / 2), CalcPixel(wellConfig.Size / 2)), 0, false, SweepDirection.Counterclockwise, true));
						break;
					case WellBottomShape.VShape:
						Double vShapeHeight = CalcPixel(wellConfig.Depth - wellConfig.VShapeDepth);

						Point bottomWellVShapeNodeOne = new Point(xVal, vShapeHeight);
						pathSegments.Add(new LineSegment(bottomWellVShapeNodeOne, true));

						// The V tip lies halfway across the well, half the converted well size
						// right of xVal.
						Point bottomWellVShapeNodeTwo = new Point(xVal + CalcPixel(wellConfig.Size) / 2, CalcPixel(wellConfig.Depth));
						pathSegments.Add(new LineSegment(bottomWellVShapeNodeTwo, true));

						Point bottomWellVShapeNodeThree = new Point(xValTwo, vShapeHeight);
						pathSegments.Add(new LineSegment(bottomWellVShapeNodeThree, true));
						break;
					case WellBottomShape.CShape:
						// A fixed corner radius of 5 pixels.
						Double cShapeHeight = CalcPixel(wellConfig.Depth) - C_BOTTOM_SHAPE_RADIUS;

						Point bottomWellCShapeNodeOne = new Point(xVal, cShapeHeight);
						pathSegments.Add(new LineSegment(bottomWellCShapeNodeOne, true));

						Point bottomWellCShapeNodeTwo = new Point(xVal + C_BOTTOM_SHAPE_RADIUS, CalcPixel(wellConfig.Depth));
						pathSegments.Add(new ArcSegment(bottomWellCShapeNodeTwo, new Size(C_BOTTOM_SHAPE_RADIUS, C_BOTTOM_SHAPE_RADIUS), 0, false, SweepDirection.Counterclockwise, true));

						Point bottomWellCShapeNodeThree = new Point(xValTwo - C_BOTTOM_SHAPE_RADIUS, CalcPixel(wellConfig.Depth));
						pathSegments.Add(new LineSegment(bottomWellCShapeNodeThree, true));

						Point bottomWellCShapeNodeFour = new Point(xValTwo, cShapeHeight);
						pathSegments.Add(new ArcSegment(bottomWellCShapeNodeFour, new Size(C_BOTTOM_SHAPE_RADIUS, C_BOTTOM_SHAPE_RADIUS), 0, false, SweepDirection.Counterclockwise, true));
						break;
				}
				Point bottomWellPointFour = new Point(xValTwo, 0);
				pathSegments.Add(new LineSegment(bottomWellPointFour, true));

				//F
                SingleFootprintLength = xVal + CalcPixel(wellConfig.Size, 1) + xVal;

                // The width is margin + well + margin, so the single well sits centred. In the
                // example it is CalcPixel(3, 1) + CalcPixel(6, 1) + CalcPixel(3, 1).
                Point plateEnd1 = new Point(SingleFootprintLength, 0);
				pathSegments.Add(new LineSegment(plateEnd1, true));

				//G
				Point plateEnd2 = new Point(SingleFootprintLength, height);
				pathSegments.Add(new LineSegment(plateEnd2, true));

				//H
				pathSegments.Add(new LineSegment(start, false)); //I

				//Soll nur gezeichnet werden wenn noch keine Geometry existiert, oder geänderte Daten vorliegen
				PathGeometry pGeo = new PathGeometry();
				// The last segment back to start has isStroked false, so the bottom edge is not
				// drawn by a stroke, while the closed figure still fills the whole block.
				pGeo.Figures.Add(new PathFigure(start, pathSegments, true)); //Well Form
				// Setting SingleSideView is what the null check at the top finds next time.
				// Outside edit mode the geometry is therefore built once and then kept, unless the
				// property is cleared elsewhere.
				SingleSideView = pGeo;
			}
		}

		public override void Dispose()
		{
			base.Dispose();

			// Each assignment goes through its setter, so listeners get PropertyChanged for every
			// icon geometry that was not already null.
			IconBorder = null;
			IconBottomShape = null;
			IconWellShape = null;
		}

		#endregion Inherited Methods
	}
}
