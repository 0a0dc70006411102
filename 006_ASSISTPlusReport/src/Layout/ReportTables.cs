namespace ASSIST_Plus.Report.Layout
{
    using Telerik.Reporting;
    using Telerik.Reporting.Drawing;

    /// <summary>
    /// Builds the text boxes and the header/detail tables the report layouts share. All sizes are
    /// in cm.
    /// </summary>
    internal static class ReportTables
    {
        #region Methods

        /// <summary>
        /// Creates a text box at the given place.
        /// </summary>
        /// <param name="name">The item name.</param>
        /// <param name="value">The text or an expression ("= Fields.Name").</param>
        internal static TextBox CreateTextBox(string name, string value, double x, double y, double width, double height)
        {
            var textBox = new TextBox();
            textBox.Name = name;
            textBox.Value = value;
            textBox.Location = new PointU(Unit.Cm(x), Unit.Cm(y));
            textBox.Size = new SizeU(Unit.Cm(width), Unit.Cm(height));
            return textBox;
        }

        /// <summary>
        /// Creates a bold, grey header cell of a table column.
        /// </summary>
        internal static TextBox CreateHeaderCell(string name, string value, double width, double height)
        {
            var textBox = CreateTextBox(name, value, 0D, 0D, width, height);
            textBox.Style.Font.Bold = true;
            textBox.Style.BackgroundColor = System.Drawing.Color.Gainsboro;
            textBox.Style.BorderStyle.Default = BorderType.Solid;
            textBox.Style.BorderColor.Default = System.Drawing.Color.Silver;
            textBox.Style.VerticalAlign = VerticalAlign.Middle;
            return textBox;
        }

        /// <summary>
        /// Gives the table one column per width, headed by the header cells, and one body row that
        /// repeats for each data object of the table's data source.
        /// </summary>
        /// <param name="table">The table to build.</param>
        /// <param name="columnWidths">The column widths.</param>
        /// <param name="rowHeight">The height of the body row.</param>
        /// <param name="headers">The header cell of each column; null for a table without header.</param>
        /// <param name="cells">The body cell of each column.</param>
        internal static void Build(Table table, double[] columnWidths, double rowHeight, ReportItem[] headers, ReportItem[] cells)
        {
            for (int i = 0; i < columnWidths.Length; i++)
            {
                table.Body.Columns.Add(new TableBodyColumn(Unit.Cm(columnWidths[i])));
                table.Body.SetCellContent(0, i, cells[i]);
                var columnGroup = new TableGroup();
                columnGroup.Name = table.Name + "Column" + i;
                columnGroup.ReportItem = headers?[i];
                table.ColumnGroups.Add(columnGroup);
                if (headers != null)
                {
                    table.Items.Add(headers[i]);
                }
                table.Items.Add(cells[i]);
            }
            table.Body.Rows.Add(new TableBodyRow(Unit.Cm(rowHeight)));
            var detailGroup = new TableGroup();
            detailGroup.Groupings.Add(new Grouping(null));
            detailGroup.Name = table.Name + "DetailGroup";
            table.RowGroups.Add(detailGroup);
        }

        /// <summary>
        /// Creates a bordered body cell showing the field of the data object.
        /// </summary>
        internal static TextBox CreateFieldCell(string name, string field, double width, double height)
        {
            var textBox = CreateTextBox(name, "= Fields." + field, 0D, 0D, width, height);
            textBox.Style.BorderStyle.Default = BorderType.Solid;
            textBox.Style.BorderColor.Default = System.Drawing.Color.Silver;
            return textBox;
        }

        #endregion Methods
    }
}
