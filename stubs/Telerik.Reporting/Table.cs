// Stand-in for the Telerik.Reporting package: tables.
namespace Telerik.Reporting
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Telerik.Reporting.Drawing;

    /// <summary>
    /// A table: body column i belongs to the i-th leaf of <see cref="ColumnGroups"/>, body row i to
    /// the i-th leaf of <see cref="RowGroups"/>. A leaf with a grouping (e.g. Grouping(null), the
    /// detail group) repeats for each data object; a leaf's ReportItem is its header cell (above
    /// the column, left of the row). Without any group the body rows repeat for each data object.
    /// </summary>
    public class Table : ReportItem
    {
        public Table()
        {
            Body = new TableBody(this);
        }

        /// <summary>
        /// Gets or sets the data: an <see cref="ObjectDataSource"/>, an enumerable or one object.
        /// </summary>
        public object DataSource { get; set; }

        public TableBody Body { get; }

        public TableGroupCollection ColumnGroups { get; } = new TableGroupCollection();

        public TableGroupCollection RowGroups { get; } = new TableGroupCollection();
    }

    /// <summary>
    /// The body cells of a table.
    /// </summary>
    public class TableBody
    {
        private readonly Table _table;
        private readonly Dictionary<(int Row, int Column), ReportItem> _cells = new Dictionary<(int Row, int Column), ReportItem>();

        internal TableBody(Table table)
        {
            _table = table;
        }

        public Collection<TableBodyColumn> Columns { get; } = new Collection<TableBodyColumn>();

        public Collection<TableBodyRow> Rows { get; } = new Collection<TableBodyRow>();

        public ReportItem this[int row, int column] => _cells.TryGetValue((row, column), out var item) ? item : null;

        public void SetCellContent(int row, int column, ReportItem item)
        {
            if (item.Parent == null)
                item.Parent = _table;
            _cells[(row, column)] = item;
        }
    }

    public class TableBodyColumn
    {
        public TableBodyColumn(Unit width)
        {
            Width = width;
        }

        public Unit Width { get; set; }
    }

    public class TableBodyRow
    {
        public TableBodyRow(Unit height)
        {
            Height = height;
        }

        public Unit Height { get; set; }
    }

    /// <summary>
    /// A row or column group of a table.
    /// </summary>
    public class TableGroup
    {
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the header cell of the group.
        /// </summary>
        public ReportItem ReportItem { get; set; }

        public Collection<Grouping> Groupings { get; } = new Collection<Grouping>();

        public TableGroupCollection ChildGroups { get; } = new TableGroupCollection();
    }

    public class TableGroupCollection : Collection<TableGroup>
    {
    }

    /// <summary>
    /// Makes a table group repeat for the data objects; the expression is not used (each data
    /// object is its own group, as with the detail grouping Grouping(null)).
    /// </summary>
    public class Grouping
    {
        public Grouping(string expression)
        {
            Expression = expression;
        }

        public string Expression { get; set; }
    }
}
