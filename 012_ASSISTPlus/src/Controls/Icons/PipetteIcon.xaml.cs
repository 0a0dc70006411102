using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для PipetteIcon.xaml
    /// </summary>
    public partial class PipetteIcon : IconControl
    {
        public PipetteIcon()
        {
            // Builds the icon's content from its XAML before the control is shown.
            InitializeComponent();
        }
    }
}
