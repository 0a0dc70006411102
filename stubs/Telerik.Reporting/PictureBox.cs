// Stand-in for the Telerik.Reporting package: an item showing a picture.
namespace Telerik.Reporting
{
    using Telerik.Reporting.Drawing;

    /// <summary>
    /// Shows a picture: its value (or the expression's result) is PNG/JPEG bytes, a
    /// <see cref="System.Drawing.Image"/> or a file path.
    /// </summary>
    public class PictureBox : ReportItem
    {
        public object Value { get; set; }

        public string MimeType { get; set; }

        public ImageSizeMode Sizing { get; set; } = ImageSizeMode.ScaleProportional;
    }
}
