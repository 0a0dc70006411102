using System.Windows.Controls;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaction logic for OpenView.xaml
    /// </summary>
    public partial class OpenView : UserControl
    {
        /// <summary>
        /// Holds no code-behind logic beyond loading the layout defined in XAML.
        /// </summary>
        public OpenView()
        {
            InitializeComponent();
        }
    }
}
