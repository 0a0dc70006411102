/*
 * Selects list data on mouse-up: when the attached element sits inside a RadListBoxItem, its
 * DataContext becomes the SelectedItem of that item's selector, and the event is marked handled.
 */
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.Windows.Interactivity;

namespace ASSIST_Plus.Behavior
{
    public class ListBoxItemTouchSelectionBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseUp += new MouseButtonEventHandler(this.AssociatedObject_MouseUp);
        }

        private void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RadListBoxItem item = this.AssociatedObject.ParentOfType<RadListBoxItem>();
            // Outside any RadListBoxItem nothing is selected and the event keeps routing.
            if (item != null)
            {
                item.ParentSelector.SelectedItem = this.AssociatedObject.DataContext;
                e.Handled = true;
            }
        }
    }
}
