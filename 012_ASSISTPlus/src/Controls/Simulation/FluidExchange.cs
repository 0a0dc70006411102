/*
 * Builds WPF storyboards that animate a pipette's Canvas.Bottom position together with the volumes
 * of FillingControl elements and the pipette tip. CreateAnimation runs one sequence: descend from
 * the initial to the start height, wait the turnaround delay, then run a stroke to the end height
 * while all volumes change in the same window, then optionally move to the return height.
 * CreateMixAnimation repeats that stroke forward and back for each mix cycle.
 * CreateManualFillingAnimation only animates volumes. In all three methods the exchange time is a
 * volume divided by FlowSpeed times a flow-rate factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Simulation.Configurations;

namespace ASSIST_Plus.Controls.Simulation
{
	public class FluidExchange
	{
		/// <summary>
		/// Vertical travel speed; each move lasts its Canvas.Bottom distance divided by this value.
		/// </summary>
		internal static readonly double Speed = Measurements.CalcMM(10, 1);
		/// <summary>
		/// Pause inserted between consecutive phases, such as after the descent and after each
		/// exchange stroke.
		/// </summary>
		internal static readonly TimeSpan TurnaroundDelay = TimeSpan.FromMilliseconds(400);
		/// <summary>
		/// Volume units moved per second at a flow-rate factor of 1; a change of 100000 takes 2 s
		/// at factor 1 and 1 s at factor 2. A factor of 0 makes the divisor zero, and
		/// TimeSpan.FromSeconds then throws for the infinite or NaN result.
		/// </summary>
		private const double FlowSpeed = 50000;

		/// <summary>
		/// The animation methods read only Item2 of each position, as a Canvas.Bottom value;
		/// SingleWellVolumeChange is the signed amount applied to every well.
		/// </summary>
		public FluidExchange(Tuple<double, double> initialPosition, Tuple<double, double> startPosition, Tuple<double, double> endPosition, Tuple<double, double> retunPosition, int singleWellVolumeChange, double flowRate = 1)
		{
			InitialPosition = initialPosition;
			StartPosition = startPosition;
			EndPosition = endPosition;
			ReturnPosition = retunPosition;
			SingleWellVolumeChange = singleWellVolumeChange;
			FlowRate = flowRate;
		}

		/// <summary>
		/// Leaves every position null, so of the three methods only CreateManualFillingAnimation
		/// works on an instance built this way.
		/// </summary>
		public FluidExchange()
		{
		}

		public Tuple<double, double> InitialPosition { get; }

		public Tuple<double, double> StartPosition { get; }

		public Tuple<double, double> EndPosition { get; }

		public Tuple<double, double> ReturnPosition { get; }

		public int SingleWellVolumeChange { get; }

		public double FlowRate { get; }

		/// <summary>
		/// Item3 of each tuple is the flow-rate factor, and every animation begins at time zero, so
		/// all controls change in parallel toward their well's volume. For example, 3000 toward
		/// 8000 at factor 0.5 takes 5000 / 25000 = 0.2 s.
		/// </summary>
		public Storyboard CreateManualFillingAnimation(FrameworkElement element, IEnumerable<Tuple<FillingControl, int, int>> fillings)
		{
			var animation = fillings.Select(f =>
			{
				int startVolume = f.Item1.FillingVolume;
				int endVolume = f.Item1.Well.FillingVolume;
				TimeSpan exchangeDuration = TimeSpan.FromSeconds(Math.Abs(f.Item1.FillingVolume - f.Item1.Well.FillingVolume) / (FlowSpeed * f.Item3));
				return Tuple.Create(f.Item1, new Int32Animation
				{
					From = startVolume,
					To = endVolume,
					Duration = exchangeDuration
				});
			});

			// Select is deferred, so the start volumes are read while this loop runs.
			Storyboard storyboard = new Storyboard();
			foreach (Tuple<FillingControl, Int32Animation> t in animation)
			{
				storyboard.Children.Add(t.Item2);
				Storyboard.SetTarget(t.Item2, t.Item1);
				Storyboard.SetTargetProperty(t.Item2, new PropertyPath(FillingControl.FillingVolumeProperty));
			}

			return storyboard;

		}

		/// <summary>
		/// Example: a 1 s descent puts the exchange at 1.4 s. With a 2 s exchange, the return
		/// starts at 1.4 + 2 + 0.4 = 3.8 s.
		/// </summary>
		public Storyboard CreateAnimation(FrameworkElement pipette, IEnumerable<FillingControl> fillings, int tipVolumeChange = 0)
		{
			DoubleAnimation startTranslationAnimation = new DoubleAnimation
			{
				From = InitialPosition.Item2,
				To = StartPosition.Item2,
				Duration = TimeSpan.FromSeconds(Math.Abs(InitialPosition.Item2 - StartPosition.Item2) / Speed),
				AccelerationRatio = 0.2,
				DecelerationRatio = 0.2
			};

			TimeSpan exchangeBegin = startTranslationAnimation.Duration.TimeSpan.Add(TurnaroundDelay);
			TimeSpan exchangeDuration = TimeSpan.FromSeconds(Math.Abs(SingleWellVolumeChange) / (FlowSpeed * FlowRate));

			// ToList fixes each From value at the control's volume when the storyboard is built,
			// not when it plays.
			var fillingAnimations = fillings.Select(f =>
			{
				return Tuple.Create(f, new Int32Animation
				{
					From = f.FillingVolume,
					To = f.FillingVolume + SingleWellVolumeChange,
					Duration = exchangeDuration,
					BeginTime = exchangeBegin
				});
			}).ToList();

			// Falls back to 0 when the element is not a SimulationPipetteControl. tipVolumeChange
			// is separate from SingleWellVolumeChange, so the caller chooses its sign.
			int tipVolume = (pipette as SimulationPipetteControl)?.TipVolume ?? 0;
			Int32Animation tipVolumeAnimation = new Int32Animation
			{
				From = tipVolume,
				To = tipVolume + tipVolumeChange,
				Duration = exchangeDuration,
				BeginTime = exchangeBegin
			};

			// The stroke spans exactly the exchange window, so the pipette arrives as the volumes
			// finish.
			DoubleAnimation flowAnimation = new DoubleAnimation
			{
				From = StartPosition.Item2,
				To = EndPosition.Item2,
				Duration = exchangeDuration,
				BeginTime = exchangeBegin,
				AccelerationRatio = 0.2,
				DecelerationRatio = 0.2
			};

			DoubleAnimation returnAnimation = null;
			// Tuple does not overload !=, so this compares references: the return move is skipped
			// only when the same instance was passed as end and return position.
			if (ReturnPosition != EndPosition)
			{
				returnAnimation = new DoubleAnimation
				{
					From = EndPosition.Item2,
					To = ReturnPosition.Item2,
					Duration = TimeSpan.FromSeconds(Math.Abs(EndPosition.Item2 - ReturnPosition.Item2) / Speed),
					BeginTime = flowAnimation.BeginTime?.Add(flowAnimation.Duration.TimeSpan.Add(TurnaroundDelay)),
					AccelerationRatio = 0.2,
					DecelerationRatio = 0.2
				};
			}

			var storyboard = new Storyboard();

			storyboard.Children.Add(startTranslationAnimation);
			Storyboard.SetTarget(startTranslationAnimation, pipette);
			Storyboard.SetTargetProperty(startTranslationAnimation, new PropertyPath(Canvas.BottomProperty));

			foreach (Tuple<FillingControl, Int32Animation> t in fillingAnimations)
			{
				storyboard.Children.Add(t.Item2);
				Storyboard.SetTarget(t.Item2, t.Item1);
				Storyboard.SetTargetProperty(t.Item2, new PropertyPath(FillingControl.FillingVolumeProperty));
			}

			storyboard.Children.Add(tipVolumeAnimation);
			Storyboard.SetTarget(tipVolumeAnimation, pipette);
			Storyboard.SetTargetProperty(tipVolumeAnimation, new PropertyPath(SimulationPipetteControl.TipVolumeProperty));

			storyboard.Children.Add(flowAnimation);
			Storyboard.SetTarget(flowAnimation, pipette);
			Storyboard.SetTargetProperty(flowAnimation, new PropertyPath(Canvas.BottomProperty));

			if (returnAnimation != null)
			{
				storyboard.Children.Add(returnAnimation);
				Storyboard.SetTarget(returnAnimation, pipette);
				Storyboard.SetTargetProperty(returnAnimation, new PropertyPath(Canvas.BottomProperty));
			}
			return storyboard;
		}

		/// <summary>
		/// The first half of each cycle moves every well down by SingleWellVolumeChange, the tip
		/// down by tipVolumeChange and the pipette from start to end height, and the second half
		/// reverses all three. The pause from mixConfig follows only the first half, and only when
		/// it is positive. Example: a 1 s descent, a 1 s exchange, Pause 0.5 and 2 cycles start the
		/// halves at 1.4, 3.3, 4.7 and 6.6 s and the return at 8.0 s.
		/// </summary>
		public Storyboard CreateMixAnimation(FrameworkElement pipette, IEnumerable<FillingControl> fillings,MixConfiguration mixConfig, int tipVolumeChange = 0)
        {
			var startTranslationAnimation = new DoubleAnimation
			{
				From = InitialPosition.Item2,
				To = StartPosition.Item2,
				Duration = TimeSpan.FromSeconds(Math.Abs(InitialPosition.Item2 - StartPosition.Item2) / Speed),
				AccelerationRatio = 0.2,
				DecelerationRatio = 0.2
			};

			TimeSpan exchangeBegin = startTranslationAnimation.Duration.TimeSpan.Add(TurnaroundDelay);
			TimeSpan exchangeDuration = TimeSpan.FromSeconds(Math.Abs(SingleWellVolumeChange) / (FlowSpeed * FlowRate));

			var fillingAnimations = new List<Tuple<FillingControl, Int32Animation>>();
			var tipVolumeAnimations = new List<Int32Animation>();
			var flowAnimations = new List<DoubleAnimation>();
			for (int i = 0; i < mixConfig.Cycles; i++)
            {
				#region first half mix cycle

				// Read again from the control each cycle, so every cycle starts from the tip
				// volume present at build time.
				int tipVolume = (pipette as SimulationPipetteControl)?.TipVolume ?? 0;

				// AddRange enumerates at once, so every cycle reads the same current FillingVolume
				// and each second half returns the wells to it.
				fillingAnimations.AddRange(fillings.Select(f =>
				{
					return Tuple.Create(f, new Int32Animation
					{
						From = f.FillingVolume,
						To = f.FillingVolume - SingleWellVolumeChange,
						Duration = exchangeDuration,
						BeginTime = exchangeBegin
					});
				}));

				tipVolumeAnimations.Add(new Int32Animation
				{
					From = tipVolume,
					To = tipVolume - tipVolumeChange,
					Duration = exchangeDuration,
					BeginTime = exchangeBegin
				});
				tipVolume -= tipVolumeChange;
				flowAnimations.Add(new DoubleAnimation
				{
					From = StartPosition.Item2,
					To = EndPosition.Item2,
					Duration = exchangeDuration,
					BeginTime = exchangeBegin,
					AccelerationRatio = 0.2,
					DecelerationRatio = 0.2
				});

				exchangeBegin = exchangeBegin.Add(exchangeDuration);
				exchangeBegin = exchangeBegin.Add(TurnaroundDelay);
				if (mixConfig.Pause > 0)
					exchangeBegin = exchangeBegin.Add(TimeSpan.FromSeconds(mixConfig.Pause));


				#endregion

				#region second half mix cycle
				fillingAnimations.AddRange(fillings.Select(f =>
				{
					return Tuple.Create(f, new Int32Animation
					{
						From = f.FillingVolume - SingleWellVolumeChange,
						To = f.FillingVolume,
						Duration = exchangeDuration,
						BeginTime = exchangeBegin
					});
				}));
				tipVolumeAnimations.Add(new Int32Animation
				{
					From = tipVolume,
					To = tipVolume + tipVolumeChange,
					Duration = exchangeDuration,
					BeginTime = exchangeBegin
				});
				tipVolume += tipVolumeChange;
				flowAnimations.Add(new DoubleAnimation
				{
					From = EndPosition.Item2,
					To = StartPosition.Item2,
					Duration = exchangeDuration,
					BeginTime = exchangeBegin,
					AccelerationRatio = 0.2,
					DecelerationRatio = 0.2
				});
				exchangeBegin = exchangeBegin.Add(exchangeDuration);
				exchangeBegin = exchangeBegin.Add(TurnaroundDelay);
				#endregion
			}
			// With zero cycles no exchange animations are made, and the return starts right after
			// the descent and one turnaround delay.
			DoubleAnimation returnAnimation = null;
			if (ReturnPosition != EndPosition)
			{
				// Starts at the start height, where the last second half leaves the pipette.
				returnAnimation = new DoubleAnimation
				{
					From = StartPosition.Item2,
					To = ReturnPosition.Item2,
					Duration = TimeSpan.FromSeconds(Math.Abs(EndPosition.Item2 - ReturnPosition.Item2) / Speed),
					BeginTime = exchangeBegin,
					AccelerationRatio = 0.2,
					DecelerationRatio = 0.2
				};
			}

			var storyboard = new Storyboard();

			storyboard.Children.Add(startTranslationAnimation);
			Storyboard.SetTarget(startTranslationAnimation, pipette);
			Storyboard.SetTargetProperty(startTranslationAnimation, new PropertyPath(Canvas.BottomProperty));

			foreach (Tuple<FillingControl, Int32Animation> t in fillingAnimations)
			{
				storyboard.Children.Add(t.Item2);
				Storyboard.SetTarget(t.Item2, t.Item1);
				Storyboard.SetTargetProperty(t.Item2, new PropertyPath(FillingControl.FillingVolumeProperty));
			}

			foreach (Int32Animation tipAnimation in tipVolumeAnimations)
			{
				storyboard.Children.Add(tipAnimation);
				Storyboard.SetTarget(tipAnimation, pipette);
				Storyboard.SetTargetProperty(tipAnimation, new PropertyPath(SimulationPipetteControl.TipVolumeProperty));
			}

			foreach (DoubleAnimation flowAnimation in flowAnimations)
			{
				storyboard.Children.Add(flowAnimation);
				Storyboard.SetTarget(flowAnimation, pipette);
				Storyboard.SetTargetProperty(flowAnimation, new PropertyPath(Canvas.BottomProperty));
			}

			

			if (returnAnimation != null)
			{
				storyboard.Children.Add(returnAnimation);
				Storyboard.SetTarget(returnAnimation, pipette);
				Storyboard.SetTargetProperty(returnAnimation, new PropertyPath(Canvas.BottomProperty));
			}
			return storyboard;
		}
	}
}
