using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для ClipIcon.xaml
    /// </summary>
    public partial class ClipIcon : IconControl
    {
        public ClipIcon() {
            // Must run first, or the icon shows none of its XAML content.
            InitializeComponent();
        }
    }
}
