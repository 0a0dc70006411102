/*
 * Orders labware so favorites come before non-favorites. Two items with the same favorite state
 * are ordered by PlateBaseComparer, which compares type-specific sizes and then names.
 */
using System.Collections.Generic;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Pipette;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tips;
using ASSIST_Plus.Library.Labware.Tubeholder;

namespace ASSIST_Plus.Library.Labware
{
	/// <summary>
	/// Compareris many kinds of plate-derived values
	/// </summary>
	public class LabwareComparer : IComparer<ILabwareComponent>
	{
		public int Compare(ILabwareComponent x, ILabwareComponent y)
		{
			if (x.IsFavorite == y.IsFavorite)
				return new PlateBaseComparer().Compare(x, y);
			if (x.IsFavorite)
				return -1;
			if (y.IsFavorite)
				return 1;
			return new PlateBaseComparer().Compare(x, y);
		}
	}
}
