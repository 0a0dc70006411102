/*
 * Draws a pipette tip as two template paths: a closed top outline and a tapered bottom that meet
 * at a shared seam line. When the template is applied, a missing width is first copied from the
 * parent ContentControl. Both geometries are then built from Width alone, so Width must be set
 * before they are built, and Height never shapes the drawing. The Tip property is registered
 * without metadata, so changing it does not rebuild the geometry.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware.Tips;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// The top and bottom paths are looked up by these names; if the template lacks one, that part
    /// is silently skipped.
    /// </summary>
    [TemplatePart(Name = "TipControl_Root", Type = typeof(Path))]
    [TemplatePart(Name = "TipControl_TopPart", Type = typeof(Path))]
    [TemplatePart(Name = "TipControl_BottomPart", Type = typeof(Path))]
    public class TipControl : System.Windows.Controls.UserControl
    {
        public static readonly DependencyProperty TipProperty = DependencyProperty.Register("Tip", typeof(Tip), typeof(TipControl));

        public TipControl()
        {
            DefaultStyleKey = typeof(TipControl);
        }

        public Tip Tip
        {
            get { return (Tip)GetValue(TipProperty); }
            set { SetValue(TipProperty, value); }
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A NaN Width means no explicit width was set, so both width and height are copied
            // from the parent, because every coordinate below scales with Width.
            if (double.IsNaN(Width))
            {
                var parent = this.FindParent<System.Windows.Controls.ContentControl>();
                if (parent != null)
                {
                    Width = parent.Width;
                    Height = parent.Height;
                }
            }

            CreateTopPart();
            CreateBottomPart();
        }
        /// <summary>
        /// Builds a closed four-point outline; with Width 100 it runs from (10,10) down to (11,40),
        /// across the seam to (29,40), up to (30,10) and closes back to (10,10).
        /// </summary>
        private void CreateTopPart()
        {
            var path = GetTemplateChild("TipControl_TopPart") as Path;

            if (path != null)
            {
                var pathSegments = new List<PathSegment>();

                double topY = Width * 0.1;
                double topLeftX = Width * 0.1;

                double topRightX = Width * 0.3;

                double seamLeftX = Width * 0.11;

                double seamY = Width * 0.4;
                double seamRightX = Width * 0.29;

                pathSegments.Add(new LineSegment(new Point(seamLeftX, seamY), true));
                // Unstroked, so no line is drawn along the seam; the bottom figure is open and
                // leaves it out too.
                pathSegments.Add(new LineSegment(new Point(seamRightX, seamY), false));
                pathSegments.Add(new LineSegment(new Point(topRightX, topY), true));

                PathFigure figure = new PathFigure(new Point(topLeftX, topY), pathSegments, true);

                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);

                path.Data = geometry;
            }
        }


        private void CreateBottomPart()
        {
            var path = GetTemplateChild("TipControl_BottomPart") as Path;

            if (path != null)
            {
                var pathSegments = new List<PathSegment>();

                double seamLeftX = Width * 0.11;
                double seamY = Width * 0.4;

                double seamRightX = Width * 0.29;

                // With Width 100 the point spans x 17.5 to 22.5, centred on 20, the middle of the
                // seam's 11 to 29.
                double tipLeftX = Width * 0.2 - Width * 0.025;
                double tipRightX = Width * 0.2 + Width * 0.025;

                double tipY = Width * 0.9;

                pathSegments.Add(new LineSegment(new Point(tipLeftX, tipY), true));
                pathSegments.Add(new LineSegment(new Point(tipRightX, tipY), true));
                pathSegments.Add(new LineSegment(new Point(seamRightX, seamY), true));

                PathFigure figure = new PathFigure(new Point(seamLeftX, seamY), pathSegments, false);

                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(figure);

                path.Data = geometry;
            }
        }
    }
}
