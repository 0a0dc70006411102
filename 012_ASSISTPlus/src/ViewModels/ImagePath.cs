/*
 * Plain holder for a single image path string.
 */
namespace ASSIST_Plus.ViewModels
{
    public class ImagePath
    {
        public string Path { get; set; }

    }
}
