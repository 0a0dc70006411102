// Stand-in for Telerik UI for WPF: the row and the current cell of a RadGridView.
namespace Telerik.Windows.Controls.GridView
{
    using System.Windows.Controls;

    /// <summary>
    /// The row container of a <see cref="RadGridView"/>.
    /// </summary>
    public class GridViewRow : DataGridRow
    {
    }

    /// <summary>
    /// The current cell of a <see cref="RadGridView"/>.
    /// </summary>
    public class GridViewCell
    {
        private readonly RadGridView _owner;

        internal GridViewCell(RadGridView owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Whether the grid still has a current cell; setting false leaves the grid without one.
        /// </summary>
        public bool IsCurrent
        {
            get { return _owner.HasCurrentCell; }
            set
            {
                if (!value)
                {
                    _owner.ClearCurrentCell();
                }
            }
        }
    }
}
