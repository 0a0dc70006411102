namespace ASSIST_Plus.Report.Layout
{
    using ASSIST_Plus.Library;
    using ASSIST_Plus.Library.DataObjects;
    using ASSIST_Plus.Library.Labware;
    using ASSIST_Plus.Library.Steps;
    using ASSIST_Plus.Library.Steps.Enums;
    using ASSIST_Plus.Report.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Telerik.Reporting;
    using Telerik.Reporting.Drawing;
    using TelerikReporting = Telerik.Reporting;

    /// <summary>
    /// The details of one step in the main report's method table: its pipetting summary (or the
    /// volumes of a manual filling step), its settings and a picture of the deck with its wells.
    /// </summary>
    public class StepMethodsSubReport : Telerik.Reporting.Report, IStepMethodsSubReport
    {
        #region Fields

        /// <summary>
        /// Set by the report process: creates the deck picture of the step shown next (through
        /// <see cref="CreateStepDeckPicture"/>). Without it the step has no picture.
        /// </summary>
        public static Func<Step, StepMethodsSubReport, int> _stepMethodsFunction;

        private const double PictureWidth = 6D;
        private const double PictureHeight = 4D;

        private Telerik.Reporting.DetailSection detail;
        private Telerik.Reporting.TextBox summeryLabel;
        private Telerik.Reporting.Table summeryTable;
        private Telerik.Reporting.Table manualFillingTable;
        private Telerik.Reporting.TextBox settingsLabel;
        private Telerik.Reporting.Table settingsTable;
        private Telerik.Reporting.PictureBox stepDeckPicture;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StepMethodsSubReport" /> class.
        /// </summary>
        public StepMethodsSubReport()
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc/>
        Telerik.Reporting.Table IStepMethodsSubReport.SummeryTable => this.summeryTable;

        /// <inheritdoc/>
        Telerik.Reporting.Table IStepMethodsSubReport.SettingsTable => this.settingsTable;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Renders the deck with the wells of the step into the step's picture. Steps without wells
        /// (message, delay, marker) get no picture.
        /// </summary>
        /// <param name="config">The method.</param>
        /// <param name="step">The step.</param>
        /// <param name="renderLabware">Renders labware (for a step) to PNG bytes; sizes in cm.</param>
        public void CreateStepDeckPicture(AssistConfig config, Step step, Func<LabwareBase, Step, double, double, Task<byte[]>> renderLabware)
        {
            var hasWells = step.GetValueGroup(StepAttributeGroupTypes.Source) != null
                || step.GetValueGroup(StepAttributeGroupTypes.Target) != null
                || step.GetValueGroup(StepAttributeGroupTypes.ManualVolume) != null;

            this.stepDeckPicture.Value = hasWells ? renderLabware(config.Deck, step, PictureWidth, PictureHeight).Result : null;
        }

        /// <summary>
        /// Called for each step (the data object of the method table row) before the sub report is
        /// laid out: feeds its tables and creates its deck picture.
        /// </summary>
        /// <param name="sender">The processing-time report instance.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnNeedDataSource(object sender, EventArgs e)
        {
            var stepObject = (sender as TelerikReporting.Processing.Report)?.DataObject.RawData as StepObject;
            if (stepObject == null)
            {
                return;
            }

            // A step object keeps the lists of the last step of the other kind, so the step type
            // decides which tables are shown.
            var isManualFilling = stepObject.Step.Type == StepTypes.ManualFilling || stepObject.Step.Type == StepTypes.ManualFilling_First;
            var summery = isManualFilling ? null : stepObject.PipettingList;
            var settings = isManualFilling ? null : stepObject.SettingsList?.Where(s => !s.RowVisibilityFlag).SelectMany(SplitIntoLines).ToList();
            var manualFilling = isManualFilling ? stepObject.ManualFillingList : null;

            this.summeryTable.DataSource = summery;
            this.summeryTable.Visible = summery?.Count > 0;
            this.manualFillingTable.DataSource = manualFilling;
            this.manualFillingTable.Visible = manualFilling?.Count > 0;
            this.summeryLabel.Visible = this.summeryTable.Visible || this.manualFillingTable.Visible;
            this.settingsTable.DataSource = settings;
            this.settingsTable.Visible = settings?.Count > 0;
            this.settingsLabel.Visible = this.settingsTable.Visible;

            this.stepDeckPicture.Value = null;
            _stepMethodsFunction?.Invoke(stepObject.Step, this);
        }

        /// <summary>
        /// Builds the layout of the sub report.
        /// </summary>
        private void InitializeComponent()
        {
            var textStyleRule = new Telerik.Reporting.Drawing.StyleRule();
            this.detail = new Telerik.Reporting.DetailSection();
            this.summeryTable = new Telerik.Reporting.Table();
            this.manualFillingTable = new Telerik.Reporting.Table();
            this.settingsTable = new Telerik.Reporting.Table();
            this.stepDeckPicture = new Telerik.Reporting.PictureBox();
            ((ISupportInitialize)this).BeginInit();

            // summeryLabel
            this.summeryLabel = ReportTables.CreateTextBox("summeryLabel", Library.GetLocalizedString("Reporting_summeryPipLable"), 0D, 0D, 11.4D, 0.5D);
            this.summeryLabel.Style.Font.Bold = true;

            // summeryTable: volume, then wells, deck position and start height of source and target
            var summeryWidths = new[] { 1.6D, 1.8D, 1.6D, 1.3D, 1.8D, 1.6D, 1.7D };
            var summeryHeaders = new[] { "Reporting_VolumeLable", "Reporting_SourceLable", "Reporting_DeckPosition", "Reporting_StartHeight", "Steps_TabHeader_Target", "Reporting_DeckPosition", "Reporting_StartHeight" };
            var summeryFields = new[] { "Volume", "SourceRowAndColumn", "SourcePosition", "SourceStartHeight", "TargetRowAndColumn", "TargetPosition", "TargetStartHeight" };
            this.summeryTable.Name = "summeryTable";
            ReportTables.Build(this.summeryTable, summeryWidths, 0.5D,
                summeryHeaders.Select((key, i) => (ReportItem)ReportTables.CreateHeaderCell("summeryHeader" + i, Library.GetLocalizedString(key), summeryWidths[i], 0.8D)).ToArray(),
                summeryFields.Select((field, i) => (ReportItem)ReportTables.CreateFieldCell("summery" + field, field, summeryWidths[i], 0.5D)).ToArray());
            this.summeryTable.Location = new PointU(Unit.Cm(0D), Unit.Cm(0.5D));
            this.summeryTable.Size = new SizeU(Unit.Cm(11.4D), Unit.Cm(1.3D));

            // manualFillingTable: the colour the wells are drawn in and their volume
            var colorCell = ReportTables.CreateFieldCell("manualFillingColor", "Color", 1D, 0.5D);
            colorCell.Value = string.Empty;
            colorCell.Bindings.Add(new Telerik.Reporting.Binding("Style.BackgroundColor", "= Fields.Color"));
            this.manualFillingTable.Name = "manualFillingTable";
            ReportTables.Build(this.manualFillingTable, new[] { 1D, 3D }, 0.5D,
                new ReportItem[] { ReportTables.CreateHeaderCell("manualFillingHeader0", string.Empty, 1D, 0.5D), ReportTables.CreateHeaderCell("manualFillingHeader1", Library.GetLocalizedString("Reporting_VolumeLable"), 3D, 0.5D) },
                new ReportItem[] { colorCell, ReportTables.CreateFieldCell("manualFillingVolume", "Volume", 3D, 0.5D) });
            this.manualFillingTable.Location = new PointU(Unit.Cm(0D), Unit.Cm(0.5D));
            this.manualFillingTable.Size = new SizeU(Unit.Cm(4D), Unit.Cm(1D));

            // settingsLabel
            this.settingsLabel = ReportTables.CreateTextBox("settingsLabel", Library.GetLocalizedString("Reporting_pipSettingsLable"), 0D, 1.9D, 11.4D, 0.5D);
            this.settingsLabel.Style.Font.Bold = true;

            // settingsTable: one row for each line of a tab (see SplitIntoLines)
            var settingsWidths = new[] { 2.2D, 2.6D, 2.1D, 2.4D, 2.1D };
            var settingsHeaders = new[] { "Reporting_SectionLable", "Reporting_FunctionLable", "Reporting_SetValueLable", "Steps_TabHeader_Target", "Reporting_SetValueLable" };
            var settingsFields = new[] { "TabHeader", "FunctionHeader", "SetValue", "FunctionTarget", "SetValueTarget" };
            this.settingsTable.Name = "settingsTable";
            ReportTables.Build(this.settingsTable, settingsWidths, 0.4D,
                settingsHeaders.Select((key, i) => (ReportItem)ReportTables.CreateHeaderCell("settingsHeader" + i, Library.GetLocalizedString(key), settingsWidths[i], 0.5D)).ToArray(),
                settingsFields.Select((field, i) => (ReportItem)ReportTables.CreateFieldCell("settings" + field, field, settingsWidths[i], 0.4D)).ToArray());
            this.settingsTable.Location = new PointU(Unit.Cm(0D), Unit.Cm(2.4D));
            this.settingsTable.Size = new SizeU(Unit.Cm(11.4D), Unit.Cm(1D));

            // stepDeckPicture
            this.stepDeckPicture.Location = new PointU(Unit.Cm(11.9D), Unit.Cm(0D));
            this.stepDeckPicture.MimeType = "image/png";
            this.stepDeckPicture.Name = "stepDeckPicture";
            this.stepDeckPicture.Size = new SizeU(Unit.Cm(PictureWidth), Unit.Cm(PictureHeight));
            this.stepDeckPicture.Sizing = ImageSizeMode.ScaleProportional;

            // detail
            this.detail.Height = Unit.Cm(4.2D);
            this.detail.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { this.summeryLabel, this.summeryTable, this.manualFillingTable, this.settingsLabel, this.settingsTable, this.stepDeckPicture });
            this.detail.Name = "detail";

            // StepMethodsSubReport
            this.Items.AddRange(new Telerik.Reporting.ReportItemBase[] { this.detail });
            this.Name = "StepMethodsSubReport";
            this.PageSettings.Margins = new MarginsU(Unit.Mm(0D), Unit.Mm(0D), Unit.Mm(0D), Unit.Mm(0D));
            this.PageSettings.PaperKind = System.Drawing.Printing.PaperKind.A4;
            textStyleRule.Selectors.AddRange(new ISelector[] { new TypeSelector(typeof(Telerik.Reporting.TextItemBase)), new TypeSelector(typeof(Telerik.Reporting.HtmlTextBox)) });
            textStyleRule.Style.Font.Size = Unit.Point(7.5D);
            textStyleRule.Style.Padding.Left = Unit.Point(2D);
            textStyleRule.Style.Padding.Right = Unit.Point(2D);
            this.StyleSheet.AddRange(new StyleRule[] { textStyleRule });
            this.Width = Unit.Cm(18D);
            ((ISupportInitialize)this).EndInit();
        }

        /// <summary>
        /// One row for each line of a settings tab: the lines of its single function/value column
        /// (line breaks) or of its source and target columns (HTML breaks), so each label stays in
        /// the row of its value when one of them wraps. The tab header stands in the first row.
        /// </summary>
        private static IEnumerable<PipettingSettings> SplitIntoLines(PipettingSettings tab)
        {
            var columns = new[] { tab.FunctionHeader + tab.FunctionSource, tab.SetValue + tab.SetValueSource, tab.FunctionTarget, tab.SetValueTarget }
                .Select(text => string.IsNullOrEmpty(text) ? new string[0] : Regex.Split(text, "<br/>|\r?\n"))
                .ToArray();
            return Enumerable.Range(0, Math.Max(1, columns.Max(c => c.Length))).Select(i => new PipettingSettings
            {
                TabHeader = i == 0 ? tab.TabHeader : null,
                FunctionHeader = columns[0].ElementAtOrDefault(i),
                SetValue = columns[1].ElementAtOrDefault(i),
                FunctionTarget = columns[2].ElementAtOrDefault(i),
                SetValueTarget = columns[3].ElementAtOrDefault(i),
            });
        }

        #endregion Methods
    }
}
