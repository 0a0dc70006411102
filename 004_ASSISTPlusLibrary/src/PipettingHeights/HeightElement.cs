/*
 * Stores a pipetting start and end height for one well position, raising change notifications
 * through ConfigBase. Well and both heights are serialised to XML, while WellGroup is kept out of
 * XML and JSON. Two elements are equal when the well and both heights match.
 */
using System;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Logic.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects;
using Newtonsoft.Json;

namespace ASSIST_Plus.Library.PipettingHeights
{
	public class HeightElement : ConfigBase
	{
		private Pair<int, int> _well;
		private WellGroup _wellGroup;
		private int _startHeight;
		private int _endHeight;

		[System.Xml.Serialization.XmlElement]
		public Pair<int, int> Well
		{
			get { return _well; }
			set
			{
				// Setters return early on an unchanged value, so OnPropertyChanged fires only on
				// real changes.
				if (Equals(_well, value))
					return;
				_well = value;
				OnPropertyChanged(nameof(Well));
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		[JsonIgnore]
		public WellGroup WellGroup
		{
			get { return _wellGroup; }
			set
			{
				if (Equals(_wellGroup, value))
					return;
				_wellGroup = value;
				OnPropertyChanged(nameof(WellGroup));
			}
		}

		[System.Xml.Serialization.XmlAttribute]
		public int StartHeight
		{
			get { return _startHeight; }
			set
			{
				if (_startHeight == value)
					return;
				_startHeight = value;
				OnPropertyChanged(nameof(StartHeight));
			}
		}

		[System.Xml.Serialization.XmlAttribute]
		public int EndHeight
		{
			get { return _endHeight; }
			set
			{
				if (_endHeight == value)
					return;
				_endHeight = value;
				OnPropertyChanged(nameof(EndHeight));
			}
		}

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances.
		/// </summary>
		public HeightElement()
		{ }

		public HeightElement(Pair<int, int> well, int startHeight)
		{
			Well = well;
			StartHeight = startHeight;
		}

		/// <summary>
		/// Leaves out EndHeight; elements that are equal under Equals still get the same hash,
		/// since they also match on Well and StartHeight.
		/// </summary>
		public override int GetHashCode()
		{
			return Well.GetHashCode() ^ StartHeight;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;
			if (obj is HeightElement other)
			{
				if (!Well.Equals(other.Well))
					return false;
				if (StartHeight != other.StartHeight)
					return false;
				if (EndHeight != other.EndHeight)
					return false;
				return true;
			}

			return false;
		}

		public override string ToString()
		{
			// Formats as bracketed, comma-separated well, start height and end height.
			return $"[{Well},{StartHeight},{EndHeight}]";
		}
	}
}
