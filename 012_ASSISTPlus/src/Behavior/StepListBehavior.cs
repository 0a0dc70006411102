/*
 * Groups list behaviors that write position numbers into item templates, plus one that gates a
 * numeric text box behind a click overlay. The numbering behaviors rerun on every LayoutUpdated,
 * look up generated containers in the visual tree and overwrite a named TextBlock. Because the
 * index comes from the item's position in Items, the label follows reordering without any binding
 * to the data. The up-down behavior keeps the template's text box disabled until its overlay
 * rectangle is clicked, and reverts when the text box loses focus.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using System.Windows.Interactivity;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Behavior
{
    /// <summary>
    /// Writes each item's zero-based position into its IndexTextBlock; for example, the third item
    /// shows "[2]".
    /// </summary>
    internal class ListIndexBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
        }

        private void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
        {
            var items = AssociatedObject.ChildrenOfType<ListBoxItem>().ToList();
            // The pass is skipped when fewer containers than items exist, such as before
            // generation finishes. Containers are paired with items by visual-tree order, not by
            // content.
            if (items.Count >= AssociatedObject.Items.Count)
            {
                for (var i = 0; i < AssociatedObject.Items.Count; i++)
                {
                    ListBoxItem listBoxItem = items[i];
                    if (listBoxItem != null)
                    {
                        TextBlock block = listBoxItem.ChildrenOfType<TextBlock>().FirstOrDefault((x => x.Name == "IndexTextBlock"));
                        if (block != null)
                        {
                            block.Text = $"[{i}]";
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marked Obsolete. Relies on template parts named textbox and focusControl, and either may be
    /// absent.
    /// </summary>
    [Obsolete("Das Verhalten liegt jetzt in der ExtendedNumericUpDown Control")]
    public class RadNumericUpDownButtonBehavior : Behavior<Grid>
    {
        // https://stackoverflow.com/questions/23830772/catching-key-press-events-from-wpf-radnumericupdown-buried-in-controltemplate


        #region overrides

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        /// <summary>
        /// Parts are looked up by name again, so a part that is missing is skipped rather than
        /// unsubscribed.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
            var textbox = this.AssociatedObject.ChildrenOfType<TextBox>().FirstOrDefault(t => t.Name == "textbox");
            if (textbox != null)
            {
                textbox.LostFocus -= Textbox_LostFocus;
            }
            var focusRectangle = this.AssociatedObject.ChildrenOfType<Rectangle>().FirstOrDefault(r => r.Name == "focusControl");
            if (focusRectangle != null)
            {
                focusRectangle.MouseDown -= FocusRectangle_MouseDown;
            }
        }
        #endregion

        #region EvenHandler
        /// <summary>
        /// The text box starts disabled so the first click lands on the focusControl rectangle.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var textbox = this.AssociatedObject.ChildrenOfType<TextBox>().FirstOrDefault(t => t.Name == "textbox");
            if (textbox != null)
            {
                textbox.IsEnabled = false;
                textbox.LostFocus += Textbox_LostFocus;
            }
            var focusRectangle = this.AssociatedObject.ChildrenOfType<Rectangle>().FirstOrDefault(r => r.Name == "focusControl");
            if (focusRectangle != null)
            {
                focusRectangle.MouseDown += FocusRectangle_MouseDown;
            }
        }

        /// <summary>
        /// Enables editing and hides the rectangle so later clicks reach the text box.
        /// </summary>
        private void FocusRectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Rectangle rectangle)
            {
                var textbox = this.AssociatedObject.ChildrenOfType<TextBox>().FirstOrDefault(t => t.Name == "textbox");
                if (textbox != null)
                {
                    textbox.IsEnabled = true;
                }
                rectangle.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Restores the initial state so the next click again goes to the rectangle.
        /// </summary>
        private void Textbox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textbox)
            {
                textbox.IsEnabled = false;
                var focusRectangle = this.AssociatedObject.ChildrenOfType<Rectangle>().FirstOrDefault(r => r.Name == "focusControl");
                if (focusRectangle != null)
                {
                    focusRectangle.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Writes a one-based, two-digit number into each item's ElementTextContent block; index 0
    /// shows "01", and index 99 shows "100".
    /// </summary>
    public sealed class StepListBehavior : Behavior<RadListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
        }

        private void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
        {
            var steps = AssociatedObject.ChildrenOfType<RadListBoxItem>().ToList();
            for (int i = 0; i < AssociatedObject.Items.Count; i++)
            {
                // Matching is by Content reference, and items with no realized container are
                // skipped. If an object appears twice in Items, its first container is written
                // twice and keeps the later number.
                var element = steps.FirstOrDefault(x => x.Content == AssociatedObject.Items[i]);
                if (element != null)
                {
                    var block = element.ChildrenOfType<TextBlock>().FirstOrDefault(x => x.Name == "ElementTextContent");
                    if (block != null)
                    {
                        block.Text = (i + 1).ToString("d2");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same matching as StepListBehavior but adds a prefix, so the fifth item shows
    /// "Substep: 05".
    /// </summary>
    public sealed class StepInstructionIndexBehavior : Behavior<RadListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.LayoutUpdated += AssociatedObject_LayoutUpdated;
        }

        private void AssociatedObject_LayoutUpdated(object sender, EventArgs e)
        {
            var steps = AssociatedObject.ChildrenOfType<RadListBoxItem>().ToList();
            for (int i = 0; i < AssociatedObject.Items.Count; i++)
            {
                // The null-conditional skips items that have no realized container before the
                // TextBlock search runs.
                var element = steps.FirstOrDefault(x => x.Content == AssociatedObject.Items[i])?.ChildrenOfType<TextBlock>()
                    .FirstOrDefault(x => x.Name == "ElementTextContent");
                if (element != null)
                {
                    element.Text = $"Substep: {(i + 1).ToString("d2")}";
                }
            }
        }
    }
}
