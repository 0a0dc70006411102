/*
 * Raises an ILabwareComponent's ConfigVersion to 1 with the same loop-and-switch pattern as the
 * config migration, where the one step, MigrateToV1, sets the version and succeeds. Any exception
 * is logged and turned into VersionMigrationFailed, and an item already at version 1 or above
 * returns Success unchanged.
 */
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility.Enums;

namespace ASSIST_Plus.Library.ConfigMigration
{
    public static class LabwareMigration
    {
        /// <summary>
        /// Upgrades a labware item step by step up to ConfigVersion 1; any exception is logged and
        /// reported as VersionMigrationFailed.
        /// </summary>
        public static LoadConfigResult Migrate(this ILabwareComponent item)
        {
            try
            {
                while (item.ConfigVersion < 1)
                {
                    switch (item.ConfigVersion)
                    {
                        case 0:
                            if (item.MigrateToV1() == LoadConfigResult.Success)
                                continue;
                            return LoadConfigResult.VersionMigrationFailed;
                        default:
                            { return LoadConfigResult.VersionMigrationFailed; }
                    }
                }
                return LoadConfigResult.Success;
            }
            catch (System.Exception e)
            {
                Logger.Exception(e, LogMessage.CONFIG_MigrationFailed);
                return LoadConfigResult.VersionMigrationFailed;
            }
        }

        /// <summary>
        /// Each step must raise ConfigVersion, or the while loop in Migrate would repeat forever.
        /// </summary>
        private static LoadConfigResult MigrateToV1(this ILabwareComponent item)
        {
            item.ConfigVersion = 1;
            return LoadConfigResult.Success;
        }
    }
}
