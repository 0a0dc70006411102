/*
 * Works out which wells of each occupied deck section the pipette head cannot use. A well can be
 * blocked because the outer channels would leave a Y band around the deck centre, or because a
 * section to its left stands so high that a tip would hit it. CalcBlockedAreas is the entry point:
 * it clears every section's stored rectangles, then runs the Y check and the Z check for each
 * occupied section. Both checks append BlockedArea rectangles to the sections' MovementArea and
 * return the affected wells. CalcBlockedAreas merges those wells into one dictionary keyed by
 * section. Calling CalcZSectionBlockedAreas on its own appends rectangles without clearing earlier
 * ones.
 */
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Library.MovementCalculation
{
	public static class PipetteMovementAreaHelper
	{
		/// <summary>
		/// Half-width of the reachable Y band: with a deck Width of 12000 the band runs from 3250
		/// to 8750 before offsets and channel spread are applied.
		/// </summary>
		public const int MAX_Y_SHIFT = 2750;
		public const int X_DISTANCE_LEFT = 8500; // the distance if the measured direction is on the left side of the pipette

		/// <summary>
		/// Margin added to the left section's top in the Z check; a neighbour is only checked
		/// further when the height difference plus this margin reaches the tip length.
		/// </summary>
		public const int Z_TIP_LENGTH_SAFTYDISTANCE = 500;

		/// <summary>
		/// Returns, per section, the wells that cannot be used for the chosen step side and channel
		/// spacing, or an empty dictionary when config, its Pipette or its Deck is null; the Z
		/// check also reads config.Tip.
		/// </summary>
		public static Dictionary<Section, List<Well>> CalcBlockedAreas (AssistConfig config, Step step,
			WellSelection selectionTarget, int spacing)
		{
			var dict = new Dictionary<Section, List<Well>> ();
			if (config == null || config.Pipette == null || config.Deck == null)
				return dict;

			// The band is centred on the deck, and a step's OffsetY widens it on both sides, e.g.
			// OffsetY 200 turns 3250..8750 into 3050..8950.
			var centerDeckY = config.Deck.Width / 2;
			var minY = centerDeckY - MAX_Y_SHIFT;
			var maxY = centerDeckY + MAX_Y_SHIFT;

			// Without a step offsetX stays 0; it is passed to the Z check to shift every column's
			// X position.
			var offsetX = 0;
			if (step != null) {
				var offsetY = 0;
				StepAttributeGroup sourceGroup = null;
				// Only Source or Target reads a group; any other selection leaves both offsets at
				// 0.
				switch (selectionTarget) {
					case WellSelection.Source:
						sourceGroup = step.GetValueGroup (StepAttributeGroupTypes.Source);
						break;
					case WellSelection.Target:
						sourceGroup = step.GetValueGroup (StepAttributeGroupTypes.Target);
						break;
				}

				if (sourceGroup != null) {
					offsetY = sourceGroup.GetValue<int?> (StepAttributeValueTypes.OffsetY) ?? 0;
					offsetX = sourceGroup.GetValue<int?> (StepAttributeValueTypes.OffsetX) ?? 0;
				}

				minY -= offsetY;
				maxY += offsetY;
			}

			var section = config.Deck.Sections.Where (s => s.LabwareContent != null);
			// Both checks only append to BlockedAreas, so all rectangles are cleared first;
			// otherwise repeated calls would pile up stale rectangles.
			section.ForEach (s => {
				var moveArea = s.SectionContent.MovementArea;
				if (moveArea != null && !moveArea.BlockedAreas.IsNullOrEmpty ()) {
					s.SectionContent.MovementArea.BlockedAreas.Clear ();
				}
			});

			foreach (var current in config.Deck.Sections.Where (s => s.LabwareContent != null)) {
				var ySectionBlockedAreas = new List<Well> ();

				var xLeftChannelPosition = 0; // X coordinate of the first active channel/pipette
				var xRightChannelPosition = 0; // X coordinate of the last active channel/pipette

				// Spacing options are computed on demand; a section that still has none afterwards
				// gets neither Y nor Z blocking.
				if (!current.SectionContent.AvailableSpacing.Any ())
					current.SectionContent.CalcSpacing (config.Pipette, current.ContentOrientation, current.Content);

				if (current.SectionContent.AvailableSpacing.Any ()) {
					// Falls back to the section's first available spacing when the requested one
					// is not offered.
					var usedSpacing = current.SectionContent.AvailableSpacing.Any (s => s.Spacing == spacing)
						? spacing
						: current.SectionContent.AvailableSpacing.FirstOrDefault ().Spacing;

					// Pushes the band edges outward by half the span of the channel row, e.g. 8
					// channels at spacing 900 give 3.5 × 900 = 3150, so 3250 becomes 100 and 8750
					// becomes 11900.
					xLeftChannelPosition = minY - (int) (((config.Pipette.Channels - 1) / 2.0) * usedSpacing);
					xRightChannelPosition = maxY + (int) (((config.Pipette.Channels - 1) / 2.0) * usedSpacing);

					// Reservoirs skip the Y check but still go through the Z check below.
					if (!(current.LabwareContent is Labware.Reservoir.Reservoir)) {
						ySectionBlockedAreas.AddRange (CalcYSectionBlockedAreas (config, current, xLeftChannelPosition, xRightChannelPosition));

						List<Well> existingList;
						// Creates the list on first use so that wells from both checks for one
						// section accumulate under a single key.
						if (!dict.TryGetValue (current, out existingList)) {
							existingList = new List<Well> ();
							dict [current] = existingList;
						}
						existingList.AddRange (ySectionBlockedAreas.Distinct ().ToList ());

					}

					// The Z check returns wells keyed by neighbouring sections to the right, so
					// its results land on other sections' entries, not on current.
					var zBlockedAreas = CalcZSectionBlockedAreas (config, current, offsetX);
					if (zBlockedAreas != null) {
						foreach (var zBlockedArea in zBlockedAreas) {
							List<Well> existingList;
							if (!dict.TryGetValue (zBlockedArea.Key, out existingList)) {
								existingList = new List<Well> ();
								dict [zBlockedArea.Key] = existingList;
							}
							existingList.AddRange (zBlockedArea.Value.Distinct ().ToList ());
						}
					}
				}
			}

			return dict;
		}

		/// <summary>
		/// Blocks the leftmost columns of each occupied section that starts after section and
		/// within X_DISTANCE_LEFT of its right edge, when section is tall enough above it. It
		/// appends a rectangle to each affected neighbour's MovementArea and returns the blocked
		/// wells keyed by that neighbour.
		/// </summary>
		public static Dictionary<Section, List<Well>> CalcZSectionBlockedAreas (AssistConfig config, Section section, int offset)
		{
			// -> Receiver Search
			var dict = new Dictionary<Section, List<Well>> ();
			var containingSections = config
				.Deck.Sections
				.Where(s => s.LabwareContent != null)
				.ToList();

			var sectionRightX = section.Location_X + section.Length;
			// A neighbour qualifies when its left X is greater than section's left X and less than
			// sectionRightX + 8500, which includes sections overlapping section in X.
			var rightSections = containingSections.Where (s => s.Location_X > section.Location_X && s.Location_X < (sectionRightX + X_DISTANCE_LEFT));

			if (rightSections.Any ()) {
				foreach (var rightSection in rightSections) {
					// How far into the neighbour the blocked zone reaches, e.g. section at X 1000
					// with Length 12000 ends at 13000, and a neighbour at 14000 gives 8500 − 1000
					// = 7500.
					int distanceX = X_DISTANCE_LEFT - (rightSection.Location_X - sectionRightX);
					if (distanceX <= 0)
						continue;

					// height + safty distance for list exchange
					if (section.Content.Measurements.HeightMM + section.Depth + Z_TIP_LENGTH_SAFTYDISTANCE - (rightSection.Content.Measurements.HeightMM + rightSection.Depth) < config.Tip.LengthMM) {
						continue;
					}

					// Reached only when section's height plus depth plus 500, minus the
					// neighbour's height plus depth, is at least the tip length.
					var blockedWellList = new List<Well> ();

					// For a reservoir the first hole X is moved by half the well Size in landscape
					// or half its Length in portrait.
					var firstHoleXPosition = rightSection.Content.GetFirstHolePositionByOrientation (rightSection.ContentOrientation).X;
					if (rightSection.Content is Labware.Reservoir.Reservoir)
						firstHoleXPosition = firstHoleXPosition + (rightSection.ContentOrientation == Orientation.Landscape ? rightSection.Content.Wells?.Size ?? 0 : (rightSection.Content.Wells as ReservoirWellConfiguration)?.Length ?? 0) / 2;

					// Orientation picks which well axis runs along deck X: columns in landscape,
					// rows in portrait.
					var rows = rightSection.ContentOrientation == Orientation.Landscape ? rightSection.Content.Wells.CollumnCount : rightSection.Content.Wells.RowCount;

					var cw = rightSection.ContentOrientation == Orientation.Landscape ? rightSection.Content.Wells.CollumnGap : rightSection.Content.Wells.RowGap;
					// A single-column reservoir has a zero gap, so its well size or length is used
					// as the step; otherwise every column would test the same X.
					if (cw == 0 && rightSection.Content is Labware.Reservoir.Reservoir && rightSection.Content.Wells?.CollumnCount == 1)
						cw = (rightSection.ContentOrientation == Orientation.Landscape ? rightSection.Content.Wells?.Size ?? 0 : (rightSection.Content.Wells as ReservoirWellConfiguration)?.Length ?? 0);

					// railPosition tracks the X extent of the blocked rectangle, starting half a
					// gap before the first hole, or at the first hole for reservoirs.
					var railPosition = (int)rightSection.Content.GetFirstHolePositionByOrientation(rightSection.ContentOrientation).X - (cw / 2);
					if (rightSection.Content is Labware.Reservoir.Reservoir)
						railPosition = (int)rightSection.Content.GetFirstHolePositionByOrientation(rightSection.ContentOrientation).X;

					for (int col = 0; col < rows; col++)
					{
						// Columns are blocked from the left until one, shifted by offset, reaches
						// distanceX, e.g. first hole 1400, gap 900, distanceX 3000 blocks 1400 and
						// 2300, stops at 3200, and the rail ends at 950 + 1800 = 2750.
						if (firstHoleXPosition + col * cw + offset >= distanceX)
							break;

						railPosition += cw;
						blockedWellList.AddRange(rightSection.Content.Wells.WellInformations.Where(w => w.CoordinatesCalc.Item1 == col));

						// When every column is blocked, the rectangle spans the neighbour's whole
						// length.
						if (col + 1 == rows)
							railPosition = rightSection.Length;
					}

					if (blockedWellList.Any ()) {
						BlockedArea newBlockedarea = null;
						// The rectangle starts at the section origin; the blocked extent and the
						// footprint side trade places between SizeX and SizeY in portrait.
						var ph = rightSection.ContentOrientation == Orientation.Landscape ? rightSection.Content.Measurements.FootprintWidthMM : rightSection.Content.Measurements.FootprintLengthMM;
						if (rightSection.ContentOrientation == Orientation.Landscape) {
							newBlockedarea = new BlockedArea (0, 0, railPosition, ph, blockedWellList);
						}
						else {
							newBlockedarea = new BlockedArea (0, 0, ph, railPosition, blockedWellList);
						}

						// Mutates the neighbour's movement area, which is why CalcBlockedAreas
						// clears all rectangles first.
						rightSection.SectionContent.MovementArea.BlockedAreas.Add (newBlockedarea);

						List<Well> existingList;
						if (!dict.TryGetValue (rightSection, out existingList)) {
							existingList = new List<Well> ();
							dict [rightSection] = existingList;
						}
						existingList.AddRange (blockedWellList);
					}
				}
			}

			return dict;
		}

		/// <summary>
		/// Blocks rows of section whose deck Y lies outside firstChannelMin..lastChannelMax,
		/// working inward from each footprint edge. It appends at most one rectangle per side to
		/// the section's MovementArea.
		/// </summary>
		private static List<Well> CalcYSectionBlockedAreas(AssistConfig config, Section section,
														   int firstChannelMin, int lastChannelMax)
		{
			var listToReturn = new List<Well>();

			var startSectionY = section.Location_Y;
			// The footprint side along deck Y depends on orientation; rowCount and rw likewise
			// take rows in landscape and columns in portrait.
			var endSectionY = section.Location_Y + (section.ContentOrientation == ASSIST_Plus.Library.Labware.Deck.Orientation.Portrait ? section.Content.Measurements.FootprintLengthMM : section.Content.Measurements.FootprintWidthMM);
			var rowCount = section.ContentOrientation == Orientation.Landscape ? section.Content.Wells.RowCount : section.Content.Wells.CollumnCount;
			var rw = section.ContentOrientation == Orientation.Landscape ? section.Content.Wells.RowGap : section.Content.Wells.CollumnGap;

			// Find the blocked holes on the left (from the pipetting side), which means on the top (for non rotated sections)
			if (startSectionY < firstChannelMin)
			{
				var blockedWellList = new List<Well>();
				var firstHolePosition = section.Content.GetFirstHolePositionByOrientation(section.ContentOrientation);
				// FIND THE ROW THAT IS FREE FOR TIPPING
				int railPosition = (int)firstHolePosition.Y - (rw / 2);
				for (int row = 0; row < rowCount; row++)
				{
					// Row positions are absolute deck Y, e.g. section Y 0, first hole 1100, gap
					// 900, firstChannelMin 2500 blocks 1100 and 2000, stops at 2900, and the rail
					// reaches 650 + 1800 = 2450.
					if (startSectionY + firstHolePosition.Y + rw*row >= firstChannelMin)
						break;
					railPosition += rw;
					blockedWellList.AddRange(section.Content.Wells.WellInformations.Where(w => w.CoordinatesCalc.Item2 == row));
				}

				if (blockedWellList.Any())
				{
					// In landscape the rectangle covers the top rows across the full length; in
					// portrait it sits at FootprintLengthMM minus its width, with sizes swapped.
					BlockedArea newBlockedArea = null;

					if (section.ContentOrientation == Orientation.Landscape)
						newBlockedArea = new BlockedArea(0, 0, section.Length, railPosition, blockedWellList);
					else
						newBlockedArea = new BlockedArea(section.Content.Measurements.FootprintLengthMM - railPosition, 0, railPosition, section.Length, blockedWellList);

					section.SectionContent.MovementArea.BlockedAreas.Add(newBlockedArea);

					listToReturn.AddRange(blockedWellList);
				}
			}

			// Find the blocked holes on the right (the opposite side for pipeeting), which means on the bottom (for non rotated sections)
			if (lastChannelMax < endSectionY)
			{
				var blockedWellList = new List<Well>();
				var firstHolePosition = section.Content.GetFirstHolePositionByOrientation(section.ContentOrientation);
				// Absolute Y of the last row; rows are then walked backward from it.
				var lastHolePosition = startSectionY + (int)firstHolePosition.Y + (rowCount - 1) * rw;
				// The rail starts as the distance from the last hole to the footprint end minus
				// half a gap, and grows by one gap per blocked row.
				var railPosition = (section.Location_Y + (section.ContentOrientation == Orientation.Portrait ? section.Content.Measurements.FootprintLengthMM : section.Content.Measurements.FootprintWidthMM)) - lastHolePosition -(rw / 2);

				for (var row = rowCount - 1; row >= 0; row--)
				{
					// Stops at the first row at or below lastChannelMax, e.g. last hole 7400, gap
					// 900, limit 6000 blocks 7400 and 6500 and stops at 5600.
					if (lastHolePosition - ((rowCount - row - 1) * rw) <= lastChannelMax)
						break;

					railPosition += rw;
					blockedWellList.AddRange(section.Content.Wells.WellInformations.Where(w => w.CoordinatesCalc.Item2 == row));
				}

				if (blockedWellList.Any())
				{
					// In landscape the rectangle starts at lastChannelMax measured from the
					// section's Y; in portrait it sits at the origin with sizes swapped.
					BlockedArea newBlockedArea = null;

					if (section.ContentOrientation == Orientation.Landscape)
						newBlockedArea = new BlockedArea(0, lastChannelMax - startSectionY, section.Length, railPosition, blockedWellList);
					else
						newBlockedArea = new BlockedArea(0, 0, railPosition, section.Length, blockedWellList);

					section.SectionContent.MovementArea.BlockedAreas.Add(newBlockedArea);

					listToReturn.AddRange(blockedWellList);
				}

			}

			// Duplicates arise when both the top and the bottom loop block the same row.
			return listToReturn.Distinct().ToList();
		}
	}
}
