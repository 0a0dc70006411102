/*
 * A WPF control that holds a Well and a filled volume as dependency properties and derives the
 * fill's height and width from the well's own configuration and height calculation. It also
 * implements INotifyPropertyChanged because FillingHeight and FillingWidth are plain computed
 * properties with no stored value. Changing Well or FillingVolume raises change notifications for
 * them so that template bindings read them again.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;

namespace ASSIST_Plus.Controls.Simulation
{
    /// <summary>
    /// The debugger label writes Item2 of CoordinatesReal before Item1.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("FillingControl_{this.Well.CoordinatesReal.Item2}{this.Well.CoordinatesReal.Item1}")]
    public class FillingControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        #region DependencyProperties
        /// <summary>
        /// The default is null, and FillingHeight and FillingWidth dereference Well without a
        /// check, so a well must be assigned before either is read.
        /// </summary>
        public static readonly DependencyProperty WellProperty =
        DependencyProperty.Register("Well", typeof(Well), typeof(FillingControl), new PropertyMetadata(null, OnWellChanged));

        /// <summary>
        /// The default of 0 is passed unchanged to the well's height calculation.
        /// </summary>
        public static readonly DependencyProperty FillingVolumeProperty =
            DependencyProperty.Register("FillingVolume", typeof(int), typeof(FillingControl), new PropertyMetadata(0, OnFillingVolumeChanged));

        #endregion

        public FillingControl()
        {
            DefaultStyleKey = typeof(FillingControl);
        }

        public FillingControl(Well well) : this()
        {
            Well = well;
        }

        public Well Well
        {
            get { return (Well)GetValue(WellProperty); }
            // Bindings, styles and XAML set the value through SetValue and skip this setter, and
            // OnWellChanged does nothing. So FillingHeight and FillingWidth are notified for a new
            // well only when it is assigned through this property or the constructor.
            set
            {
                if (Equals(Well, value))
                    return;

                SetValue(WellProperty, value);
                OnPropertyChanged("FillingHeight");
                OnPropertyChanged("FillingWidth");
                OnPropertyChanged("Well");
            }
        }

        public int FillingVolume
        {
            get { return (int)GetValue(FillingVolumeProperty); }
            set
            {
                if (FillingVolume == value)
                    return;

                SetValue(FillingVolumeProperty, value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FillingHeight"));
                OnPropertyChanged("FillingHeight");
                OnPropertyChanged("FillingVolume");
            }
        }

        /// <summary>
        /// The height is recomputed on every read from Well.CalculateFillingHeight with the current
        /// configuration and volume. A negative result is logged and clamped; for example, -3
        /// becomes 0.
        /// </summary>
        public int FillingHeight
        {
            get
            {
                int heigth = Well.CalculateFillingHeight(Well.WellConfiguration, FillingVolume);
                if (heigth < 0) // can only happen if FillingVolume is to low
                {
                    System.Console.WriteLine($"ERROR: Höhe: {heigth}");
                    heigth = 0;
                }

                return heigth;
            }
        }

        /// <summary>
        /// Landscape wells and non-reservoir wells take the configuration's Size. Portrait
        /// reservoir wells take the reservoir Length instead.
        /// </summary>
        public int FillingWidth
        {
            get
            {
                int width = 0;
                // Orientation only matters for reservoir configurations, since any other
                // configuration goes to the first branch whatever its orientation.
                var orientation = Well.Orientation;

                if (orientation == ASSIST_Plus.Library.Labware.Deck.Orientation.Landscape || !(Well.WellConfiguration is ReservoirWellConfiguration))
                {
                    width = Well.WellConfiguration.Size;
                }
                else
                {
                    var resWellConfig = Well.WellConfiguration as ReservoirWellConfiguration;
                    if (resWellConfig != null)
                        width = resWellConfig.Length;
                }

                return width;
            }
        }

        private static void OnWellChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// This callback runs for every value change, including changes that come from bindings, so
        /// FillingHeight is notified even when the CLR setter is bypassed.
        /// </summary>
        private static void OnFillingVolumeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FillingControl control = sender as FillingControl;
            if (control != null)
                control.PropertyChanged?.Invoke(control, new PropertyChangedEventArgs("FillingHeight"));
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
