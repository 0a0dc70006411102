using System.Runtime.InteropServices;

namespace ASSIST_Plus.Utils
{
    public static partial class OnScreenKeyboard
    {
        private static partial class Native
        {
            /// <summary>
            /// COM-Klasse der Bildschirmtastatur (TabTip), die ohne Start eines Prozesses <see cref="ITipINvocation"/> liefert
            /// </summary>
            [ComImport, Guid("4ce576fa-83dc-4F88-951c-9d0782b4e376")]
            internal class UIHostNoLaunch
            {
            }
        }
    }
}
