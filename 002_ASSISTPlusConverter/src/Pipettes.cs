namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// The pipette models a program file can be written for. The value is the pipette byte of the
    /// file header and the model number the device reports; the <see cref="PipetteAttribute"/>
    /// (volume in 0.01 µl, channels, Voyager) links it to a pipette of the library. The numbers
    /// run through the Vector pipettes (8, 12, 16 channels) and then the Voyager pipettes (4, 6,
    /// 8, 12 channels), each by rising volume.
    /// </summary>
    public enum Pipettes
    {
        [Pipette(1250, 8, false)]
        Vector_8CH_12_5ul = 1,

        [Pipette(5000, 8, false)]
        Vector_8CH_50ul = 2,

        [Pipette(12500, 8, false)]
        Vector_8CH_125ul = 3,

        [Pipette(30000, 8, false)]
        Vector_8CH_300ul = 4,

        [Pipette(125000, 8, false)]
        Vector_8CH_1250ul = 5,

        [Pipette(1250, 12, false)]
        Vector_12CH_12_5ul = 6,

        [Pipette(5000, 12, false)]
        Vector_12CH_50ul = 7,

        [Pipette(12500, 12, false)]
        Vector_12CH_125ul = 8,

        [Pipette(30000, 12, false)]
        Vector_12CH_300ul = 9,

        [Pipette(125000, 12, false)]
        Vector_12CH_1250ul = 10,

        [Pipette(1250, 16, false)]
        Vector_16CH_12_5ul = 11,

        [Pipette(5000, 16, false)]
        Vector_16CH_50ul = 12,

        [Pipette(12500, 16, false)]
        Vector_16CH_125ul = 13,

        [Pipette(30000, 16, false)]
        Vector_16CH_300ul = 14,

        [Pipette(125000, 16, false)]
        Vector_16CH_1250ul = 15,

        [Pipette(1250, 4, true)]
        Voyager_4CH_12_5ul = 16,

        [Pipette(5000, 4, true)]
        Voyager_4CH_50ul = 17,

        [Pipette(12500, 4, true)]
        Voyager_4CH_125ul = 18,

        [Pipette(30000, 4, true)]
        Voyager_4CH_300ul = 19,

        [Pipette(125000, 4, true)]
        Voyager_4CH_1250ul = 20,

        [Pipette(1250, 6, true)]
        Voyager_6CH_12_5ul = 21,

        [Pipette(5000, 6, true)]
        Voyager_6CH_50ul = 22,

        [Pipette(12500, 6, true)]
        Voyager_6CH_125ul = 23,

        [Pipette(30000, 6, true)]
        Voyager_6CH_300ul = 24,

        [Pipette(125000, 6, true)]
        Voyager_6CH_1250ul = 25,

        [Pipette(1250, 8, true)]
        Voyager_8CH_12_5ul = 26,

        [Pipette(5000, 8, true)]
        Voyager_8CH_50ul = 27,

        [Pipette(12500, 8, true)]
        Voyager_8CH_125ul = 28,

        [Pipette(30000, 8, true)]
        Voyager_8CH_300ul = 29,

        [Pipette(125000, 8, true)]
        Voyager_8CH_1250ul = 30,

        [Pipette(1250, 12, true)]
        Voyager_12CH_12_5ul = 31,

        [Pipette(5000, 12, true)]
        Voyager_12CH_50ul = 32,

        [Pipette(12500, 12, true)]
        Voyager_12CH_125ul = 33,

        [Pipette(30000, 12, true)]
        Voyager_12CH_300ul = 34,

        [Pipette(125000, 12, true)]
        Voyager_12CH_1250ul = 35,
    }
}
