using System.Windows.Controls;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaction logic for InformationView.xaml
    /// </summary>
    public partial class InformationView : UserControl
    {
        /// <summary>
        /// Holds no code-behind logic beyond loading the layout defined in XAML.
        /// </summary>
        public InformationView()
        {
            InitializeComponent();
        }
    }
}
