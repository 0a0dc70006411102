/*
 * Tells which library an item belongs to: Ixveren or User.
 */
namespace ASSIST_Plus.Library.Enums
{
    public enum LibType
    {
        Ixveren,
        User
    }
}
