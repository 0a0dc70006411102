/*
 * Holds a well position as integer X and Y coordinates.
 */
namespace ASSIST_Plus.Data.Communication.ProgramData
{
    public class SourceTargetWellPosContainer
    {
        public int WellPosX { get; set; }

        public int WellPosY { get; set; }

    }
}
