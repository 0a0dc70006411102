/*
 * Outcomes a configuration load can report, including version and migration cases.
 */
namespace ASSIST_Plus.Utility.Enums
{
    public enum LoadConfigResult
    {
        Success,
        Failed,
        VersionIncompatible,
        VersionNeedsToBeMigrated,
        VersionMigrationFailed
    }
}
