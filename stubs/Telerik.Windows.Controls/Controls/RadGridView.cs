// Stand-in for Telerik UI for WPF: RadGridView over the WPF DataGrid.
namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    /// <summary>
    /// A <see cref="DataGrid"/> whose rows are <see cref="GridViewRow"/>s and whose SelectionChanged
    /// hands over <see cref="SelectionChangeEventArgs"/>.
    /// </summary>
    public class RadGridView : DataGrid
    {
        /// <summary>
        /// Raised when the grid's own selection changes.
        /// </summary>
        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        /// <summary>
        /// The current cell, or null when the grid has none.
        /// </summary>
        public new GridViewCell CurrentCell
        {
            get { return base.CurrentCell.IsValid ? new GridViewCell(this) : null; }
        }

        /// <summary>
        /// Selects exactly the given items; null clears the selection.
        /// </summary>
        public void Select(IEnumerable items)
        {
            SelectedItems.Clear();
            if (items != null)
            {
                foreach (object item in items)
                {
                    SelectedItems.Add(item);
                }
            }
        }

        internal bool HasCurrentCell
        {
            get { return base.CurrentCell.IsValid; }
        }

        internal void ClearCurrentCell()
        {
            base.CurrentCell = new DataGridCellInfo();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewRow();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new SelectionChangeEventArgs(e.AddedItems.Cast<object>().ToList()));
        }
    }

    /// <summary>
    /// Arguments of <see cref="RadGridView.SelectionChanged"/>.
    /// </summary>
    public class SelectionChangeEventArgs : EventArgs
    {
        public SelectionChangeEventArgs(IList<object> addedItems)
        {
            AddedItems = addedItems;
        }

        public IList<object> AddedItems { get; }
    }
}
