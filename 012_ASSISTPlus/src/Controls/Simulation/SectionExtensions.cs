/*
 * Extension methods that derive simulation geometry from a deck section: its total height, and the
 * position of a well group along its labware, chosen by content type and orientation.
 */
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tubeholder;

namespace ASSIST_Plus.Controls.Simulation
{
	public static class SectionExtensions
	{
		/// <summary>
		/// Adds the content's HeightMM to the section's Depth.
		/// </summary>
		public static int GetActualHeight(this Section section)
		{
			return section.Content.Measurements.HeightMM + section.Depth;
		}

		/// <summary>
		/// Returns the first hole position plus the index times the gap; first hole 10, gap 9 and
		/// index 3 give 37. Outside Landscape, plates and tube holders switch to the Y origin and
		/// the row gap, and any other content yields 0.
		/// </summary>
		public static double GetWellGroupOffset(this Section section, int wellGroupIndex)
		{
			double firstHolePosition, columnGap;
			switch (section.Content)
			{
				case Reservoir reservoir:
					firstHolePosition = reservoir.GetPickup(section.ContentOrientation).X;
					// When a reservoir is not in Landscape orientation, every group index gives the
					// same pickup position.
					columnGap = section.ContentOrientation == Orientation.Landscape ? reservoir.Wells.CollumnGap : 0;
					break;
				case ASSIST_Plus.Library.Labware.Plate.Plate plate:
					firstHolePosition = section.ContentOrientation == Orientation.Landscape ? plate.Wells.FirstHolePosition_X : plate.Wells.FirstHolePosition_Y;
					columnGap = section.ContentOrientation == Orientation.Landscape ? plate.Wells.CollumnGap : plate.Wells.RowGap;
					break;
				case Tubeholder tubeholder:
					firstHolePosition = section.ContentOrientation == Orientation.Landscape ? tubeholder.Wells.FirstHolePosition_X : tubeholder.Wells.FirstHolePosition_Y;
					columnGap = section.ContentOrientation == Orientation.Landscape ? tubeholder.Wells.CollumnGap : tubeholder.Wells.RowGap;
					break;
				default:
					return 0;
			}

			return firstHolePosition + wellGroupIndex * columnGap;
		}
	}
}
