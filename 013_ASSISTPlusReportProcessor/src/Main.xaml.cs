using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.ReportInterface;
using ASSIST_Plus.ReportInterface.IPC;
using ASSIST_Plus.ReportInterface.Pipeline;
using ASSIST_Plus.Utility;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using ASSIST_Plus.Extensions;

namespace ASSIST_Plus.ReportProcessor
{
	public partial class MainWindow : Window
	{
		private PipeClient _interfaceClient;
		private ReportData _reportGenerator;

		public MainWindow()
		{
			InitializeComponent();

			Closed += MainWindow_Closed;

			// Main Window for external Report Generator, must be visible in Debug mode, and
			// not visible in Release Mode. Visible must be true anyway, otherwise the custom
			// window message does not work (WndProc), therefore we show the window but move it
			// to settings where users wont see it...
			if (App.ParameterContainer.DebugMode == ReportDebugMode.Off)
			{
				// Correct General Stuff.
				ShowInTaskbar = false;
				Visibility = Visibility.Hidden;
				Focusable = false;
				ShowActivated = false;

				// Correct Window Position.
				Left = -20000;
				Top = -20000;
			}

			// Without both pipe handles the constructor returns before _reportGenerator is
			// created, so it stays null. Close is queued on the Dispatcher so that it runs after
			// App has shown the window.
			if (!SetupConnection())
			{
				// close the window, once App has shown it.
				Dispatcher.BeginInvoke(new Action(Close));
				if (System.Diagnostics.Debugger.IsAttached)
				{
					System.Diagnostics.Debugger.Break();
				}
				return;
			}

			// Create the ReportGenerator. This holds the data aswell.
			_reportGenerator = new ReportData();
		}

		/// <summary>
		/// Shutdown is sent before the client is disposed, while the pipe can still carry it.
		/// </summary>
		private void MainWindow_Closed(object sender, EventArgs e)
		{
			// Notify MainApplication that the client is closed.
			_interfaceClient?.SendMessage(IPCCommand.Shutdown);

			// Dispose the client.
			_interfaceClient.DisposeIfNotNull();
			_interfaceClient = null;

			_reportGenerator.DisposeIfNotNull(); // dispose to clean up dcts.
			_reportGenerator = null; // set to null to be sure that it is not use anymore for "safety" reasons.
		}

		private bool SetupConnection()
		{
			if ((App.ParameterContainer.R_ServerHandleOut != null) && 
				(App.ParameterContainer.R_ServerHandleIn != null))
			{
				_interfaceClient = PipeClient.Start(
					App.ParameterContainer.R_ServerHandleIn,
					App.ParameterContainer.R_ServerHandleOut,
					Pipe_MessageReceived);
				return true;
			}
			return false;
		}

