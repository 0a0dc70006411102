// Stand-in for Telerik UI for WPF: RadListBox and RadListBoxItem over the WPF ListBox.
namespace Telerik.Windows.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// A <see cref="ListBox"/> whose item containers are <see cref="RadListBoxItem"/>s.
    /// </summary>
    public class RadListBox : ListBox
    {
        /// <summary>
        /// Scrolls the item at the given index into view; an index outside the items does nothing.
        /// </summary>
        public void ScrollIntoView(int index)
        {
            if (index >= 0 && index < Items.Count)
            {
                ScrollIntoView(Items[index]);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadListBoxItem;
        }
    }

    /// <summary>
    /// The item container of a <see cref="RadListBox"/>.
    /// </summary>
    public class RadListBoxItem : ListBoxItem
    {
        /// <summary>
        /// The list the item belongs to, or null.
        /// </summary>
        public Selector ParentSelector
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as Selector; }
        }
    }
}
