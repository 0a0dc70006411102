/*
 * Holds a tip definition for XML serialization and data binding; the setters skip unchanged values
 * before raising change notifications. The color is persisted as the ColorText string, from which
 * the non-serialized Color brush is rebuilt. Volume drives the derived IconText and SortVolume.
 */
using System;
using System.Xml.Serialization;
using ASSIST_Plus.Library.Enums;

namespace ASSIST_Plus.Library.Labware.Tips
{
    using System.Windows;
    using System.Windows.Media;
    using BaseObjects;
    using Deck;

    public class Tip : LabwareBase
	{
		#region Attributes

		private string _xmlColorTextString;

		#region Backing fields

		private int _tipID;
		private int _volume;
		private TipLength _length;
		private int _lengthMM;
		private SolidColorBrush _color;

		#endregion

		#endregion Attributes

		#region Properties

		#region Get / Set

		[XmlElement]
		public int TipID
		{
			get { return _tipID; }
			set
			{
				if (_tipID == value)
					return;
				_tipID = value;
				OnPropertyChanged(nameof(TipID));
			}
		}
		[XmlElement]
		public int Volume
		{
			get { return _volume; }
			set
			{
				if (_volume == value)
					return;
				_volume = value;
				// IconText and SortVolume are computed from Volume, so their notifications are
				// raised here as well.
				OnPropertyChanged("IconText");
				OnPropertyChanged(nameof(SortVolume));
				OnPropertyChanged(nameof(Volume));
			}
		}
		[XmlElement]
		public TipLength Length
		{
			get { return _length; }
			set
			{
				if (_length == value)
					return;
				_length = value;
				OnPropertyChanged(nameof(Length));
			}
		}
		[XmlElement]
		public int LengthMM
		{
			get { return _lengthMM; }
			set
			{
				if (_lengthMM == value)
					return;
				_lengthMM = value;
				OnPropertyChanged(nameof(LengthMM));
			}
		}


		[XmlIgnore]
		public SolidColorBrush Color
		{
			get { return _color; }
			set
			{
				if (Equals(_color, value))
					return;
				_color = value;
				OnPropertyChanged(nameof(Color));
			}
		}

		[XmlIgnore]
		public string XMLColorText { get { return _xmlColorTextString; } }

		[XmlElement]
		public string ColorText
		{
			get { return _xmlColorTextString; }
			set
			{
				if (string.Equals(_xmlColorTextString, value, StringComparison.Ordinal))
					return;
				// Blank or whitespace text is ignored, keeping the previous color. A valid value
				// is stored and announced before the brush is built from it through
				// ColorConverter.
				if (!string.IsNullOrWhiteSpace(value))
				{
					_xmlColorTextString = value;
					OnPropertyChanged(nameof(ColorText));
					Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString(value));
				}
			}
		}

		[XmlIgnore]
        public string IconText
		{
            // Converts '[123]' to '1.23' and '[1230]' to '12.3' or '[10000]' to '100.
            get
            {
                // Volume is held in hundredths of a microliter, and the checks pick the fewest
                // decimals that show it exactly: 250 fails the first test, passes the second and
                // prints 2.5 with N1. The N format also applies the current culture's separators.
                if(Volume % 10 > 0)
                    return (Volume / 100.0).ToString("N2") + "µl";
                if (Volume % 100 > 0)
                    return (Volume / 100.0).ToString("N1") + "µl";
                return (Volume / 100.0).ToString("N0") + "µl";
            }
        }

        [XmlIgnore]
        public override string UniqueName
        {
            get { return Name; }
        }

		[XmlIgnore]
		public int SortVolume
		{
			get { return Volume; }
		}

		#endregion Get / Set

		#endregion Properties

		#region Constructor

		public Tip() : base() { }

		#endregion Constructors
	}
}
