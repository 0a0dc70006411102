using System.Drawing;

namespace ASSIST_Plus.Library.DataObjects
{
    /// <summary>
    /// One volume of a manual filling step with the colour its wells are drawn in.
    /// </summary>
    public class ManualFillingStep
    {
        public int ColorIndex { get; set; }

        public string Volume { get; set; }

        /// <summary>
        /// Set by the report process from <see cref="ColorIndex"/>.
        /// </summary>
        public Color Color { get; set; }
    }
}
