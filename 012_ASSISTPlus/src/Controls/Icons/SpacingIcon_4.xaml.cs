using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для SpacingIcon_4.xaml
    /// </summary>
    public partial class SpacingIcon_4 : IconControl
    {
        public SpacingIcon_4()
        {
            // Builds the icon's content from its XAML before the control is shown.
            InitializeComponent();
        }
    }
}
