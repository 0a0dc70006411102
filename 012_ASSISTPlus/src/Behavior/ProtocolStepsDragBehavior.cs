/*
 * Turns a RadListBox bound to an ObservableCollection<Step> into a drop target for steps dragged
 * out of list boxes. Setting the attached IsEnabled property finds or creates one behavior
 * instance per list box in a static dictionary, then subscribes or unsubscribes its Telerik drop
 * and drag-over handlers. While a drag hovers, OnDragOver moves a placeholder step of type Unknown
 * through the target collection to mark where the drop would land. OnDrop reads the
 * DragNDropContainer payload and takes the placeholder's index in
 * Globals.Instance.CurrentConfig.Steps. It then removes the placeholder and inserts or appends the
 * step there. A drag from another list box adds a fresh step of the same type, while a drag within
 * the same list box moves the existing step.
 */
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using System.Windows.Controls;
using System.Collections.Generic;
using ASSIST_Plus.ViewModels.MainContent;
using System;

namespace ASSIST_Plus.Behavior
{
    /// <summary>
    /// Attached property that lets a RadListBox of steps accept drops. A placeholder step (type Unknown)
    /// marks the insertion position.
    /// </summary>
    public class ProtocolStepsDragBehavior
    {
        /// <summary>
        /// Changes route through OnIsEnabledPropertyChanged to SetIsEnabled, which also writes the
        /// value back.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ProtocolStepsDragBehavior),
                new PropertyMetadata(OnIsEnabledPropertyChanged));

        private RadListBox _associatedObject;
        public RadListBox AssociatedObject
        {
            get { return _associatedObject; }
            set { _associatedObject = value; }
        }

        /// <summary>
        /// Static and keyed by list box, so each list box keeps one behavior and its handlers
        /// across IsEnabled toggles; entries are never removed here.
        /// </summary>
        private static Dictionary<RadListBox, ProtocolStepsDragBehavior> instances =
            new Dictionary<RadListBox, ProtocolStepsDragBehavior>();

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        /// <summary>
        /// SetValue at the end raises OnIsEnabledPropertyChanged when the value differs, which
        /// calls back here with the same value. The second SetValue changes nothing, so this
        /// recursion stops after one round.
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
            SetIsEnabled(dependencyObject, (bool)e.NewValue);
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription per handler, even though the
        /// SetIsEnabled round trip runs Initialize twice.
        /// </summary>
        protected virtual void Initialize()
        {
            UnsubscribeFromDragDropEvents();
            SubscribeToDragDropEvents();
        }

        protected virtual void CleanUp()
        {
            UnsubscribeFromDragDropEvents();
        }

        private static ProtocolStepsDragBehavior GetAttachedBehavior(RadListBox gridview)
        {
            if (!instances.ContainsKey(gridview))
            {
                instances[gridview] = new ProtocolStepsDragBehavior();
                instances[gridview].AssociatedObject = gridview;
            }

            return instances[gridview];
        }

        private void SubscribeToDragDropEvents()
        {
            DragDropManager.AddDropHandler(AssociatedObject, OnDrop);
            DragDropManager.AddDragOverHandler(AssociatedObject, OnDragOver);
        }

        private void UnsubscribeFromDragDropEvents()
        {
            DragDropManager.RemoveDropHandler(AssociatedObject, OnDrop);
            DragDropManager.RemoveDragOverHandler(AssociatedObject, OnDragOver);
        }

        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // The "DraggedData" key matches the one RadListBoxDragBehavior uses when it starts a
            // drag.
            var container = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData") as DragNDropContainer;
            Step step = null;
            // For list-box senders the drop is abandoned when the payload holds no Step or the
            // target collection is null or empty.
            if (container == null || sender is RadListBox)
            {
                step = container?.Item as Step;
                ObservableCollection<Step> targetSource = (sender as RadListBox).ItemsSource as ObservableCollection<Step>;
                if (step is null || targetSource.IsNullOrEmpty())
                {
                    return;
                }
            }

            // Drag-over sets Effects to None to refuse a position. Only accepted drops change the
            // configuration, but the event is marked handled either way.
            if (e.Effects != DragDropEffects.None)
            {
                int dropIndex = -1;
                // Check if dragged from/to same RadListBox
                if (container.Source != null && container.Source.Equals(sender))
                {
                    // Same-list move: the dragged step is removed before the placeholder index is
                    // read, so the index already accounts for the step's old slot. Example:
                    // A,P,B,C with C dragged becomes A,P,B, giving dropIndex 1. Removing P gives
                    // A,B, and inserting C at 1 gives A,C,B. Without a placeholder nothing is
                    // removed and dropIndex stays -1.
                    Step placeholder = Globals.Instance.CurrentConfig.Steps.FirstOrDefault(i => i.Type == StepTypes.Unknown);
                    if (placeholder != null)
                    {
                        // Remove original item before insert
                        Globals.Instance.CurrentConfig.RemoveStep(step);

                        dropIndex = Globals.Instance.CurrentConfig.Steps.IndexOf(placeholder);
                        Globals.Instance.CurrentConfig.Steps.Remove(placeholder); // Remove Placeholder element
                    }
                }
                else
                {
                    // From another list only the placeholder is taken out, and its former index
                    // becomes the insertion point.
                    Step placeholder = Globals.Instance.CurrentConfig.Steps.FirstOrDefault(i => i.Type == StepTypes.Unknown);
                    if (placeholder != null)
                    {
                        dropIndex = Globals.Instance.CurrentConfig.Steps.IndexOf(placeholder);
                        Globals.Instance.CurrentConfig.Steps.Remove(placeholder); // Remove Placeholder element
                    }
                }

                // With no placeholder position, or an index past the end, a step from another list
                // is appended through AddStep; a same-list drag changes nothing in this case.
                if (dropIndex == -1 || dropIndex > Globals.Instance.CurrentConfig.Steps.Count)
                {
                    // Add step
                    if (container.Source != null && !container.Source.Equals(sender))
                    {
                        Globals.Instance.CurrentConfig.AddStep(Step.CreateStep(step.Type));
                    }
                }
                else
                {
                    // Insert at position
                    if (container.Source != null && !container.Source.Equals(sender))
                    {
                        // A new step of the dragged type is built, so the item shown in the source
                        // list is not shared with the configuration.
                        step = Step.CreateStep(step.Type);
                    }
                    // A same-list drag reinserts the original step object that was removed above.
                    Globals.Instance.CurrentConfig.InsertStep(step, dropIndex);

                    // Focus and select added item
                    if (sender is RadListBox listBox)
                    {
                        // Setting SelectedStep on the view model moves the list's selection to the
                        // inserted step.
                        if (listBox.DataContext is MethodsViewModel mew)
                        {
                            mew.SelectedStep = step;
                        }
                    }
                }
            }

