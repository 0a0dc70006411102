/*
 * Lists every value a step group can hold and, through attributes, how each one is stored and
 * edited. The StepAttributeValueTypes attribute gives the name written to the method file, the
 * default, the exact value type and, for some members, three flags and a list of groups. A second
 * attribute picks the editor kind: NumericValue, RangeValue, CheckBoxValue, DropDownValue or
 * TextValue. Members without an editor attribute hold lists or objects such as SelectionElement,
 * VolumeElement or HeightElement. The StepAttributeGroupTypes members list which values each group
 * contains.
 */
using System.Collections.Generic;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;

namespace ASSIST_Plus.Library.Steps.Enums
{
    /// <summary>
    /// The values of the step groups. The member names are written to the method file
    /// (StepAttributeValue.TypeText); GetValue/SetValue need exactly the ValueType of the
    /// <see cref="StepAttributeValueTypesAttribute"/>. Heights and distances are in 0.01 mm,
    /// volumes in 0.01 µl.
    /// </summary>
    public enum StepAttributeValueTypes
    {
        /// <summary>
        /// Unknown is 0, the enum's default, and carries no attribute.
        /// </summary>
        Unknown = 0,

        #region Source, Target, Waste

        [StepAttributeValueTypes(nameof(Selection), null, typeof(SelectionElement), true, true, true,
            StepAttributeGroupTypes.Target, StepAttributeGroupTypes.Volume, StepAttributeGroupTypes.SourceMix, StepAttributeGroupTypes.TargetMix)]
        Selection,

        /// <summary>
        /// The type is int? rather than int so that the default can be null. The range of -1000 to
        /// 1000 in 0.01 mm is ±10 mm.
        /// </summary>
        [StepAttributeValueTypes(nameof(OffsetX), null, typeof(int?), StepAttributeGroupTypes.Target)]
        [NumericValue(0, -1000, 1000, 100, 10, 2, "mm")]
        OffsetX,

        [StepAttributeValueTypes(nameof(OffsetY), null, typeof(int?), StepAttributeGroupTypes.Target)]
        [NumericValue(0, -1000, 1000, 100, 10, 2, "mm")]
        OffsetY,

        /// <summary>
        /// WasteHeight is a plain int with a default of 0 and a range of 0 to 15000, which is 0 to
        /// 150 mm.
        /// </summary>
        [StepAttributeValueTypes(nameof(WasteHeight), 0, typeof(int))]
        [NumericValue(0, 0, 15000, 100, 10, 2, "mm")]
        WasteHeight,

        #endregion

        #region Global

        /// <summary>
        /// Like the other list and object values, SectionOffsets has a null default and no editor
        /// attribute.
        /// </summary>
        [StepAttributeValueTypes(nameof(SectionOffsets), null, typeof(List<SectionOffsetElement>))]
        SectionOffsets,

        /// <summary>
        /// The first NumericValue argument repeats the default. 500 is 5 mm, within a range of 0 to
        /// 50 mm.
        /// </summary>
        [StepAttributeValueTypes(nameof(ClearanceHeight), 500, typeof(int))]
        [NumericValue(500, 0, 5000, 100, 10, 2, "mm")]
        ClearanceHeight,

        #endregion

        #region Pipetting

        /// <summary>
        /// DispenseVolume holds a list of VolumeElement in 0.01 µl, so 100 µl is stored as 10000.
        /// </summary>
        [StepAttributeValueTypes(nameof(DispenseVolume), null, typeof(List<VolumeElement>), true, true, true,
            StepAttributeGroupTypes.Volume, StepAttributeGroupTypes.SourceMix, StepAttributeGroupTypes.TargetMix)]
        DispenseVolume,

        /// <summary> true: single transfer, false: repeat dispense (multi aspirate). </summary>
        [StepAttributeValueTypes(nameof(DispenseType), false, typeof(bool), true, true, false,
            StepAttributeGroupTypes.Volume, StepAttributeGroupTypes.SourceMix, StepAttributeGroupTypes.TargetMix)]
        [CheckBoxValue("DispenseType_SingleTransfer", "DispenseType_RepeatDispense")]
        DispenseType,

        /// <summary>
        /// The first and last dispense volumes are plain ints in 0.01 µl with a default of 0.
        /// </summary>
        [StepAttributeValueTypes(nameof(FirstDispenseVolume), 0, typeof(int), true, true, false, StepAttributeGroupTypes.Volume)]
        FirstDispenseVolume,

        [StepAttributeValueTypes(nameof(LastDispenseVolume), 0, typeof(int), true, true, false, StepAttributeGroupTypes.Volume)]
        LastDispenseVolume,

