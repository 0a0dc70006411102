using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для OpenIcon.xaml
    /// </summary>
    public partial class OpenIcon : IconControl
    {
        public OpenIcon() {
            // Must run first, or the icon shows none of its XAML content.
            InitializeComponent();
        }
    }
}
