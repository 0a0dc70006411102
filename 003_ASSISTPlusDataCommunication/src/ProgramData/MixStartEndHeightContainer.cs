/*
 * Pairs a start and an end height as 16-bit signed values.
 */
namespace ASSIST_Plus.Data.Communication.ProgramData
{
    public class MixStartEndHeightContainer
    {
        public short StartHeight { get; set; }
        public short EndHeight { get; set; }
    }
}
