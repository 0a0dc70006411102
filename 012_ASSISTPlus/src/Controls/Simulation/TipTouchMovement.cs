/*
 * Builds a WPF storyboard that moves a pipette element over a canvas through a sequence of
 * tip-touch positions given as (horizontal, bottom) pairs, then back to a return height. Each
 * position yields a horizontal and a vertical animation that start together. The next pair starts
 * after the longer of the two plus FluidExchange.TurnaroundDelay. The storyboard is returned
 * unstarted.
 */
using ASSIST_Plus.Library.Labware.BaseObjects;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Controls.Simulation
{
	public class TipTouchMovement
	{
		public TipTouchMovement(Tuple<double, double> initialPosition, Tuple<double, double> returnPosition, IEnumerable<Tuple<double, double>> tipTouchPositions)
		{
			this.InitialPosition = initialPosition;
			this.ReturnPosition = returnPosition;
			this.TipTouchPositions = tipTouchPositions;
		}

		public Tuple<Double, Double> InitialPosition { get; }
		public Tuple<Double, Double> ReturnPosition { get; }

		public IEnumerable<Tuple<Double, Double>> TipTouchPositions { get; }

		public Storyboard CreateAnimation(FrameworkElement pipette)
		{
			// The lambda below captures and updates these two locals. ToList runs it exactly once,
			// in order, so each move starts where the previous one ended.
			var lastPosition = this.InitialPosition;
			var nextAnimationStart = TimeSpan.FromSeconds(0);
			List<Tuple<DoubleAnimation, DoubleAnimation>> pairs = this.TipTouchPositions.Select(p =>
			{
				// Subtracting half the width makes Canvas.Left place the element's centre on the
				// target x. ActualWidth is read while the list is being built.
				var offset = pipette.ActualWidth / 2;
				var fromLeft = lastPosition.Item1 - offset;
				var toLeft = p.Item1 - offset;
				var fromBottom = lastPosition.Item2;
				var toBottom = p.Item2;
				// Duration is distance divided by Speed. For example, a 50-unit move at 10 units
				// per second lasts 5 seconds.
				var leftDuration = TimeSpan.FromSeconds(Math.Abs(toLeft - fromLeft) / Speed);
				var bottomDuration = TimeSpan.FromSeconds(Math.Abs(toBottom - fromBottom) / Speed);
				var leftAnimation = new DoubleAnimation
				{
					From = fromLeft,
					To = toLeft,
					BeginTime = nextAnimationStart,
					Duration = leftDuration,
					AccelerationRatio = 0.2,
					DecelerationRatio = 0.2
				};

				var bottomAnimation = new DoubleAnimation
				{
					From = fromBottom,
					To = toBottom,
					BeginTime = nextAnimationStart,
					Duration = bottomDuration,
					AccelerationRatio = 0.2,
					DecelerationRatio = 0.2
				};
				lastPosition = Tuple.Create(p.Item1, p.Item2);
				// If the left move takes 2 s and the bottom move 3 s, the next pair starts 3 s
				// plus the turnaround delay later.
				nextAnimationStart = nextAnimationStart.Add(leftDuration > bottomDuration ? leftDuration : bottomDuration).Add(FluidExchange.TurnaroundDelay);
				return Tuple.Create(leftAnimation, bottomAnimation);
			}).ToList();
			// The return move starts after the longer of the last two axis moves ends plus one
			// turnaround delay; with no touch positions the last position is null and this throws.
			var returnAnimation = new DoubleAnimation
			{
				From = this.TipTouchPositions.LastOrDefault()?.Item2,
				To = this.ReturnPosition.Item2,
				Duration = TimeSpan.FromSeconds(Math.Abs(this.TipTouchPositions.LastOrDefault().Item2 - this.ReturnPosition.Item2) / FluidExchange.Speed),
				BeginTime = nextAnimationStart,
				AccelerationRatio = 0.2,
				DecelerationRatio = 0.2
			};
			var storyboard = new Storyboard();
			foreach (var p in pairs)
			{
				storyboard.Children.Add(p.Item1);
				Storyboard.SetTarget(p.Item1, pipette);
				Storyboard.SetTargetProperty(p.Item1, new PropertyPath(Canvas.LeftProperty));

				storyboard.Children.Add(p.Item2);
				Storyboard.SetTarget(p.Item2, pipette);
				Storyboard.SetTargetProperty(p.Item2, new PropertyPath(Canvas.BottomProperty));
			}
			// The return animates only Canvas.Bottom, so the element stays at the last touch x.
			storyboard.Children.Add(returnAnimation);
			Storyboard.SetTarget(returnAnimation, pipette);
			Storyboard.SetTargetProperty(returnAnimation, new PropertyPath(Canvas.BottomProperty));
			return storyboard;
		}

		internal static readonly double Speed = Measurements.CalcMM(5.0d, 1);
	}
}
