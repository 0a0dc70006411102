using ASSIST_Plus.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace ASSIST_Plus.Library.DefaultProvider
{
    /// <summary>
    /// Holds the default values of the pipettes and steps, read from the files in the folder
    /// "Defaults" beside the program.
    /// </summary>
    public static class DefaultValueProvider
    {
        #region Constants

        public const string DEFAULTS_FOLDER = "Defaults";
        public const string PIPETTE_DEFAULTS_FILE = "PipetteDefaults.xml";
        public const string STEP_DEFAULTS_FILE = "StepDefaults.xml";

        #endregion

        #region Properties

        /// <summary>
        /// The pipette defaults keyed by <see cref="Labware.Pipette.Pipette.PipetteDefaultVolume"/>.
        /// Empty until <see cref="LoadFiles"/> ran.
        /// </summary>
        public static Dictionary<int, PipetteDefaults> PipetteDefaults { get; private set; } = new Dictionary<int, PipetteDefaults>();

        /// <summary>
        /// The step defaults; null until <see cref="LoadFiles"/> ran or when the file could not be read.
        /// </summary>
        public static StepDefaults StepDefaults { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Reads both default files from the program folder.
        /// </summary>
        public static void LoadFiles()
        {
            LoadFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DEFAULTS_FOLDER));
        }

        /// <summary>
        /// Reads both default files from the given folder. A file that can not be read is logged
        /// and leaves its defaults empty.
        /// </summary>
        public static void LoadFiles(string folder)
        {
            var pipetteDefaults = Read<List<PipetteDefaults>>(Path.Combine(folder, PIPETTE_DEFAULTS_FILE));
            PipetteDefaults = pipetteDefaults?.ToDictionary(p => p.Volume) ?? new Dictionary<int, PipetteDefaults>();

            StepDefaults = Read<StepDefaults>(Path.Combine(folder, STEP_DEFAULTS_FILE));
        }

        private static T Read<T>(string path) where T : class
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return null;
            }
        }

        #endregion
    }
}
