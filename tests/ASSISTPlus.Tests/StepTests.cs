/*
 * Tests the step model. CreateStep builds value groups whose order, values and defaults come from
 * attributes on the group and value enums. Groups offer typed get and set. Value changes raise
 * ValidationNeeded and are seen by the change tracker. Stored tip change values convert to and
 * from localized text, and DefaultValueProvider loads the default files.
 */
using System;
using System.IO;
using System.Linq;
using ASSIST_Plus.Data;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.DefaultProvider;
using ASSIST_Plus.Library.Helper;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Utility.Attribute;
using Xunit;

namespace ASSISTPlus.Tests
{
    public class StepTests
    {
        [Theory]
        [InlineData(StepTypes.Transfer, "Source Target Pipetting Aspiration Dispense Tips SourceMix TargetMix TipTouchTarget Various")]
        [InlineData(StepTypes.ManualFilling, "ManualVolume")]
        [InlineData(StepTypes.Marker, "")]
        public void CreateStep_YieldsTheGroupsOfItsTypeWithTheirDefaults(StepTypes type, string groups)
        {
            var step = Step.CreateStep(type);

            // Groups appear in their declared order; a Marker step has none, giving an empty
            // string.
            Assert.Equal(groups, string.Join(" ", step.ValueGroups.Select(g => g.TypeText)));
            // IsNew is true for every type except the two manual filling types; among the cases
            // above only ManualFilling expects false.
            Assert.Equal(type != StepTypes.ManualFilling && type != StepTypes.ManualFilling_First, step.IsNew);
            foreach (var group in step.ValueGroups)
            {
                // A group's values must match the value types its group attribute declares, in the
                // same order. Each value must start at its own attribute's DefaultValue.
                var declared = group.Type.GetAttribute<StepAttributeGroupTypesAttribute>(AttributeImplementationKind.All).Values;
                Assert.Equal(declared, group.Values.Select(v => v.Type));
                foreach (var value in group.Values)
                    Assert.Equal(value.Type.GetAttribute<StepAttributeValueTypesAttribute>(AttributeImplementationKind.All).DefaultValue, GetBoxed(value));
            }
        }

        private static object GetBoxed(StepAttributeValue value)
        {
            var valueType = value.Type.GetAttribute<StepAttributeValueTypesAttribute>(AttributeImplementationKind.All).ValueType;
            // GetValue is generic, so reflection closes it over the value's declared ValueType.
            // The test below shows that any other type argument throws. The boxed result compares
            // with the attribute's DefaultValue object.
            return typeof(StepAttributeValue).GetMethod(nameof(StepAttributeValue.GetValue)).MakeGenericMethod(valueType).Invoke(value, null);
        }

        [Fact]
        public void StepAttributeGroup_SetValueThenGetValue_NeedsTheDeclaredType()
        {
            var step = Step.CreateStep(StepTypes.Transfer);
            var target = step.GetValueGroup(StepAttributeGroupTypes.Target);
            var pipetting = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);

            // OffsetX is set as int?, while setting OffsetY with a plain int throws below. The
            // type argument must be the declared one; an int is not converted to int?.
            target.SetValue<int?>(StepAttributeValueTypes.OffsetX, 150);
            pipetting.SetValue(StepAttributeValueTypes.LastAspirationBackTo, "Waste");
            Assert.Equal(150, target.GetValue<int?>(StepAttributeValueTypes.OffsetX));
            Assert.Equal("Waste", pipetting.GetValue<string>(StepAttributeValueTypes.LastAspirationBackTo));

            Assert.Throws<NotImplementedException>(() => target.SetValue(StepAttributeValueTypes.OffsetY, 150));
            Assert.Throws<NotImplementedException>(() => pipetting.GetValue<int>(StepAttributeValueTypes.DispenseType));
            // A group only holds the values its type declares.
            Assert.Null(step.GetValueGroup(StepAttributeGroupTypes.Message));
            // A group returns null for a value type it does not declare.
            Assert.Null(target.GetValueItem(StepAttributeValueTypes.MixVolume));
        }

