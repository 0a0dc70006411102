/*
 * Synchronises a folder of XML labware definitions with a supplied set of new labware. Update
 * clears the working dictionaries, copies the input, and reads every readable XML file in the
 * target folder. For each existing file it then decides whether a newer definition replaces it,
 * whether it is dropped because no new labware shares its UniqueName, or whether it stays.
 * Definitions chosen for saving collect in _newSaveLabware and are written only after all
 * deletions, either by moving the source file or by serialising the object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Utility.BuisnessObjects;

namespace ASSIST_Plus.Library.Config
{
	public class LabwareConfigurationUpdater
    {
        private const string LabwareConfigFileExtension = "xml";
        /// <summary>
        /// When true, chosen labware is moved from its source path into the target folder; when
        /// false it is serialised again and the source file is left where it is.
        /// </summary>
        private readonly bool _moveFiles;

        private readonly Dictionary<string, LabwareBase> _existingLabware = new Dictionary<string, LabwareBase>();

        /// <summary>
        /// Keyed by source file path; entries are removed as they supersede an existing file, so
        /// afterwards it holds only items that replaced nothing.
        /// </summary>
        private Dictionary<string, LabwareBase> _newLabware = new Dictionary<string, LabwareBase>();

        private readonly Dictionary<string, LabwareBase> _newSaveLabware = new Dictionary<string, LabwareBase>();

        private readonly string _targetPath;

		public LabwareConfigurationUpdater(string targetPath, bool moveFiles = true)
        {
            _targetPath = targetPath;
            _moveFiles = moveFiles;
        }

        /// <summary>
        /// The four steps must run in this order, because each reads the dictionaries filled by the
        /// one before.
        /// </summary>
        public void Update(Dictionary<string, LabwareBase> newLabware, Type labwareType)
        {
			InitializeUpdate(newLabware);
			LoadExistingLabware(labwareType);
			DeleteOutdatedVersions();
			SaveNewVersions();
        }

        private void InitializeUpdate(Dictionary<string, LabwareBase> newLabware)
        {
			_existingLabware.Clear();
			_newLabware.Clear();
	        _newSaveLabware.Clear();

			_newLabware = new Dictionary<string, LabwareBase>(newLabware);
		}

		private void LoadExistingLabware(Type labwareType)
        {
            string[] files = Directory.EnumerateFiles(_targetPath, "*." + LabwareConfigFileExtension).ToArray();
            foreach (string file in files)
            {
                // Files that ReadConfig rejects are skipped, so they are neither deleted nor
                // replaced.
                if (FileHelper.ReadConfig(file, out LabwareBase existing, labwareType))
                {
                    _existingLabware.Add(file, existing);
                }
            }
        }

		private void DeleteOutdatedVersions()
        {
            foreach (KeyValuePair<string, LabwareBase> existingItem in _existingLabware)
            {
				// delete the entries that will be replaced with current ones
				KeyValuePair<string, LabwareBase> keyValuePair = _newLabware.FirstOrDefault(lw => Supersedes(lw.Value, existingItem.Value));
				// FirstOrDefault yields a pair with null key and value when nothing supersedes,
				// and this comparison detects that.
				if (!keyValuePair.Equals(default(KeyValuePair<string, LabwareBase>)))
				{
					_newLabware.Remove(keyValuePair.Key);
					_newSaveLabware.Add(keyValuePair.Key, keyValuePair.Value);
					File.Delete(existingItem.Key);
				}

				// remove the entries that are not part of the current ones
				else if (!_newLabware.Any(lw => lw.Value.UniqueName == existingItem.Value.UniqueName))
				{
					File.Delete(existingItem.Key);
				}
            }

			// add the brand new labware files that were not existing before
	        foreach (KeyValuePair<string, LabwareBase> newItem in _newLabware.Where(nlw => _existingLabware.All(elw => elw.Value.UniqueName != nlw.Value.UniqueName)))
	        {
		        _newSaveLabware.Add(newItem.Key, newItem.Value);
	        }
        }

		private void SaveNewVersions()
        {
            foreach (KeyValuePair<string, LabwareBase> newSaveEntry in _newSaveLabware)
            {
                SaveLabware(newSaveEntry.Key, newSaveEntry.Value);
            }
        }

        private void SaveLabware(string originalFilePath, LabwareBase labware)
        {
            string filename = Path.GetFileName(originalFilePath);
            string targetPath = Path.Combine(_targetPath, filename);

            // The file name comes from the source path, not from the labware's name and version.
            if (File.Exists(targetPath))
            {
                File.Delete(targetPath);
            }

            if (_moveFiles)
            {
                File.Move(originalFilePath, targetPath);
            }
            else
            {
                FileHelper.WriteConfig(labware, targetPath, labware.GetType());
            }
        }

        private string GetFilePath(LabwareBase labware)
        {
            string filename = $"{labware.UniqueName} V{labware.DataVersion:D2}.{LabwareConfigFileExtension}";
            return Path.Combine(_targetPath, filename);
        }

        private static bool Supersedes(LabwareBase newLabware, LabwareBase existingLabware)
        {
	        // Example: an existing Plate V02 is superseded by a new Plate V03 of the same type,
	        // but not by another V02.
	        return newLabware.GetType() == existingLabware.GetType()
	               && newLabware.UniqueName == existingLabware.UniqueName
	               && newLabware.DataVersion > existingLabware.DataVersion;
        }
    }
}
