using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для WarningIcon.xaml
    /// </summary>
    public partial class WarningIcon : IconControl
    {
        public WarningIcon()
        {
            // Must run first, or the icon shows none of its XAML content.
            InitializeComponent();
        }
    }
}
