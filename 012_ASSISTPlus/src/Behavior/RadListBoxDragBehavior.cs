/*
 * Makes a RadListBox a drag source for its selected item. Like the drop-side behavior, the
 * attached IsEnabled property maps each list box to one instance in a static dictionary and
 * subscribes Telerik drag-initialize and give-feedback handlers. Starting a drag packs the
 * selected item and the source list box into a DragNDropContainer under the "DraggedData" key,
 * which the drop side reads. The container is shown through the DragNDropItem template. Feedback
 * records on that container whether the current target accepts the drop, and when it does not,
 * removes placeholder steps from the current configuration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.ViewModels.MainContent;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;

namespace ASSIST_Plus.Behavior
{
    public class RadListBoxDragBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(RadListBoxDragBehavior),
                new PropertyMetadata(OnIsEnabledPropertyChanged));

        /// <summary>
        /// Container of the drag this list box started last; OnGiveFeedback reaches it through the
        /// instance for e.Source and sets CanDrop on it.
        /// </summary>
        private DragNDropContainer _currentContainer;
        private RadListBox _associatedObject;
        public RadListBox AssociatedObject
        {
            get { return _associatedObject; }
            set { _associatedObject = value; }
        }

        /// <summary>
        /// One behavior per list box; OnGiveFeedback indexes it directly, so a list box that raises
        /// feedback must have been enabled first.
        /// </summary>
        private static Dictionary<RadListBox, RadListBoxDragBehavior> instances =
            new Dictionary<RadListBox, RadListBoxDragBehavior>();

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// Same round trip as the drop behavior: SetValue fires the change callback once more, and
        /// Initialize unsubscribes first, so handlers are not added twice.
        /// </summary>
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            var behavior = GetAttachedBehavior(obj as RadListBox);
            behavior.AssociatedObject = obj as RadListBox;

            if (value)
                behavior.Initialize();
            else
                behavior.CleanUp();

            obj.SetValue(IsEnabledProperty, value);
        }

        public static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            SetIsEnabled(dependencyObject, (bool) e.NewValue);
        }

        protected virtual void Initialize()
        {
            UnsubscribeFromDragDropEvents();
            SubscribeToDragDropEvents();
        }

        protected virtual void CleanUp()
        {
            UnsubscribeFromDragDropEvents();
        }

        private static RadListBoxDragBehavior GetAttachedBehavior(RadListBox gridview)
        {
            if (!instances.ContainsKey(gridview))
            {
                instances[gridview] = new RadListBoxDragBehavior();
                instances[gridview].AssociatedObject = gridview;
            }

            return instances[gridview];
        }

        private void SubscribeToDragDropEvents()
        {
            DragDropManager.AddDragInitializeHandler(AssociatedObject, OnDragInitialize);
            DragDropManager.AddGiveFeedbackHandler(AssociatedObject, OnGiveFeedback);
        }

        private void UnsubscribeFromDragDropEvents()
        {
            DragDropManager.RemoveDragInitializeHandler(AssociatedObject, OnDragInitialize);
            DragDropManager.RemoveGiveFeedbackHandler(AssociatedObject, OnGiveFeedback);
        }

        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
            var selectedItem = (sender as RadListBox)?.SelectedItem;

            // Dont allow drag/drop when selected item is the placeholder (no real step)
            if (selectedItem is Step tmpStep && tmpStep.Type == StepTypes.Unknown)
            {
                // Leaves e.Data unset, so no "DraggedData" payload reaches drop targets for a
                // placeholder.
                return;
            }

            // The sender list box becomes Source; the drop side compares it with its own sender to
            // tell reordering apart from copying between lists.
            _currentContainer = new DragNDropContainer(selectedItem, sender as DependencyObject);
            payload.SetData("DraggedData", _currentContainer);

            e.Data = payload;
            e.DragVisual = new System.Windows.Controls.ContentControl
            {
                Content = _currentContainer,
                ContentTemplate = Application.Current.Resources["DragNDropItem"] as DataTemplate
            };
            // The drag visual sits 5 pixels right of and below the press point.
            e.DragVisualOffset = Point.Add(e.RelativeStartPoint, new Vector(5, 5));
            e.AllowedEffects = DragDropEffects.All;
        }

        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            // Feedback is raised on the list box where the drag started, so the instance found
            // holds the current container.
            if (e.Source is RadListBox)
            {
                var targetBehavior = instances[e.Source as RadListBox];
                if (targetBehavior != null)
                {
                    if (targetBehavior._currentContainer != null)
                    {
                        if (e.Effects == DragDropEffects.None)
                        {
                            // When the current target rejects the drop, the
                            // placeholder is removed from the step list so no stale drop marker
                            // remains.
                            targetBehavior._currentContainer.CanDrop = false;

                            // Remove placeholder if target container not supported
                            if (targetBehavior.AssociatedObject.DataContext is MethodsViewModel)
                            {
                                // ToList copies the matches first, because removing items while
                                // enumerating Steps itself would break the enumeration.
                                foreach (Step effector in Globals.Instance.CurrentConfig.Steps.Where(i => i.Type == StepTypes.Unknown).ToList())
                                {
                                    Globals.Instance.CurrentConfig.Steps.Remove(effector);
                                }
                            }
                        }
                        else
                        {
                            targetBehavior._currentContainer.CanDrop = true;
                        }
                    }
                }
            }

            // The arrow cursor is set on every feedback event, whatever the effect.
            e.SetCursor(System.Windows.Input.Cursors.Arrow);
            e.Handled = true;
        }
    }
}
