/*
 * Holds one deck section's position, its user offsets on the X, Y and Z axes, and a single-char
 * section identifier.
 */
namespace ASSIST_Plus.Data.Communication.ProgramData
{
    public class DeckSectionContainer
    {
        public int Position_X { get; set; }

        public int Position_Y { get; set; }

        public int UserOffset_X { get; set; }

        public int UserOffset_Y { get; set; }

        public int UserOffset_Z { get; set; }

        public char Section { get; set; }

    }
}
