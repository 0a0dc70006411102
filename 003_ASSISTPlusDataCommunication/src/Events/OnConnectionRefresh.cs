/*
 * Handler signature for a connection refresh, passing only the sender.
 */
namespace ASSIST_Plus.Data.Communication.Events
{
    public delegate void OnConnectionRefresh(object sender);
}
