using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для SpacingIcon_3.xaml
    /// </summary>
    public partial class SpacingIcon_3 : IconControl
    {
        public SpacingIcon_3()
        {
            // Builds the icon's content from its XAML before the control is shown.
            InitializeComponent();
        }
    }
}
