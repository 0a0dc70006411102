/*
 * Handler signature for an answer event, taking sender and event args.
 */
namespace ASSIST_Plus.Data.Communication.Events
{
    public delegate void OnAnswerReceived(object sender, OnAnswerReceivedEventArgs args);
}
