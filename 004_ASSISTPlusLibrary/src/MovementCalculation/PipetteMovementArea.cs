/*
 * Collects the blocked rectangles of one section's movement area.
 */
using System.Collections.Generic;

namespace ASSIST_Plus.Library.MovementCalculation
{
	public class PipetteMovementArea
	{
		public List<BlockedArea> BlockedAreas { get; private set; } = new List<BlockedArea>();
	}
}
