/*
 * Enumerates the change states that can be tracked for an item.
 */
namespace ASSIST_Plus.Logic.Enums
{
    public enum ChangeStatus
    {
        Saved,
        New,
        Changed,
        Sync,
        ChangedSaved,
        Deleted
    }
}
