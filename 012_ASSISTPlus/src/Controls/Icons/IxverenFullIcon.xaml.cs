using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для IxverenFullIcon.xaml
    /// </summary>
    public partial class IxverenFullIcon : IconControl
    {
        /// <summary>
        /// InitializeComponent loads the vector drawing declared in the matching XAML file.
        /// </summary>
        public IxverenFullIcon() {
            InitializeComponent();
        }
    }
}
