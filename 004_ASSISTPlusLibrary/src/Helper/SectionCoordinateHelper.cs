using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Pair = ASSIST_Plus.Utility.BuisnessObjects.Pair<int, char>;
using TupleCoord = System.Tuple<int, int>;
namespace ASSIST_Plus.Library.Helper
{
    public static class SectionCoordinateHelper
    {
        /// <summary>
        /// Converts the given <paramref name="bounds"/> into millimeters.
        /// </summary>
        /// <param name="section">Current section to fetch the orientation from</param>
        /// <param name="bounds">Bounds to convert</param>
        public static Rect BoundsToMM(Section section, Rect bounds)
        {
            // Both branches give the same result, since a Rect's Left and Top equal X and Y for a
            // non-empty rect.
            return section.ContentOrientation switch
            {
                Orientation.Portrait => new Rect { X = Measurements.CalcMM(bounds.Left), Y = Measurements.CalcMM(bounds.Top), Width = Measurements.CalcMM(bounds.Width), Height = Measurements.CalcMM(bounds.Height) },
                _ => new Rect { X = Measurements.CalcMM(bounds.X), Y = Measurements.CalcMM(bounds.Y), Width = Measurements.CalcMM(bounds.Width), Height = Measurements.CalcMM(bounds.Height) }
            };
        }

        /// <summary>
        /// Calculates the size of the given <paramref name="wellConfig"/>.
        /// <para></para>
        /// Mainly used to get the size of a Reservoir since they hold height and width seperedly.
        /// </summary>
        public static Size GetWellSize(WellConfigurationBase wellConfig)
        {
            // Width is always the well size. Only the height differs for reservoirs.
            Size size = new() { Width = wellConfig.Size };
            switch (wellConfig)
            {
                case ReservoirWellConfiguration reservoirWellConfig:
                    size.Height = reservoirWellConfig.Length; break;
                default:
                    size.Height = wellConfig.Size; break;
            }
            return size;
        }

        /// <summary>
        /// Calculates the bounds of the given <paramref name="wellConfig"/> and returns its bounds.
        /// </summary>
        public static Rect GetWellBounds(WellConfigurationBase wellConfig, Point point, bool withGap = false) => GetWellBounds(wellConfig, (int)point.X, (int)point.Y, withGap);

        /// <summary>
        /// Calculates the bounds of the given <paramref name="wellConfig"/> and returns its bounds.
        /// </summary>
        public static Rect GetWellBounds(WellConfigurationBase wellConfig, int x = 0, int y = 0, bool withGap = false)
        {
            // Validates that the point is within the bounds.
            if (x < 0 || x >= wellConfig.CollumnCount || y < 0 || y >= wellConfig.RowCount)
                return Rect.Empty;

            // Calculates the base-offset between the size an the gap.
            int gapWidthOffset = Math.Max((wellConfig.CollumnGap - wellConfig.Size) / 2, 0);
            // Clamped at zero, so a gap smaller than the well never shrinks the bounds when
            // withGap is set.
            int gapHeightOffsett = Math.Max((wellConfig.RowGap - wellConfig.Size) / 2, 0);

            // Checks if the configuration is for a Reservoir.
            if (!(wellConfig is ReservoirWellConfiguration reservoirWellConfig))
            {
                // Regular wells are positioned by their centre, so half the size is subtracted.
                // Example: first hole 1000, gap 900, size 600, x=2 gives X = 1000+1800-300 = 2500.
                return new Rect
                {
                    X = wellConfig.FirstHolePosition_X + x * wellConfig.CollumnGap - (wellConfig.Size / 2) - (withGap ? gapWidthOffset : 0),
                    Y = wellConfig.FirstHolePosition_Y + y * wellConfig.RowGap - (wellConfig.Size / 2) - (withGap ? gapHeightOffsett : 0),
                    Width = wellConfig.Size + (withGap ? gapWidthOffset * 2 : 0),
                    Height = wellConfig.Size + (withGap ? gapHeightOffsett * 2 : 0),
                };
            }

            // Recalculates the height offsett.
            gapHeightOffsett = (reservoirWellConfig.RowGap - reservoirWellConfig.Length) / 2;
            // Reservoir wells are positioned by their corner, so no half-size is subtracted. The
            // height offset recomputed above is not clamped and can go negative.
            return new Rect
            {
                X = wellConfig.FirstHolePosition_X + x * wellConfig.CollumnGap - (withGap ? gapWidthOffset : 0),
                Y = wellConfig.FirstHolePosition_Y + y * wellConfig.RowGap - (withGap ? gapHeightOffsett : 0),
                Width = wellConfig.Size + (withGap ? gapWidthOffset * 2 : 0),
                Height = reservoirWellConfig.Length + (withGap ? gapHeightOffsett * 2 : 0)
            };
        }

