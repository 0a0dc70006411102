using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для DirectionN.xaml
    /// </summary>
    public partial class DirectionN : IconControl
    {
        public DirectionN() {
            // InitializeComponent loads the vector drawing declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
