/*
 * Shows, hides, closes and queries the touch keyboard through user32 calls and a COM toggle
 * interface. The COM Toggle only flips visibility, so Show and Hide first ask IsOpen and toggle
 * only when the current state differs. IsOpen tries GetIsOpen first, which looks for the core
 * keyboard window either at top level (reported closed) or inside an ApplicationFrameWindow
 * (reported open). If GetIsOpen finds neither, it falls back to GetIsOpenLegacy, which reads the
 * style bits of the IPTip_Main_Window window. Close sends a system close command to that same
 * window.
 */
using System;
using System.Runtime.InteropServices;

namespace ASSIST_Plus.Utils
{
    /// <summary>
    /// <para>Видимость экранной клавиатуры переключается через UIHostNoLaunch</para>
    /// <para>и вызов ITipINvocation.Toggle</para>
    /// </summary>
    public static partial class OnScreenKeyboard
    {
        public static void Show()
        {
            if (!IsOpen())
            {
                ToggleVisibility();
            }
        }

        public static void Hide()
        {
            if (IsOpen())
            {
                ToggleVisibility();
            }
        }

        /// <summary>
        /// Для закрытия можно отослать системное сообщение WM_SYSCOMMAND + SC_CLOSE,
        /// но уже спрятанную клавиатуру все равно приходится включать переключением активности
        /// </summary>
        /// <returns>клавиатура закрылась с этим вызовом</returns>
        public static bool Close()
        {
            var hWnd = Native.FindWindow("IPTip_Main_Window", "");
            // The result only tells whether the window was found before the close message was
            // sent, not whether it was visible.
            var isOpen = hWnd > 0;
            if (hWnd > 0)
            {
                Native.SendMessage(hWnd, Native.WM_SYSCOMMAND, Native.SC_CLOSE, 0);
            }
            return isOpen;
        }

        /// <summary>
        /// Определяет открыта ли сейчас экранная клавиатура
        /// Работает без внешнего процесса TabTip.exe ( "Touch Keyboard and Handwriting Panel Service")
        /// </summary>
        /// <returns></returns>
        public static bool IsOpen()
        {
            // GetIsOpen returns null when neither window layout exists, and only then does the
            // legacy style check run; a null never reaches the caller because it becomes false.
            bool? isOpen = GetIsOpen() ?? GetIsOpenLegacy();
            return isOpen.GetValueOrDefault();
        }

        private static void ToggleVisibility()
        {
            // The COM object is released right after Toggle, so no reference is kept between calls
            // and each toggle creates a fresh instance.
            var obj = new Native.UIHostNoLaunch() as Native.ITipINvocation;
            obj.Toggle(Native.GetDesktopWindow());
            Marshal.ReleaseComObject(obj);
        }

        private static bool? GetIsOpen()
        {
            var topWindow1 = Native.FindWindowEx(IntPtr.Zero, IntPtr.Zero, Native.WindowClass1709, Native.WindowCaption1709);
            var isTopLevelCoreWindow = topWindow1 != default;
            // A top-level core window with this caption is taken to mean the keyboard is hidden.
            if (isTopLevelCoreWindow)
            {
                return false;
            }

            var handle = IntPtr.Zero;
            // Passing the previous handle as the "after" argument continues the enumeration over
            // every top-level ApplicationFrameWindow; the loop ends when FindWindowEx returns
            // zero, and the first frame holding the keyboard core window yields true.
            while (true)
            {
                handle = Native.FindWindowEx(IntPtr.Zero, handle, Native.WindowParentClass1709, null);
                if (handle == IntPtr.Zero) break;
                var hChild = Native.FindWindowEx(handle, IntPtr.Zero, Native.WindowClass1709, Native.WindowCaption1709);
                if (hChild != IntPtr.Zero) return true;
            }

            return null;
        }

        private static bool GetIsOpenLegacy()
        {
            var topWindow = Native.FindWindowEx(IntPtr.Zero, IntPtr.Zero, Native.WindowClass, null);
            if (topWindow == default) // окно не найдено, возможно метод неактуален для текущей версии ОС 
                return false;

            var winStyle = GetWindowStyle(topWindow);

            // Both flags are tested by mask, so a window that is visible but disabled counts as
            // closed; for example style 0x18000000 has both bits and gives false.
            var isVisible = (winStyle & Native.WindowStyle.Visible) == Native.WindowStyle.Visible;
            var isDisabled = (winStyle & Native.WindowStyle.Disabled) == Native.WindowStyle.Disabled;

            return isVisible && !isDisabled;
        }

        private static Native.WindowStyle GetWindowStyle(IntPtr wnd)
        {
            // The int from GetWindowLong is reinterpreted as uint so that a set high bit maps onto
            // the unsigned enum instead of a negative value.
            uint gwlStyle = (uint)Native.GetWindowLong(wnd, Native.GWL_STYLE); //Int/UInt mismatch is OK here
            return (Native.WindowStyle)gwlStyle;
        }

        private static partial class Native
        {
            internal const int GWL_STYLE = -16;
            internal const int GWL_EXSTYLE = -20;
            internal const int WM_SYSCOMMAND = 0x112;
            internal const int SC_CLOSE = 0xF060;

            internal const string WindowClass = "IPTip_Main_Window";      //legacy
            internal const string WindowParentClass1709 = "ApplicationFrameWindow";  //1709
            internal const string WindowClass1709 = "Windows.UI.Core.CoreWindow";     //1709
            internal const string WindowCaption1709 = "Microsoft Text Input Application"; //1709

            [DllImport("user32.dll")]
            internal static extern int FindWindow(string lpClassName, string lpWindowName);

            [DllImport("user32.dll")]
            internal static extern IntPtr FindWindowEx(IntPtr parent, IntPtr after, string className, string title = null);

            [DllImport("user32.dll")]
            internal static extern int SendMessage(int hWnd, uint Msg, int wParam, int lParam);

            [DllImport("user32.dll")]
            internal static extern IntPtr GetDesktopWindow();

            [DllImport("user32.dll")]
            internal static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            /// <summary>
            /// The interface has a single Toggle method, bound to the COM interface by its Guid and
            /// obtained in ToggleVisibility by casting the created UIHostNoLaunch object.
            /// </summary>
            [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("37c994e7-432b-4834-a2f7-dce1f13b834b")]
            internal interface ITipINvocation
            {
                void Toggle(IntPtr hwnd);
            }

            /// <summary>
            /// Only the two bits read by GetIsOpenLegacy are named; the cast in GetWindowStyle
            /// keeps every other style bit as an unnamed value.
            /// </summary>
            internal enum WindowStyle : uint
            {
                Disabled = 0x8000000,
                Visible = 0x10000000,
            }
        }
    }
}
