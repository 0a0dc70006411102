using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для DirectionZ.xaml
    /// </summary>
    public partial class DirectionZ : IconControl
    {
        public DirectionZ() {
            // InitializeComponent loads the vector drawing declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
