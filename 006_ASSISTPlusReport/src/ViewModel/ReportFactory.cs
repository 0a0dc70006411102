/*
 * Builds a PDF report for a method configuration and writes it to a given file path. Create first
 * makes a DataObjectsManager and a MainReport for the config. It fills the manager's pipetting,
 * deck and step lists and binds them to the report's tables through IMainReport, then sets
 * localized labels and values as named report parameters. A second stage renders the report to PDF
 * bytes with Telerik's ReportProcessor and writes them to the path. Failures in either stage are
 * logged and passed to the injected error callback with an exit code, and Create then returns
 * null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using ASSIST_Plus.Report.Interfaces;
using ASSIST_Plus.Report.Layout;
using Telerik.Reporting;
using Telerik.Reporting.Processing;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.DataObjects;
using ASSIST_Plus.Library.DataObjects.Manager;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.ReportInterface;
using ASSIST_Plus.Logging;

namespace ASSIST_Plus.Report.ViewModel
{
    /// <summary>
    /// Builds the PDF report of a method. Each Create call replaces _manager and _ixverenReport, so
    /// an instance holds only the state of its latest call.
    /// </summary>
    public class ReportFactory
    {
        /// <summary>
        /// Report object built by the latest Create call and rendered in its second stage.
        /// </summary>
        private Telerik.Reporting.Report _ixverenReport;
        private DataObjectsManager _manager;

        /// <summary>
        /// Receives this factory and an exit code on failure; every call uses a null check, so it
        /// may be null.
        /// </summary>
        private Action<object, ReportExitCode> _showErrorAction;
        /// <summary>
        /// Handed to MainReport; it takes a labware, a step and two numbers and returns image bytes
        /// asynchronously.
        /// </summary>
        private Func<LabwareBase, Step, double, double, Task<byte[]>> _renderLabwareaction;
        /// <summary>
        /// Invoked in the finally block of the render stage, so it runs after rendering whether it
        /// succeeded or not.
        /// </summary>
        private Action _clearRenderCache;

        /// <summary>
        /// Only stores the three callbacks; no report exists until Create is called.
        /// </summary>
        public ReportFactory(Action<object, ReportExitCode> showErrorAction,
            Func<LabwareBase, Step, double, double, Task<byte[]>> renderLabwareaction,
            Action clearRenderCache)
        {
            _showErrorAction = showErrorAction;
            _renderLabwareaction = renderLabwareaction;
            _clearRenderCache = clearRenderCache;
        }



        /// <summary>
        /// Erstelllt den Report (PDF) der Methode
        /// </summary>
        /// <param name="config">Zugriff auf die Methode</param>
        /// <param name="outPutFolder">Der Dateipfad, unter dem der Report gespeichert wird</param>
        /// <param name="applicationFilePath">Der Dateipfad der Methode</param>
        /// <param name="userName">Name des Benutzers</param>
        /// <param name="currentCulture">Datumsformat von der aktuellen windows Kultur</param>
        /// <returns>Der Dateipfad des erstellten Reports oder null, wenn der Report nicht erstellt werden konnte</returns>
        public string Create(AssistConfig config, string outPutFolder, string applicationFilePath, string userName, CultureInfo currentCulture)
        {
            #region Setting saved parameter
            // An exception in this stage logs, reports Error_Generating and returns null before
            // rendering, so the render-cache callback is not invoked on this path.
            try
            {
                if (config != null)
                {
                    // A fresh manager per call keeps the lists of an earlier config out of this
                    // report.
                    _manager = new DataObjectsManager(config);

                    // The render delegate is passed on so the report can draw labware images.
                    _ixverenReport = new MainReport(config, _renderLabwareaction);

                    // ------------------   Labwares -----------------------------------
                    _manager.SetPipettingLabwareData();

                    // SetPipettingLabwareData runs before PipettingList is read, so the data
                    // source wraps the filled list; the deck and step sections follow the same
                    // order.
                    var dataSource = new ObjectDataSource();
                    dataSource.Name = "PipettingDataSource";
                    dataSource.DataSource = _manager.PipettingList;

                    ((IMainReport)_ixverenReport).PipettingTable.DataSource = dataSource;

                    // ------------- Deck ---------------------------------
                    _manager.SetDeckLabwareData(config.Deck);

                    // The deck list is built from config.Deck, which may be null here; the
                    // parameter block below checks it separately.
                    var dataSource2 = new ObjectDataSource();
                    dataSource2.Name = "DeckDataSource";
                    dataSource2.DataSource = _manager.DeckList;

                    ((IMainReport)_ixverenReport).DeckTable.DataSource = dataSource2;

                    // ------------  Steps ---------------------------------
                    _manager.SetSteps(config.Steps);
                    // Called after SetSteps, and StepList and SplittedStepsList are read only
                    // afterwards.
                    _manager.SetTrimmedOverViewMethodData();

                    // AdditionalTable below gets SplittedStepsList directly, without an
                    // ObjectDataSource wrapper.
                    var dataSource3 = new ObjectDataSource();
                    dataSource3.Name = "StepOverviewDataSource";
                    dataSource3.DataSource = _manager.StepList;

                    ((IMainReport)_ixverenReport).MethodTable.DataSource = dataSource3;
                    ((IMainReport)_ixverenReport).AdditionalTable.DataSource = _manager.SplittedStepsList;

                    // ----------- MainReport Parameter Setting --------------------

                    // Top
                    _ixverenReport.ReportParameters["titelParam"].Value = Path.GetFileNameWithoutExtension(applicationFilePath) + " Report";
                    // Parameters are looked up by name in the report's collection, so each key
                    // must match a name MainReport defines.
                    _ixverenReport.ReportParameters["appNameLabelParam"].Value = Library.Library.GetLocalizedString("Reporting_FileName");
                    _ixverenReport.ReportParameters["appNameParam"].Value = config.DisplayNameOnPipette;

                    // The full path of the method file goes into the page footer, while the title
                    // uses only the file name without its extension.
                    _ixverenReport.ReportParameters["pageFooterName"].Value = applicationFilePath;

                    // Left
                    _ixverenReport.ReportParameters["userInfoParam"].Value = Library.Library.GetLocalizedString("Reporting_UserInfoLabel");
                    _ixverenReport.ReportParameters["userNameLabelParam"].Value = Library.Library.GetLocalizedString("Reporting_NameLabel") + ":";
                    _ixverenReport.ReportParameters["userNameParam"].Value = userName;
                    _ixverenReport.ReportParameters["dateLabelParam"].Value = Library.Library.GetLocalizedString("Reporting_DateLabel");
                    // With en-US, a change on day 5 of month 3 gives the abbreviated name "Mar"
                    // and the line below yields "5. Mar. " followed by the year.
                    var changedMonthName = currentCulture.DateTimeFormat.GetAbbreviatedMonthName(config.ChangedDate.Month);
                    _ixverenReport.ReportParameters["dateParam"].Value = string.Format("{0}. {1}. {2}", config.ChangedDate.Day, changedMonthName, config.ChangedDate.Year);
                    _ixverenReport.ReportParameters["methodLabelParam"].Value = Library.Library.GetLocalizedString("Reporting_MethodLabel");
                    // A missing pipette leaves this parameter null.
                    _ixverenReport.ReportParameters["pipetteStepsNameParam"].Value = config.Pipette?.DisplayText;
                    // Newlines become <br> tags so the description keeps its line breaks in the
                    // report; a null description becomes an empty string.
                    _ixverenReport.ReportParameters["methodDescriptionParam"].Value = config.Description?.Replace("\n", "<br>") ?? string.Empty;
                    _ixverenReport.ReportParameters["descriptionOverviewLableParam"].Value = Library.Library.GetLocalizedString("Reporting_Description");

                    // labware Info 
                    if (config.Pipette != null && config.Tip != null && config.Deck != null)
                    {
                        // The labware labels are set only when pipette, tip and deck are all
                        // present; otherwise they are not set here, an error is logged, and the
                        // report is still rendered.
                        _ixverenReport.ReportParameters["tabelLabwareParam"].Value = Library.Library.GetLocalizedString("Reporting_Labware");
                        _ixverenReport.ReportParameters["tabelNameParam"].Value = Library.Library.GetLocalizedString("Reporting_NameLabel");
                        _ixverenReport.ReportParameters["tabelManufactionParam"].Value = Library.Library.GetLocalizedString("Reporting_Manufacturer");
                        _ixverenReport.ReportParameters["tabelPartNrParam"].Value = Library.Library.GetLocalizedString("Reporting_PartNr");
                        _ixverenReport.ReportParameters["tabelPositonParam"].Value = Library.Library.GetLocalizedString("Reporting_Position");
                        _ixverenReport.ReportParameters["tabelDisctiptionParam"].Value = Library.Library.GetLocalizedString("Reporting_Description");

                        _ixverenReport.ReportParameters["pipettingLabelParam"].Value = Library.Library.GetLocalizedString("Reporting_PipettingLabel");
                        _ixverenReport.ReportParameters["deckInfoLabelParam"].Value = Library.Library.GetLocalizedString("Reporting_DeckInfoLabel");
                        _ixverenReport.ReportParameters["deckLabelParam"].Value = Library.Library.GetLocalizedString("Reporting_DeckLabel");
                    }
                    else
                    {
                        // Only logs; the report is built and rendered anyway.
                        Logger.Write(LogLevel.Error, LogMessage.DATAOBJECT_MissingValues, formatParameter:
                            $"In der Config {config.DisplayFileName} konnte kein Deck/Pipette/Tip gefunden werden.");
                    }

                    // steps
                    if (config.Steps != null && config.Steps.Count != 0)
                    {
                        // The step labels are set only when at least one step exists.
                        _ixverenReport.ReportParameters["stepMethodLableParam"].Value = Library.Library.GetLocalizedString("Reporting_StepMethodLabel");
                        _ixverenReport.ReportParameters["stepLableParam"].Value = Library.Library.GetLocalizedString("Reporting_StepLabel"); ;
                        _ixverenReport.ReportParameters["descriptionLableParam"].Value = Library.Library.GetLocalizedString("Reporting_Description");
                    }
                    else
                    {
                        // Only logs; rendering continues with the step labels left unset.
                        Logger.Write(LogLevel.Error, LogMessage.DATAOBJECT_MissingValues, formatParameter: $"Es konnten keine Schritte in der Config {config.DisplayFileName} gefunden werden.");
                    }

                    // The footer shows the time of rendering, not the change date, with the full
                    // month name and no dots, e.g. "5 March " plus the year.
                    var date = DateTime.Now;
                    var formattedMonthName = currentCulture.DateTimeFormat.GetMonthName(date.Month);

                    // footer left side
                    _ixverenReport.ReportParameters["pageLabelParam"].Value = Library.Library.GetLocalizedString("Reporting_PageLabel");
                    _ixverenReport.ReportParameters["dateMYYYYParam"].Value = $"{date.Day} {formattedMonthName} {date.Year}";

                    // Logged just before leaving the setup stage, with the config name and the
                    // target path.
                    Logger.Write(LogLevel.Debug, LogMessage.REPORT_RenderStarting, formatParameter: new[] { config.DisplayFileName, outPutFolder });
                }
                else
                {
                    // Only a debug message is logged; control then goes on to the render stage
                    // with whatever report _ixverenReport holds from an earlier call, or null on a
                    // fresh instance.
                    Logger.Write(LogLevel.Debug, LogMessage.DATAOBJECT_MissingValues, formatParameter: "Es wurde keine Config übergeben, um den Report zu erstellen. Config = NULL.");

                }

            }
            catch (Exception e)
            {
                // The stack trace goes to the console as well as the log.
                Console.WriteLine(e.StackTrace);
                Logger.Exception(e, LogMessage.REPORT_ErrorGenerate, config.DisplayFileName);
                _showErrorAction?.Invoke(this, ReportExitCode.Error_Generating);
                return null;
            }
            #endregion

            // Report erstellen
            try
            {
                // Second stage: render the prepared report into PDF bytes.
                var reportProcessor = new ReportProcessor();

                var format = "PDF";

                var instanceReportSource = new InstanceReportSource();
                // InstanceReportSource wraps the report object held in memory.
                instanceReportSource.ReportDocument = _ixverenReport;

                // result.DocumentBytes holds the rendered PDF.
                var result = reportProcessor.RenderReport(format, instanceReportSource, null);

                try
                {
                    // outPutFolder is used as the full file path; FileMode.Create overwrites an
                    // existing file.
                    using (FileStream fs = new FileStream(outPutFolder, FileMode.Create, FileAccess.ReadWrite))
                    {
                        fs.Write(result.DocumentBytes, 0, result.DocumentBytes.Length);
                        fs.Close();
                    }

                    // On success the method returns the same path it was given.
                    return outPutFolder;
                }
                catch (IOException ioe)
                {
                    // Any IOException while opening or writing the file is reported as
                    // Error_IsOpen; config? is used because config may be null on this path.
                    Logger.Exception(ioe, LogMessage.REPORT_ErrorWrite, config?.DisplayFileName, outPutFolder);
                    _showErrorAction?.Invoke(this, ReportExitCode.Error_IsOpen);
                    return null;
                }
            }
            catch (Exception e)
            {
                // Non-IO exceptions from rendering or writing land here and are reported as
                // Error_Generating.
                Logger.Exception(e, LogMessage.REPORT_ErrorWrite, config?.DisplayFileName, outPutFolder);
                _showErrorAction?.Invoke(this, ReportExitCode.Error_Generating);
                return null;
            }
            finally
            {
                // Runs on every exit from the render stage, including the returns inside the inner
                // try and both catch blocks.
                _clearRenderCache?.Invoke();
            }
        }
    }
}
