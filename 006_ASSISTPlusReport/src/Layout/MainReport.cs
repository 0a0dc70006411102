/*
 * Lays out a one-page-wide A4 report of a pipetting method and fills its three labware pictures.
 * The constructor builds the layout first, then renders the pipette, tip and deck through the
 * supplied delegate, waiting for each result. Every text comes from one of the string report
 * parameters in ParameterNames, which start out null. The four tables get no data source here and
 * are exposed through IMainReport, so their rows come from outside. Each row of the method table
 * shows a step panel above a StepMethodsSubReport, and the overview table holds a
 * StepOverviewSubReport.
 */
namespace ASSIST_Plus.Report.Layout
{
    using ASSIST_Plus.Library;
    using ASSIST_Plus.Library.Labware;
    using ASSIST_Plus.Library.Steps;
    using ASSIST_Plus.Report.Interfaces;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.Reporting;
    using Telerik.Reporting.Drawing;

    /// <summary>
    /// The report of a method: user and method information, the pipetting hardware, the deck, an
    /// overview of the steps and the details of each step. The texts come from the report
    /// parameters, which the report factory sets.
    /// </summary>
    public class MainReport : Telerik.Reporting.Report, IMainReport
    {
        #region Fields

        /// <summary>
        /// The names of the report parameters the report factory sets.
        /// </summary>
        private static readonly string[] ParameterNames =
        {
            "titelParam", "appNameLabelParam", "appNameParam", "pageFooterName", "userInfoParam", "userNameLabelParam",
            "userNameParam", "dateLabelParam", "dateParam", "methodLabelParam", "pipetteStepsNameParam", "methodDescriptionParam",
            "descriptionOverviewLableParam", "tabelLabwareParam", "tabelNameParam", "tabelManufactionParam", "tabelPartNrParam",
            "tabelPositonParam", "tabelDisctiptionParam", "pipettingLabelParam", "deckInfoLabelParam", "deckLabelParam",
            "stepMethodLableParam", "stepLableParam", "descriptionLableParam", "pageLabelParam", "dateMYYYYParam",
        };

