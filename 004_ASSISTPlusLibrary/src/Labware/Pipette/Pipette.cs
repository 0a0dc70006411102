/*
 * Describes a pipette as labware: channel count, a default volume stored as a whole number that is
 * divided by 100 for microlitres, spacing limits, a color, valid tip ids and a Voyager flag.
 * Setting the default volume looks up volume limits in DefaultValueProvider.PipetteDefaults. Those
 * limits feed MinVolume, MaxVolume and VolumeStepRange. Report text, display text and UniqueName
 * are built from Name, that volume and the channel count, so the setters raise notifications for
 * them. Equality combines base equality with channel, volume, spacing and Voyager fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

using ASSIST_Plus.Library.DefaultProvider;

using ASSIST_Plus.Utility;

using System.Windows.Media;



namespace ASSIST_Plus.Library.Labware.Pipette
{
	public class Pipette : LabwareBase
	{
		private int _channels;

		private int _pipetteDefaultVolume;

		private PipetteDefaults _pipetteDefaults;

		private int _minSpacing;

		private int _maxSpacing;

		private SolidColorBrush _color;

		private string _colorText;

		private List<int> _validTipIds;

		private bool _isVoyager;

		[XmlElement]
		public int Channels
		{
			get
			{
				return this._channels;
			}
			set
			{
				if (this._channels == value)
				{
					return;
				}
				this._channels = value;
				this.OnPropertyChanged("LabwareReportName");
				this.OnPropertyChanged("DisplayText");
				this.OnPropertyChanged("IconType");
				this.OnPropertyChanged("UniqueName");
				this.OnPropertyChanged("Channels");
			}
		}

		/// <summary>
		/// Reads the limit from the looked-up PipetteDefaults and falls back to -1 while no
		/// defaults are set.
		/// </summary>
		[XmlIgnore]
		public int MinVolume => this.PipetteDefaults?.Min ?? -1;

		[XmlIgnore]
		public int MaxVolume => this.PipetteDefaults?.Max ?? -1;

		[XmlIgnore]
		public int VolumeStepRange => this.PipetteDefaults?.Step ?? -1;

		[XmlElement]
		public int PipetteDefaultVolume
		{
			get
			{
				return this._pipetteDefaultVolume;
			}
			set
			{
				if (this._pipetteDefaultVolume == value)
				{
					return;
				}
				this._pipetteDefaultVolume = value;
				this.OnPropertyChanged("SortVolume");
				this.OnPropertyChanged("LabwareReportName");
				this.OnPropertyChanged("DisplayText");
				this.OnPropertyChanged("UniqueName");
				this.OnPropertyChanged("PipetteDefaultVolume");
				// Defaults are looked up only for a positive volume that is a key in
				// DefaultValueProvider.PipetteDefaults; any other value keeps the previous
				// defaults.
				if (value > 0 && DefaultValueProvider.PipetteDefaults.ContainsKey(value))
				{
					this.PipetteDefaults = DefaultValueProvider.PipetteDefaults[value];
				}
			}
		}

		[XmlIgnore]
		public int SortVolume => this.PipetteDefaultVolume;

		[XmlIgnore]
		public PipetteDefaults PipetteDefaults
		{
			get
			{
				return this._pipetteDefaults;
			}
			set
			{
				if (object.Equals(this._pipetteDefaults, value))
				{
					return;
				}
				this._pipetteDefaults = value;
				this.OnPropertyChanged("MinVolume");
				this.OnPropertyChanged("MaxVolume");
				this.OnPropertyChanged("VolumeStepRange");
				this.OnPropertyChanged("PipetteDefaults");
			}
		}

		[XmlElement]
		public int MinSpacing
		{
			get
			{
				return this._minSpacing;
			}
			set
			{
				if (this._minSpacing == value)
				{
					return;
				}
				this._minSpacing = value;
				this.OnPropertyChanged("MinSpacing");
			}
		}

		[XmlElement]
		public int MaxSpacing
		{
			get
			{
				return this._maxSpacing;
			}
			set
			{
				if (this._maxSpacing == value)
				{
					return;
				}
				this._maxSpacing = value;
				this.OnPropertyChanged("MaxSpacing");
			}
		}

		[XmlIgnore]
		public SolidColorBrush Color
		{
			get
			{
				return this._color;
			}
			set
			{
				if (object.Equals(this._color, value))
				{
					return;
				}
				this._color = value;
				this.OnPropertyChanged("Color");
			}
		}

		[XmlElement]
		public string ColorText
		{
			get
			{
				return this._colorText;
			}
			set
			{
				// The comparison is ordinal, so a change of letter case counts as new text; null
				// or whitespace is ignored, leaving ColorText and Color as they were.
				if (string.Equals(this._colorText, value, StringComparison.Ordinal))
				{
					return;
				}
				if (!string.IsNullOrWhiteSpace(value))
				{
					// The text is stored and announced before parsing, so a string ColorConverter
					// rejects throws after ColorText has already changed, while Color keeps its
					// old brush.
					this._colorText = value;
					this.OnPropertyChanged("ColorText");
					this.Color = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString(value));
				}
			}
		}

		[XmlArrayItem(ElementName = "Tip")]
		[XmlArray]
		public List<int> ValidTipIDs
		{
			get
			{
				return this._validTipIds;
			}
			set
			{
				if (object.Equals(this._validTipIds, value))
				{
					return;
				}
				this._validTipIds = value;
				this.OnPropertyChanged("ValidTipIDs");
			}
		}

		[XmlIgnore]
		public string LabwareReportName
		{
			get
			{
				// The number of decimal places follows the stored volume's last digits: 1255 shows
				// 12.55, 1250 shows 12.5 and 30000 shows 300. The N formats use the current
				// culture, including group separators.
				if (this.PipetteDefaultVolume % 10 > 0)
					return this.Name + Environment.NewLine + (this.PipetteDefaultVolume / 100.0).ToString("N2") + "µl" +
						   Environment.NewLine + string.Format("{0}CH", this.Channels);
				if (this.PipetteDefaultVolume % 100 > 0)
					return this.Name + Environment.NewLine + (this.PipetteDefaultVolume / 100.0).ToString("N1") + "µl" +
						   Environment.NewLine + string.Format("{0}CH", this.Channels);
				return this.Name + Environment.NewLine + (this.PipetteDefaultVolume / 100.0).ToString("N0") + "µl" + Environment.NewLine +
					   string.Format("{0}CH", this.Channels);
			}
		}

		[XmlIgnore]
		public string DisplayText
		{
			get
			{
				// Same decimal rule as LabwareReportName, but on one line, such as "<name> -
				// 12.5µl - 8CH".
				if (this.PipetteDefaultVolume % 10 > 0)
					return string.Format("{0} - {1}µl - {2}CH", this.Name, (this.PipetteDefaultVolume / 100.0).ToString("N2"),
										 this.Channels);
				if (this.PipetteDefaultVolume % 100 > 0)
					return string.Format("{0} - {1}µl - {2}CH", this.Name, (this.PipetteDefaultVolume / 100.0).ToString("N1"),
										 this.Channels);
				return string.Format("{0} - {1}µl - {2}CH", this.Name, (this.PipetteDefaultVolume / 100.0).ToString("N0"),
									 this.Channels);
			}
		}

		public PipetteIconType IconType
		{
			get
			{
				// The Voyager flag takes precedence over channel count; otherwise only 12 channels
				// select the wide icon.
				if (this.IsVoyager)
					return PipetteIconType.Voyager;
				if (this.Channels == 12)
					return PipetteIconType.ViaflowWide;
				return PipetteIconType.ViaflowSlim;
			}
		}

		[XmlElement]
		public bool IsVoyager
		{
			get
			{
				return this._isVoyager;
			}
			set
			{
				if (this._isVoyager == value)
				{
					return;
				}
				this._isVoyager = value;
				this.OnPropertyChanged("IconType");
				this.OnPropertyChanged("IsVoyager");
			}
		}

		[XmlIgnore]
		public override string UniqueName
		{
			get {
				string channelsText = string.Empty;
				// Only 4, 6, 8, 12 and 16 channels have a word; any other count leaves it empty
				// and breaks into an attached debugger.
				switch (this.Channels)
				{
					case 4:
					{
						channelsText = "FOUR";
						break;
					}
					case 6:
					{
						channelsText = "SIX";
						break;
					}
					case 8:
					{
						channelsText = "EIGHT";
						break;
					}
					case 12:
					{
						channelsText = "TWELVE";
						break;
					}
					case 16:
					{
						channelsText = "SIXTEEN";
						break;
					}
					default:
					{
						if (Debugger.IsAttached)
						{
							Debugger.Break();
						}
						break;
					}
				}
				string volumeText = string.Empty;
				// Up to 1250 the volume is rounded to one decimal and above that to whole
				// microlitres: 1250 gives 12.5 µl and 30000 gives 300 µl, so an 8-channel pipette
				// reads as "<name> EIGHT 12.5 µl".
				if (this.PipetteDefaultVolume <= 1250)
				{
					volumeText = string.Format("{0} µl", Math.Round((double)this.PipetteDefaultVolume / 100, 1));
				}
				else
				{
					volumeText = string.Format("{0} µl", Math.Round((double)this.PipetteDefaultVolume / 100, 0));
				}
				return this.Name + " " + channelsText + " " + volumeText;
			}
		}

		/// <summary>
		/// Channels and MaxVolume are both compared in Equals, so equal pipettes share this hash;
		/// MaxVolume is -1 when no defaults are set.
		/// </summary>
		public override int GetHashCode() => this.Channels ^ this.MaxVolume;

		public override bool Equals(object obj)
		{
			// Base equality is checked first, then the pipette fields; Color, ColorText and
			// ValidTipIDs take no part in the comparison.
			if (!base.Equals(obj))
			{
				return false;
			}
			if (this == obj)
			{
				return true;
			}
			if (!(obj is Pipette pipette))
			{
				return false;
			}
			if (this.Channels != pipette.Channels)
			{
				return false;
			}
			if (this.IsVoyager != pipette.IsVoyager)
			{
				return false;
			}
			if (this.PipetteDefaultVolume != pipette.PipetteDefaultVolume)
			{
				return false;
			}
			if (this.MaxVolume != pipette.MaxVolume)
			{
				return false;
			}
			if (this.MinVolume != pipette.MinVolume)
			{
				return false;
			}
			if (this.MinSpacing != pipette.MinSpacing)
			{
				return false;
			}
			return this.MaxSpacing == pipette.MaxSpacing;
		}
	}
}
