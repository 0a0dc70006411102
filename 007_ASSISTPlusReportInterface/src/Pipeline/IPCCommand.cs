/*
 * Each value goes over the pipe as a single byte. Values 10 and 11 mark the start and end of a
 * frame, so numeric order does not follow the protocol steps.
 */
namespace ASSIST_Plus.ReportInterface.Pipeline
{
    public enum IPCCommand
    {
        None = 0,
        Error = 1,
        Message_StartToken = 10,
        Message_EndToken = 11,
        SendInfo = 100,
        SendInfo_Success = 101,
        SendInfo_Error = 102,
        SendConfig = 110,
        SendConfig_Success = 111,
        SendConfig_Error = 112,
        GenerateReport_Success = 113,
        GenerateReport_Error = 114,
        LocalizedResource_Request = 120,
        
        // Server responds to Client
        LocalizedResource_Return = 121,
        
        // 2. Startup - Ping
        Startup_Ping = 12,
        Startup_Reply = 13,
        
        // 3. Shutdown
        Shutdown = 14

    }
}
