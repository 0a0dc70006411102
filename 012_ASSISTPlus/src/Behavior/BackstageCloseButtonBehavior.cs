/*
 * Shows, hides and wires a ribbon button that closes backstage panes. OnAttached first looks for a
 * view model on the button's DataContext. If there is none, it takes the first window whose
 * RadWindow child carries a MainWindowViewModel. It hooks click, preview-mouse-down and stylus-up
 * only when a view model was found. SetButtonVisibility sets visibility at attach time and again
 * whenever Globals.Instance reports a change to CurrentAssistConfigLoaded. Click and stylus-up
 * both hide the on-screen keyboard and call CloseBackstages on the resolved view model, while
 * mouse-downs coming from a stylus are swallowed.
 */
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.Enums;
using ASSIST_Plus.Utils;
using ASSIST_Plus.ViewModels;
using ASSIST_Plus.ViewModels.Dialogs;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace ASSIST_Plus.Behavior
{
    public sealed class BackstageCloseButtonBehavior : Behavior<RadRibbonButton>
    {
        /// <summary>
        /// Holds a MainWindowViewModel, a SelectLabwareComponentViewModel or null. The type
        /// switches in SetButtonVisibility and in both close handlers dispatch on it.
        /// </summary>
        private object _viewModel;

        /// <summary>
        /// The subscription is made before any button is attached, so a property change can reach
        /// SetButtonVisibility while AssociatedObject is still null; that method checks for this
        /// case.
        /// </summary>
        public BackstageCloseButtonBehavior() : base()
        {
            // This subscribes to the global singleton weakly, so the singleton does not keep this
            // behavior alive.
            System.ComponentModel.PropertyChangedEventManager.AddHandler(Globals.Instance, Instance_PropertyChanged, string.Empty);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // MainWindowViewModel is tried first; the cast to object lets the ?? operator combine
            // the two unrelated view model types.
            _viewModel = (object)(AssociatedObject?.DataContext as MainWindowViewModel) ?? AssociatedObject?.DataContext as SelectLabwareComponentViewModel;
            if (_viewModel == null)
            {
                // Fallback when the button's own DataContext is neither type: the first window
                // containing a RadWindow whose DataContext is a MainWindowViewModel wins.
                foreach (Window w in App.Current.Windows)
                {
                    if (w.FindChild<RadWindow>()?.DataContext is MainWindowViewModel viewModel)
                    {
                        _viewModel = viewModel;
                        break;
                    }
                }
            }
            // Without a view model nothing is subscribed, so the button closes nothing, but its
            // visibility is still set below.
            if (_viewModel != null)
            {
                AssociatedObject.Click += AssociatedObject_Click;
                AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
                // Stylus release gets its own handler because PreviewMouseDown marks
                // stylus-promoted mouse-downs handled, which can stop Click from firing for pen or
                // touch input.
                AssociatedObject.StylusUp += AssociatedObject_TouchUp;
            }
            SetButtonVisibility();
        }

        /// <summary>
        /// Initialize the visibility of button in banner e.g. close button
        /// </summary>
        private void SetButtonVisibility()
        {
            if (AssociatedObject != null)
            {
                // Example: with a MainWindowViewModel, File open and no configuration loaded, the
                // result is Collapsed. For any other backstage item the case breaks out and
                // visibility is left unchanged.
                switch (_viewModel)
                {
                    case MainWindowViewModel vm:
                        // Library and Settings always show the button. File shows it only when a
                        // configuration is loaded.
                        if (vm.OpenBackstageItem == BackstageType.Library || vm.OpenBackstageItem == BackstageType.Settings)
                        {
                            AssociatedObject.Visibility = Visibility.Visible;
                            return;
                        }
                        else if (vm.OpenBackstageItem == BackstageType.File)
                        {
                            AssociatedObject.Visibility = Globals.Instance.CurrentAssistConfigLoaded ? Visibility.Visible : Visibility.Collapsed;
                            return;
                        }

                        break;
                    case SelectLabwareComponentViewModel _:
                        AssociatedObject.Visibility = Visibility.Visible;
                        break;
                    // Reached when no view model was resolved. On the starter window the enclosing
                    // Border is collapsed instead of the button; elsewhere the button follows
                    // whether a configuration is loaded.
                    default:
                        if (AssociatedObject.DataContext is MainStarterWindowViewModel)
                            AssociatedObject.FindParent<Border>()
                                .Visibility = Visibility.Collapsed;
                        else
                            AssociatedObject.Visibility = Globals.Instance.CurrentAssistConfigLoaded ? Visibility.Visible : Visibility.Collapsed;
                        break;
                }
            }
        }

        private void Instance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only CurrentAssistConfigLoaded triggers a refresh; an empty property name, which
            // signals that all properties changed, does not match and is ignored.
            if (e.PropertyName == nameof(Globals.Instance.CurrentAssistConfigLoaded))
            {
                SetButtonVisibility();
            }
        }

        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            // Hides the on-screen keyboard first, then closes the backstages of the resolved view
            // model; any other view model type only hides the keyboard.
            OnScreenKeyboard.Hide();
            switch (_viewModel)
            {
                case MainWindowViewModel vm:
                    vm.CloseBackstages();
                    break;
                case SelectLabwareComponentViewModel s:
                    s.CloseBackstages();
                    break;
            }
        }

        private void AssociatedObject_TouchUp(object sender, StylusEventArgs e)
        {
            // Same sequence as the click handler, run on stylus release.
            OnScreenKeyboard.Hide();
            switch (_viewModel)
            {
                case MainWindowViewModel vm:
                    vm.CloseBackstages();
                    break;
                case SelectLabwareComponentViewModel s:
                    s.CloseBackstages();
                    break;
            }
        }

        /// <summary>
        /// Prevent Mouse Down of stylus and therefore closing Backstage early
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A non-null StylusDevice means the mouse event was promoted from pen or touch input;
            // real mouse presses pass through untouched.
            if (e.StylusDevice != null)
            {
                e.Handled = true;
            }
        }
    }
}
