using System.Windows.Controls;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaction logic for PrintView.xaml
    /// </summary>
    public partial class PrintView : UserControl
    {
        /// <summary>
        /// Holds no code-behind logic beyond loading the layout defined in XAML.
        /// </summary>
        public PrintView()
        {
            InitializeComponent();
        }
    }
}
