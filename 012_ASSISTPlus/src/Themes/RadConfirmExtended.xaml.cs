/*
 * Confirmation dialog whose visible buttons are chosen by a flags value and whose header and text
 * are optionally localized. Each button sets DialogResult to true, false or null and closes the
 * window, by click or by stylus. Escape picks the least committing visible button. After the
 * dialog closes, focus returns to the application's main window when one exists.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using ASSIST_Plus.Extensions;

namespace ASSIST_Plus.Themes
{
    public partial class RadConfirmExtended : RadWindow
    {
        public RadConfirmExtended(string header, string content, DialogButtons buttons = ASSIST_Plus.Themes.DialogButtons.Yes | ASSIST_Plus.Themes.DialogButtons.No, bool translateText = true)
        {
            this.InitializeComponent();
            this.Closed += this.RadConfirmExtended_Closed;

            // Walks every defined enum value and shows the matching button when that flag is set
            // in buttons, so the default Yes | No makes the Yes and No buttons visible.
            foreach (DialogButtons myButton in Enum.GetValues(typeof(DialogButtons)))
            {
                if (buttons.HasFlag(myButton))
                {
                    switch (myButton)
                    {
                        // A combined value matches only when both flags are set, and it changes no
                        // button because the single flags are handled on their own.
                        case ASSIST_Plus.Themes.DialogButtons.Ok | ASSIST_Plus.Themes.DialogButtons.Yes:
                            // intentionally do nothing
                            break;
                        case ASSIST_Plus.Themes.DialogButtons.Ok:
                            this.Ok.Visibility = Visibility.Visible;
                            break;
                        case ASSIST_Plus.Themes.DialogButtons.Yes:
                            this.Yes.Visibility = Visibility.Visible;
                            break;
                        case ASSIST_Plus.Themes.DialogButtons.No:
                            this.No.Visibility = Visibility.Visible;
                            break;
                        case ASSIST_Plus.Themes.DialogButtons.Cancle:
                            this.MyCancelButton.Visibility = Visibility.Visible;
                            break;
                        default:
                            break;
                    }
                }
            }

            // With translateText, header and content are treated as keys passed through
            // GetLocalizedString; otherwise they are shown as given.
            if (translateText)
            {
                this.Header = header.GetLocalizedString();
                this.ConfirmText.Content = content.GetLocalizedString();
            }
            else
            {
                this.Header = header;
                this.ConfirmText.Content = content;
            }
        }

        private void RadConfirmExtended_Closed(object sender, WindowClosedEventArgs e)
        {
            // MainWindow can be null, and then no window receives focus.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.BringIntoView();
                Application.Current.MainWindow.Focus();
            }
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Yes_TouchDown(object sender, StylusDownEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void No_TouchDown(object sender, StylusDownEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void MyCancelButton_Click(object sender, RoutedEventArgs e)
        {
            // A null result lets callers tell Cancel apart from No.
            this.DialogResult = null;
            this.Close();
        }

        private void MyCancelButton_TouchDown(object sender, StylusDownEventArgs e)
        {
            this.DialogResult = null;
            this.Close();
        }

        private void Buttons_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events promoted from stylus input carry a StylusDevice. Marking them handled
            // keeps a stylus tap from also raising the click handler after the StylusDown handler
            // has closed the dialog.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Behandlung des Abbruch-Ereignis
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dialog_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape is ignored while CanClose is false. Otherwise it picks Cancel, then No, then
            // Ok (which reports true), and with none of them visible it closes with a null result;
            // passing null event args works because those handlers never read them.
            if (e.Key == Key.Escape && this.CanClose)
            {
                if (this.MyCancelButton.Visibility == Visibility.Visible)
                {
                    this.MyCancelButton_Click(sender, null);
                }
                else if (this.No.Visibility == Visibility.Visible)
                {
                    this.No_Click(sender, null);
                }
                else if (this.Ok.Visibility == Visibility.Visible)
                {
                    this.Yes_Click(sender, null);
                }
                else
                {
                    this.DialogResult = null;
                    this.Close();
                }
            }
        }
    }
}
