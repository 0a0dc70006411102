using System.Collections.Generic;
using System.Drawing;
using ASSIST_Plus.Library.Steps;

namespace ASSIST_Plus.Library.DataObjects
{
    /// <summary>
    /// One protocol step as the report shows it, with the tables built for it.
    /// </summary>
    public class StepObject
    {
        public Step Step { get; set; }

        public List<PipettingSummery> PipettingList { get; set; }

        public List<ManualFillingStep> ManualFillingList { get; set; }

        public List<PipettingSettings> SettingsList { get; set; }

        /// <summary>
        /// Shortened description; empty when the whole description fits.
        /// </summary>
        public string Description { get; set; }

        public string HtmlDescription { get; set; }

        public bool HasDescriptionDots { get; set; }

        /// <summary>
        /// Position of the step in the protocol, starting at 1.
        /// </summary>
        public int Counter { get; set; }

        public bool HasDescription { get; set; }

        public string ImageSource { get; set; }

        public string Name { get; set; }

        public Image Image { get; set; }
    }
}