        private Telerik.Reporting.PageHeaderSection pageHeader;
        private Telerik.Reporting.DetailSection detail;
        private Telerik.Reporting.PageFooterSection pageFooter;
        /// <summary>
        /// Body cells bind to data-object fields such as Type, Name and PartNumber, so any data
        /// source set on these tables needs objects with those members.
        /// </summary>
        private Telerik.Reporting.Table pipettingTable;
        private Telerik.Reporting.Table deckTable;
        private Telerik.Reporting.Table methodTable;
        private Telerik.Reporting.Table additionalTable;
        /// <summary>
        /// Created by CreatePicture in InitializeComponent; their Value stays empty until the
        /// constructor stores the rendered PNG bytes.
        /// </summary>
        private Telerik.Reporting.PictureBox pipettePicture;
        private Telerik.Reporting.PictureBox tipPicture;
        private Telerik.Reporting.PictureBox deckPicture;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MainReport" /> class and renders the
        /// pictures of the pipette, the tip and the deck of the method.
        /// </summary>
        /// <param name="config">The method.</param>
        /// <param name="renderLabware">Renders labware (for a step) to PNG bytes; sizes in cm.</param>
        public MainReport(AssistConfig config, Func<LabwareBase, Step, double, double, Task<byte[]>> renderLabware)
        {
            // Must run first: it creates the picture boxes whose sizes the render calls below
            // read, so they would be null without it.
            this.InitializeComponent();

            // Width.Value is in cm because CreatePicture sets sizes with Unit.Cm, so this asks for
            // a 2.5 × 2.5 cm image (the deck gets 9 × 6 cm). Result blocks until each task ends,
            // and a failed render surfaces here as an AggregateException.
            this.pipettePicture.Value = renderLabware(config.Pipette, null, this.pipettePicture.Width.Value, this.pipettePicture.Height.Value).Result;
            this.tipPicture.Value = renderLabware(config.Tip, null, this.tipPicture.Width.Value, this.tipPicture.Height.Value).Result;
            this.deckPicture.Value = renderLabware(config.Deck, null, this.deckPicture.Width.Value, this.deckPicture.Height.Value).Result;
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc/>
        Telerik.Reporting.Table IMainReport.PipettingTable => this.pipettingTable;

        /// <inheritdoc/>
        Telerik.Reporting.Table IMainReport.DeckTable => this.deckTable;

        /// <inheritdoc/>
        Telerik.Reporting.Table IMainReport.MethodTable => this.methodTable;

        /// <inheritdoc/>
        Telerik.Reporting.Table IMainReport.AdditionalTable => this.additionalTable;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds the layout of the report.
        /// </summary>
        private void InitializeComponent()
        {
            var textStyleRule = new Telerik.Reporting.Drawing.StyleRule();
            this.pageHeader = new Telerik.Reporting.PageHeaderSection();
            this.detail = new Telerik.Reporting.DetailSection();
            this.pageFooter = new Telerik.Reporting.PageFooterSection();
            this.pipettingTable = new Telerik.Reporting.Table();
            this.deckTable = new Telerik.Reporting.Table();
            this.methodTable = new Telerik.Reporting.Table();
            this.additionalTable = new Telerik.Reporting.Table();
            this.pipettePicture = CreatePicture("pipettePicture", 12.5D, 3.3D, 2.5D, 2.5D);
            this.tipPicture = CreatePicture("tipPicture", 15.5D, 3.3D, 2.5D, 2.5D);
            this.deckPicture = CreatePicture("deckPicture", 0D, 7.2D, 9D, 6D);
            ((ISupportInitialize)this).BeginInit();

            // report parameters
            this.ReportParameters.AddRange(ParameterNames.Select(name => new Telerik.Reporting.ReportParameter(name, ReportParameterType.String, null)).ToArray());

            // pageHeader
            var title = ReportTables.CreateTextBox("title", "= Parameters.titelParam.Value", 0D, 0D, 18D, 0.8D);
            title.Style.Font.Bold = true;
            title.Style.Font.Size = Unit.Point(14D);
            this.pageHeader.Height = Unit.Cm(1.6D);
            this.pageHeader.Items.AddRange(new Telerik.Reporting.ReportItemBase[]
            {
                title,
                ReportTables.CreateTextBox("appName", "= Parameters.appNameLabelParam.Value + ': ' + Parameters.appNameParam.Value", 0D, 0.9D, 18D, 0.5D),
            });
            this.pageHeader.Name = "pageHeader";

            // user and method information, description of the method
            var methodDescription = new Telerik.Reporting.HtmlTextBox();
            methodDescription.Name = "methodDescription";
            methodDescription.Value = "= Parameters.methodDescriptionParam.Value";
            methodDescription.Location = new PointU(Unit.Cm(9.5D), Unit.Cm(0.7D));
            methodDescription.Size = new SizeU(Unit.Cm(8.5D), Unit.Cm(1.5D));

            // pipettingTable: pipette, tip and deck
            var pipettingWidths = new[] { 3D, 3.6D, 3D, 2.4D };
            this.pipettingTable.Name = "pipettingTable";
            ReportTables.Build(this.pipettingTable, pipettingWidths, 0.5D,
                new ReportItem[]
                {
                    ReportTables.CreateHeaderCell("pipettingHeader0", "= Parameters.tabelLabwareParam.Value", pipettingWidths[0], 0.5D),
                    ReportTables.CreateHeaderCell("pipettingHeader1", "= Parameters.tabelNameParam.Value", pipettingWidths[1], 0.5D),
                    ReportTables.CreateHeaderCell("pipettingHeader2", "= Parameters.tabelManufactionParam.Value", pipettingWidths[2], 0.5D),
                    ReportTables.CreateHeaderCell("pipettingHeader3", "= Parameters.tabelPartNrParam.Value", pipettingWidths[3], 0.5D),
                },
                new ReportItem[]
                {
                    ReportTables.CreateFieldCell("pipettingType", "Type", pipettingWidths[0], 0.5D),
                    ReportTables.CreateFieldCell("pipettingName", "Name", pipettingWidths[1], 0.5D),
                    ReportTables.CreateFieldCell("pipettingManufacturer", "Manufacturer", pipettingWidths[2], 0.5D),
                    ReportTables.CreateFieldCell("pipettingPartNumber", "PartNumber", pipettingWidths[3], 0.5D),
                });
            this.pipettingTable.Location = new PointU(Unit.Cm(0D), Unit.Cm(3.3D));
            this.pipettingTable.Size = new SizeU(Unit.Cm(12D), Unit.Cm(1D));

            // deckTable: the labware on the deck sections
            var deckWidths = new[] { 2.2D, 2.8D, 4D, 3D, 2.4D, 3.6D };
            this.deckTable.Name = "deckTable";
            ReportTables.Build(this.deckTable, deckWidths, 0.5D,
                new ReportItem[]
                {
                    ReportTables.CreateHeaderCell("deckHeader0", "= Parameters.tabelPositonParam.Value", deckWidths[0], 0.5D),
                    ReportTables.CreateHeaderCell("deckHeader1", "= Parameters.tabelLabwareParam.Value", deckWidths[1], 0.5D),
                    ReportTables.CreateHeaderCell("deckHeader2", "= Parameters.tabelNameParam.Value", deckWidths[2], 0.5D),
                    ReportTables.CreateHeaderCell("deckHeader3", "= Parameters.tabelManufactionParam.Value", deckWidths[3], 0.5D),
                    ReportTables.CreateHeaderCell("deckHeader4", "= Parameters.tabelPartNrParam.Value", deckWidths[4], 0.5D),
                    ReportTables.CreateHeaderCell("deckHeader5", "= Parameters.tabelDisctiptionParam.Value", deckWidths[5], 0.5D),
                },
                new ReportItem[]
                {
                    ReportTables.CreateFieldCell("deckPosition", "Position", deckWidths[0], 0.5D),
                    ReportTables.CreateFieldCell("deckType", "Type", deckWidths[1], 0.5D),
                    ReportTables.CreateFieldCell("deckName", "Name", deckWidths[2], 0.5D),
                    ReportTables.CreateFieldCell("deckManufacturer", "Manufacturer", deckWidths[3], 0.5D),
                    ReportTables.CreateFieldCell("deckPartNumber", "PartNumber", deckWidths[4], 0.5D),
                    ReportTables.CreateFieldCell("deckDescription", "Description", deckWidths[5], 0.5D),
                });
            this.deckTable.Location = new PointU(Unit.Cm(0D), Unit.Cm(13.4D));
            this.deckTable.Size = new SizeU(Unit.Cm(18D), Unit.Cm(1D));

            // additionalTable: the step overview, a row of four steps each
            var overviewSubReport = new Telerik.Reporting.SubReport();
            overviewSubReport.Name = "overviewSubReport";
            overviewSubReport.ReportSource = new InstanceReportSource { ReportDocument = new StepOverviewSubReport() };
            overviewSubReport.Size = new SizeU(Unit.Cm(15D), Unit.Cm(2.0169177055358887D));
            this.additionalTable.Name = "additionalTable";
            ReportTables.Build(this.additionalTable, new[] { 15D }, 2.0169177055358887D, null, new ReportItem[] { overviewSubReport });
            this.additionalTable.Location = new PointU(Unit.Cm(0D), Unit.Cm(15.5D));
            this.additionalTable.Size = new SizeU(Unit.Cm(15D), Unit.Cm(2.0169177055358887D));

            // methodTable: each step with its title and description, then its details
            var stepTitle = ReportTables.CreateTextBox("stepTitle", "= Parameters.stepLableParam.Value + ' ' + Fields.Counter + ': ' + Fields.Name", 0D, 0.2D, 18D, 0.5D);
            stepTitle.Style.Font.Bold = true;
            var stepDescriptionLabel = ReportTables.CreateTextBox("stepDescriptionLabel", "= Parameters.descriptionLableParam.Value + ':'", 0D, 0.7D, 3D, 0.5D);
            stepDescriptionLabel.Bindings.Add(new Telerik.Reporting.Binding("Visible", "= Fields.HasDescription"));
            var stepDescription = new Telerik.Reporting.HtmlTextBox();
            stepDescription.Name = "stepDescription";
            stepDescription.Value = "= Fields.HtmlDescription";
            stepDescription.Location = new PointU(Unit.Cm(3D), Unit.Cm(0.7D));
            stepDescription.Size = new SizeU(Unit.Cm(15D), Unit.Cm(0.5D));
            stepDescription.Bindings.Add(new Telerik.Reporting.Binding("Visible", "= Fields.HasDescription"));
            var stepPanel = new Telerik.Reporting.Panel();
            stepPanel.Name = "stepPanel";
            stepPanel.Size = new SizeU(Unit.Cm(18D), Unit.Cm(1.3D));
            stepPanel.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { stepTitle, stepDescriptionLabel, stepDescription });
            var methodsSubReport = new Telerik.Reporting.SubReport();
            methodsSubReport.Name = "methodsSubReport";
            methodsSubReport.ReportSource = new InstanceReportSource { ReportDocument = new StepMethodsSubReport() };
            methodsSubReport.Size = new SizeU(Unit.Cm(18D), Unit.Cm(4.2D));
            var stepGroup = new Telerik.Reporting.TableGroup();
            stepGroup.Name = "stepGroup";
            stepGroup.Groupings.Add(new Telerik.Reporting.Grouping(null));
            stepGroup.ChildGroups.Add(new Telerik.Reporting.TableGroup { Name = "stepTitleGroup" });
            stepGroup.ChildGroups.Add(new Telerik.Reporting.TableGroup { Name = "stepDetailGroup" });
            this.methodTable.Body.Columns.Add(new Telerik.Reporting.TableBodyColumn(Unit.Cm(18D)));
            this.methodTable.Body.Rows.Add(new Telerik.Reporting.TableBodyRow(Unit.Cm(1.3D)));
            this.methodTable.Body.Rows.Add(new Telerik.Reporting.TableBodyRow(Unit.Cm(4.2D)));
            this.methodTable.Body.SetCellContent(0, 0, stepPanel);
            this.methodTable.Body.SetCellContent(1, 0, methodsSubReport);
            this.methodTable.ColumnGroups.Add(new Telerik.Reporting.TableGroup { Name = "methodColumn" });
            this.methodTable.RowGroups.Add(stepGroup);
            this.methodTable.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { stepPanel, methodsSubReport });
            this.methodTable.Location = new PointU(Unit.Cm(0D), Unit.Cm(17.8D));
            this.methodTable.Name = "methodTable";
            this.methodTable.Size = new SizeU(Unit.Cm(18D), Unit.Cm(5.5D));

