namespace ASSIST_Plus.Library.DataObjects
{
    /// <summary>
    /// One row of the report's hardware table (pipette, tip or deck).
    /// </summary>
    public class Pipetting
    {
        public string Type { get; set; }

        public string Name { get; set; }

        public string Manufacturer { get; set; }

        public string PartNumber { get; set; }
    }
}
