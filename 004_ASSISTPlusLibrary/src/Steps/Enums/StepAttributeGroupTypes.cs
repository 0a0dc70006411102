/*
 * Lists the value groups a step is built from and ties each group to its values through a
 * StepAttributeGroupTypes attribute. The attribute takes the group's own name by nameof, then the
 * StepAttributeValueTypes members the group holds. Every value listed here must exist as a member
 * of StepAttributeValueTypes, or the code does not compile. Several groups list the same values,
 * so one value type such as Selection or Heights can appear under more than one group.
 */
using ASSIST_Plus.Library.Steps.Enums.Attributes;

namespace ASSIST_Plus.Library.Steps.Enums
{
    /// <summary>
    /// The value groups of a step; members without a <see cref="StepAttributeGroupTypesAttribute"/>
    /// (Volume, PipettingSpeeds) are tabs of the step editor only. The member names are written to
    /// the method file (StepAttributeGroup.TypeText).
    /// </summary>
    public enum StepAttributeGroupTypes
    {
        /// <summary>
        /// Unknown is pinned to 0, so default(StepAttributeGroupTypes) and any unset field are
        /// Unknown. The members after it count up from 1 in declaration order, so inserting a
        /// member shifts the numbers of every member that follows it.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The first argument is nameof of the member itself, so the stored name follows a rename
        /// automatically. A rename also changes the text that reaches the method file.
        /// </summary>
        [StepAttributeGroupTypes(nameof(Global), StepAttributeValueTypes.ClearanceHeight, StepAttributeValueTypes.SectionOffsets)]
        Global,

        /// <summary>
        /// Source, Target, WasteSource and Diluent list the same three values: a selection plus an
        /// X and a Y offset.
        /// </summary>
        [StepAttributeGroupTypes(nameof(Source), StepAttributeValueTypes.Selection, StepAttributeValueTypes.OffsetX, StepAttributeValueTypes.OffsetY)]
        Source,

        [StepAttributeGroupTypes(nameof(Target), StepAttributeValueTypes.Selection, StepAttributeValueTypes.OffsetX, StepAttributeValueTypes.OffsetY)]
        Target,

        /// <summary>
        /// Waste has the same three values as Source, plus WasteHeight. No other group lists
        /// WasteHeight.
        /// </summary>
        [StepAttributeGroupTypes(nameof(Waste), StepAttributeValueTypes.Selection, StepAttributeValueTypes.OffsetX, StepAttributeValueTypes.OffsetY,
            StepAttributeValueTypes.WasteHeight)]
        Waste,

        [StepAttributeGroupTypes(nameof(WasteSource), StepAttributeValueTypes.Selection, StepAttributeValueTypes.OffsetX, StepAttributeValueTypes.OffsetY)]
        WasteSource,

        [StepAttributeGroupTypes(nameof(Diluent), StepAttributeValueTypes.Selection, StepAttributeValueTypes.OffsetX, StepAttributeValueTypes.OffsetY)]
        Diluent,

        /// <summary> Tab of the volumes of the Pipetting group. </summary>
        Volume,

        /// <summary>
        /// With twelve values, Pipetting is the largest group. The Volume and PipettingSpeeds tabs
        /// around it have no attribute of their own.
        /// </summary>
        [StepAttributeGroupTypes(nameof(Pipetting), StepAttributeValueTypes.DispenseVolume, StepAttributeValueTypes.DispenseType,
            StepAttributeValueTypes.FirstDispenseVolume, StepAttributeValueTypes.LastDispenseVolume, StepAttributeValueTypes.LastDispenseType,
            StepAttributeValueTypes.LastAspirationBackTo, StepAttributeValueTypes.VolumeConfigType,
            StepAttributeValueTypes.AspirationSpeed, StepAttributeValueTypes.DispenseSpeed,
            StepAttributeValueTypes.AspirationDelay, StepAttributeValueTypes.DispenseDelay, StepAttributeValueTypes.SlowLiquidExit)]
        Pipetting,

        /// <summary> Tab of the speeds and delays of the Pipetting group. </summary>
        PipettingSpeeds,

        /// <summary>
        /// Aspiration and Dispense list the same four values. Heights is also part of SourceMix and
        /// TargetMix, so this one value type serves four groups.
        /// </summary>
        [StepAttributeGroupTypes(nameof(Aspiration), StepAttributeValueTypes.Heights, StepAttributeValueTypes.HeightConfigType,
            StepAttributeValueTypes.TipTravel, StepAttributeValueTypes.WellBottomMinHeight)]
        Aspiration,

        [StepAttributeGroupTypes(nameof(Dispense), StepAttributeValueTypes.Heights, StepAttributeValueTypes.HeightConfigType,
            StepAttributeValueTypes.TipTravel, StepAttributeValueTypes.WellBottomMinHeight)]
        Dispense,

        [StepAttributeGroupTypes(nameof(Tips), StepAttributeValueTypes.PreWetting, StepAttributeValueTypes.TipChange)]
        Tips,

        /// <summary>
        /// SourceMix and TargetMix list the same eight values and differ only in the group name.
        /// </summary>
        [StepAttributeGroupTypes(nameof(SourceMix), StepAttributeValueTypes.MixActive, StepAttributeValueTypes.MixVolume,
            StepAttributeValueTypes.MixCycles, StepAttributeValueTypes.MixSpeed, StepAttributeValueTypes.Heights,
            StepAttributeValueTypes.TipTravel, StepAttributeValueTypes.BlowOut, StepAttributeValueTypes.MixPause)]
        SourceMix,

        [StepAttributeGroupTypes(nameof(TargetMix), StepAttributeValueTypes.MixActive, StepAttributeValueTypes.MixVolume,
            StepAttributeValueTypes.MixCycles, StepAttributeValueTypes.MixSpeed, StepAttributeValueTypes.Heights,
            StepAttributeValueTypes.TipTravel, StepAttributeValueTypes.BlowOut, StepAttributeValueTypes.MixPause)]
        TargetMix,

        [StepAttributeGroupTypes(nameof(TipTouchTarget), StepAttributeValueTypes.TipTouchActive, StepAttributeValueTypes.TipTouchType,
            StepAttributeValueTypes.TipTouchDistance, StepAttributeValueTypes.TipTouchHeight)]
        TipTouchTarget,

        /// <summary>
        /// The X, Y and Z speeds are three separate values here, while StepDefaults gives them a
        /// single Speed range.
        /// </summary>
        [StepAttributeGroupTypes(nameof(Various), StepAttributeValueTypes.SpeedX, StepAttributeValueTypes.SpeedY, StepAttributeValueTypes.SpeedZ)]
        Various,

        [StepAttributeGroupTypes(nameof(ManualVolume), StepAttributeValueTypes.ManualVolume, StepAttributeValueTypes.ManualSpacing)]
        ManualVolume,

        [StepAttributeGroupTypes(nameof(Message), StepAttributeValueTypes.Message1, StepAttributeValueTypes.Message2, StepAttributeValueTypes.Message3,
            StepAttributeValueTypes.MessageType)]
        Message,

        /// <summary>
        /// Delay is the last member, so a group added after it gets the next number and no existing
        /// number moves.
        /// </summary>
        [StepAttributeGroupTypes(nameof(Delay), StepAttributeValueTypes.DelayTime, StepAttributeValueTypes.ContinueOnRun)]
        Delay,
    }
}
