/*
 * Lays out a strip of step cards, one per data item, placed side by side because the table's
 * column group is the detail grouping. Each card is a bordered panel showing a counter, a name, an
 * image, a single-line description and an ellipsis. At design time the table is bound to an object
 * data source typed on OverviewStepObject. At run time OnNeedDataSource replaces that binding with
 * a new ObjectDataSource that wraps the processing report's raw data object. The table is also
 * exposed through the IStepOverviewSubReport interface.
 */
namespace ASSIST_Plus.Report.Layout
{
    using ASSIST_Plus.Library.DataObjects;
    using ASSIST_Plus.Report.Interfaces;
    using System;
    using System.ComponentModel;
    using Telerik.Reporting;
    using Telerik.Reporting.Drawing;
    using TelerikReporting = Telerik.Reporting;

    /// <summary>
    /// A class representing a step overview sub report for the report layout.
    /// </summary>
    public class StepOverviewSubReport : Telerik.Reporting.Report, IStepOverviewSubReport
    {
        #region Fields

        private Telerik.Reporting.DetailSection detail;
        private Telerik.Reporting.Table stepTable;
        /// <summary>
        /// Narrow silver cell used as the table's static row group header, with the same height as
        /// the body row so it sits beside the cards.
        /// </summary>
        private Telerik.Reporting.TextBox textBox15;
        private Telerik.Reporting.ObjectDataSource OverviewStepDataSource;
        private Telerik.Reporting.Panel panel3;
        private Telerik.Reporting.TextBox stepName;
        private Telerik.Reporting.TextBox textBox12;
        private Telerik.Reporting.PictureBox pictureBox1;
        private Telerik.Reporting.Panel stepPanel;
        private Telerik.Reporting.TextBox stepDescription;
        /// <summary>
        /// Ellipsis beside the description, shown only when the item's HasDescriptionDots field is
        /// true, since the description box neither grows nor wraps.
        /// </summary>
        private Telerik.Reporting.TextBox textBox1;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StepOverviewSubReport" /> class.
        /// </summary>
        public StepOverviewSubReport()
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc/>
        Telerik.Reporting.Table IStepOverviewSubReport.StepTable => this.stepTable;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Called when [need data source].
        /// This function is called when the report source needs the report bindings/data source to be loaded.
        /// </summary>
        /// <param name="sender">The sender.</param> The sender report
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param> The event arguments
        protected override void OnNeedDataSource(object sender, EventArgs e)
        {
            // Retrieve the report instance (sender parameter) and the associated current data row.
            var report = sender as TelerikReporting.Processing.Report;
            // If the sender is not a processing report, the design-time data source stays bound to
            // the table.
            if (report != null)
            {
                var data = report.DataObject.RawData;
                if (data != null)
                {
                    var dataSource = new ObjectDataSource();
                    dataSource.Name = "OverviewStepDataSource";
                    dataSource.DataSource = data;
                    // Binding the table rather than the report makes the table repeat its one cell
                    // for each item in the raw data.
                    this.stepTable.DataSource = dataSource;
                }
            }
        }

        /// <summary>
        /// Builds the layout of the sub report.
        /// </summary>
        private void InitializeComponent()
        {
            var columnGroup = new Telerik.Reporting.TableGroup();
            var rowGroup = new Telerik.Reporting.TableGroup();
            var textStyleRule = new Telerik.Reporting.Drawing.StyleRule();
            this.textBox15 = new Telerik.Reporting.TextBox();
            this.detail = new Telerik.Reporting.DetailSection();
            this.stepTable = new Telerik.Reporting.Table();
            this.panel3 = new Telerik.Reporting.Panel();
            this.stepPanel = new Telerik.Reporting.Panel();
            this.stepName = new Telerik.Reporting.TextBox();
            this.textBox12 = new Telerik.Reporting.TextBox();
            this.pictureBox1 = new Telerik.Reporting.PictureBox();
            this.stepDescription = new Telerik.Reporting.TextBox();
            this.textBox1 = new Telerik.Reporting.TextBox();
            this.OverviewStepDataSource = new Telerik.Reporting.ObjectDataSource();
            ((ISupportInitialize)this).BeginInit();

            // textBox15
            this.textBox15.Name = "textBox15";
            this.textBox15.Size = new SizeU(Unit.Cm(0.26458340883255005D), Unit.Cm(2.0169177055358887D));
            this.textBox15.Style.Color = System.Drawing.Color.Silver;

            // detail
            this.detail.Height = Unit.Cm(2.0169179439544678D);
            this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { this.stepTable });
            this.detail.Name = "detail";

            // stepTable
            this.stepTable.Body.Columns.Add(new Telerik.Reporting.TableBodyColumn(Unit.Cm(3.487187147140503D)));
            this.stepTable.Body.Rows.Add(new Telerik.Reporting.TableBodyRow(Unit.Cm(2.0169177055358887D)));
            this.stepTable.Body.SetCellContent(0, 0, this.panel3);
            columnGroup.Groupings.Add(new Telerik.Reporting.Grouping(null));
            columnGroup.Name = "detailTableGroup4";
            this.stepTable.ColumnGroups.Add(columnGroup);
            this.stepTable.DataSource = this.OverviewStepDataSource;
            this.stepTable.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { this.panel3, this.textBox15 });
            this.stepTable.Location = new PointU(Unit.Cm(0D), Unit.Cm(0D));
            this.stepTable.Name = "stepTable";
            rowGroup.Name = "tableGroup7";
            rowGroup.ReportItem = this.textBox15;
            this.stepTable.RowGroups.Add(rowGroup);
            this.stepTable.Size = new SizeU(Unit.Cm(3.751770496368408D), Unit.Cm(2.0169177055358887D));

