/*
 * Describes a plate's well grid, giving a well-count label and value equality over its grid layout
 * and well geometry.
 */
using ASSIST_Plus.Library.Labware.BaseObjects;


namespace ASSIST_Plus.Library.Labware.Plate
{
	public class PlateWellConfiguration : WellConfigurationBase
	{
		/// <summary>
		/// Rows times columns, so 8 rows and 12 columns read as "96 wells".
		/// </summary>
		public override string IconWellCountText => string.Format("{0} wells", (object)(this.RowCount * this.CollumnCount));

		/// <summary>
		/// Multiplication binds tighter than XOR, giving CollumnCount ^ (RowCount * Shape); all
		/// three are compared in Equals, so equal configurations hash alike.
		/// </summary>
		public override int GetHashCode() => this.CollumnCount ^ this.RowCount * (int)this.Shape;

		public override bool Equals(object obj)
		{
			// The reference check comes first; after it every grid and well-shape field must
			// match, ending with the nominal well volume.
			if (this == obj)
			{
				return true;
			}
			if (!(obj is PlateWellConfiguration plateWellConfiguration))
			{
				return false;
			}
			if (this.RowCount != plateWellConfiguration.RowCount)
			{
				return false;
			}
			if (this.RowGap != plateWellConfiguration.RowGap)
			{
				return false;
			}
			if (this.CollumnCount != plateWellConfiguration.CollumnCount)
			{
				return false;
			}
			if (this.CollumnGap != plateWellConfiguration.CollumnGap)
			{
				return false;
			}
			if (this.Shape != plateWellConfiguration.Shape)
			{
				return false;
			}
			if (this.Size != plateWellConfiguration.Size)
			{
				return false;
			}
			if (this.Depth != plateWellConfiguration.Depth)
			{
				return false;
			}
			if (this.BottomShape != plateWellConfiguration.BottomShape)
			{
				return false;
			}
			if (this.FirstHolePosition != plateWellConfiguration.FirstHolePosition)
			{
				return false;
			}
			return this.NominalWellVolume == plateWellConfiguration.NominalWellVolume;
		}
	}
}
