/*
 * Renders labware into PNG bytes for printing. It puts a print-oriented control into one hidden,
 * reused WPF window far off-screen, waits until the dispatcher reaches ApplicationIdle, then draws
 * the control into a RenderTargetBitmap. The window, the cached deck print controls and the result
 * buffer are static fields, so every CreateImage call shares them. ClearCache releases them, and
 * the next call builds them anew. All UI work runs on the application's dispatcher, and failures
 * are logged and reported through Globals.ShowError instead of being thrown to the caller.
 */
using ASSIST_Plus.Controls;
using ASSIST_Plus.Interface;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.ReportInterface.IPC;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.EventArgs;
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ASSIST_Plus.Extensions
{
    public static class PrintImageExtensioncs
    {
        /// <summary>
        /// Pixel density that WPF treats as 1:1 with device-independent units. It is used as the
        /// bitmap DPI for pipettes and tips, and is multiplied by the display scale factor for
        /// decks.
        /// </summary>
        public const int BASE_DPI = 96;
        public const double CM_TO_INCH_FACTOR = 2.54;
        private static SourceTargetSelectionControl _sourceTargetControl;
        private static ManualVolumePrintControl _manualVolumeControl;
        /// <summary>
        /// Off-screen host window reused by CreateImage. It is hidden after each render and closed
        /// only by ClearCache.
        /// </summary>
        private static Window _window;
        /// <summary>
        /// When true, the render window is left at its default position and stays activatable and
        /// visible in the taskbar, so the render can be watched.
        /// </summary>
        public static bool DEBUG_MODE = false;
        /// <summary>
        /// Result buffer shared by all calls. It is written inside the dispatcher lambda and read
        /// after the await.
        /// </summary>
        private static byte[] byteArray;

        /// <summary>
        /// Returns null only for a null item. Otherwise it returns the bytes left in byteArray
        /// after the dispatcher work has finished.
        /// </summary>
        public static async Task<byte[]> CreateImage(LabwareBase item, ASSIST_Plus.Library.Steps.Step step, double width, double height)
        {
            if (item != null)
            {
                // Because the lambda is async, Dispatcher.Invoke returns its Task. Awaiting that
                // Task keeps the method from returning before rendering and encoding are done.
                await System.Windows.Application.Current.Dispatcher.Invoke(async () =>
                {
                    RenderTargetBitmap bitmap = null;
                    PngBitmapEncoder image = new PngBitmapEncoder();
                    if (_window == null)
                    {
                        _window = new Window();
                    }
                    Window window = _window;
                    try
                    {
                        FrameworkElement userControl = null;
                        double scaleFactor = DPIUtility.GetScaleFactor(Application.Current.MainWindow);
                        Tuple<int, int> screenResolution = DPIUtility.GetResolution(Application.Current.MainWindow);
                        // Example: a width of 10 gives 10 × 2.54 × 96 = 2438.4, which is truncated
                        // to 2438 pixels. That size is then clamped against the main window's
                        // reported screen resolution.
                        int pixelWidth = (int)(width * CM_TO_INCH_FACTOR * BASE_DPI);
                        int pixelHeight = (int)(height * CM_TO_INCH_FACTOR * BASE_DPI);
                        (pixelWidth, pixelHeight) = DPIUtility.ClampToResolution(pixelWidth, pixelHeight, screenResolution);
                        if (PipeClient.DEBUG_MODE == ReportDebugMode.Advanced || PipeClient.DEBUG_MODE == ReportDebugMode.Advanced_Set)
                            Logger.Write(PipeClient.DEBUG_LOGLEVEL, LogMessage.DEBUG_Complete, nameof(CreateImage), $"{nameof(CreateImage)}.cs", 103, $"ScaleFactor: {scaleFactor} Operating System: {DPIUtility.GetOSVersion()} Screen resolution: {screenResolution.Item1},{screenResolution.Item2}");
                        // Each type of item picks its own bitmap DPI and print control. An item of
                        // any other type leaves bitmap null, so reading its width below throws and
                        // the first catch logs the failure and reports it.
                        switch (item)
                        {
                            case Pipette pipette:
                                bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, BASE_DPI, BASE_DPI, PixelFormats.Default);
                                userControl = new PipetteControl() { Pipette = pipette };
                                break;

                            // A deck rendered for a step reuses one cached print control per kind
                            // of step rather than building a new one each time.
                            case Deck deck when step != null:
                                if (step.Type == StepTypes.ManualFilling || step.Type == StepTypes.ManualFilling_First)
                                {
                                    // Deck bitmaps use the display-scaled DPI. For example, a
                                    // scale factor of 1.25 gives (int)(96 × 1.25) = 120 DPI.
                                    bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, (int)(BASE_DPI * scaleFactor), (int)(BASE_DPI * scaleFactor), PixelFormats.Default);
                                    if (_manualVolumeControl == null)
                                    {
                                        _manualVolumeControl = new ManualVolumePrintControl()
                                        {
                                            CurrentDeck = deck,
                                            Step = step,
                                        };
                                    }
                                    else
                                    {
                                        // On reuse only Step is replaced, and CurrentDeck keeps
                                        // the deck it was created with. Calling Loaded() by hand
                                        // lets the control refresh for the new step.
                                        _manualVolumeControl.Step = step;
                                        ((IExtendedLifecycle)_manualVolumeControl).Loaded();
                                    }
                                    userControl = _manualVolumeControl;
                                }
                                else
                                {
                                    bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, (int)(BASE_DPI * scaleFactor), (int)(BASE_DPI * scaleFactor), PixelFormats.Default);
                                    if (_sourceTargetControl == null)
                                    {
                                        _sourceTargetControl = new SourceTargetSelectionPrintControl()
                                        {
                                            CurrentDeck = deck,
                                            Step = step,
                                        };
                                    }
                                    else
                                    {
                                        _sourceTargetControl.Step = step;
                                        ((IExtendedLifecycle)_sourceTargetControl).Loaded();
                                    }
                                    userControl = _sourceTargetControl;                                    
                                }
                                break;

                            // A deck with no step gets a fresh DeckControl at a fixed width of
                            // 1112 inside a Viewbox, which scales it to the window size.
                            case Deck deck:
                                bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, (int)(BASE_DPI * scaleFactor), (int)(BASE_DPI * scaleFactor), PixelFormats.Default);

                                userControl = new Viewbox()
                                {
                                    Child = new DeckControl()
                                    {
                                        Deck = deck,
                                        ShowEmptySections = false,
                                        GroupAreaVisibility = Visibility.Visible,
                                        DeckControlType = DeckControlType.Print,
                                        WellSelectionMode = ASSIST_Plus.Controls.SelectionMode.None,
                                        Width = 1112,
                                        HorizontalAlignment = HorizontalAlignment.Left,
                                        VerticalAlignment = VerticalAlignment.Top
                                    },
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    VerticalAlignment = VerticalAlignment.Top
                                };

                                break;

                            case Tip tip:
                                bitmap = new RenderTargetBitmap(pixelWidth, pixelHeight, BASE_DPI, BASE_DPI, PixelFormats.Default);
                                userControl = new TipControl()
                                {
                                    Tip = tip
                                };
                                break;
                        }
                        // The window is sized to the bitmap's pixel dimensions so that the control
                        // lays out at the size that will be rendered.
                        width = bitmap.PixelWidth;
                        height = bitmap.PixelHeight;
                        window.Width = width;
                        window.Height = height;
                        if (PipeClient.DEBUG_MODE == ReportDebugMode.Advanced || PipeClient.DEBUG_MODE == ReportDebugMode.Advanced_Set)
                            window.DPICheck().Log(PipeClient.DEBUG_LOGLEVEL, $"Control-Size {width},{height} Bitmap-Size {bitmap.Width},{bitmap.Height} Windows-Size {window.Width},{window.Height}", nameof(CreateImage));
                        window.WindowStyle = WindowStyle.None;
                        // Off-screen placement at -20000 together with no activation and no
                        // taskbar entry keeps the real Show() below from being seen or stealing
                        // focus.
                        if (!DEBUG_MODE)
                        {
                            window.ShowInTaskbar = false;
                            window.Focusable = false;
                            window.ShowActivated = false;
                            window.Left = -20000;
                            window.Top = -20000;
                        }
                        window.Content = userControl;

                        // The window has to be shown so the control is loaded and laid out;
                        // rendering one that was never shown would produce an empty bitmap.
                        window.Show();
                        if (PipeClient.DEBUG_MODE == ReportDebugMode.Advanced || PipeClient.DEBUG_MODE == ReportDebugMode.Advanced_Set)
                            window.DPICheck().Log(PipeClient.DEBUG_LOGLEVEL, $"DPICheck for {item.GetType()}", nameof(CreateImage));

                        bool loadComplete = false;

                        // This callback runs only once the dispatcher has drained its work above
                        // ApplicationIdle priority, meaning layout and loading of the new content
                        // are done.
                        Application.Current.Dispatcher.InvokeAsync(new Action(() =>
                        {
                            loadComplete = true;
                        }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);

                        // Polling runs on a pool thread while the await gives the dispatcher back,
                        // because a busy loop on the UI thread would keep the idle callback from
                        // ever running.
                        await Task.Run(() =>
                        {
                            int waitCounter = 0;
                            while (!loadComplete)
                            {
                                waitCounter++;
                                Task.Delay(10).Wait();
                                // Gives up after more than 500 waits of 10 ms, about 5 seconds,
                                // logs a warning and renders anyway with whatever layout exists.
                                if (waitCounter > 500)
                                {
                                    Logger.Write(LogLevel.Warning, LogMessage.RENDERCONTROL_RenderingToLong, nameof(CreateImage), $"{ nameof(CreateImage)}.cs", 235, new string[] { $"{item?.GetType()?.Name ?? string.Empty }_{ step?.Type.ToString() ?? string.Empty}_{step?.Description}" });
                                    return;
                                }
                            }
                            // Logs the wait as waitCounter × 10 ms. For example, 37 polls are
                            // logged as "370 ms".
                            Logger.Write(LogLevel.Trace, LogMessage.RENDERCONTROL_RenderingDebugInfo, nameof(CreateImage), $"{ nameof(CreateImage)}.cs", 241, new string[] { $"{item?.GetType()?.Name ?? string.Empty }_{ step?.Type.ToString() ?? string.Empty}_{step?.Description}", $"{waitCounter * 10} ms" });
                        });
                        if (item is Deck && step != null)
                        {
                            // For step-based decks only the inner DeckControl named "PrintDeck" is
                            // rendered, when it exists, instead of the whole print control.
                            DeckControl deckControl = userControl.FindChild<DeckControl>("PrintDeck");
                            if (deckControl != null)
                            {
                                userControl = deckControl;
                            }
                        }
                        if (bitmap != null)
                        {
                            if (PipeClient.DEBUG_MODE == ReportDebugMode.Advanced || PipeClient.DEBUG_MODE == ReportDebugMode.Advanced_Set)
                                window.DPICheck().Log(PipeClient.DEBUG_LOGLEVEL, $"PreRender DPICheck", nameof(CreateImage));
                            // Draws the control's current visual into the bitmap, and the bitmap
                            // becomes the single frame of the PNG.
                            bitmap.Render(userControl);
                            image.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
                        }
                        Logger.Write(LogLevel.Trace, LogMessage.RENDERCONTROL_RenderingSucceeded, nameof(CreateImage), $"{nameof(CreateImage)}.cs", 280, $"{item}");
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, LogMessage.RENDERCONTROL_RenderingFailed, $"{item}");
                        Globals.Instance.ShowError(null, new ErrorKeyEventArgs("RenderControl_RenderingFailed", true));
                    }
                    try
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            image.Save(memoryStream);
                            // Decodes the PNG into a System.Drawing.Bitmap and lets ImageConverter
                            // turn it back into a byte array.
                            Bitmap drawingBitmap = new Bitmap(memoryStream);
                            ImageConverter converter = new ImageConverter();
                            byteArray = (byte[])converter.ConvertTo(drawingBitmap, typeof(byte[]));
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, LogMessage.RENDERCONTROL_RenderingFailed, $"{item}");
                        Globals.Instance.ShowError(null, new ErrorKeyEventArgs("RenderControl_RenderingFailed", true));
                    }
                    finally
                    {
                        // Hides the window rather than closing it, so the next call can reuse it
                        // until ClearCache runs.
                        window?.Hide();
                    }
                });
                return byteArray;
            }
            return null;
        }
        /// <summary>
        /// Runs on the dispatcher because it touches the WPF window and controls created there.
        /// </summary>
        public static void ClearCache()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (_window != null)
                {
                    // Disposes the content item of each section shown by the "PrintDeck" control
                    // before the window is closed.
                    DeckControl printDeck = _window.FindChild<DeckControl>("PrintDeck");
                    if (printDeck != null)
                    {
                        foreach (var deckSection in printDeck.Deck.Sections)
                        {
                            DeckSectionControl sectionControl = printDeck.GetSectionControl(deckSection);
                            if (sectionControl != null && sectionControl.ContentItem != null)
                            {
                                sectionControl.ContentItem.Dispose();
                            }
                        }
                    }
                    if (PipeClient.DEBUG_MODE == ReportDebugMode.Advanced || PipeClient.DEBUG_MODE == ReportDebugMode.Advanced_Set)
                        _window.DPICheck().Log(PipeClient.DEBUG_LOGLEVEL, $"Pre-WindowClose DPICheck", nameof(ClearCache));
                    _window.Close();
                    // Clearing the field makes the next CreateImage create a new window.
                    _window = null;
                }
                // The source/target control is disposed, while the manual-volume control is only
                // dropped. Either way the next step-based deck render builds a new one.
                if (_sourceTargetControl != null)
                {
                    _sourceTargetControl.Dispose();
                    _sourceTargetControl = null;
                }
                _manualVolumeControl = null;
            }));
        }
    }
}
