/*
 * Brings a protocol configuration's steps back in line after the pipette or a deck section's
 * content changes. ModifySteps walks every step and, for each requested action, calls one handler
 * that clamps or resets stored values. Dispense and mix volumes are checked against the pipette
 * maximum, manual fill volumes against the new well volume, and X/Y offsets against the new
 * content's range, while heights are recalculated through the height helper. Handlers edit step
 * attribute groups in place and write lists back through SetValue, and config validation is off
 * for the whole pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Library.Helper;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;

namespace ASSIST_Plus.Library.ContentChange
{
	public class ContentChangeHelper
	{
		public static void ModifySteps(List<ContentChangeAction> actions, AssistConfig config, Labware.Pipette.Pipette pipette, Section section = null, IDeckContent newContentItem = null)
		{
			if (config != null)
			{
				// Resolves to -1 when the deck, its sections or the section itself is missing; the
				// offset handler then does nothing.
				int sectionIndex = config.Deck?.Sections?.IndexOf(section) ?? -1;
				// Validation is switched off while steps are edited and switched back on only
				// after every step and action has been handled.
				config.DisableValidation();

				foreach (Step step in config.Steps)
				{
					foreach (ContentChangeAction action in actions)
					{
						switch (action)
						{
							case ContentChangeAction.PipetteVolumeChanged:
								ModifyVolumeValuesFromPipette(step, pipette);
								break;
							case ContentChangeAction.ContentVolume:
								ModifyContentVolumeValues(step, sectionIndex, newContentItem);
								break;
							case ContentChangeAction.Heights:
								ModifyHeightValues(step, config, section, newContentItem);
								break;
							case ContentChangeAction.Offset:
								ModifyOffsetValues(step, section, sectionIndex, newContentItem);
								break;
						}
					}
				}
				config.EnableValidation();
			}
		}

		private static void ModifyVolumeValuesFromPipette(Step step, Labware.Pipette.Pipette selectedPipette)
		{
			if (step != null)
			{
				StepAttributeGroup actionGroup = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);
				if (actionGroup != null)
				{
					int dispenseSum = 0;
					// For repeat dispense with DispenseType false, the first and last dispense
					// volumes count on top of each dispense volume.
					if (step.Type == StepTypes.RepeatDispense && !actionGroup.GetValue<bool>(StepAttributeValueTypes.DispenseType))
					{
						dispenseSum += actionGroup.GetValue<int>(StepAttributeValueTypes.FirstDispenseVolume);
						dispenseSum += actionGroup.GetValue<int>(StepAttributeValueTypes.LastDispenseVolume);
					}

					bool sanitiseFirstDispenseAndLast = false;
					List<VolumeElement> values = actionGroup.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume);
					if (!values.IsNullOrEmpty())
					{
						// check the volume
						foreach (VolumeElement item in values)
						{
							// Example: first 10, last 5 and max 200 give 190 + 15 = 205 > 200 for
							// an element of 190, so it falls back to the pipette default and first
							// and last are reset too.
							if (item.Volume + dispenseSum > selectedPipette.MaxVolume)
							{
								sanitiseFirstDispenseAndLast = true;
								item.Volume = selectedPipette.PipetteDefaults.Default;
							}
						}
						
						actionGroup.SetValue(StepAttributeValueTypes.DispenseVolume, values);
					}

					// First and last are reset whenever any dispense element overflowed, even when
					// they were not counted in the sum.
					if (sanitiseFirstDispenseAndLast)
					{
						actionGroup.SetValue(StepAttributeValueTypes.FirstDispenseVolume, selectedPipette.PipetteDefaults.FirstDispense);
						actionGroup.SetValue(StepAttributeValueTypes.LastDispenseVolume, selectedPipette.PipetteDefaults.LastDispense);
					}
				}

				StepAttributeGroup sourceMixGroup = step.GetValueGroup(StepAttributeGroupTypes.SourceMix);
				// Mix volumes above the pipette maximum fall back to the pipette's own source and
				// target mix defaults.
				if (sourceMixGroup != null && sourceMixGroup.GetValue<int>(StepAttributeValueTypes.MixVolume) > selectedPipette.MaxVolume)
				{
					sourceMixGroup.SetValue(StepAttributeValueTypes.MixVolume, selectedPipette.PipetteDefaults.SourceMixVolume);
				}

				StepAttributeGroup targetMixGroup = step.GetValueGroup(StepAttributeGroupTypes.TargetMix);
				if (targetMixGroup != null && targetMixGroup.GetValue<int>(StepAttributeValueTypes.MixVolume) > selectedPipette.MaxVolume)
				{
					targetMixGroup.SetValue(StepAttributeValueTypes.MixVolume, selectedPipette.PipetteDefaults.TargetMixVolume);
				}
			}
		}

		private static void ModifyContentVolumeValues(Step step, int sectionIndex, IDeckContent newSectionContent)
		{
			if (step != null)
			{
				// Only manual filling steps carry per-section volumes to clamp.
				if (step.Type == StepTypes.ManualFilling || step.Type == StepTypes.ManualFilling_First)
				{
					StepAttributeGroup actionGroup = step.GetValueGroup(StepAttributeGroupTypes.ManualVolume);
					if (actionGroup != null)
					{
						List<ManualVolumeElement> values = actionGroup.GetValue<List<ManualVolumeElement>>(StepAttributeValueTypes.ManualVolume);
						bool rolledOver = false;
						foreach (ManualVolumeElement item in values)
						{
							// Only elements in the changed section are clamped, down to the new
							// nominal well volume.
							if (item.Section == sectionIndex && item.Volume > newSectionContent.Wells.NominalWellVolume)
							{
								rolledOver = true;
								item.Volume = newSectionContent.Wells.NominalWellVolume;
							}
						}

						// group the manual steps by the volume for merging
						List<IGrouping<int, ManualVolumeElement>> groups = values.Where(v => v.Section == sectionIndex).GroupBy(v => v.Volume).ToList();
						foreach (IGrouping<int, ManualVolumeElement> group in groups)
						{
							if (group.Count() > 1)
							{
								// Groups whose elements all share one ColorIndex stay separate.
								// Example: 300 in colour 1 clamped to 250 and 250 in colour 2 form
								// one group, so the second's wells join the first and the second
								// is removed.
								if (group.Select(v => v.ColorIndex).Distinct().Count() > 1)
								{
									ManualVolumeElement item = group.FirstOrDefault();
									foreach (ManualVolumeElement target in group.Skip(1))
									{
										rolledOver = true;
										item.WellCoordinates.AddRange(target.WellCoordinates);
										values.Remove(target);
									}
								}
							}
						}

						// The list is written back only when something was clamped or merged.
						if (rolledOver)
						{
							actionGroup.SetValue(StepAttributeValueTypes.ManualVolume, values);
						}
					}
				}
			}
		}

		private static void ModifyHeightValues(Step step, AssistConfig config, Section section, IDeckContent newSectionContent)
		{
			if (step != null)
			{
				Tuple<Section, IDeckContent> changeTuple = new Tuple<Section, IDeckContent>(section, newSectionContent);

				// The safety bottom distance is updated before step heights are recalculated, both
				// with the same section and content pair.
				HeightCalculationHelper.UpdateSafetyBottomDistance(step, config, changeTuple);
				HeightCalculationHelper.CalculateStepHeights(step, config, StepAttributeValueTypes.Heights, changeTuple);
			}
		}


		private static void ModifyOffsetValues(Step step, Section section, int sectionIndex, IDeckContent newContentItem)
		{
			// Skipped when the section is not on the deck or no new content is given.
			if (step != null && sectionIndex >= 0 && newContentItem != null)
			{
				int offsetXRange = OffsetHelper.GetOffsettElementWidth(section, newContentItem);
				int offsetYRange = OffsetHelper.GetOffsettElementHeight(section, newContentItem);

				StepAttributeGroup sourceGroup = step.GetValueGroup(StepAttributeGroupTypes.Source);
				CheckOffsetValue(sectionIndex, offsetXRange, offsetYRange, sourceGroup);

				StepAttributeGroup targetGroup = step.GetValueGroup(StepAttributeGroupTypes.Target);
				CheckOffsetValue(sectionIndex, offsetXRange, offsetYRange, targetGroup);
			}
		}

		private static void CheckOffsetValue(int sectionIndex, int offsetXRange, int offsetYRange, StepAttributeGroup group)
		{
			if (group != null)
			{
				// Only groups whose selection points at the changed section are checked.
				if ((group?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement()).DeckSection == sectionIndex)
				{
					// A missing offset counts as 0. Example: with a range of 5, an offset of -7 is
					// reset to the step default, or to 0 when there are no defaults, while -5 is
					// kept.
					if (Math.Abs(group.GetValue<int?>(StepAttributeValueTypes.OffsetX) ?? 0) > offsetXRange)
					{
						group.SetValue<int?>(StepAttributeValueTypes.OffsetX, DefaultProvider.DefaultValueProvider.StepDefaults?.OffsetX ?? 0);
					}
					if (Math.Abs(group.GetValue<int?>(StepAttributeValueTypes.OffsetY) ?? 0) > offsetYRange)
					{
						group.SetValue<int?>(StepAttributeValueTypes.OffsetY, DefaultProvider.DefaultValueProvider.StepDefaults?.OffsetY ?? 0);
					}
				}
			}
		}
	}
}
