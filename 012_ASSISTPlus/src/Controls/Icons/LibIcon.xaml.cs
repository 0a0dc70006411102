using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для LibIcon.xaml
    /// </summary>
    public partial class LibIcon : IconControl
    {
        public LibIcon() {
            // InitializeComponent loads the vector drawing declared in the matching XAML file.
            InitializeComponent();
        }
    }
}
