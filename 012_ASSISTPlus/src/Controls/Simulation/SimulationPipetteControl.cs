/*
 * A templated WPF control for the simulated pipette whose dependency properties hold the pipette,
 * tip, tip volume and tip opacity. Whenever TipVolume changes, including under a storyboard, the
 * template's "Filling" grid is resized to show the fill level.
 */
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tips;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls.Simulation
{
	public class SimulationPipetteControl : UserControl
	{
		public static readonly DependencyProperty PipetteProperty = DependencyProperty.Register(
			nameof(Pipette),
			typeof(Pipette),
			typeof(SimulationPipetteControl));

		public static readonly DependencyProperty TipProperty = DependencyProperty.Register(
			nameof(Tip),
			typeof(Tip),
			typeof(SimulationPipetteControl),
			new PropertyMetadata(OnTipChanged));

		public static readonly DependencyProperty TipVolumeProperty = DependencyProperty.Register(
			nameof(TipVolume),
			typeof(int),
			typeof(SimulationPipetteControl),
			new PropertyMetadata(OnTipVolumeChanged));

		public static readonly DependencyProperty TipOpacityProperty = DependencyProperty.Register(
			nameof(TipOpacity),
			typeof(double),
			typeof(SimulationPipetteControl),
			new PropertyMetadata(0.0));

		private int _currentTipVolume;

		public SimulationPipetteControl()
		{
			// Makes the control look up its style and template under this type's key.
			DefaultStyleKey = typeof(SimulationPipetteControl);
		}

		public int MaxVolume => Pipette?.MaxVolume ?? 0;

		public Pipette Pipette
		{
			get => (Pipette)GetValue(PipetteProperty);
			set => SetValue(PipetteProperty, value);
		}

		public Tip Tip
		{
			get => (Tip)GetValue(TipProperty);
			set => SetValue(TipProperty, value);
		}

		public int TipVolume
		{
			get => (int)GetValue(TipVolumeProperty);
			set => SetValue(TipVolumeProperty, value);
		}

		public double TipOpacity
		{
			get => (double)GetValue(TipOpacityProperty);
			set => SetValue(TipOpacityProperty, value);
		}

		public static void OnTipChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
		}

		public static void OnTipVolumeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (o is SimulationPipetteControl control)
				control.CalculateFillingHeight();
		}

		/// <summary>
		/// Sets the height to TipVolume over MaxVolume, clamped to 0..1, times the control's
		/// height; 150 of 300 in an 80-high control gives 40. Nothing happens until the template
		/// supplies a Grid named "Filling".
		/// </summary>
		private void CalculateFillingHeight()
		{
			if (GetTemplateChild("Filling") is Grid grid)
			{
				// With no Pipette, MaxVolume is 0. A positive volume then gives infinity, which is
				// clamped to 1, while a volume of 0 gives NaN, which passes both checks and sets
				// Height to NaN (auto).
				double heightPercentage = (double)TipVolume / MaxVolume;
				if (heightPercentage < 0)
					heightPercentage = 0;
				else if (heightPercentage > 1)
					heightPercentage = 1;

				grid.Height = heightPercentage * ActualHeight;
			}
		}
	}
}
