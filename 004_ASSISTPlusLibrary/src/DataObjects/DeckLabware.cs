namespace ASSIST_Plus.Library.DataObjects
{
    /// <summary>
    /// One row of the report's deck table: a deck section and the labware placed on it.
    /// </summary>
    public class DeckLabware
    {
        public string Position { get; set; }

        public string Type { get; set; }

        public string Name { get; set; }

        public string Manufacturer { get; set; }

        public string PartNumber { get; set; }

        public string Description { get; set; }
    }
}