            // panel3
            this.panel3.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { this.stepPanel });
            this.panel3.Name = "panel3";
            this.panel3.Size = new SizeU(Unit.Cm(3.487187147140503D), Unit.Cm(2.0169177055358887D));
            this.panel3.Style.BorderColor.Default = System.Drawing.Color.Silver;
            this.panel3.Style.BorderStyle.Default = BorderType.Solid;
            this.panel3.Style.Padding.Bottom = Unit.Cm(0D);
            this.panel3.Style.Padding.Right = Unit.Cm(0D);
            this.panel3.StyleName = "";

            // stepPanel
            this.stepPanel.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { this.stepName, this.textBox12, this.pictureBox1, this.stepDescription, this.textBox1 });
            this.stepPanel.Location = new PointU(Unit.Cm(0.00010012308484874666D), Unit.Cm(0.0001000221527647227D));
            this.stepPanel.Name = "stepPanel";
            this.stepPanel.Size = new SizeU(Unit.Cm(3.3353166580200195D), Unit.Cm(1.899899959564209D));
            this.stepPanel.Style.BorderColor.Default = System.Drawing.Color.Silver;
            this.stepPanel.Style.BorderStyle.Default = BorderType.Dashed;

            // stepName
            this.stepName.Location = new PointU(Unit.Cm(0.5355162024497986D), Unit.Cm(0.09989996254444122D));
            this.stepName.Name = "stepName";
            this.stepName.Size = new SizeU(Unit.Cm(2.799800395965576D), Unit.Cm(0.33000001311302185D));
            this.stepName.Style.Font.Size = Unit.Point(7.5D);
            this.stepName.Style.TextAlign = HorizontalAlign.Center;
            this.stepName.Style.VerticalAlign = VerticalAlign.Bottom;
            this.stepName.Value = "= Fields.Name";

            // textBox12
            this.textBox12.Location = new PointU(Unit.Cm(0D), Unit.Cm(0.09989996254444122D));
            this.textBox12.Name = "textBox12";
            this.textBox12.Size = new SizeU(Unit.Cm(0.5353164672851562D), Unit.Cm(0.5998998880386353D));
            this.textBox12.Style.Color = System.Drawing.Color.Gray;
            this.textBox12.Style.Font.Bold = true;
            this.textBox12.Style.Font.Size = Unit.Point(9.5D);
            this.textBox12.Style.TextAlign = HorizontalAlign.Center;
            this.textBox12.Style.VerticalAlign = VerticalAlign.Top;
            this.textBox12.Value = "= Fields.Counter";

            // pictureBox1
            this.pictureBox1.Location = new PointU(Unit.Cm(1.0353165864944458D), Unit.Cm(0.5318902730941772D));
            this.pictureBox1.MimeType = "";
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new SizeU(Unit.Cm(1.5D), Unit.Cm(0.96780925989151D));
            this.pictureBox1.Sizing = ImageSizeMode.Normal;
            this.pictureBox1.Value = "= Fields.Image";

            // stepDescription
            this.stepDescription.CanGrow = false;
            this.stepDescription.Location = new PointU(Unit.Cm(0D), Unit.Cm(1.499899983406067D));
            this.stepDescription.Name = "stepDescription";
            this.stepDescription.Size = new SizeU(Unit.Cm(2.990000009536743D), Unit.Cm(0.299999862909317D));
            this.stepDescription.Style.Font.Size = Unit.Point(7.5D);
            this.stepDescription.Style.TextAlign = HorizontalAlign.Center;
            this.stepDescription.TextWrap = false;
            this.stepDescription.Value = "= Fields.Description";

            // textBox1
            this.textBox1.Bindings.Add(new Telerik.Reporting.Binding("Visible", "= Fields.HasDescriptionDots"));
            this.textBox1.Location = new PointU(Unit.Cm(2.935316562652588D), Unit.Cm(1.499899983406067D));
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new SizeU(Unit.Cm(0.3999001979827881D), Unit.Cm(0.29989999532699585D));
            this.textBox1.Style.Font.Size = Unit.Point(7.5D);
            this.textBox1.Style.TextAlign = HorizontalAlign.Left;
            this.textBox1.Value = "...";

            // OverviewStepDataSource
            this.OverviewStepDataSource.DataSource = typeof(OverviewStepObject);
            this.OverviewStepDataSource.Name = "OverviewStepDataSource";

            // StepOverviewSubReport
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { this.detail });
            this.Name = "StepImageRowSubReport";
            this.PageSettings.Margins = new MarginsU(Unit.Mm(25.399999618530273D), Unit.Mm(25.399999618530273D), Unit.Mm(25.399999618530273D), Unit.Mm(25.399999618530273D));
            this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.A4;
            textStyleRule.Selectors.AddRange(new ISelector[] { new TypeSelector(typeof(Telerik.Reporting.TextItemBase)), new TypeSelector(typeof(Telerik.Reporting.HtmlTextBox)) });
            textStyleRule.Style.Padding.Left = Unit.Point(2D);
            textStyleRule.Style.Padding.Right = Unit.Point(2D);
            this.StyleSheet.AddRange(new StyleRule[] { textStyleRule });
            this.Width = Unit.Cm(3.7517714500427246D);
            ((ISupportInitialize)this).EndInit();
        }

        #endregion Methods
    }
}