            // detail
            this.detail.Height = Unit.Cm(23.3D);
            this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[]
            {
                CreateHeading("userInfo", "= Parameters.userInfoParam.Value", 0D, 8.5D),
                CreateHeading("descriptionOverview", "= Parameters.descriptionOverviewLableParam.Value", 9.5D, 8.5D),
                ReportTables.CreateTextBox("userName", "= Parameters.userNameLabelParam.Value + ' ' + Parameters.userNameParam.Value", 0D, 0.7D, 8.5D, 0.5D),
                methodDescription,
                ReportTables.CreateTextBox("date", "= Parameters.dateLabelParam.Value + ': ' + Parameters.dateParam.Value", 0D, 1.2D, 8.5D, 0.5D),
                ReportTables.CreateTextBox("method", "= Parameters.methodLabelParam.Value + ': ' + Parameters.pipetteStepsNameParam.Value", 0D, 1.7D, 8.5D, 0.5D),
                CreateHeading("pipettingLabel", "= Parameters.pipettingLabelParam.Value", 0D, 18D, 2.6D),
                this.pipettingTable,
                this.pipettePicture,
                this.tipPicture,
                CreateHeading("deckInfoLabel", "= Parameters.deckInfoLabelParam.Value", 0D, 18D, 6D),
                ReportTables.CreateTextBox("deckLabel", "= Parameters.deckLabelParam.Value", 0D, 6.7D, 18D, 0.5D),
                this.deckPicture,
                this.deckTable,
                CreateHeading("stepMethodLabel", "= Parameters.stepMethodLableParam.Value", 0D, 18D, 14.8D),
                this.additionalTable,
                this.methodTable,
            });
            this.detail.Name = "detail";

