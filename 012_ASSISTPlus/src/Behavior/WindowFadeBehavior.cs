using Telerik.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Interactivity;

namespace ASSIST_Plus.Behavior
{
    /// <summary>
    /// Fades a RadWindow in after it loads and out before it closes, by running an opacity
    /// animation on the window.
    /// </summary>
    public class WindowFadeBehavior : Behavior<RadWindow>
    {
        protected override void OnAttached()
        {
            AssociatedObject.PreviewClosed += AssociatedObject_PreviewClosed;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Created new window from sender instead of AssociatedObject
            // Otherwise animation has no effect on initial opening of window
            var window = sender as RadWindow;
            // The handler detaches itself so the fade-in runs only on the first load.
            window.Loaded -= AssociatedObject_Loaded;

            var storyBoardShow = new DoubleAnimation(1, TimeSpan.FromSeconds(0.1));
            storyBoardShow.Completed += (s, _) => {
                window.Show();
            };
            window.BeginAnimation(UIElement.OpacityProperty, storyBoardShow);
        }

        private void AssociatedObject_PreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            // Created new window from sender instead of AssociatedObject
            // Otherwise window is not closed at the end of closing animation
            var window = sender as RadWindow;
            window.PreviewClosed -= AssociatedObject_PreviewClosed;

            // The first close request is cancelled so the fade-out can play. The handler was
            // already removed, so the Close call at the end of the animation is not cancelled
            // again.
            e.Cancel = true;

            // The fade-out takes 0.2 seconds, twice as long as the 0.1-second fade-in.
            var storyBoardClose = new DoubleAnimation(0, TimeSpan.FromSeconds(0.2));
            storyBoardClose.Completed += (s, _) => {
                window.Close();
            };
            window.BeginAnimation(UIElement.OpacityProperty, storyBoardClose);
        }

        protected override void OnDetaching()
        {
            // Only PreviewClosed is removed here. Loaded has already unsubscribed itself if it
            // ran.
            AssociatedObject.PreviewClosed -= AssociatedObject_PreviewClosed;
        }
    }
}