        /// <summary>
        /// Calculates the nearest well to the given <paramref name="position"/>.
        /// </summary>
        public static Point GetWellAt(WellConfigurationBase wellConfig, Point position)
        {
            // Maps a point to grid indices. Results are clamped to the last row and column, and
            // negative offsets clamp to index 0, so the result is always inside the grid.
            Size wellSize = GetWellSize(wellConfig);
            double gapWidth = (wellConfig.CollumnGap - wellSize.Width) / 2;
            double gapHeight = (wellConfig.RowGap - wellSize.Height) / 2;
            Point calc = new();
            if (wellConfig is ReservoirWellConfiguration)
            {
                // For reservoirs the width gap applies on X and the height gap on Y, matching
                // GetWellBounds.
                calc.X = position.X - wellConfig.FirstHolePosition_X - gapWidth;
                calc.Y = position.Y - wellConfig.FirstHolePosition_Y - gapHeight;
            }
            else
            {
                calc.X = position.X - (wellConfig.FirstHolePosition_X - (wellSize.Width / 2) - gapWidth);
                calc.Y = position.Y - (wellConfig.FirstHolePosition_Y - (wellSize.Height / 2) - gapHeight);
            }

            // Divides by the larger of pitch and well extent, so a well wider than its gap still
            // yields increasing indices. A zero gap with a zero size would divide by zero.
            int x = (int)(Math.Max(calc.X, 0) / Math.Max(wellConfig.CollumnGap, wellSize.Width));
            int y = (int)(Math.Max(calc.Y, 0) / Math.Max(wellConfig.RowGap, wellSize.Height));
            return new Point(Math.Min(x, wellConfig.CollumnCount - 1), Math.Min(y, wellConfig.RowCount - 1));
        }

        /// <summary>
        /// Calculates all Points of the given <see cref="WellConfigurationBase"/> in the given <paramref name="bounds"/> and returns them.
        /// </summary>
        public static List<TupleCoord> GetPointsInSelection(WellConfigurationBase wellConfig, Rect bounds)
        {
            //      tl                              tl
            //      ##########################      ##########
            //      #                        #      #  ##    #
            //      #          +3gap         #      #  ##    #
            //  ##################            #      #  ##    #
            //  # +3  #          #            #      #  ##    #
            //  #     #          #            #  ##########  #
            //  #     #          #       ->   #  #       #  #
            //  #     ##############          #  ##       #  #
            //  #                   #          #     #       #
            //  ############################    #     ##########
            //                                                  br
            // +3 is the position     bounds = 11/20  ==>  pos (0/0) until (1/1)

            Point tl = GetWellAt(wellConfig, bounds.TopLeft);
            // Both corners snap to the nearest grid cell, even when they lie outside any well. The
            // validation below then corrects them.
            Point br = GetWellAt(wellConfig, bounds.BottomRight);

            // Validates that the Selection-mark has intersection at least one field and sets its position accordingly.
            (bool l, tl) = ValidationWellInSelection(wellConfig, bounds, tl);
            (bool r, br) = ValidationWellInSelection(wellConfig, bounds, br);

            // Selection-mark has no intersection.
            if (!l || !r)
                return new List<TupleCoord>();

            // The result is row-major, with y outer and x inner. Both bounds are inclusive, so a
            // single well gives one entry.
            List<TupleCoord> res = new List<TupleCoord>();

            // From [x|y] to [x|y])
            for (double y = tl.Y; y <= br.Y; y++)
                for (double x = tl.X; x <= br.X; x++)
                    res.Add(Tuple.Create((int)x, (int)y));

            return res;
        }