        [Fact]
        public void Step_ChangeTracking_MarksValueChangesWhileActive()
        {
            var created = Step.CreateStep(StepTypes.Delay);
            var changed = StepAttributeValueTypes.Unknown;
            created.ValidationNeeded += (s, e) => changed = e.ChangedValueType;
            // Setting ResetSimulation to false first shows that the value change sets it back to
            // true. The same change raises ValidationNeeded, which names DelayTime.
            created.ResetSimulation = false;
            created.GetValueGroup(StepAttributeGroupTypes.Delay).SetValue(StepAttributeValueTypes.DelayTime, 20);
            Assert.Equal(StepAttributeValueTypes.DelayTime, changed);
            Assert.True(created.ResetSimulation);

            var file = new MemoryStream();
            // The step round-trips through XML in memory. ResetChangeTracker then marks the loaded
            // state as saved.
            Assert.True(DataAccess.WriteXml(created, file));
            file.Position = 0;
            Assert.True(DataAccess.ReadXml(file, out Step step, typeof(Step)));
            step.ResetChangeTracker();
            Assert.False(step.UnsavedChanges());

            var delay = step.GetValueGroup(StepAttributeGroupTypes.Delay);
            // DelayTime is set to the value it already holds, 20, which does not count as a
            // change; ContinueOnRun does.
            delay.SetValue(StepAttributeValueTypes.DelayTime, 20);
            Assert.False(step.UnsavedChanges());
            delay.SetValue(StepAttributeValueTypes.ContinueOnRun, true);
            Assert.True(step.UnsavedChanges());
        }

        [Fact]
        public void Step_TipChange_AsksForTheVolumeTabToo()
        {
            var step = Step.CreateStep(StepTypes.RepeatDispense);
            StepAttributeGroupTypes[] tabs = null;
            // The handler keeps the ValidationTabs declared on the attribute of the changed value
            // type.
            step.ValidationNeeded += (s, e) => tabs = e.ChangedValueType.GetAttribute<StepAttributeValueTypesAttribute>(AttributeImplementationKind.All).ValidationTabs;

            step.GetValueGroup(StepAttributeGroupTypes.Tips).SetValue(StepAttributeValueTypes.TipChange, "TipChange_ModeB");

            Assert.Contains(StepAttributeGroupTypes.Volume, tabs);
            Assert.Contains(StepAttributeGroupTypes.Tips, tabs);
        }

        [Fact]
        public void TipChangeAttributeHelper_ConvertsBetweenStoredValueAndText()
        {
            // Localization is replaced by a function that prefixes "text ", so the expected texts
            // are predictable.
            Library.GetLocalizedString = key => "text " + key;
            var dropDown = StepAttributeValueTypes.TipChange.GetAttribute<DropDownValueAttribute>();

            // For RepeatDispense the text key gets the step type after "TipChange_". A null stored
            // value falls back to the third argument. ConvertToAttributeValue turns the Mix text
            // back into "TipChange_ModeA".
            Assert.Equal("text TipChange_RepeatDispense_ModeB", TipChangeAttributeHelper.ConvertToDisplayText("TipChange_ModeB", StepTypes.RepeatDispense));
            Assert.Equal("text TipChange_Never", TipChangeAttributeHelper.ConvertToDisplayText(null, StepTypes.Mix, "TipChange_Never"));
            Assert.Equal("TipChange_ModeA", TipChangeAttributeHelper.ConvertToAttributeValue("text TipChange_Mix_ModeA", StepTypes.Mix, dropDown));
            // Step types without own texts use the dropdown values; unknown texts stay as they are.
            Assert.Equal("TipChange_ModeC", TipChangeAttributeHelper.ConvertToAttributeValue("text TipChange_ModeC", StepTypes.Delay, dropDown));
            Assert.Equal("other", TipChangeAttributeHelper.ConvertToAttributeValue("other", StepTypes.Transfer, dropDown));
        }

        [Fact]
        public void DefaultValueProvider_LoadFiles_ReadsTheShippedFiles()
        {
            // A folder with a fresh GUID name does not exist. Loading from it leaves no pipette
            // defaults and no step defaults, and no exception is thrown.
            DefaultValueProvider.LoadFiles(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            Assert.Empty(DefaultValueProvider.PipetteDefaults);
            Assert.Null(DefaultValueProvider.StepDefaults);

            // Without an argument the shipped files are read. The provider is static, so the
            // values loaded here stay for the rest of the process.
            DefaultValueProvider.LoadFiles();
            Assert.Equal(12500, DefaultValueProvider.PipetteDefaults[12500].Max);
            Assert.Equal(10, DefaultValueProvider.StepDefaults.Speed.MaxValue);
            Assert.Equal("TipChange_AfterStep", DefaultValueProvider.StepDefaults.TipChange.Single(t => t.StepType == (int)StepTypes.Mix).Value);
        }
    }
}
