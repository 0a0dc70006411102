/*
 * Lists the kinds of deck control, such as Material, Simulation and Print.
 */
namespace ASSIST_Plus.Library.Enums
{
    public enum DeckControlType
    {
        Material,
        Methods,
        Simulation,
        Library,
        Print,
        SampleRecent,
    }
}
