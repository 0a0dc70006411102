/*
 * Names the three backstage areas and, for each area, the items it offers; each item enum
 * corresponds by name to one BackstageType member.
 */
namespace ASSIST_Plus.Utility.Enums
{
    public enum BackstageType
    {
        File,
        Library,
        Settings
    }

    /// <summary>
    /// Members take the values 0 upward in declared order, so reordering them changes their
    /// numbers.
    /// </summary>
    public enum FileBackstageItemIndex
    {
        File_Information,
        File_New,
        File_Open,
        File_Save,
        File_SaveAs,
        File_Close,
        About
    }

    public enum LibraryBackstageItemIndex
    {
        Lib_Import,
        Lib_Plate,
        Lib_Deck,
        Lib_Reservoir,
        Lib_Pipette,
        Lib_Tip,
        Lib_Tube
    }

    public enum SettingsBackstageItemIndex
    {
        Settings
    }
}
