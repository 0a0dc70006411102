/*
 * Handler signature for an answer preview, taking sender and event args.
 */
namespace ASSIST_Plus.Data.Communication.Events
{
    public delegate void OnAnswerReceivedPreview(object sender, OnAnswerReceivedPreviewEventArgs args);
}
