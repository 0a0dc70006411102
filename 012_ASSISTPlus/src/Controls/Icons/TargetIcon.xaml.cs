/*
 * Once loaded, picks a style by the enclosing CustomButtonControl that FindParent locates:
 * "TargetIcon" under "TargetButton", "WasteIcon" under "WasteButton", and otherwise the XAML style
 * is kept.
 */
using ASSIST_Plus.Extensions;
using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для TargetIcon.xaml
    /// </summary>
    public partial class TargetIcon : IconControl
    {
        public TargetIcon()
        {
            InitializeComponent();
            Loaded += TargetIcon_Loaded;
        }

        private void TargetIcon_Loaded(object sender, RoutedEventArgs e)
        {
            if(this.FindParent<CustomButtonControl>("TargetButton") != null)
            {
                this.Style = this.FindResource("TargetIcon") as Style;
            }
            // This is not an else-if, so when both ancestors match, this later assignment wins and
            // WasteIcon applies.
            if (this.FindParent<CustomButtonControl>("WasteButton") != null)
            {
                this.Style = this.FindResource("WasteIcon") as Style;
            }
        }
    }
}
