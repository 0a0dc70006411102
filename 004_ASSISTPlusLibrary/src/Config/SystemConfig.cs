/*
 * Holds three string locations for system settings, each serialised as an XML element and raising
 * a property-change notification only when the assigned value differs from the stored one.
 */
using System.Xml.Serialization;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Library.Config
{
	public sealed class SystemConfig : ConfigBase
	{
		private string _updateLocation;
		private string updateLocationTest;
		private string _docLocation;

		[XmlElement]
		public string UpdateLocation
		{
			get => _updateLocation;
			set
			{
				// Assigning the same value, including null over null, returns early without
				// notifying.
				if (string.Equals(_updateLocation, value)) return;
				_updateLocation = value;
				OnPropertyChanged(nameof(UpdateLocation));
			}
		}

		[XmlElement]
		public string UpdateLocationTest
		{
			get => updateLocationTest;
			set
			{
				if (string.Equals(updateLocationTest, value)) return;
				updateLocationTest = value;
				OnPropertyChanged(nameof(UpdateLocationTest));
			}
		}

		[XmlElement]
		public string DocLocation
		{
			get => _docLocation;
			set
			{
				if (string.Equals(_docLocation, value)) return;
				_docLocation = value;
				OnPropertyChanged(nameof(DocLocation));
			}
		}
	}
}
