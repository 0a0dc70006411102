/*
 * Templated WPF control that holds a Pipette in a dependency property so that the theme style
 * registered for PipetteControl can bind to and display it.
 */
using ASSIST_Plus.Library.Labware.Pipette;
using System.Windows;
using System.Windows.Controls;

namespace ASSIST_Plus.Controls
{
    public class PipetteControl : UserControl
    {
        public static readonly DependencyProperty PipetteProperty = DependencyProperty.Register("Pipette", typeof(Pipette), typeof(PipetteControl));

        public PipetteControl()
        {
            DefaultStyleKey = typeof(PipetteControl);
        }

        public Pipette Pipette
        {
            get { return (Pipette)GetValue(PipetteProperty); }
            set { SetValue(PipetteProperty, value); }
        }
    }
}
