/*
 * Shared states are 0 to 2, server states 10 to 15 and client states 20 to 23, so the number alone
 * shows which side a value belongs to.
 */
namespace ASSIST_Plus.ReportInterface.IPC
{
    public enum IPCStatus
    {
        // None
        None = 0,
        Startup = 1,
        ShuttingDown = 2,
        
        // Client
        Client_AwaitingInfo = 20,
        Client_AwaitingReport = 21,
        Client_GeneratingReport = 22,
        Client_AwaitingShutdown = 23,

        // Server
        Server_PingingClient = 10,
        Server_ReadyToSendInfo = 11,
        Server_ReadyToSendReport = 12,
        Server_SendingReport = 13,
        Server_Waiting = 14,
        Server_AwaitingShutdown = 15,
    }
}
