/*
 * Deck orientation; Landscape is the default value 0.
 */
namespace ASSIST_Plus.Library.Labware.Deck
{
    public enum Orientation
    {
        Landscape,
        Portrait
    }
}
