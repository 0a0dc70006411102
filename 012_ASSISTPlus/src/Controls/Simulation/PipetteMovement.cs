/*
 * Builds a three-phase storyboard that moves a pipette across a canvas. It goes vertically from
 * the start height to a travel height, then horizontally to the end X, then vertically to the end
 * height, with a 400 ms pause between phases.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ASSIST_Plus.Library.Labware.BaseObjects;

namespace ASSIST_Plus.Controls.Simulation
{
	public class PipetteMovement
	{
		private static readonly double Speed = Measurements.CalcMM(10, 1);
		private static readonly TimeSpan TurnaroundDelay = TimeSpan.FromMilliseconds(400);

		/// <summary>
		/// Item1 becomes X and Item2 becomes Y.
		/// </summary>
		public PipetteMovement(Tuple<double, double> start, Tuple<double, double> end, double? travelHeight = null)
			: this(new Point(start.Item1, start.Item2), new Point(end.Item1, end.Item2), travelHeight)
		{

		}
		public PipetteMovement(Point start, Point end, double? travelHeight = null)
		{
			Start = start;
			End = end;
			// By default the pipette travels at the larger Y, which as Canvas.Bottom is the higher
			// point; start Y 20 and end Y 5 give 20, so the first phase has zero length.
			TravelHeight = travelHeight ?? Math.Max(start.Y, end.Y);
		}

		public Point Start { get; }

		public Point End { get; }

		public double TravelHeight { get; }

		public Storyboard CreateAnimation(FrameworkElement pipette)
		{
			DoubleAnimation idle = new DoubleAnimation
			{
				From = Start.Y,
				To = TravelHeight,
				Duration = TimeSpan.FromSeconds(Math.Abs(Start.Y - TravelHeight) / Speed),
				AccelerationRatio = 0.2,
				DecelerationRatio = 0.2
			};
			// ActualWidth is read when the storyboard is built; before layout it is 0, and then
			// the left edge rather than the center lands on the coordinate.
			DoubleAnimation translation = new DoubleAnimation
			{
				From = Start.X - pipette.ActualWidth / 2, // Center the pipette on the X coordinate
				To = End.X - pipette.ActualWidth / 2, // Center the pipette on the X coordinate
				Duration = TimeSpan.FromSeconds(Math.Abs(Start.X - End.X) / Speed),
				BeginTime = idle.Duration.TimeSpan.Add(TurnaroundDelay),
				AccelerationRatio = 0.2,
				DecelerationRatio = 0.2
			};
			DoubleAnimation returnAnimation = new DoubleAnimation
			{
				From = TravelHeight,
				To = End.Y,
				Duration = TimeSpan.FromSeconds(Math.Abs(TravelHeight - End.Y) / Speed),
				BeginTime = idle.Duration.TimeSpan.Add(TurnaroundDelay).Add(translation.Duration.TimeSpan).Add(TurnaroundDelay),
				AccelerationRatio = 0.2,
				DecelerationRatio = 0.2
			};
			var storyboard = new Storyboard { Children = { idle } };

			Storyboard.SetTarget(idle, pipette);
			Storyboard.SetTargetProperty(idle, new PropertyPath(Canvas.BottomProperty));

			storyboard.Children.Add(translation);
			Storyboard.SetTarget(translation, pipette);
			Storyboard.SetTargetProperty(translation, new PropertyPath(Canvas.LeftProperty));

			storyboard.Children.Add(returnAnimation);
			Storyboard.SetTarget(returnAnimation, pipette);
			Storyboard.SetTargetProperty(returnAnimation, new PropertyPath(Canvas.BottomProperty));

			return storyboard;
		}
	}
}
