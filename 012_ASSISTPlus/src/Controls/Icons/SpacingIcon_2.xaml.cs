using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для SpacingIcon_2.xaml
    /// </summary>
    public partial class SpacingIcon_2 : IconControl
    {
        public SpacingIcon_2()
        {
            // Builds the icon's content from its XAML before the control is shown.
            InitializeComponent();
        }
    }
}
