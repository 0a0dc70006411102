/*
 * Draws the top view of a plate on two canvases. Old Viewboxes are cleared from the outer canvas,
 * wells are drawn on the inner canvas, and dashed split lines are added there. Row and column
 * identifiers are drawn on the outer canvas unless PlateIdentifierVisibility is Collapsed. The
 * split lines divide the well grid in half along each axis that has an even well count.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Plate;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Shapes = System.Windows.Shapes;

namespace ASSIST_Plus.Controls
{
    public class PlateControl_Top : DeckContentControl_Top_Base<Plate, PlateWellConfiguration, PlateMeasurements>
    {
        public PlateControl_Top()
        {
            DefaultStyleKey = typeof(PlateControl_Top);            
        }             

        protected override void CreateTopView(Canvas outerCanvas, Canvas innerCanvas)
        {
            // Nothing is drawn when innerCanvas is null; outerCanvas is used without a null check.
            if (innerCanvas != null)
            {
                //define a conversion for well-size to actual pixel
                double wellPixel = Measurements.CalcPixel(Item.Wells.Size, 1);

                //For removing the old stuff
                foreach (Viewbox vb in outerCanvas.Children.OfType<Viewbox>().ToList())
                {
                    outerCanvas.Children.Remove(vb);
                }

                CreateWells(innerCanvas);                
                AddSplitLines(innerCanvas);

                if (this.PlateIdentifierVisibility != Visibility.Collapsed)
                {
                    CreateRowIdentifier(wellPixel, outerCanvas);
                    CreateCollumnIdentifier(wellPixel, outerCanvas);
                }
            }
        }

        private void AddSplitLines(Canvas innerCanvas)
        {
            // In EditMode the method returns before the old lines are removed, so lines from an
            // earlier draw stay on the canvas.
            if (this.CurrentSelectionMode == SelectionMode.EditMode)
                return;

            //For removing the old lines.
            foreach (Shapes.Line line in innerCanvas.Children.OfType<Shapes.Line>().ToList())
            {
                innerCanvas.Children.Remove(line);
            }

            // With no Item, old lines are removed and none are drawn.
            if (this.Item == null)
            {
                return;
            }

            // The vertical line sits half a gap before the middle column. For example, with 12
            // columns, gap 9 and first hole X 14.4: 14.4 - 4.5 + 6 * 9 = 63.9, between columns 6
            // and 7. It runs from half a gap above the first row to half a gap below the last row.
            if (this.Item.Wells.CollumnCount % 2 == 0)
            {
                Shapes.Line verticalLine = new Shapes.Line();
                verticalLine.Fill = FindResource("AccentColorBrush") as SolidColorBrush;
                verticalLine.Stroke = FindResource("AccentColorBrush") as SolidColorBrush;
                verticalLine.X1 = Measurements.CalcPixel(this.Item.Wells.FirstHolePosition_X - (this.Item.Wells.CollumnGap / 2) + ((this.Item.Wells.CollumnCount / 2) * this.Item.Wells.CollumnGap), 1);
                verticalLine.X2 = verticalLine.X1;
                verticalLine.Y1 = Measurements.CalcPixel(this.Item.Wells.FirstHolePosition_Y - (this.Item.Wells.RowGap / 2), 1);
                verticalLine.Y2 = Measurements.CalcPixel(this.Item.Wells.FirstHolePosition_Y - (this.Item.Wells.RowGap / 2) + (this.Item.Wells.RowCount * this.Item.Wells.RowGap), 1);
                // Dash lengths are in multiples of StrokeThickness, so with a thickness of 2 this
                // gives 8-unit dashes and 8-unit gaps.
                verticalLine.StrokeDashArray = new DoubleCollection() { 4 };
                verticalLine.StrokeThickness = 2;
                // These LightBlackBrush assignments come last, so they set the colours the line is
                // drawn with.
                verticalLine.Fill = FindResource("LightBlackBrush") as SolidColorBrush;
                verticalLine.Stroke = FindResource("LightBlackBrush") as SolidColorBrush;
                innerCanvas.Children.Add(verticalLine);
            }

            // The horizontal line uses the same half-gap offset. For example, with 8 rows, gap 9
            // and first hole Y 11.2: 11.2 - 4.5 + 4 * 9 = 42.7, between rows 4 and 5.
            if (this.Item.Wells.RowCount % 2 == 0)
            {
                Shapes.Line horizontalLine = new Shapes.Line();
                horizontalLine.Fill = FindResource("AccentColorBrush") as SolidColorBrush;
                horizontalLine.Stroke = FindResource("AccentColorBrush") as SolidColorBrush;
                horizontalLine.X1 = Measurements.CalcPixel(this.Item.Wells.FirstHolePosition_X - (this.Item.Wells.CollumnGap / 2), 1);
                horizontalLine.X2 = Measurements.CalcPixel(this.Item.Wells.FirstHolePosition_X - (this.Item.Wells.CollumnGap / 2) + (this.Item.Wells.CollumnCount * this.Item.Wells.CollumnGap), 1);
                horizontalLine.Y1 = Measurements.CalcPixel(this.Item.Wells.FirstHolePosition_Y - (this.Item.Wells.RowGap / 2) + ((this.Item.Wells.RowCount / 2) * this.Item.Wells.RowGap), 1);
                horizontalLine.Y2 = horizontalLine.Y1;
                horizontalLine.StrokeDashArray = new DoubleCollection() { 4 };
                horizontalLine.StrokeThickness = 2;
                horizontalLine.Fill = FindResource("LightBlackBrush") as SolidColorBrush;
                horizontalLine.Stroke = FindResource("LightBlackBrush") as SolidColorBrush;
                innerCanvas.Children.Add(horizontalLine);
            }
        }
    }
}
