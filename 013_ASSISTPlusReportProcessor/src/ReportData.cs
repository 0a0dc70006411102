/*
 * Holds the data for one report run and builds the report from it. SetInfo unpacks the paths,
 * culture and user name from a serialized info packet. SetConfig loads the configuration on the UI
 * thread and makes it the global current config. CreateReport reads both, so it must run after
 * both have succeeded. It installs static callbacks, builds the report on a worker task and opens
 * the resulting file. Errors reach the caller through the return value and the errorAction
 * callback.
 */
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.DataObjects.Manager;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Report.ViewModel;
using ASSIST_Plus.ReportInterface;
using ASSIST_Plus.ReportInterface.Pipeline;
using ASSIST_Plus.Report.Layout;
using ASSIST_Plus.Utils;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.DataObjects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace ASSIST_Plus.ReportProcessor
{
	public class ReportData : IDisposable
	{
		public ReportData()
		{
			
		}

		/// <summary>
		/// Upper limit in milliseconds that SetConfig waits for the config load to finish.
		/// </summary>
		public const int LOADTIMEOUT = 10000;

		/// <summary>
		/// Static cache of localized strings, shared by every instance. It is filled by the
		/// localization delegate that MainWindow installs before creating a report.
		/// </summary>
		public static Dictionary<string, string> LocalizationDictionary = 
			new Dictionary<string, string>();

		/// <summary>
		/// Not stored here: reading and writing go through Globals.Instance, so setting it replaces
		/// the application-wide current config.
		/// </summary>
		public AssistConfig Config
		{
			get { return Globals.Instance.CurrentConfig; }
			set { Globals.Instance.SetNewAssistConfig(value, false); }
		}

		public string FilePath
		{
			get;
			private set;
		}

		public string ApplicationFilePath
		{
			get;
			private set;
		}

		public System.Globalization.CultureInfo CultureInfo
		{
			get;
			private set;
		}

		public string Username
		{
			get;
			private set;
		}

		public bool SetInfo(byte[] infoBuffer)
		{
			try
			{
				using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(infoBuffer))
				{
					var binaryFormatter = new BinaryFormatter();
					// The cast with "as" yields null for any other payload type, so SetInfo then
					// returns false without throwing.
					var info = binaryFormatter.Deserialize(memoryStream) as AssistIOBridge.InfoContainer;

					if (info != null)
					{
						FilePath = info.FilePath;
						ApplicationFilePath = info.ApplicationFilepath;
						CultureInfo = info.CultureInfo;
						Username = info.Username;

						AssistIOBridge.WriteConsoleLog(App.ParameterContainer.C_DebugLogLevel,
							string.Format("\t\tRead: \"{0}\", \"{1}\", \"{2}\", \"{3}\"",
							FilePath, ApplicationFilePath, CultureInfo, Username));
                        return true;
                    }
				}
			}
			catch (Exception ex)
			{
				AssistIOBridge.WriteConsoleLog(LogLevel.Error, 
					"\t\tError reading Info " + ex.Message);

			}
			return false;
		}

        public bool SetConfig(byte[] configBuffer)
        {
            bool? success = null;
            // The config is loaded on the UI thread, and the flag stays null until that delegate
            // has run.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream(configBuffer))
                    {
                        if (AssistIOBridge.LoadConfig(ms, out AssistConfig cfg))
                        {
                            Config = cfg;
                            success = true;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    AssistIOBridge.WriteConsoleLog(LogLevel.Error,
                        "\t\tError reading Config " + ex.Message);
                    success = false;
                }
            });

            // Currently the LoadConfig might crash because some controls are create during reading from stream,
            // so a dispatcher.invoke() is needed...but then deadlock happens if waited directly => Do not wait, do waiting yourself.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Checks the flag every 10 ms. After more than LOADTIMEOUT, i.e. 10000 ms, it sets the
            // result to false so the loop always ends.
            while (!success.HasValue)
            {
                // As we do not want to give up quickly.
                Task.Delay(10).Wait();

                if (sw.ElapsedMilliseconds > LOADTIMEOUT)
                {
                    success = false;
                }
            }
            sw.Stop();
            sw = null;
            return success.Value;
        }

        public async Task<bool> CreateReport(Action<object, ReportExitCode> errorAction)
		{
			AssistIOBridge.WriteConsoleLog(App.ParameterContainer.C_DebugLogLevel,
				"IPC Client -> Generating Report...");

			// The error callback is passed in so that factory failures can record a
			// ReportExitCode. MainWindow stores that code in App.ExitCode.
			ReportFactory reportFactory = new ReportFactory(errorAction, PrintImageExtensioncs.CreateImage, PrintImageExtensioncs.ClearCache);

			string output = await Task.Run(() =>
			{
				// Need to create a temporary StepDeckPicture while PrintOut for mixed-settings-steps.
				StepMethodsSubReport._stepMethodsFunction =
					(step, subreport) =>
					{
						subreport.CreateStepDeckPicture(Config, step, PrintImageExtensioncs.CreateImage);
						return 0;
					};
				// Both hooks are static, so they are set again on every run and affect all later
				// users of these classes.
				DataObjectsManager._stepMethodsColorFunction =
					stepObject =>
					{
						// The brush comes from WPF, so it is built on the UI thread and its ARGB
						// channels are copied into a System.Drawing.Color.
						Application.Current.Dispatcher.Invoke(() =>
						{
							SolidColorBrush brush = WellColorConverter.CreateColorBrush(WellSelection.ManualFilling, stepObject.ColorIndex);
							System.Drawing.Color color = System.Drawing.Color.FromArgb(
								brush.Color.A,
								brush.Color.R,
								brush.Color.G,
								brush.Color.B);
							stepObject.Color = color;
						});
						return 0;
					};

				return reportFactory.Create(Config, FilePath, ApplicationFilePath, Username, CultureInfo);
			});
            // A null output means the factory produced no file. False is then returned without
            // calling errorAction, and MainWindow falls back to Error_Unknown.
            if (output != null)
			{
				// Open Report.
				try
				{
					// Opens the created file with the program associated with its type. If that
					// fails, the run counts as failed with Error_OpenFailed.
					System.Diagnostics.Process.Start(output);
				}
				catch (Exception ex)
				{
					Logger.Exception(ex, LogMessage.REPORT_ErrorOpen, ApplicationFilePath, output);
					errorAction(this, ReportExitCode.Error_OpenFailed);
					return false;
				}
				AssistIOBridge.WriteConsoleLog(App.ParameterContainer.C_DebugLogLevel, 
					"IPC Client -> Writing Report complete");
				return true;
			}
			return false;
		}

        public void Dispose()
        {
			CultureInfo = null;
			FilePath = null;
			// Disposes the global current config, which Config returns, not a private copy.
			Config.DisposeIfNotNull();
        }
    }
}
