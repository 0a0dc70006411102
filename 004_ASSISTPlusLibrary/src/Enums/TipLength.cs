/*
 * Tip length options; Standard is the default value 0.
 */
namespace ASSIST_Plus.Library.Enums
{
    public enum TipLength
    {
        Standard,
        Long,
        Short
    }
}