		private void Pipe_MessageReceived(object sender, DataPacket data)
		{
			// Only packets raised by a PipeClient are handled. Packets from any other sender are
			// ignored.
			if (sender is PipeClient)
			{
				switch (data.Command)
				{
					// The paths, culture and user name stored here are what
					// ReportData.CreateReport later passes to the factory. If SendConfig arrives
					// first, those values are still unset.
					case IPCCommand.SendInfo: // Info command received.
						Logger.Write(LogLevel.Debug, LogMessage.REPORTPROCESSOR_ClientReceivedInfo, formatParameter: data.Data.Length.ToString());
						Console.WriteLine("IPC Client -> Received Info: {0}", data.Data.Length);
						if (_reportGenerator.SetInfo(data.Data))
						{
							Logger.Write(LogLevel.Trace, LogMessage.REPORTPROCESSOR_ClientInfoRead);
							// Reply.
							_interfaceClient.SendMessage(IPCCommand.SendInfo_Success);
						}
						else
						{
							Logger.Write(LogLevel.Trace, LogMessage.REPORTPROCESSOR_ClientInfoFailed);
							Console.WriteLine("IPC Client -> Receiving Info failed: {0}", data.Data.Length);
							_interfaceClient.SendMessage(IPCCommand.SendInfo_Error);
						}
						break;
					case IPCCommand.SendConfig: // Config command received.
						Logger.Write(LogLevel.Debug, LogMessage.REPORTPROCESSOR_ClientReceivedConfig, formatParameter: data.Data.Length.ToString());
						// On success the reply is sent before generation starts on a worker
						// thread, so this handler returns without waiting for the report.
						if (_reportGenerator.SetConfig(data.Data))
						{
							Logger.Write(LogLevel.Trace, LogMessage.REPORTPROCESSOR_ClientConfigRead);
							Console.WriteLine("IPC Client -> Received Config: {0}", data.Data.Length);

							// Reply.
							_interfaceClient.SendMessage(IPCCommand.SendConfig_Success);

							// Start the File creation.
							Task.Run(() => CreateReport());
						}
						else
						{
							Logger.Write(LogLevel.Error, LogMessage.REPORTPROCESSOR_ClientConfigFailed);
							Console.WriteLine("IPC Client -> Receiving Config failed: {0}", data.Data.Length);
							_interfaceClient.SendMessage(IPCCommand.SendConfig_Error);
						}
						break;
					case IPCCommand.Shutdown:
						// Needs to be done in the Main Thread, otherwise the Report can't be
						// opened.
						Application.Current.Dispatcher.Invoke(() =>
						{
							Logger.Write(LogLevel.Debug, LogMessage.REPORTPROCESSOR_ClientShuttingDown);
							Close();
						});
                        break;
					default: // default handling.
						break;
				}

			}
		}

		private void OnError(object sender, ReportExitCode code)
		{
			// Something had to be handling here...
			// Well there is no one to handle this error of course...
			// Therefore we just copy the error into the error code.
			// if there is an error code parent process knows that there is an error!
			App.ExitCode = code;
		}

		private void CreateReport()
		{
			// This hook is replaced on every report. Results are cached in a static dictionary
			// keyed by the raw string, so each string is localized once per process.
			Library.Library.GetLocalizedString = str =>
			{
				// Try get the localization from a dictionary. This avoids strange File access error bugs...
				if (ReportData.LocalizationDictionary.ContainsKey(str))
				{
					return ReportData.LocalizationDictionary[str];
				}

				// Create it.
				string result = str.GetLocalizedString();

				// Add to dictionary.
				ReportData.LocalizationDictionary.Add(str, result);

				// Return.
				return result;
			};

			bool created;
			try
			{
				// Result blocks this worker thread until the report task finishes. A failure
				// inside it surfaces as an exception and is handled below, so the parent still
				// gets a reply.
				created = _reportGenerator.CreateReport(OnError).Result;
			}
			catch (Exception ex)
			{
				// The program waits for an answer, so a failure is reported as well.
				Logger.Exception(ex, LogMessage.REPORT_ErrorGenerate, _reportGenerator.ApplicationFilePath);
				created = false;
			}

			if (created)
			{
				Console.WriteLine("IPC Client -> Writing Report Complete");
				// Reply.
				_interfaceClient.SendMessage(IPCCommand.GenerateReport_Success);
                _interfaceClient.NotifyReportGenerated();

                App.ExitCode = ReportExitCode.Success;
			}
			else
			{
				Console.WriteLine("IPC Client -> Writing Report Failed");
				// Reply.
				// Check if Error Code is already processed.
				if (!ReportExitCodeEvaluator.IsError(App.ExitCode))
				{
					App.ExitCode = ReportExitCode.Error_Unknown;
				}
				// The exit code travels as a single byte, so the cast truncates any value above
				// 255.
				DataPacket toSend = new DataPacket(IPCCommand.GenerateReport_Error, 
					new byte[] { (byte)App.ExitCode });
				_interfaceClient.SendMessage(toSend);
			}
		}
    }
}
