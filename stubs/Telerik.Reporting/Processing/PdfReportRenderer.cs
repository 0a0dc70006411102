// Stand-in for the Telerik.Reporting package: lays a report out and draws it with PDFsharp.
namespace Telerik.Reporting.Processing
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using PdfSharp.Drawing;
    using PdfSharp.Pdf;
    using Telerik.Reporting.Drawing;
    using Color = System.Drawing.Color;

    /// <summary>
    /// Lays out the report items (in points) into blocks of drawing operations, cuts the body
    /// into pages and draws each page with its page header and footer.
    /// Items below an item that grew move down by its growth; table rows, detail instances and
    /// the items of a section are the preferred page breaks.
    /// </summary>
    internal sealed class PdfReportRenderer
    {
        private const double Eps = 0.01D;

        private readonly XGraphics _measure = XGraphics.CreateMeasureContext(new XSize(10000D, 10000D), XGraphicsUnit.Point, XPageDirection.Downwards, null);
        private readonly Dictionary<string, XFont> _fonts = new Dictionary<string, XFont>();
        private readonly List<IDisposable> _resources = new List<IDisposable>();

        public byte[] Render(Telerik.Reporting.Report report)
        {
            PdfFontResolver.Register();
            try
            {
                var settings = report.PageSettings;
                var paper = PaperSize(settings.PaperKind);
                double pageWidth = settings.Landscape ? paper.Height : paper.Width;
                double pageHeight = settings.Landscape ? paper.Width : paper.Height;
                var margins = settings.Margins;
                var header = report.Items.OfType<PageHeaderSection>().FirstOrDefault(s => s.Visible);
                var footer = report.Items.OfType<PageFooterSection>().FirstOrDefault(s => s.Visible);
                double headerHeight = header?.Height.Points ?? 0D;
                double footerHeight = footer?.Height.Points ?? 0D;
                double bodyTop = margins.Top.Points + headerHeight;
                double bodyHeight = pageHeight - margins.Bottom.Points - footerHeight - bodyTop;

                var body = LayoutReportBody(report, null);
                var pages = Paginate(body, Math.Max(bodyHeight, 1D));

                using (var document = new PdfDocument())
                {
                    document.Info.Title = report.Name ?? string.Empty;
                    for (int i = 0; i < pages.Count; i++)
                    {
                        var page = document.AddPage();
                        page.Width = XUnit.FromPoint(pageWidth);
                        page.Height = XUnit.FromPoint(pageHeight);
                        using (var graphics = XGraphics.FromPdfPage(page))
                        {
                            var scope = new Scope(report, null, i + 1, pages.Count);
                            // The page header and footer are drawn on every page here, whereas
                            // Telerik Reporting also honors the sections' PrintOnFirstPage and
                            // PrintOnLastPage settings.
                            if (header != null)
                                DrawBlock(graphics, LayoutContainer(header.Items, scope, headerHeight, false), margins.Left.Points, margins.Top.Points);
                            foreach (var op in pages[i])
                                op.Draw(graphics, margins.Left.Points, bodyTop);
                            if (footer != null)
                                DrawBlock(graphics, LayoutContainer(footer.Items, scope, footerHeight, false), margins.Left.Points, pageHeight - margins.Bottom.Points - footerHeight);
                        }
                    }
                    using (var stream = new MemoryStream())
                    {
                        document.Save(stream, false);
                        return stream.ToArray();
                    }
                }
            }
            finally
            {
                _measure.Dispose();
                foreach (var resource in _resources)
                    resource.Dispose();
            }
        }

        #region Pages

        private static XSize PaperSize(PaperKind kind)
        {
            switch (kind)
            {
                case PaperKind.A3: return new XSize(841.89D, 1190.55D);
                case PaperKind.A5: return new XSize(419.53D, 595.28D);
                case PaperKind.Letter: return new XSize(612D, 792D);
                case PaperKind.Legal: return new XSize(612D, 1008D);
                // Any other paper kind falls back to A4 in this stub, while Telerik Reporting lays
                // the page out in the size of the paper kind that was chosen.
                default: return new XSize(595.28D, 841.89D);
            }
        }

        /// <summary>
        /// Cuts the body into pages: at the lowest preferred break that fits, else at the lowest
        /// top of an operation that fits, else at the page height; no text or picture is cut.
        /// </summary>
        private static List<List<Op>> Paginate(Block body, double pageHeight)
        {
            var pages = new List<List<Op>>();
            var pending = body.Ops.OrderBy(o => o.Y).ToList();
            var breaks = body.Breaks.Distinct().OrderBy(b => b).ToList();
            double start = 0D;
            do
            {
                double end = start + pageHeight;
                if (end < body.Height - Eps)
                {
                    double cut = FindCut(breaks, pending, start, end);
                    if (double.IsNaN(cut))
                        cut = FindCut(pending.Select(o => o.Y).Distinct().OrderBy(y => y).ToList(), pending, start, end);
                    if (!double.IsNaN(cut))
                        end = cut;
                }
                else
                {
                    end = Math.Max(end, body.Height);
                }

                var page = new List<Op>();
                var rest = new List<Op>();
                foreach (var op in pending)
                {
                    if (op.Y >= end - Eps)
                    {
                        rest.Add(op);
                        continue;
                    }
                    var remainder = op.Y + op.Height > end + Eps ? op.SplitAt(end) : null;
                    if (remainder != null)
                        rest.Add(remainder);
                    op.Y -= start;
                    page.Add(op);
                }
                pages.Add(page);
                pending = rest;
                start = end;
            }
            while (start < body.Height - Eps && pending.Count > 0);
            return pages;
        }

        private static double FindCut(List<double> candidates, List<Op> pending, double start, double end)
        {
            var ops = pending.Where(o => !o.CanSplit && o.Y < end && o.Y + o.Height > start).ToList();
            for (int i = candidates.Count - 1; i >= 0; i--)
            {
                double y = candidates[i];
                if (y > end + Eps || y <= start + Eps)
                    continue;
                if (!ops.Any(o => o.Y < y - Eps && o.Y + o.Height > y + Eps))
                    return y;
            }
            return double.NaN;
        }

        private static void DrawBlock(XGraphics graphics, Block block, double x, double y)
        {
            foreach (var op in block.Ops)
                op.Draw(graphics, x, y);
        }

        #endregion Pages

        #region Layout

        /// <summary>
        /// The detail section, once for each data object of the report (once with the data object
        /// of the place the report stands in when it has none).
        /// </summary>
        private Block LayoutReportBody(Telerik.Reporting.Report report, object rawData)
        {
            var processing = new Report(rawData);
            if (report.DataSource == null)
                report.RaiseNeedDataSource(processing);
            var source = processing.DataSource ?? report.DataSource;
            var dataObjects = source == null ? new List<object> { rawData } : DataObjects(source);

            var block = new Block();
            // Only detail sections are laid out in this stub. The report header and footer and the
            // group header and footer sections, which Telerik Reporting renders around the detail,
            // are left out.
            foreach (var detail in report.Items.OfType<DetailSection>().Where(s => s.Visible))
            {
                foreach (var dataObject in dataObjects)
                {
                    var section = LayoutContainer(detail.Items, new Scope(report, dataObject, 0, 0), detail.Height.Points, true);
                    if (block.Height > Eps)
                        block.Breaks.Add(block.Height);
                    block.Add(section, 0D, block.Height);
                    block.Height += section.Height;
                }
            }
            return block;
        }

        /// <summary>
        /// Items at their places; an item moves down by the growth of the items ending above it.
        /// </summary>
        private Block LayoutContainer(IEnumerable<ReportItemBase> items, Scope scope, double height, bool breakBetweenItems)
        {
            var block = new Block { Height = height };
            var placed = new List<(double Top, double DesignBottom, double Shift, double Growth, Block Block)>();
            foreach (var item in items.OfType<ReportItem>().OrderBy(i => i.Location.Y.Points))
            {
                double top = item.Location.Y.Points;
                double designHeight = item.Size.Height.Points;
                var child = LayoutItem(item, scope, item.Size.Width.Points, designHeight);
                if (child == null)
                    continue;
                double shift = placed.Where(p => p.DesignBottom <= top + Eps).Select(p => p.Shift + p.Growth).DefaultIfEmpty(0D).Max();
                double y = top + shift;
                placed.Add((top, top + designHeight, shift, Math.Max(0D, child.Height - designHeight), child));
                block.Breaks.AddRange(child.Breaks.Select(b => b + y));
                if (breakBetweenItems && y > Eps)
                    block.Breaks.Add(y);
                block.Add(child, item.Location.X.Points, y);
                block.Height = Math.Max(block.Height, y + child.Height);
            }
            return block;
        }

        private Block LayoutItem(ReportItem item, Scope scope, double width, double height)
        {
            var bound = EvaluateBindings(item, scope);
            bool visible = bound.TryGetValue("Visible", out var boundVisible) ? ToBool(boundVisible) : item.Visible;
            if (!visible || !(bool)(Lookup(item, false, "Visible") ?? true))
                return null;

            Block block;
            if (item is TextItemBase text)
                block = LayoutText(text, scope, width, height, bound);
            else if (item is PictureBox picture)
                block = LayoutPicture(picture, scope, width, height, bound);
            else if (item is Table table)
                block = LayoutTable(table, scope, bound.TryGetValue("DataSource", out var data) ? data : table.DataSource);
            else if (item is SubReport subReport)
                block = (subReport.ReportSource as InstanceReportSource)?.ReportDocument is Telerik.Reporting.Report report
                    ? LayoutReportBody(report, scope.DataObject)
                    : new Block { Height = height };
            else
                block = LayoutContainer(item.Items, scope, height, false);

            block.Frame = CreateFrame(item, width, block.Height, bound);
            if (block.Frame != null)
                block.Ops.Insert(0, block.Frame);
            return block;
        }

        private Block LayoutText(TextItemBase item, Scope scope, double width, double height, Dictionary<string, object> bound)
        {
            string text;
            try
            {
                var value = Expressions.Evaluate(bound.TryGetValue("Value", out var boundValue) ? boundValue : item.Value, scope);
                text = string.IsNullOrEmpty(item.Format) || value == null
                    ? Convert.ToString(value, CultureInfo.CurrentCulture)
                    : string.Format(CultureInfo.CurrentCulture, item.Format, value);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                text = "An error has occurred while processing " + item.GetType().Name + " '" + item.Name + "': " + e.Message;
            }
            text = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Replace('\t', ' ');
            // HTML is reduced to plain text here, so bold, colors, lists and other formatting are
            // lost, while Telerik Reporting renders the formatted HTML.
            if (item is HtmlTextBox)
                text = HtmlToText(text);

            var font = FontOf(item);
            double left = PaddingOf(item, "Left"), right = PaddingOf(item, "Right"), top = PaddingOf(item, "Top"), bottom = PaddingOf(item, "Bottom");
            double innerWidth = Math.Max(1D, width - left - right);
            var lines = item.TextWrap ? Wrap(text, font, innerWidth) : text.Split('\n').ToList();
            double lineHeight = font.GetHeight();
            double contentHeight = lines.Count * lineHeight + top + bottom;
            double blockHeight = item.CanGrow ? Math.Max(height, contentHeight) : height;

            double free = Math.Max(0D, blockHeight - contentHeight);
            var verticalAlign = (VerticalAlign)(Lookup(item, true, "VerticalAlign") ?? VerticalAlign.Top);
            double offset = verticalAlign == VerticalAlign.Middle ? free / 2D : verticalAlign == VerticalAlign.Bottom ? free : 0D;

            var block = new Block { Height = blockHeight };
            var color = (Color)(Lookup(item, true, "Color") ?? Color.Black);
            if (lines.Any(l => l.Length > 0) && color.A > 0)
            {
                block.Ops.Add(new TextOp
                {
                    X = left,
                    Y = top + offset,
                    Width = innerWidth,
                    Height = lines.Count * lineHeight,
                    Lines = lines,
                    LineHeight = lineHeight,
                    Font = font,
                    Brush = new XSolidBrush(ToXColor(color)),
                    Align = (HorizontalAlign)(Lookup(item, true, "TextAlign") ?? HorizontalAlign.Left),
                    Clip = new XRect(-left, -(top + offset), width, blockHeight),
                });
            }
            return block;
        }

        private Block LayoutPicture(PictureBox item, Scope scope, double width, double height, Dictionary<string, object> bound)
        {
            var block = new Block { Height = height };
            object value = bound.TryGetValue("Value", out var boundValue) ? boundValue : item.Value;
            try
            {
                if (value is string expression && Expressions.IsExpression(expression))
                    value = Expressions.Evaluate(expression, scope);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException)
            {
                return block;
            }
            var image = ToImage(value);
            if (image == null)
                return block;

            double imageWidth = image.PointWidth, imageHeight = image.PointHeight;
            var target = new XRect(0D, 0D, imageWidth, imageHeight);
            switch (item.Sizing)
            {
                case ImageSizeMode.Stretch:
                    target = new XRect(0D, 0D, width, height);
                    break;
                case ImageSizeMode.ScaleProportional:
                    double scale = Math.Min(width / Math.Max(imageWidth, Eps), height / Math.Max(imageHeight, Eps));
                    target = new XRect((width - imageWidth * scale) / 2D, (height - imageHeight * scale) / 2D, imageWidth * scale, imageHeight * scale);
                    break;
                case ImageSizeMode.Center:
                    target = new XRect((width - imageWidth) / 2D, (height - imageHeight) / 2D, imageWidth, imageHeight);
                    break;
                case ImageSizeMode.AutoSize:
                    block.Height = imageHeight;
                    break;
            }
            block.Ops.Add(new ImageOp
            {
                X = 0D,
                Y = 0D,
                Width = item.Sizing == ImageSizeMode.AutoSize ? imageWidth : width,
                Height = block.Height,
                Image = image,
                Target = target,
            });
            return block;
        }

        /// <summary>
        /// The header row, then the body rows: each body row and column once, or once for each
        /// data object when its group has a grouping.
        /// </summary>
        private Block LayoutTable(Table table, Scope scope, object source)
        {
            var dataObjects = DataObjects(source);
            object staticData = dataObjects.Count > 0 ? dataObjects[0] : scope.DataObject;
            bool noGroups = table.RowGroups.Count == 0 && table.ColumnGroups.Count == 0;
            var rows = Expand(table.RowGroups, table.Body.Rows.Count, dataObjects, noGroups);
            var columns = Expand(table.ColumnGroups, table.Body.Columns.Count, dataObjects, false);

            double headerWidth = rows.Where(r => r.Group?.ReportItem != null).Select(r => r.Group.ReportItem.Size.Width.Points).DefaultIfEmpty(0D).Max();
            double headerHeight = columns.Where(c => c.Group?.ReportItem != null).Select(c => c.Group.ReportItem.Size.Height.Points).DefaultIfEmpty(0D).Max();
            var x = new double[columns.Count];
            var widths = columns.Select(c => table.Body.Columns[c.Index].Width.Points).ToArray();
            for (int c = 0; c < columns.Count; c++)
                x[c] = (c == 0 ? headerWidth : x[c - 1] + widths[c - 1]);

            var block = new Block();
            if (headerHeight > 0D)
            {
                for (int c = 0; c < columns.Count; c++)
                {
                    var headerItem = columns[c].Group?.ReportItem;
                    if (headerItem == null)
                        continue;
                    var cell = LayoutItem(headerItem, scope.With(columns[c].Bound ? columns[c].Data : staticData), widths[c], headerHeight);
                    if (cell != null)
                        block.Add(cell, x[c], 0D);
                }
            }

            double y = headerHeight;
            foreach (var row in rows)
            {
                double rowHeight = table.Body.Rows[row.Index].Height.Points;
                var cells = new List<Cell>();
                if (row.Group?.ReportItem != null)
                    cells.Add(new Cell(row.Group.ReportItem, scope.With(row.Bound ? row.Data : staticData), 0D, headerWidth));
                for (int c = 0; c < columns.Count; c++)
                {
                    var content = table.Body[row.Index, columns[c].Index];
                    var cellData = row.Bound ? row.Data : columns[c].Bound ? columns[c].Data : staticData;
                    if (content != null)
                        cells.Add(new Cell(content, scope.With(cellData), x[c], widths[c]));
                }
                foreach (var cell in cells)
                    cell.Block = LayoutItem(cell.Item, cell.Scope, cell.Width, rowHeight);
                rowHeight = cells.Where(c => c.Block != null).Select(c => c.Block.Height).DefaultIfEmpty(rowHeight).Max();
                rowHeight = Math.Max(rowHeight, table.Body.Rows[row.Index].Height.Points);

                if (y > headerHeight + Eps || (headerHeight <= Eps && y > Eps))
                    block.Breaks.Add(y);
                foreach (var cell in cells.Where(c => c.Block != null))
                {
                    // A text lower than its row is laid out again in the row's height (for its
                    // vertical alignment); other items get their frame stretched.
                    if (cell.Block.Height < rowHeight - Eps && cell.Item is TextItemBase)
                        cell.Block = LayoutItem(cell.Item, cell.Scope, cell.Width, rowHeight);
                    cell.Block.Stretch(rowHeight);
                    block.Breaks.AddRange(cell.Block.Breaks.Select(b => b + y));
                    block.Add(cell.Block, cell.X, y);
                }
                y += rowHeight;
            }
            block.Height = y;
            return block;
        }

        /// <summary>
        /// The rows (or columns) of a table in order: a group with a grouping repeats its leaves
        /// for each data object; body indexes without a group repeat when <paramref name="repeatUngrouped"/>.
        /// </summary>
        private static List<Instance> Expand(IEnumerable<TableGroup> groups, int count, List<object> dataObjects, bool repeatUngrouped)
        {
            var result = new List<Instance>();
            int leafIndex = 0;
            var leaves = new Dictionary<TableGroup, int>();
            void Number(IEnumerable<TableGroup> level)
            {
                foreach (var group in level)
                {
                    if (group.ChildGroups.Count == 0)
                        leaves[group] = leafIndex++;
                    else
                        Number(group.ChildGroups);
                }
            }
            void Emit(TableGroup group, object data, bool bound)
            {
                // A group with groupings gets one instance for each data object here, and its
                // grouping expressions are never evaluated. Telerik Reporting instead makes one
                // instance for each distinct grouping value.
                if (group.Groupings.Count > 0 && !bound)
                {
                    foreach (var dataObject in dataObjects)
                        Emit(group, dataObject, true);
                    return;
                }
                if (group.ChildGroups.Count == 0)
                {
                    if (leaves[group] < count)
                        result.Add(new Instance(leaves[group], data, bound, group));
                    return;
                }
                foreach (var child in group.ChildGroups)
                    Emit(child, data, bound);
            }

            Number(groups);
            foreach (var group in groups)
                Emit(group, null, false);
            for (int i = leafIndex; i < count; i++)
            {
                if (repeatUngrouped)
                    result.AddRange(dataObjects.Select(d => new Instance(i, d, true, null)));
                else
                    result.Add(new Instance(i, null, false, null));
            }
            return result;
        }

        private static List<object> DataObjects(object source)
        {
            if (source is ObjectDataSource objectDataSource)
                source = objectDataSource.DataSource;
            if (source == null || source is Type)
                return new List<object>();
            if (source is IEnumerable enumerable && !(source is string))
                return enumerable.Cast<object>().ToList();
            return new List<object> { source };
        }

        private static Dictionary<string, object> EvaluateBindings(ReportItem item, Scope scope)
        {
            var result = new Dictionary<string, object>();
            foreach (var binding in item.Bindings)
            {
                try
                {
                    result[binding.PropertyPath] = Expressions.Evaluate(binding.Expression, scope);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException)
                {
                    // A binding that can't be evaluated leaves the property as designed.
                }
            }
            return result;
        }

        private static bool ToBool(object value)
        {
            if (value is bool flag)
                return flag;
            return value != null && bool.TryParse(value.ToString(), out var parsed) && parsed;
        }

        #endregion Layout

        #region Style and text

        /// <summary>
        /// The first style value set for one of the keys: on the item, then in the matching rules
        /// of its report's style sheet (last rule first), then, when inherited, on its parents.
        /// </summary>
        private static object Lookup(ReportItemBase item, bool inherit, params string[] keys)
        {
            for (var current = item; current != null; current = current.Parent)
            {
                foreach (var style in Styles(current))
                {
                    foreach (var key in keys)
                    {
                        if (style.Values.TryGetValue(key, out var value))
                            return value;
                    }
                }
                if (!inherit)
                    break;
            }
            return null;
        }

        private static IEnumerable<Style> Styles(ReportItemBase item)
        {
            yield return item.Style;
            var report = item;
            while (report != null && !(report is Telerik.Reporting.Report))
                report = report.Parent;
            if (report is Telerik.Reporting.Report owner)
            {
                foreach (var rule in owner.StyleSheet.Reverse().Where(r => r.Selectors.Any(s => s.Matches(item))))
                    yield return rule.Style;
            }
        }

        private static double PaddingOf(ReportItemBase item, string side) => ((Unit)(Lookup(item, false, "Padding." + side) ?? Unit.Zero)).Points;

        private XFont FontOf(ReportItemBase item)
        {
            string name = (string)(Lookup(item, true, "Font.Name") ?? "Arial");
            double size = ((Unit)(Lookup(item, true, "Font.Size") ?? Unit.Point(10D))).Points;
            var style = XFontStyleEx.Regular;
            if ((bool)(Lookup(item, true, "Font.Bold") ?? false))
                style |= XFontStyleEx.Bold;
            if ((bool)(Lookup(item, true, "Font.Italic") ?? false))
                style |= XFontStyleEx.Italic;
            if ((bool)(Lookup(item, true, "Font.Underline") ?? false))
                style |= XFontStyleEx.Underline;
            string key = name + "|" + size.ToString(CultureInfo.InvariantCulture) + "|" + style;
            if (!_fonts.TryGetValue(key, out var font))
                _fonts[key] = font = new XFont(name, Math.Max(size, 1D), style, new XPdfFontOptions(PdfFontEncoding.Unicode));
            return font;
        }

        private static RectOp CreateFrame(ReportItemBase item, double width, double height, Dictionary<string, object> bound)
        {
            var background = bound.TryGetValue("Style.BackgroundColor", out var boundBackground) && boundBackground is Color boundColor
                ? boundColor
                : (Color)(Lookup(item, false, "BackgroundColor") ?? Color.Transparent);
            var pens = new[] { "Top", "Right", "Bottom", "Left" }.Select(side => BorderPen(item, side)).ToArray();
            if (background.A == 0 && pens.All(p => p == null))
                return null;
            return new RectOp
            {
                Width = width,
                Height = height,
                Fill = background.A == 0 ? null : new XSolidBrush(ToXColor(background)),
                Pens = pens,
            };
        }

        private static XPen BorderPen(ReportItemBase item, string side)
        {
            var type = (BorderType)(Lookup(item, false, "BorderStyle." + side, "BorderStyle.Default") ?? BorderType.None);
            if (type == BorderType.None)
                return null;
            var color = (Color)(Lookup(item, false, "BorderColor." + side, "BorderColor.Default") ?? Color.Black);
            var width = (Unit)(Lookup(item, false, "BorderWidth." + side, "BorderWidth.Default") ?? Unit.Point(1D));
            var pen = new XPen(ToXColor(color), Math.Max(width.Points, 0.1D));
            if (type == BorderType.Dashed)
                pen.DashStyle = XDashStyle.Dash;
            else if (type == BorderType.Dotted)
                pen.DashStyle = XDashStyle.Dot;
            return pen;
        }

        private static XColor ToXColor(Color color) => XColor.FromArgb(color.A, color.R, color.G, color.B);

        /// <summary>
        /// Breaks the paragraphs into lines that fit the width (a word too long is cut).
        /// </summary>
        private List<string> Wrap(string text, XFont font, double width)
        {
            var lines = new List<string>();
            foreach (var paragraph in text.Split('\n'))
            {
                string line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (_measure.MeasureString(candidate, font).Width <= width)
                    {
                        line = candidate;
                        continue;
                    }
                    if (line.Length > 0)
                        lines.Add(line);
                    line = word;
                    while (line.Length > 1 && _measure.MeasureString(line, font).Width > width)
                    {
                        int fit = line.Length - 1;
                        while (fit > 1 && _measure.MeasureString(line.Substring(0, fit), font).Width > width)
                            fit--;
                        lines.Add(line.Substring(0, fit));
                        line = line.Substring(fit);
                    }
                }
                lines.Add(line);
            }
            return lines;
        }

        private static string HtmlToText(string html)
        {
            var text = Regex.Replace(html, @"<\s*br\s*/?\s*>|<\s*/\s*(p|div|li)\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text).Replace('\u00A0', ' ').TrimEnd('\n');
        }

        /// <summary>
        /// A picture from PNG/JPEG/BMP bytes, a System.Drawing image or a file path; null for
        /// anything else or what can't be read.
        /// </summary>
        private XImage ToImage(object value)
        {
            try
            {
                if (value is System.Drawing.Image drawingImage)
                {
                    using (var png = new MemoryStream())
                    {
                        drawingImage.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                        value = png.ToArray();
                    }
                }
                Stream stream = null;
                // In this stub only bytes, System.Drawing images and paths of existing files give
                // a picture, while Telerik Reporting's PictureBox can also load an image from a
                // URL.
                if (value is byte[] bytes && bytes.Length > 0)
                    stream = new MemoryStream(bytes);
                else if (value is string path && File.Exists(path))
                    stream = new MemoryStream(File.ReadAllBytes(path));
                if (stream == null)
                    return null;
                _resources.Add(stream);
                var image = XImage.FromStream(stream);
                _resources.Add(image);
                return image;
            }
            catch (Exception)
            {
                // A picture that can't be read is left out, as an empty picture box.
                return null;
            }
        }

        #endregion Style and text

        #region Types

        /// <summary>
        /// What expressions see: the report (its parameters), the data object and the page.
        /// </summary>
        internal sealed class Scope
        {
            public Scope(Telerik.Reporting.Report report, object dataObject, int pageNumber, int pageCount)
            {
                Report = report;
                DataObject = dataObject;
                PageNumber = pageNumber;
                PageCount = pageCount;
            }

            public Telerik.Reporting.Report Report { get; }

            public object DataObject { get; }

            public int PageNumber { get; }

            public int PageCount { get; }

            public Scope With(object dataObject) => new Scope(Report, dataObject, PageNumber, PageCount);
        }

        /// <summary>
        /// A table cell: its item, data, place and laid-out block.
        /// </summary>
        private sealed class Cell
        {
            public Cell(ReportItem item, Scope scope, double x, double width)
            {
                Item = item;
                Scope = scope;
                X = x;
                Width = width;
            }

            public ReportItem Item { get; }

            public Scope Scope { get; }

            public double X { get; }

            public double Width { get; }

            public Block Block { get; set; }
        }

        private sealed class Instance
        {
            public Instance(int index, object data, bool bound, TableGroup group)
            {
                Index = index;
                Data = data;
                Bound = bound;
                Group = group;
            }

            public int Index { get; }

            public object Data { get; }

            public bool Bound { get; }

            public TableGroup Group { get; }
        }

        /// <summary>
        /// Laid-out drawing operations relative to the block's top left corner.
        /// </summary>
        private sealed class Block
        {
            public double Height;
            public RectOp Frame;
            public readonly List<Op> Ops = new List<Op>();
            public readonly List<double> Breaks = new List<double>();

            public void Add(Block child, double x, double y)
            {
                foreach (var op in child.Ops)
                {
                    op.X += x;
                    op.Y += y;
                    Ops.Add(op);
                }
            }

            /// <summary>
            /// Makes the block (and its frame) as high as the given height.
            /// </summary>
            public void Stretch(double height)
            {
                if (height <= Height)
                    return;
                if (Frame != null)
                    Frame.Height = height;
                Height = height;
            }
        }

        private abstract class Op
        {
            public double X;
            public double Y;
            public double Width;
            public double Height;

            /// <summary>
            /// Gets whether a page may end inside the operation.
            /// </summary>
            public virtual bool CanSplit => false;

            public abstract void Draw(XGraphics graphics, double x, double y);

            /// <summary>
            /// Cuts the operation at <paramref name="y"/>, keeping the upper part, and returns the lower part.
            /// </summary>
            public virtual Op SplitAt(double y) => null;
        }

        private sealed class RectOp : Op
        {
            public XBrush Fill;
            public XPen[] Pens;

            public override bool CanSplit => true;

            public override void Draw(XGraphics graphics, double x, double y)
            {
                double left = X + x, top = Y + y;
                if (Fill != null)
                    graphics.DrawRectangle(Fill, left, top, Width, Height);
                if (Pens[0] != null)
                    graphics.DrawLine(Pens[0], left, top, left + Width, top);
                if (Pens[1] != null)
                    graphics.DrawLine(Pens[1], left + Width, top, left + Width, top + Height);
                if (Pens[2] != null)
                    graphics.DrawLine(Pens[2], left, top + Height, left + Width, top + Height);
                if (Pens[3] != null)
                    graphics.DrawLine(Pens[3], left, top, left, top + Height);
            }

            public override Op SplitAt(double y)
            {
                var lower = new RectOp { X = X, Y = y, Width = Width, Height = Y + Height - y, Fill = Fill, Pens = Pens };
                Height = y - Y;
                return lower;
            }
        }

        private sealed class TextOp : Op
        {
            public List<string> Lines;
            public double LineHeight;
            public XFont Font;
            public XBrush Brush;
            public HorizontalAlign Align;
            public XRect Clip;

            public override void Draw(XGraphics graphics, double x, double y)
            {
                var state = graphics.Save();
                graphics.IntersectClip(new XRect(Clip.X + X + x - Eps, Clip.Y + Y + y, Clip.Width + 2 * Eps, Clip.Height));
                var format = Align == HorizontalAlign.Center ? XStringFormats.TopCenter : Align == HorizontalAlign.Right ? XStringFormats.TopRight : XStringFormats.TopLeft;
                for (int i = 0; i < Lines.Count; i++)
                {
                    if (Lines[i].Length > 0)
                        graphics.DrawString(Lines[i], Font, Brush, new XRect(X + x, Y + y + i * LineHeight, Width, LineHeight), format);
                }
                graphics.Restore(state);
            }
        }

        private sealed class ImageOp : Op
        {
            public XImage Image;
            public XRect Target;

            public override void Draw(XGraphics graphics, double x, double y)
            {
                var state = graphics.Save();
                graphics.IntersectClip(new XRect(X + x, Y + y, Width, Height));
                graphics.DrawImage(Image, new XRect(Target.X + X + x, Target.Y + Y + y, Target.Width, Target.Height));
                graphics.Restore(state);
            }
        }

        #endregion Types
    }
}
