using System.Xml.Serialization;

namespace ASSIST_Plus.Library.DefaultProvider
{
    /// <summary>
    /// Volume range and default volumes of one pipette size; all volumes in 0.01 µl.
    /// </summary>
    [XmlType("Pipette")]
    public class PipetteDefaults
    {
        /// <summary> The pipette volume this entry belongs to (PipetteDefaultVolume). </summary>
        [XmlAttribute]
        public int Volume { get; set; }

        public int Min { get; set; }
        public int Max { get; set; }
        public int Step { get; set; }
        public int Default { get; set; }
        public int FirstDispense { get; set; }
        public int LastDispense { get; set; }
        public int SourceMixVolume { get; set; }
        public int TargetMixVolume { get; set; }
    }
}
