/*
 * Lets a drawing object be switched into or out of edit mode; the flag is write-only.
 */
namespace ASSIST_Plus.Library.Labware.BaseObjects
{
    public interface IEditableDrawingObject
    {
        bool EditMode { set; }
    }
}