            // pageFooter
            var pageNumber = ReportTables.CreateTextBox("pageNumber", "= Parameters.pageLabelParam.Value + ' ' + PageNumber + ' / ' + PageCount", 14.4D, 0.2D, 3.6D, 0.5D);
            pageNumber.Style.TextAlign = HorizontalAlign.Right;
            this.pageFooter.Height = Unit.Cm(1D);
            this.pageFooter.Items.AddRange(new Telerik.Reporting.ReportItemBase[]
            {
                ReportTables.CreateTextBox("pageFooterName", "= Parameters.pageFooterName.Value", 0D, 0.2D, 11D, 0.5D),
                ReportTables.CreateTextBox("creationDate", "= Parameters.dateMYYYYParam.Value", 11.2D, 0.2D, 3.2D, 0.5D),
                pageNumber,
            });
            this.pageFooter.Name = "pageFooter";
            this.pageFooter.Style.Font.Size = Unit.Point(7D);

            // MainReport
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { this.pageHeader, this.detail, this.pageFooter });
            this.Name = "MainReport";
            this.PageSettings.Margins = new MarginsU(Unit.Mm(15D), Unit.Mm(15D), Unit.Mm(15D), Unit.Mm(15D));
            this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.A4;
            textStyleRule.Selectors.AddRange(new ISelector[] { new TypeSelector(typeof(Telerik.Reporting.TextItemBase)), new TypeSelector(typeof(Telerik.Reporting.HtmlTextBox)) });
            textStyleRule.Style.Font.Size = Unit.Point(8D);
            textStyleRule.Style.Padding.Left = Unit.Point(2D);
            textStyleRule.Style.Padding.Right = Unit.Point(2D);
            this.StyleSheet.AddRange(new StyleRule[] { textStyleRule });
            this.Width = Unit.Cm(18D);
            ((ISupportInitialize)this).EndInit();
        }

        /// <summary>
        /// Creates a bold heading of a part of the report.
        /// </summary>
        private static Telerik.Reporting.TextBox CreateHeading(string name, string value, double x, double width, double y = 0D)
        {
            // Parameter order is x, width, y, unlike CreateTextBox's x, y, width:
            // ("pipettingLabel", …, 0, 18, 2.6) gives an 18 cm wide heading 2.6 cm down. y
            // defaults to the top of the detail section.
            var heading = ReportTables.CreateTextBox(name, value, x, y, width, 0.6D);
            heading.Style.Font.Bold = true;
            heading.Style.Font.Size = Unit.Point(10D);
            return heading;
        }

        /// <summary>
        /// Creates a picture box showing a picture scaled to its size.
        /// </summary>
        private static Telerik.Reporting.PictureBox CreatePicture(string name, double x, double y, double width, double height)
        {
            var pictureBox = new Telerik.Reporting.PictureBox();
            pictureBox.Location = new PointU(Unit.Cm(x), Unit.Cm(y));
            pictureBox.MimeType = "image/png";
            pictureBox.Name = name;
            pictureBox.Size = new SizeU(Unit.Cm(width), Unit.Cm(height));
            // Keeps the rendered image's aspect ratio inside the fixed box, so a deck picture that
            // is not 9:6 leaves empty margins instead of being stretched.
            pictureBox.Sizing = ImageSizeMode.ScaleProportional;
            return pictureBox;
        }

        #endregion Methods
    }
}
