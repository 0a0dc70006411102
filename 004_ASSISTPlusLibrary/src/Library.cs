/*
 * Keeps in-memory collections of labware components (plates, decks, reservoirs, pipettes, tips,
 * tube holders) matched to XML files stored in one folder per type under a user library root and
 * an Ixveren library root. ReadLibrary creates the folders, loads the defaults and then fills each
 * collection from both roots, marking Ixveren items and favorites as it goes. Save, Reset and
 * Delete pick the collection from the component's runtime type, then write, reload or delete its
 * file and update that collection. Failures are logged and reported through ErrorOccured with an
 * alert key built from the type name instead of being thrown.
 */
using ASSIST_Plus.Data;
using ASSIST_Plus.Library.Config;
using ASSIST_Plus.Library.DefaultProvider;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.EventArgs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace ASSIST_Plus.Library
{
	public class Library
	{
		private const string FILE_EXTENSION = ".xml";
		private const string SOURCE_PATH = @"D:\Agent\9\s\trunk-V1_0_2\ASSIST_Plus.Library\Library.cs";
		/// <summary>
		/// Value of NameOriginally that marks a component as never saved, so Reset and SaveLabware
		/// do not treat it as an earlier file name.
		/// </summary>
		private const string NEW_COMPONENT_PLACEHOLDER = "<New Component>";


		#region Fields und Properties

		public static Func<string, string> GetLocalizedString { get; set; }


		public ObservableCollection<Plate> Plates { get; } = new ObservableCollection<Plate>();

		public ObservableCollection<Tubeholder> Tubeholders { get; } = new ObservableCollection<Tubeholder>();

		/// <summary>
		/// User definierte Planarray-Bibliothek
		/// </summary>
		public ObservableCollection<Deck> Decks { get; } = new ObservableCollection<Deck>();

		/// <summary>
		/// User definierte Pipettierkanal-Bibliothek
		/// </summary>
		public ObservableCollection<Pipette> Pipettes { get; } = new ObservableCollection<Pipette>();

		/// <summary>
		/// User definierte Tip-Bibliothek
		/// </summary>
		public ObservableCollection<Tip> Tips { get; } = new ObservableCollection<Tip>();

		/// <summary>
		/// User definierte Container Bibliothek
		/// </summary>
		public ObservableCollection<Reservoir> Reservoirs { get; } = new ObservableCollection<Reservoir>();

		/// <summary>
		/// Für die Copy/paste funktionalität
		/// </summary>
		public ObservableCollection<LabwareBase> TempLib { get; } = new ObservableCollection<LabwareBase>();

		/// <summary>
		/// Relative paths like this resolve against the process's current directory.
		/// </summary>
		public static string DefaultUserLibraryPath { get; } = @".\User Lib";
		public static string DefaultIxverenLibraryPath { get; } = @".\Ixveren Lib";

		/// <summary>
		/// Root for every path built by CreateFilePathAlternativeName, so saves and deletes use
		/// this folder even for Ixveren components.
		/// </summary>
		public string UserLibPath { get; set; }
		public string IxverenLibPath { get; set; }

		#endregion

		/// <summary>
		/// Is launched when an Error occurs
		/// </summary>
		public event EventHandler<ErrorKeyEventArgs> ErrorOccured;

		/// <summary>
		/// With reload false the collections are not cleared, so reading again appends the files'
		/// components a second time.
		/// </summary>
		public void ReadLibrary(UserConfig userConfig, bool reload)
		{
			if (reload)
			{
				Decks.Clear();
				Pipettes.Clear();
				Plates.Clear();
				Reservoirs.Clear();
				Tips.Clear();
				Tubeholders.Clear();
			}

			// A copy is taken because InitLabwareComponent removes each favorite it matches from
			// this list; whatever is left matched no loaded component.
			var favorites = userConfig.LabwareFavorites.ToList();

			//1. check default folders
			this.CheckLibraryFolders();

			//2. load default files
			DefaultProvider.DefaultValueProvider.LoadFiles();

			//3. init labware components
			this.InitLabwareComponents(favorites);
			// Favorites that matched no loaded file are dropped from the user config, so the
			// config keeps only favorites that still exist.
			favorites.ForEach(i => userConfig.LabwareFavorites.Remove(i));
		}

		#region save / delete

		/// <summary>
		/// The runtime type selects the target collection; any other component type throws
		/// NotImplementedException.
		/// </summary>
		public bool Save(ILabwareComponent item)
		{
			switch (item)
			{
				case Plate p:
					return SaveLabware(p, Plates);
				case Deck d:
					return SaveLabware(d, Decks);
				case Reservoir r:
					return SaveLabware(r, Reservoirs);
				case Tip t:
					return SaveLabware(t, Tips);
				case Pipette p:
					return SaveLabware(p, Pipettes);
				case Tubeholder h:
					return SaveLabware(h, Tubeholders);
				default:
					throw new NotImplementedException("Entwickler-Info: Func für Typ nicht initialisiert!");
			}
		}

		public bool Reset(ILabwareComponent item)
		{
			// A null NameOriginally becomes empty, so the blank check below falls back to the
			// current Name.
			string fileName = item.NameOriginally ?? string.Empty;
			if (fileName == NEW_COMPONENT_PLACEHOLDER || string.IsNullOrWhiteSpace(fileName))
			{
				fileName = item.Name;
			}
			// Example: an Ixveren Plate with NameOriginally "A" reloads from
			// IxverenLibPath\Plate\A.xml, unlike the save path, which always uses UserLibPath.
			Func<string> pathFunc = () => Path.Combine(item.IsIxveren ? this.IxverenLibPath : this.UserLibPath, item.GetType().Name, fileName + FILE_EXTENSION);

			bool result = false;
			switch (item)
			{
				case Tip t:
					result = this.ExchangeComponent(pathFunc.Invoke(), t, this.Tips, item.IsFavorite, item.IsIxveren);
					break;
				case Plate p:
					result = this.ExchangeComponent(pathFunc.Invoke(), p, this.Plates, item.IsFavorite, item.IsIxveren);
					break;
				case Reservoir t:
					result = this.ExchangeComponent(pathFunc.Invoke(), t, this.Reservoirs, item.IsFavorite, item.IsIxveren);
					break;
				case Deck t:
					result = this.ExchangeComponent(pathFunc.Invoke(), t, this.Decks, item.IsFavorite, item.IsIxveren);
					break;
				case Tubeholder t:
					result = this.ExchangeComponent(pathFunc.Invoke(), t, this.Tubeholders, item.IsFavorite, item.IsIxveren);
					break;
				case Pipette t:
					result = this.ExchangeComponent(pathFunc.Invoke(), t, this.Pipettes, item.IsFavorite, item.IsIxveren);
					break;
				default:
					throw new NotImplementedException("Neuer Komponententyp?!?");
			}

			return result;
		}

		/// <summary>
		/// Only Plate, Deck, Reservoir and Tubeholder are handled here; a Pipette, Tip or any other
		/// type throws NotImplementedException.
		/// </summary>
		public void Delete(ILabwareComponent item)
		{
			switch (item)
			{
				case Plate p:
					DeleteLabware(p, Plates);
					break;
				case Deck d:
					DeleteLabware(d, Decks);
					break;
				case Reservoir r:
					DeleteLabware(r, Reservoirs);
					break;
				case Tubeholder h:
					DeleteLabware(h, Tubeholders);
					break;
				default:
					throw new NotImplementedException("Entwickler-Info: Action für Typ nicht initialisiert!");
			}
		}

		private string GetPath(Enums.LibType type, Type componentType)
		{
			// Only LibType.User maps to UserLibPath; every other LibType value maps to
			// IxverenLibPath.
			return System.IO.Path.Combine(type == Enums.LibType.User ? UserLibPath : IxverenLibPath, componentType.Name);
		}

		#endregion

		private bool SaveLabware<T>(T component, ObservableCollection<T> storage) where T : class, ILabwareComponent
		{
			string type = component.GetType().Name;
			// For a Plate these keys become "Alert_Plate_NameInvalid", "Alert_Plate_NameExists"
			// and "Alert_Plate_WriteXML".
			string nameInvalidKey = "Alert_" + type + "_NameInvalid";
			string nameExistsKey = "Alert_" + type + "_NameExists";
			string writeXMLKey = "Alert_" + type + "_WriteXML";

			if (!this.CheckName(component))
			{
				Logger.Write(LogLevel.Warning, LogMessage.CONFIG_MATERIAL_CouldNotbeSaved_InvalidName, nameof(SaveLabware), SOURCE_PATH, 290, component.Name, component.GetType().Name);
				// The flags are showCustomErrorMessage, showAlertWindow and showNotification, so
				// this alert opens a window with a custom message and no notification.
				ErrorOccured?.Invoke(this, new ErrorKeyEventArgs(nameInvalidKey, true, true, false));
				return false;
			}
			// Names are compared ignoring case, so saving "plate1" is refused when "Plate1" is
			// already stored.
			if (storage.Except(component).Any(d => string.Compare(d.Name, component.Name, true) == 0))
			{
				Logger.Write(LogLevel.Warning, LogMessage.CONFIG_MATERIAL_CouldNotbeSaved_NameAlreadyExists, nameof(SaveLabware), SOURCE_PATH, 296, component.Name, component.GetType().Name);
				ErrorOccured?.Invoke(this, new ErrorKeyEventArgs(nameExistsKey, true, true, false));
				return false;
			}

			string path = CreateFilePath(component);

			// Only a successful write changes the collection and resets change tracking; a failed
			// write leaves both alone and raises the WriteXML alert.
			if (DataAccess.WriteXml(component, path, null))
			{
				Logger.Write(LogLevel.Debug, LogMessage.CONFIG_MATERIAL_Saved, nameof(SaveLabware), SOURCE_PATH, 305, component.Name, component.GetType().Name);
				// A component not yet in the collection is new and is simply added.
				if (!storage.Contains(component))
				{
					storage.Add(component);
				}
				else
				{
					LabwareBase labware = component as LabwareBase;
					// A stored component whose name changed since it was loaded gets its old file
					// removed, so a rename leaves one file instead of two.
					if (labware != null && labware.NameOriginally != NEW_COMPONENT_PLACEHOLDER && labware.NameOriginally != labware.Name)
					{
						string oldFilePath = CreateFilePathAlternativeName(component, labware.NameOriginally);
						if (DataAccess.DeleteXml(oldFilePath))
						{
							Logger.Write(LogLevel.Info, LogMessage.CONFIG_Componente_OldFileDelete_Succeeded, nameof(SaveLabware), SOURCE_PATH, 323, oldFilePath);
						}
						else
						{
							Logger.Write(LogLevel.Warning, LogMessage.CONFIG_Componente_OldFileDelete_Failed, nameof(SaveLabware), SOURCE_PATH, 327, oldFilePath);
						}

					}
					else if (labware.IsIxveren != storage.FirstOrDefault(i => i.Equals(labware)).IsIxveren)
					{
						// A component equal to a stored one but with a different IsIxveren is
						// added next to it, so the collection then holds both.
						storage.Add(component);
					}
				}


				(component as LabwareBase).ResetChangeTracker();
				return true;
			}
			Logger.Write(LogLevel.Warning, LogMessage.CONFIG_MATERIAL_CouldNotbeSaved_DueToUnknownError, nameof(SaveLabware), SOURCE_PATH, 342, component.Name, component.GetType().Name);
			ErrorOccured?.Invoke(this, new ErrorKeyEventArgs(writeXMLKey, false, true, false));
			return false;
		}

		private void DeleteLabware<T>(T component, ObservableCollection<T> storage) where T : class, ILabwareComponent
		{
			string deleteForbiddenKey = string.Format("Alert_{0}_DeleteForbidden", component.GetType().Name);
			string deleteFailedKey = string.Format("Alert_{0}_Failed", component.GetType().Name);


			// Ixveren components cannot be deleted; the alert is raised and neither the file nor
			// the collection is touched.
			if (component.IsIxveren)
			{
				ErrorOccured?.Invoke(this, new ErrorKeyEventArgs(deleteForbiddenKey, false, true, false));
				return;
			}

			string path = this.CreateFilePath(component);

			try
			{
				// File.Delete does not throw when the file is missing, so the item still leaves
				// the collection; if the delete throws, the item stays and the failure alert is
				// raised.
				File.Delete(path);
				storage.Remove(component);
			}
			catch
			{
				ErrorOccured?.Invoke(this, new ErrorKeyEventArgs(deleteFailedKey, false, true, false));
			}
		}

		private void InitLabwareComponents(List<LabwareFavoriteItem> favorites)
		{
			// Each library type is loaded in enum order, and every type collection receives items
			// from both roots.
			foreach (Enums.LibType libType in Enum.GetValues(typeof(Enums.LibType)))
			{
				this.InitLabwareComponent<Plate>(this.GetPath(libType, typeof(Plate)), Plates, libType, favorites);
				this.InitLabwareComponent<Deck>(this.GetPath(libType, typeof(Deck)), Decks, libType, favorites);
				this.InitLabwareComponent<Reservoir>(this.GetPath(libType, typeof(Reservoir)), Reservoirs, libType, favorites);
				this.InitLabwareComponent<Pipette>(this.GetPath(libType, typeof(Pipette)), Pipettes, libType, favorites);
				this.InitLabwareComponent<Tip>(this.GetPath(libType, typeof(Tip)), Tips, libType, favorites);
				this.InitLabwareComponent<Tubeholder>(this.GetPath(libType, typeof(Tubeholder)), Tubeholders, libType, favorites);
			}
		}

		private void InitLabwareComponent<T>(string folder, ObservableCollection<T> collection, Enums.LibType libType, List<LabwareFavoriteItem> favorites) where T : class, ILabwareComponent
		{
			Logger.Write(LogLevel.Debug, LogMessage.DEBUG_Complete, nameof(InitLabwareComponent), SOURCE_PATH, 405, "Load Labware " + typeof(T).Name);
			bool error = false;
			// Every file in the folder is tried, whatever its extension; a file that LoadItem
			// rejects only sets the error flag.
			foreach (string itemFile in Directory.GetFiles(folder))
			{
				T component;
				if (LabwareBase.LoadItem(itemFile, out component))
				{
					Logger.Write(LogLevel.Trace, LogMessage.DEBUG_Complete, nameof(InitLabwareComponent), SOURCE_PATH, 411, "Read File " + itemFile);
					// Only Ixveren files get IsIxveren set here; user files keep whatever value
					// they loaded with.
					if (libType == Enums.LibType.Ixveren)
						component.IsIxveren = true;

					// A favorite matches by type name and UniqueName; removing it means each
					// favorite entry marks at most one component.
					LabwareFavoriteItem favorite = favorites.FirstOrDefault(i => i.Type == typeof(T).Name && i.Name == component.UniqueName);
					if (favorite != null)
					{
						component.IsFavorite = true;
						favorites.Remove(favorite);
					}

					collection.Add(component);
				}
				else
				{
					Logger.Write(LogLevel.Info, LogMessage.DEBUG_Complete, nameof(InitLabwareComponent), SOURCE_PATH, 428, "Read Labaware " + typeof(T).Name + " File: " + itemFile + " failed");
					error = true;
				}
			}

			Logger.Write(LogLevel.Debug, LogMessage.DEBUG_Complete, nameof(InitLabwareComponent), SOURCE_PATH, 433, $"Labware {typeof(T).Name} Count: {collection.Count}");
			try
			{
				// A sort failure is logged and reported like a load failure, while the items
				// already loaded stay in the collection.
				collection.Sort(new LabwareComparer());
			}
			catch (Exception ex)
			{
				Logger.Exception(ex, LogMessage.COMMON_Error);
				error = true;
			}

			// At most one notification is raised per type and root, however many files failed.
			if (error)
			{
				ErrorOccured?.Invoke(this,
					new ErrorKeyEventArgs($"Notify_Error_{typeof(T).Name}_Load", showCustomErrorMessage: false, showAlertWindow: false, showNotification: true));
			}
		}

		private string CreateFilePath<T>(T component) where T : ILabwareComponent
		{
			return this.CreateFilePathAlternativeName(component, component.Name);
		}

		private string CreateFilePathAlternativeName<T>(T component, string alternativeName) where T : ILabwareComponent
		{
			string path = Path.Combine(UserLibPath, component.GetType().Name, alternativeName);
			// ".xml" is added only when missing, so "Plate A" becomes "Plate A.xml" while "Plate
			// A.xml" is kept as it is.
			if (!path.EndsWith(FILE_EXTENSION))
			{
				path += FILE_EXTENSION;
			}

			return path;
		}

		#region Helper

		/// <summary>
		/// Makes sure each of the six type folders exists under both roots before
		/// InitLabwareComponent lists their files.
		/// </summary>
		private void CheckLibraryFolders()
		{
			foreach (Enums.LibType libType in Enum.GetValues(typeof(Enums.LibType)))
			{
				if (!Directory.Exists(this.GetPath(libType, typeof(Plate))))
				{
					Directory.CreateDirectory(this.GetPath(libType, typeof(Plate)));
				}
				if (!Directory.Exists(this.GetPath(libType, typeof(Deck))))
				{
					Directory.CreateDirectory(this.GetPath(libType, typeof(Deck)));
				}
				if (!Directory.Exists(this.GetPath(libType, typeof(Reservoir))))
				{
					Directory.CreateDirectory(this.GetPath(libType, typeof(Reservoir)));
				}
				if (!Directory.Exists(this.GetPath(libType, typeof(Pipette))))
				{
					Directory.CreateDirectory(this.GetPath(libType, typeof(Pipette)));
				}
				if (!Directory.Exists(this.GetPath(libType, typeof(Tip))))
				{
					Directory.CreateDirectory(this.GetPath(libType, typeof(Tip)));
				}
				if (!Directory.Exists(this.GetPath(libType, typeof(Tubeholder))))
				{
					Directory.CreateDirectory(this.GetPath(libType, typeof(Tubeholder)));
				}
			}
		}

		private bool CheckName(ILabwareComponent component)
		{
			return !string.IsNullOrWhiteSpace(component.Name);
		}

		/// <summary>
		/// Loads a new instance from path and swaps it for existingComponent, carrying over the
		/// favorite and Ixveren flags passed in.
		/// </summary>
		private bool ExchangeComponent<T>(string path, T existingComponent, ObservableCollection<T> collection,
			bool isFavorite, bool isIxveren) where T : class, ILabwareComponent
		{
			T component;

			if (LabwareBase.LoadItem(path, out component))
			{
				component.IsFavorite = isFavorite;
				component.IsIxveren = isIxveren;

				collection.Remove(existingComponent);
				collection.Add(component);

				return true;
			}

			// When the file cannot be loaded, the existing component is still removed, so a failed
			// Reset drops the item from the collection and returns false.
			collection.Remove(existingComponent);
			return false;
		}

		#endregion




	}
}