        /// <summary>
        /// The first DropDownValue argument equals the default given before it, and the rest are
        /// the choices in order. Where the index is written to the device, order matters:
        /// TipChange_AfterStep is index 1, after TipChange_Never at 0.
        /// </summary>
        [StepAttributeValueTypes(nameof(LastDispenseType), "Source", typeof(string), StepAttributeGroupTypes.Volume, StepAttributeGroupTypes.Tips)]
        [DropDownValue("Source", "Source", "Tip")]
        LastDispenseType,

        [StepAttributeValueTypes(nameof(LastAspirationBackTo), "Tip", typeof(string), StepAttributeGroupTypes.Volume, StepAttributeGroupTypes.Tips)]
        [DropDownValue("Tip", "Tip", "Waste")]
        LastAspirationBackTo,

        /// <summary> true: one volume for all wells, false: a volume per well. </summary>
        [StepAttributeValueTypes(nameof(VolumeConfigType), false, typeof(bool), StepAttributeGroupTypes.Volume)]
        [CheckBoxValue("VolumeConfigType_FixVolume", "VolumeConfigType_VariableVolume")]
        VolumeConfigType,

        /// <summary>
        /// The default of 5 lies within 1 to 10. StepDefaults.AspirationSpeed, a
        /// RangeValueAttribute read from the defaults file, overrides this range.
        /// </summary>
        [StepAttributeValueTypes(nameof(AspirationSpeed), 5, typeof(int))]
        [RangeValue(5, 1, 10, 1)]
        AspirationSpeed,

        [StepAttributeValueTypes(nameof(DispenseSpeed), 5, typeof(int))]
        [RangeValue(5, 1, 10, 1)]
        DispenseSpeed,

        [StepAttributeValueTypes(nameof(AspirationDelay), 0, typeof(int))]
        [RangeValue(0, 0, 10, 1)]
        AspirationDelay,

        [StepAttributeValueTypes(nameof(DispenseDelay), 0, typeof(int))]
        [RangeValue(0, 0, 10, 1)]
        DispenseDelay,

        /// <summary>
        /// A CheckBoxValue without arguments is a plain on/off box. With two keys, the first names
        /// the true choice, as the DispenseType, VolumeConfigType, HeightConfigType and
        /// TipTouchType comments show.
        /// </summary>
        [StepAttributeValueTypes(nameof(SlowLiquidExit), false, typeof(bool))]
        [CheckBoxValue]
        SlowLiquidExit,

        #endregion

        #region Aspiration, Dispense, SourceMix, TargetMix

        [StepAttributeValueTypes(nameof(Heights), null, typeof(List<HeightElement>))]
        Heights,

        /// <summary> true: fixed heights, false: heights following the filling level. </summary>
        [StepAttributeValueTypes(nameof(HeightConfigType), false, typeof(bool))]
        [CheckBoxValue("HeightConfigType_FixHeight", "HeightConfigType_VariableHeight")]
        HeightConfigType,

        [StepAttributeValueTypes(nameof(TipTravel), false, typeof(bool))]
        [CheckBoxValue]
        TipTravel,

        /// <summary>
        /// The default of 100 is 1 mm, and the minimum height can be set between 0 and 10 mm.
        /// </summary>
        [StepAttributeValueTypes(nameof(WellBottomMinHeight), 100, typeof(int))]
        [NumericValue(100, 0, 1000, 100, 10, 2, "mm")]
        WellBottomMinHeight,

        /// <summary> Label of the start height of a <see cref="HeightElement"/>; no value of a group. </summary>
        StartHeight,

        /// <summary> Label of the end height of a <see cref="HeightElement"/>; no value of a group. </summary>
        EndHeight,

        #endregion

        #region SourceMix, TargetMix

        [StepAttributeValueTypes(nameof(MixActive), false, typeof(bool), StepAttributeGroupTypes.SourceMix, StepAttributeGroupTypes.TargetMix)]
        [CheckBoxValue]
        MixActive,

        /// <summary>
        /// MixVolume has a default of 0 and no editor attribute. Its three flags are false, false,
        /// true, the reverse of FirstDispenseVolume.
        /// </summary>
        [StepAttributeValueTypes(nameof(MixVolume), 0, typeof(int), false, false, true, StepAttributeGroupTypes.SourceMix, StepAttributeGroupTypes.TargetMix)]
        MixVolume,

        /// <summary>
        /// MixCycles defaults to 3 within a range of 1 to 20. StepDefaults carries its own
        /// MixCycles range.
        /// </summary>
        [StepAttributeValueTypes(nameof(MixCycles), 3, typeof(int))]
        [RangeValue(3, 1, 20, 1)]
        MixCycles,

        [StepAttributeValueTypes(nameof(MixSpeed), 5, typeof(int))]
        [RangeValue(5, 1, 10, 1)]
        MixSpeed,

        /// <summary> Shows or hides Dilute's TipTouchTarget tab (<see cref="Step.GetStepTabs"/>). </summary>
        [StepAttributeValueTypes(nameof(BlowOut), false, typeof(bool), StepAttributeGroupTypes.TargetMix)]
        [CheckBoxValue]
        BlowOut,