            e.Handled = true;
        }


        private void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Null when the drag was not started with a "DraggedData" payload.
            object obj = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedData");
            if (obj == null && !(sender is RadListBox) && !((sender as RadListBox).ItemsSource is ObservableCollection<Step>))
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                ObservableCollection<Step> targetSource = (sender as RadListBox).ItemsSource as ObservableCollection<Step>;
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                // The hovered element carries its Step as DataContext. Over parts that show no
                // step, targetStep is null and the event is handled without touching Effects.
                Step targetStep = element?.DataContext as Step;

                if (targetStep != null && obj != null)
                {
                    // Check if the list holds steps other than the placeholder
                    if (!targetSource.All(i => i.Type == StepTypes.Unknown))
                    {
                        // Avoid placeholder at position top/botttom of the placeholder itself
                        if (targetStep.Type != StepTypes.Unknown)
                        {

                            // Pointer position relative to the hovered item; comparing its X with
                            // half the item's width chooses before or after.
                            Point pos = e.GetPosition(element);

                            // Process or default placeholder
                            Step placeholder = targetSource.FirstOrDefault(i => i.Type == StepTypes.Unknown) 
                                ?? Step.CreateStep(StepTypes.Unknown);

                            // Is -1 when the placeholder was just created and is not yet in the
                            // list.
                            int placeholderIndex = targetSource.IndexOf(placeholder);

                            // If same listbox and item selected, remove Placeholder and add item back
                            if ((sender as RadListBox).Equals((obj as DragNDropContainer).Source) && (obj as DragNDropContainer).Item.Equals(targetStep))
                            {
                                // Hovering over the dragged step itself removes any placeholder,
                                // meaning the step stays where it is.
                                targetSource.Remove(placeholder);
                            }
                            else if (placeholderIndex == -1 && targetSource.Count < 1)
                            {
                                targetSource.Add(placeholder);
                            }
                            else
                            {
                                int targetIndex = targetSource.IndexOf(targetStep);
                                // Right half gives +1, left half -1. Example: the right half of
                                // the item at index 2 gives slot 3.
                                int offset = pos.X > element.ActualWidth / 2 ? 1 : -1;
                                // Is -1 when the dragged item comes from another list.
                                int draggedIndex = targetSource.IndexOf((obj as DragNDropContainer).Item as Step);


                                // Check if we dont change anything
                                if ((sender as RadListBox).Equals((obj as DragNDropContainer).Source) && (targetIndex + offset == draggedIndex || targetIndex + offset == draggedIndex + 1))
                                {
                                    // Within the same list, a slot directly next to the dragged
                                    // step would keep the order unchanged, so no placeholder is
                                    // shown. Example: with dragged index 3, the left half of index
                                    // 4 gives 4 - 1 = 3, which equals draggedIndex.
                                    targetSource.Remove(placeholder);
                                }
                                // Dont remove/reinsert placeholder if not changing position
                                else if (targetIndex + offset != placeholderIndex)
                                {
                                    // The placeholder moves only when the computed slot differs
                                    // from where it already sits, so it is not reinserted on every
                                    // drag-over event.
                                    targetSource.Remove(placeholder);
                                    // Re-read because removing the placeholder shifts every item
                                    // after it down by one.
                                    targetIndex = targetSource.IndexOf(targetStep);
                                    // Turns the direction into an insertion offset: the left half
                                    // inserts at the hovered index, the right half just after it.
                                    offset = offset == -1 ? 0 : 1;

                                    // Check if last position
                                    if (targetIndex + offset == 0)
                                    {
                                        // A slot of 0, the left half of the first step, is
                                        // refused: no placeholder goes before the first step and
                                        // Effects reports None.
                                        e.Effects = DragDropEffects.None;
                                        e.Handled = true;
                                        return;
                                    }

                                    targetSource.Insert(targetIndex + offset, placeholder);
                                }
                                else
                                {
                                    // Check if first position
                                    if (targetIndex + offset == -1 && placeholderIndex == -1)
                                    {
                                        // With no placeholder yet and the pointer on the left half
                                        // of the first item, the slot is -1 and the drop is
                                        // refused the same way.
                                        e.Effects = DragDropEffects.None;
                                        e.Handled = true;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Add placeholder if source is Empty
                        if(targetSource.Count == 0)
                        {
                            // An empty collection gets a fresh placeholder; a list that already
                            // holds only placeholders is left as it is.
                            targetSource.Add(Step.CreateStep(StepTypes.Unknown));
                        }
                    }
                    // Move is reported whenever a step is hovered with a payload, including after
                    // the placeholder was removed; only the early returns above report None.
                    e.Effects = DragDropEffects.Move;
                }
            }

            e.Handled = true;
        }
    }
}
