/*
 * Once loaded, restyles the icon with the "SourceIcon" resource if FindParent finds a
 * CustomButtonControl ancestor for "SourceButton"; otherwise the style set in XAML stays.
 */
using ASSIST_Plus.Extensions;
using System.Windows;

namespace ASSIST_Plus.Controls.Icons
{
    /// <summary>
    /// Логика взаимодействия для SourceIcon.xaml
    /// </summary>
    public partial class SourceIcon : IconControl
    {
        public SourceIcon()
        {
            InitializeComponent();
            // The check waits for Loaded, when the icon already sits in its parent tree.
            Loaded += SourceIcon_Loaded;
        }

        private void SourceIcon_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.FindParent<CustomButtonControl>("SourceButton") != null)
            {
                this.Style = this.FindResource("SourceIcon") as Style;
            }
        }
    }
}
