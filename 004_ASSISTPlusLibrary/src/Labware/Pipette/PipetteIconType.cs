/*
 * Pipette icon kinds: Voyager, ViaflowSlim and ViaflowWide.
 */
namespace ASSIST_Plus.Library.Labware.Pipette
{
    public enum PipetteIconType
    {
        Voyager,
        ViaflowSlim,
        ViaflowWide,
    }
}
