/*
 * Report debug levels, from Off through UIOnly and Full to the Advanced modes.
 */
namespace ASSIST_Plus.Library.Enums
{
    public enum ReportDebugMode
    {
        Off,
        UIOnly,
        Full,
        Advanced,
        Advanced_Set
    }
}