        /// <summary>
        /// StepDefaults has no MixPause member, unlike MixSpeed and MixCycles.
        /// </summary>
        [StepAttributeValueTypes(nameof(MixPause), 0, typeof(int))]
        [RangeValue(0, 0, 10, 1)]
        MixPause,

        #endregion

        #region TipTouchTarget

        [StepAttributeValueTypes(nameof(TipTouchActive), false, typeof(bool))]
        [CheckBoxValue]
        TipTouchActive,

        /// <summary> true: touch on the liquid, false: touch on the side of the well. </summary>
        [StepAttributeValueTypes(nameof(TipTouchType), false, typeof(bool))]
        [CheckBoxValue("TipTouchType_Liquid", "TipTouchType_Side")]
        TipTouchType,

        /// <summary>
        /// The default of 100 is 1 mm for both TipTouchDistance and TipTouchHeight. The distance
        /// can reach 5 mm and the height 20 mm.
        /// </summary>
        [StepAttributeValueTypes(nameof(TipTouchDistance), 100, typeof(int))]
        [NumericValue(100, 0, 500, 100, 10, 2, "mm")]
        TipTouchDistance,

        [StepAttributeValueTypes(nameof(TipTouchHeight), 100, typeof(int))]
        [NumericValue(100, 0, 2000, 100, 10, 2, "mm")]
        TipTouchHeight,

        #endregion

        #region Tips

        [StepAttributeValueTypes(nameof(PreWetting), false, typeof(bool), StepAttributeGroupTypes.Tips)]
        [CheckBoxValue]
        PreWetting,

        /// <summary> The index of the choice is written to the device. </summary>
        [StepAttributeValueTypes(nameof(TipChange), "TipChange_AfterStep", typeof(string), StepAttributeGroupTypes.Volume, StepAttributeGroupTypes.Tips)]
        [DropDownValue("TipChange_AfterStep", "TipChange_Never", "TipChange_AfterStep", "TipChange_ModeA", "TipChange_ModeB", "TipChange_ModeC")]
        TipChange,

        #endregion

        #region Various

        /// <summary>
        /// The default of 10 is also the top of the range, for all three axes alike.
        /// </summary>
        [StepAttributeValueTypes(nameof(SpeedX), 10, typeof(int))]
        [RangeValue(10, 1, 10, 1)]
        SpeedX,

        [StepAttributeValueTypes(nameof(SpeedY), 10, typeof(int))]
        [RangeValue(10, 1, 10, 1)]
        SpeedY,

        [StepAttributeValueTypes(nameof(SpeedZ), 10, typeof(int))]
        [RangeValue(10, 1, 10, 1)]
        SpeedZ,

        #endregion

        #region ManualVolume

        /// <summary>
        /// ManualVolume and ManualSpacing are lists with null defaults, the same three flags and
        /// the same group.
        /// </summary>
        [StepAttributeValueTypes(nameof(ManualVolume), null, typeof(List<ManualVolumeElement>), true, true, false, StepAttributeGroupTypes.ManualVolume)]
        ManualVolume,

        [StepAttributeValueTypes(nameof(ManualSpacing), null, typeof(List<Pair<int, int>>), true, true, false, StepAttributeGroupTypes.ManualVolume)]
        ManualSpacing,

        #endregion

        #region Message, Delay

        /// <summary>
        /// Message1 to Message3 use identical TextValue settings. For MessageType below, the index
        /// written is 0 for MessageType_Info and 1 for MessageType_Confirm.
        /// </summary>
        [StepAttributeValueTypes(nameof(Message1), "", typeof(string))]
        [TextValue("", 12, false)]
        Message1,

        [StepAttributeValueTypes(nameof(Message2), "", typeof(string))]
        [TextValue("", 12, false)]
        Message2,

        [StepAttributeValueTypes(nameof(Message3), "", typeof(string))]
        [TextValue("", 12, false)]
        Message3,

        /// <summary> The index of the choice is written to the device. </summary>
        [StepAttributeValueTypes(nameof(MessageType), "MessageType_Info", typeof(string))]
        [DropDownValue("MessageType_Info", "MessageType_Info", "MessageType_Confirm")]
        MessageType,

        /// <summary> Seconds. </summary>
        [StepAttributeValueTypes(nameof(DelayTime), 10, typeof(int))]
        [NumericValue(10, 0, 65535, 1, 1, 0, "s")]
        DelayTime,

        /// <summary>
        /// ContinueOnRun and DelayTime make up the Delay group. DelayTime counts seconds up to
        /// 65535, which is about 18.2 hours.
        /// </summary>
        [StepAttributeValueTypes(nameof(ContinueOnRun), false, typeof(bool))]
        [CheckBoxValue]
        ContinueOnRun,

        #endregion
    }
}
