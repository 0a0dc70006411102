/*
 * Handler signature for an error preview, taking sender and event args.
 */
namespace ASSIST_Plus.Data.Communication.Events
{
    public delegate void OnErrorDetectedPreview(object sender, OnErrorDetectedPreviewEventArgs args);
}
