/*
 * Orders two labware items of the same concrete kind by size, smallest first, and by name when
 * sizes tie or cannot be read. Plates and tube holders compare well count, then nominal well
 * volume. Reservoirs compare nominal well volume, pipettes compare channels and then default
 * volume, and tips compare volume. Items of different kinds, or of a kind not listed, fall through
 * to a plain name comparison.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Tips;
using System.Collections.Generic;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tubeholder;

namespace ASSIST_Plus.Library.Labware
{
	public class PlateBaseComparer : IComparer<ILabwareComponent>
	{
		public int Compare(ILabwareComponent x, ILabwareComponent y)
		{
			Plate.Plate plate1;
			Plate.Plate plate2;
			if ((plate1 = x as Plate.Plate) != null && (plate2 = y as Plate.Plate) != null)
			{
				if (plate1.Wells == null || plate2.Wells == null)
					return x.Name.CompareTo(y.Name);
				// Well count is rows times columns, so a 96-well plate (8 × 12) sorts after a
				// 24-well plate (4 × 6) whatever their names.
				int num1 = plate1.Wells.RowCount * plate1.Wells.CollumnCount;
				int num2 = plate2.Wells.RowCount * plate2.Wells.CollumnCount;
				if (num1 == num2)
				{
					if (plate1.Wells.NominalWellVolume == plate2.Wells.NominalWellVolume)
						return x.Name.CompareTo(y.Name);
					// The equal case is handled just above, so this >= only yields 1 for the
					// larger volume and -1 for the smaller.
					return plate1.Wells.NominalWellVolume >= plate2.Wells.NominalWellVolume ? 1 : -1;
				}
				return num1 >= num2 ? 1 : -1;
			}
			Tubeholder.Tubeholder tubeholder1;
			Tubeholder.Tubeholder tubeholder2;
			if ((tubeholder1 = x as Tubeholder.Tubeholder) != null && (tubeholder2 = y as Tubeholder.Tubeholder) != null)
			{
				if (tubeholder1.Wells == null || tubeholder2.Wells == null)
					return x.Name.CompareTo(y.Name);
				int num1 = tubeholder1.Wells.RowCount*tubeholder1.Wells.CollumnCount;
				int num2 = tubeholder2.Wells.RowCount*tubeholder2.Wells.CollumnCount;
				if (num1 == num2)
				{
					if (tubeholder1.Wells.NominalWellVolume == tubeholder2.Wells.NominalWellVolume)
						return x.Name.CompareTo(y.Name);
					return tubeholder1.Wells.NominalWellVolume >= tubeholder2.Wells.NominalWellVolume ? 1 : -1;
				}
				return num1 >= num2 ? 1 : -1;
			}
			Reservoir.Reservoir reservoir1;
			Reservoir.Reservoir reservoir2;
			if ((reservoir1 = x as Reservoir.Reservoir) != null && (reservoir2 = y as Reservoir.Reservoir) != null)
			{
				// A reservoir missing Wells on either side skips the volume test and falls to the
				// name comparison below.
				if ((reservoir1.Wells != null && reservoir2.Wells != null) &&
					reservoir1.Wells.NominalWellVolume != reservoir2.Wells.NominalWellVolume)
					return reservoir1.Wells.NominalWellVolume >= reservoir2.Wells.NominalWellVolume ? 1 : -1;
				return x.Name.CompareTo(y.Name);
			}
			Pipette.Pipette pipette1;
			Pipette.Pipette pipette2;
			if ((pipette1 = x as Pipette.Pipette) != null && (pipette2 = y as Pipette.Pipette) != null)
			{
				// Pipettes sort by channel count, then by default volume, and then by the name
				// when both are equal.
				if (pipette1.Channels == pipette2.Channels && pipette1.PipetteDefaultVolume == pipette2.PipetteDefaultVolume)
					return x.Name.CompareTo(y.Name);
				if (pipette1.Channels == pipette2.Channels)
					return pipette1.PipetteDefaultVolume >= pipette2.PipetteDefaultVolume ? 1 : -1;
				return pipette1.Channels >= pipette2.Channels ? 1 : -1;
			}
			Tip tip;
			Tip tip2;
			// Two tips with equal volume fail this test and reach the name comparison, as does any
			// pair that is not two tips.
			if ((tip = x as Tip) != null && (tip2 = y as Tip) != null && tip.Volume != tip2.Volume)
				return tip.Volume >= tip2.Volume ? 1 : -1;
			return x.Name.CompareTo(y.Name);
		}
	}
}
