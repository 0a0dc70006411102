/*
 * Brings a loaded AssistConfig up to the current schema in two stages. Migrate raises
 * ConfigVersion to 1 and then hands over to MigrateData, which walks DataVersion from 0 through 1
 * to 2. Each stage loops over a switch on the current version, so every per-version step must
 * raise that version or its loop would never end. Failures come back as VersionMigrationFailed,
 * with exceptions logged instead of thrown, and both public methods reset the change tracker only
 * on success.
 */
using System.Linq;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.Enums;

namespace ASSIST_Plus.Library.ConfigMigration
{
    public static class AssistConfigMigration
    {
        /// <summary>
        /// Upgrades the config version first, then the data version; returns VersionMigrationFailed on
        /// any failed step or exception rather than throwing.
        /// </summary>
        public static LoadConfigResult Migrate(this AssistConfig config)
        {
            try
            {
                // A version of 1 or higher skips the loop; any value below 1 other than 0 reaches
                // the default branch and fails.
                while (config.ConfigVersion < 1)
                {
                    switch (config.ConfigVersion)
                    {
                        case 0:
                            if (config.MigrateToV1() == LoadConfigResult.Success)
                                continue;
                            return LoadConfigResult.VersionMigrationFailed;
                        default:
                            { return LoadConfigResult.VersionMigrationFailed; }
                    }
                }

                // Runs even when ConfigVersion was already current, so a config at ConfigVersion 1
                // still gets its data upgraded.
                if (config.MigrateData() != LoadConfigResult.Success)
                    return LoadConfigResult.VersionMigrationFailed;

                config.ResetChangeTracker();
                return LoadConfigResult.Success;
            }
            catch (System.Exception e)
            {
                Logger.Exception(e, LogMessage.CONFIG_MigrationFailed);
                return LoadConfigResult.VersionMigrationFailed;
            }
        }

        private static LoadConfigResult MigrateToV1(this AssistConfig config)
        {
            config.ConfigVersion = 1;
            return LoadConfigResult.Success;
        }

        public static LoadConfigResult MigrateData(this AssistConfig config)
        {
            try
            {
                // The break only leaves the switch, so the loop re-reads DataVersion; a config at
                // 0 runs MigrateDataToV1, then MigrateDataToV2, then exits at 2, while one at 2 or
                // more goes straight to success.
                while (config.DataVersion < 2)
                {
                    switch (config.DataVersion)
                    {
                        case 0:
                            if (config.MigrateDataToV1() != LoadConfigResult.Success)
                                return LoadConfigResult.VersionMigrationFailed;
                            break;
                        case 1:
                            if (config.MigrateDataToV2() != LoadConfigResult.Success)
                                return LoadConfigResult.VersionMigrationFailed;
                            break;
                        default:
                            return LoadConfigResult.VersionMigrationFailed;
                    }
                }

                config.ResetChangeTracker();
                return LoadConfigResult.Success;
            }
            catch (System.Exception e)
            {
                Logger.Exception(e, LogMessage.CONFIG_DataMigrationFailed);
                return LoadConfigResult.VersionMigrationFailed;
            }
        }

        private static LoadConfigResult MigrateDataToV1(this AssistConfig config)
        {
            config.DataVersion = 1;
            return LoadConfigResult.Success;
        }

        /// <summary>
        /// Rebuilds each step's DispenseVolume list so it holds one entry per selected well, in
        /// selection order. DataVersion becomes 2 only if no step throws, and steps already
        /// rewritten stay changed when a later one throws.
        /// </summary>
        private static LoadConfigResult MigrateDataToV2(this AssistConfig config)
        {
            try
            {
                foreach (var step in config.Steps)
                {
                    // A missing Pipetting group and a missing value both yield an empty list,
                    // which leaves the step untouched.
                    var volumes = step.GetValueGroup(Steps.Enums.StepAttributeGroupTypes.Pipetting)?.GetValue<System.Collections.Generic.List<Utility.BuisnessObjects.Complex.VolumeElement>>(Steps.Enums.StepAttributeValueTypes.DispenseVolume) ?? new System.Collections.Generic.List<Utility.BuisnessObjects.Complex.VolumeElement>();
                    var selection = default(Utility.BuisnessObjects.Complex.SelectionElement);
                    // Dispense, Dilute and RepeatDispense take their wells from the Target group
                    // and MultiAspirate from Source; any other step type keeps selection null and
                    // is skipped.
                    if (step.Type == Steps.Enums.StepTypes.RepeatDispense || step.Type == Steps.Enums.StepTypes.Dilute || step.Type == Steps.Enums.StepTypes.Dispense)
                        selection = step.GetValueGroup(Steps.Enums.StepAttributeGroupTypes.Target)?.GetValue<Utility.BuisnessObjects.Complex.SelectionElement>(Steps.Enums.StepAttributeValueTypes.Selection);
                    else if (step.Type == Steps.Enums.StepTypes.MultiAspirate)
                        selection = step.GetValueGroup(Steps.Enums.StepAttributeGroupTypes.Source)?.GetValue<Utility.BuisnessObjects.Complex.SelectionElement>(Steps.Enums.StepAttributeValueTypes.Selection);

                    if (!volumes.IsNullOrEmpty() && selection != null && !selection.Wells.IsNullOrEmpty())
                    {
                        // For wells A1 and B1 with stored volumes for B1 and C1, the result is A1
                        // at the pipette default and B1 at its stored volume; C1 is dropped, and
                        // for a well listed twice only the first entry counts.
                        var result = selection.Wells.Select(w =>
                        {
                            var volume = volumes.FirstOrDefault(v => v.Well.Equals(w)) ??
                                new Utility.BuisnessObjects.Complex.VolumeElement(w, config.Pipette.PipetteDefaults.Default);
                            return volume;
                        }).ToList();
                        step.GetValueGroup(Steps.Enums.StepAttributeGroupTypes.Pipetting)?.SetValue(Steps.Enums.StepAttributeValueTypes.DispenseVolume, result);
                    }

                }

                config.DataVersion = 2;
                return LoadConfigResult.Success;
            }
            catch (System.Exception e)
            {
                Logger.Exception(e, LogMessage.CONFIG_MigrationFailed);
                return LoadConfigResult.VersionMigrationFailed;
            }


        }
    }
}
