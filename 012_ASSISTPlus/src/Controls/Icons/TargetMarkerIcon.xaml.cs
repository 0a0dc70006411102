using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для TargetMarkerIcon.xaml
    /// </summary>
    public partial class TargetMarkerIcon : IconControl
    {
        public TargetMarkerIcon()
        {
            // Builds the icon's content from its XAML before the control is shown.
            InitializeComponent();
        }
    }
}
