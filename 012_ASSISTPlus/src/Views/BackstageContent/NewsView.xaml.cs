/*
 * Runs a slideshow of the starter window view model's images, with a six-second timer that
 * cross-fades one slide into the next over two seconds. Once the view loads, it subscribes to the
 * images collection. When the first slide's container exists, it hooks that container's Loaded and
 * Unloaded events; otherwise it waits until the container generator reports generated containers
 * and tries again. Loading that container makes its image visible and starts the timer, and
 * unloading it stops the timer. Each tick finds the first slide with a visible image, fades it out
 * and fades the next slide in, wrapping from the last slide to the first.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System;
using ASSIST_Plus.ViewModels;
using ASSIST_Plus.Logging;
using System.Windows.Navigation;

namespace ASSIST_Plus.Views.BackstageContent
{
    /// <summary>
    /// Interaction logic for NewsView.xaml
    /// </summary>
    public partial class NewsView : UserControl
    {
        /// <summary>
        /// Null until the first container load; NewsView_Loaded checks this to decide whether the
        /// slide hookup still has to run.
        /// </summary>
        private DispatcherTimer _timer;

        public NewsView()
        {
            InitializeComponent();
        }

        private void Container_Loaded(object sender, RoutedEventArgs e)
        {
            // Showing the first slide's image gives the tick handler a starting point, since it
            // only fades images whose opacity is above zero.
            var image = FindVisualChild<Image>(sender as DependencyObject);
            if (image != null)
            {
                image.Opacity = 1;
            }

            // The timer is created once, so later loads reuse it and Tick is subscribed only once.
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Tick += DispatcherTimer_Tick;
                _timer.Interval = new TimeSpan(0, 0, 6);
            }

            // Restarts a timer that Container_Unloaded stopped when the container loads again.
            if (!_timer.IsEnabled)
            {
                _timer.Start();
            }
        }

        private void NewsView_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as MainStarterWindowViewModel).Images.CollectionChanged += Images_CollectionChanged;
            // Images read before the view was loaded raise no further change.
            if (_timer == null)
            {
                Images_CollectionChanged(this, null);
            }
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Slides are scanned in order and the first with a visible image is faded, so a tick
            // starts at most one transition.
            foreach (object item in SlideShowItemsControl.Items)
            {
                var container = SlideShowItemsControl.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                int nextIndex = SlideShowItemsControl.Items.IndexOf(item) + 1;
                // The next index wraps; with 3 slides, the slide at index 2 gives 3, which becomes
                // 0.
                if (nextIndex >= SlideShowItemsControl.Items.Count)
                {
                    nextIndex = 0;
                }

                var nextContainer = SlideShowItemsControl.ItemContainerGenerator.ContainerFromItem(SlideShowItemsControl.Items[nextIndex]) as ContentPresenter;

                if (container != null)
                {
                    var image = FindVisualChild<Image>(container);
                    var nextImage = FindVisualChild<Image>(nextContainer);
                    // Any opacity above zero counts as the current slide, including an image part
                    // way through a fade.
                    if (image != null && image.Opacity > 0)
                    {
                        Storyboard sb = new Storyboard();
                        // Both animations share this two-second duration, so the fade-out and
                        // fade-in overlap fully and end well within the six-second tick interval.
                        TimeSpan duration = new TimeSpan(0, 0, 2);


                        DoubleAnimation aniFadeOut = new DoubleAnimation();
                        aniFadeOut.From = 1;
                        aniFadeOut.To = 0;
                        aniFadeOut.Duration = new Duration(duration);
                        Storyboard.SetTarget(aniFadeOut, image);
                        Storyboard.SetTargetProperty(aniFadeOut, new PropertyPath(OpacityProperty));

                        DoubleAnimation aniFadeIn = new DoubleAnimation();
                        aniFadeIn.From = 0;
                        aniFadeIn.To = 1;
                        aniFadeIn.Duration = new Duration(duration);
                        Storyboard.SetTarget(aniFadeIn, nextImage);
                        Storyboard.SetTargetProperty(aniFadeIn, new PropertyPath(OpacityProperty));

                        sb.Children.Add(aniFadeOut);
                        sb.Children.Add(aniFadeIn);

                        sb.Begin(this);

                        // Leaving after one transition keeps the same tick from also fading a
                        // later slide.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that tests each child before its own descendants and returns the
        /// first match of type childItem, or null when none is found.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Every navigation request opens the same fixed address; the Uri carried in e is not
            // read.
            Process.Start("http://www.manufacturer.example");
        }

        /// <summary>
        /// Attaches load handlers to the first slide's container, then unsubscribes. If that container
        /// is not generated yet, it waits for the generator and tries again.
        /// </summary>
        private void Images_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (SlideShowItemsControl.Items.Count > 0)
            {
                var item = SlideShowItemsControl.Items[0];
                var container = SlideShowItemsControl.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                if (container != null)
                {
                    container.Loaded += Container_Loaded;
                    container.Unloaded += Container_Unloaded;
                    // A container that had already loaded before the handlers were attached will
                    // not raise Loaded for that load, so the handler is called directly.
                    if (container.IsLoaded)
                    {
                        Container_Loaded(container, null);
                    }
                }
                else
                {
                    // Removing before adding keeps the generator handler attached at most once if
                    // this runs several times before containers exist.
                    SlideShowItemsControl.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
                    SlideShowItemsControl.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
                    // Returning here skips the unsubscribe below, so a later collection change can
                    // also retry the hookup.
                    return;
                }

                (DataContext as MainStarterWindowViewModel).Images.CollectionChanged -= Images_CollectionChanged;
            }
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Other generator statuses keep waiting; once containers are generated, the handler
            // detaches itself and retries the hookup.
            if (SlideShowItemsControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                SlideShowItemsControl.ItemContainerGenerator.StatusChanged -= ItemContainerGenerator_StatusChanged;
                Images_CollectionChanged(this, null);
            }
        }

        private void Container_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the slideshow while the first slide's container is unloaded; Container_Loaded
            // starts it again.
            if (_timer != null)
            {
                _timer.Stop();
            }
        }
    }
}