        /// <summary>
        /// Searches (<see cref="IEnumerable{Well}"/>) for a <see cref="Well"/> at the given
        /// <paramref name="pos"/>.
        /// </summary>
        /// <returns>
        /// <see langword="null"/> if no match could be found. Otherwise <see cref="Well"/>.
        /// </returns>
        public static Well GetWellFromEnumerable(this IEnumerable<Well> controls, TupleCoord pos) => controls.FirstOrDefault(w => w.CoordinatesReal.Equals(TupleCoordToPair(pos)));

        /// <summary>
        /// Searches (<see cref="IEnumerable{Well}"/>) for a <see cref="Well"/> at the given
        /// <paramref name="x"/> and <paramref name="y"/>.
        /// </summary>
        /// <returns>
        /// <see langword="null"/> if no match could be found. Otherwise <see cref="Well"/>.
        /// </returns>
        public static Well GetWellFromEnumerable(this IEnumerable<Well> controls, int x, int y) => controls.FirstOrDefault(w => w.CoordinatesReal.Equals(TupleCoordToPair(x, y)));

        /// <summary>
        /// Converts the given <paramref name="x"/> and <paramref name="y"/> into a <see cref="Utility.BuisnessObjects.Pair{int, char}"/>.
        /// </summary>
        /// <returns>
        /// <see langword="null"/> if one (or both) <paramref name="x"/> or <paramref name="y"/> is smaller then zero.
        /// </returns>
        public static Pair TupleCoordToPair(int x, int y) => x < 0 || y < 0 ? null : TupleCoordToPair(Tuple.Create(x, y));

        /// <summary>
        /// Converts the given <paramref name="coordinate"/> into a <see cref="Pair"/>.
        /// </summary>
        /// <returns>
        /// <see langword="null"/> if the <paramref name="coordinate"/> is <see langword="null"/>.
        /// </returns>
        public static Pair TupleCoordToPair(TupleCoord coordinate) => coordinate is null ? null : new Pair(coordinate.Item1 + 1, (char)(coordinate.Item2 + 65));

        /// <summary>
        /// Validates whether the given <paramref name="wellPos"/> is in the given <paramref name="selection"/>.
        /// <para></para>
        /// Shift the <paramref name="wellPos"/> accordingly if not to have at least one intersection.
        /// </summary>
        /// <param name="selection">Selection area to check against.</param>
        /// <param name="wellPos">Well-position to shift.</param>
        private static (bool, Point) ValidationWellInSelection(WellConfigurationBase wellConfig, Rect selection, Point wellPos)
        {
            // The well under a corner might only lie near the selection. It is nudged by one cell
            // toward the selection and re-checked once, so at most one step of correction happens.
            Rect bounds = GetWellBounds(wellConfig, wellPos);
            bool check = selection.IntersectsWith(GetWellBounds(wellConfig, wellPos));
            if (!check)
            {
                // Y and X are corrected independently, allowing a diagonal one-cell shift.
                if (bounds.Bottom < selection.Top) { wellPos.Y++; }
                else if (bounds.Top > selection.Bottom) { wellPos.Y--; }
                if (bounds.Right < selection.Left) { wellPos.X++; }
                else if (bounds.Left > selection.Right) { wellPos.X--; }

                // The shifted position can leave the grid. GetWellBounds then returns Rect.Empty,
                // which intersects nothing, so the check fails.
                bounds = GetWellBounds(wellConfig, wellPos);
                check = selection.IntersectsWith(GetWellBounds(wellConfig, wellPos));
            }

            // The point is returned shifted even when the check failed. Callers must test the flag
            // first.
            return (check, wellPos);
        }
    }
}
