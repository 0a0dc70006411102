using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для SpacingIcon_1.xaml
    /// </summary>
    public partial class SpacingIcon_1 : IconControl
    {
        public SpacingIcon_1()
        {
            // Builds the icon's content from its XAML before the control is shown.
            InitializeComponent();
        }
    }
}
