using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility.Enums;

namespace ASSIST_Plus.Library.ConfigMigration
{
    public static class LabwareMigration
    {
        /// <summary>
        /// Upgrades a labware item step by step up to ConfigVersion 1; any exception is logged and
        /// reported as CFG_MigrationFAILED.
        /// </summary>
        public static LoadConfigResult Migrate(this ILabwareComponent item)
        {
            try
            {
                // Each case has to raise ConfigVersion, or the loop will not end.
                while (item.ConfigVersion < 1)
                {
                    switch (item.ConfigVersion)
                    {
                        case 0:
                            if (item.MigrateToV1() == LoadConfigResult.CFG_SUCCESS)
                                continue;
                            return LoadConfigResult.CFG_MigrationFAILED;
                        default:
                            { return LoadConfigResult.CFG_MigrationFAILED; }
                    }
                }
                return LoadConfigResult.CFG_SUCCESS;
            }
            catch (System.Exception e)
            {
                Logger.Exception(e, LogMessage.Config_Migrate_Exception);
                return LoadConfigResult.CFG_MigrationFAILED;
            }
        }

        private static LoadConfigResult MigrateToV1(this ILabwareComponent item)
        {
            item.ConfigVersion = 1;
            return LoadConfigResult.CFG_SUCCESS;
        }
    }
}
