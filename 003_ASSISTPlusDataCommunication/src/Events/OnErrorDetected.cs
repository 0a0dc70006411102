/*
 * Handler signature for a detected error, taking sender and event args.
 */
namespace ASSIST_Plus.Data.Communication.Events
{
    public delegate void OnErrorDetected(object sender, OnErrorDetectedEventArgs args);
}
