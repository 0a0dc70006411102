/*
 * Common contract for labware items; ConfigVersion is the field LabwareMigration raises to 1, and
 * Clone<I> is limited to classes implementing this interface.
 */
namespace ASSIST_Plus.Library.Labware
{
    public interface ILabwareComponent
    {
        uint ConfigVersion { get; set; }
        string UniqueName { get; }
        string Name { get; set; }
        string Description { get; set; }
        bool IsFavorite { get; set; }
        bool IsIxveren { get; set; }
        string NameOriginally { get; }

        I Clone<I>() where I : class, ILabwareComponent;
    }
}
