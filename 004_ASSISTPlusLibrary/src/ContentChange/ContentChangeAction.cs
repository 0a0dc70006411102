/*
 * Kinds of content change: pipette volume, content volume, heights or offset.
 */
namespace ASSIST_Plus.Library.ContentChange
{
    public enum ContentChangeAction
    {
        PipetteVolumeChanged,
        ContentVolume,
        Heights,
        Offset,
    }
}
