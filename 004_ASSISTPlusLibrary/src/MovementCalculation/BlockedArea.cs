/*
 * Holds one rectangle inside a section that the pipette must not enter, given as position and
 * size, together with the wells that the rectangle covers.
 */
using System.Collections.Generic;
using ASSIST_Plus.Library.Labware.BaseObjects;

namespace ASSIST_Plus.Library.MovementCalculation
{
	public class BlockedArea
	{
		public int PosX { get; private set; }
		public int PosY { get; private set; }
		public int SizeX { get; private set; }
		public int SizeY { get; private set; }
		public List<Well> Wells { get; private set; }

		public BlockedArea(int posX, int posY, int sizeX, int sizeY, List<Well> wells)
		{
			PosX = posX;
			PosY = posY;
			SizeX = sizeX;
			SizeY = sizeY;
			Wells = wells;
		}
	}
}
