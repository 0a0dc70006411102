/*
 * Exit codes of a report run. IsError treats 100 and above as failure, so Error_Generating (101)
 * and Critical (255) count as errors, while Canceled (2) does not.
 */
namespace ASSIST_Plus.ReportInterface
{
    public static class ReportExitCodeEvaluator
    {
        public static bool IsError(ReportExitCode code)
        {
            return (int) code >= 100;
        }
    }

    public enum ReportExitCode
    {
        Unknown = 0,
        Success = 1,
        Canceled = 2,
        Error_Unknown = 100,
        Error_Generating = 101,
        Error_OpenFailed = 102,
        Error_IsOpen = 103,
        Critical = 255,
    }
}
