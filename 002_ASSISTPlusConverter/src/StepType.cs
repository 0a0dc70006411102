namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// The step codes of the step table of a program file, as the device reads them. Codes 0 to 4
    /// carry a transfer data block, <see cref="MARKER"/> carries no data.
    /// </summary>
    public enum StepType
    {
        NORMAL = 0,
        NESTED2 = 1,
        NESTED3 = 2,
        REVERSE = 3,
        MIX_ONLY = 4,
        MARKER = 5,
        DELAY = 6,
        MESSAGE = 7,
    }
}
