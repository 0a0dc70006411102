using ASSIST_Plus.Library.Steps.Enums.Attributes;

namespace ASSIST_Plus.Library.Steps.Enums
{
    /// <summary>
    /// The step types of a method. The member names are written to the method file (Step.TypeText),
    /// the values are written to the device as the u16 step type of the step table: device steps
    /// lie below <see cref="ExternalStepMarker"/>, the steps above it stay in the program only.
    /// </summary>
    public enum StepTypes
    {
        [StepTypes(nameof(Transfer),
            StepAttributeGroupTypes.Source, StepAttributeGroupTypes.Target, StepAttributeGroupTypes.Pipetting,
            StepAttributeGroupTypes.Aspiration, StepAttributeGroupTypes.Dispense, StepAttributeGroupTypes.Tips,
            StepAttributeGroupTypes.SourceMix, StepAttributeGroupTypes.TargetMix, StepAttributeGroupTypes.TipTouchTarget,
            StepAttributeGroupTypes.Various)]
        [Transfer(BothSidesEqual = true)]
        Transfer = 0,

        [StepTypes(nameof(RepeatDispense),
            StepAttributeGroupTypes.Source, StepAttributeGroupTypes.Target, StepAttributeGroupTypes.Pipetting,
            StepAttributeGroupTypes.Aspiration, StepAttributeGroupTypes.Dispense, StepAttributeGroupTypes.Tips,
            StepAttributeGroupTypes.SourceMix, StepAttributeGroupTypes.TargetMix, StepAttributeGroupTypes.TipTouchTarget,
            StepAttributeGroupTypes.Various)]
        [Transfer(SourceCount = 1, TargetVariable = true)]
        RepeatDispense = 1,

        [StepTypes(nameof(Dilute),
            StepAttributeGroupTypes.Source, StepAttributeGroupTypes.Target, StepAttributeGroupTypes.Waste,
            StepAttributeGroupTypes.Pipetting, StepAttributeGroupTypes.Aspiration, StepAttributeGroupTypes.Dispense,
            StepAttributeGroupTypes.Tips, StepAttributeGroupTypes.SourceMix, StepAttributeGroupTypes.TargetMix,
            StepAttributeGroupTypes.TipTouchTarget, StepAttributeGroupTypes.Various)]
        [Transfer(SourceCount = 1, TargetVariable = true)]
        Dilute = 2,

        [StepTypes(nameof(MultiAspirate),
            StepAttributeGroupTypes.Source, StepAttributeGroupTypes.Target, StepAttributeGroupTypes.Pipetting,
            StepAttributeGroupTypes.Aspiration, StepAttributeGroupTypes.Dispense, StepAttributeGroupTypes.Tips,
            StepAttributeGroupTypes.SourceMix, StepAttributeGroupTypes.TargetMix, StepAttributeGroupTypes.TipTouchTarget,
            StepAttributeGroupTypes.Various)]
        [Transfer(SourceVariable = true, TargetCount = 1)]
        MultiAspirate = 3,

        /// <summary> Mixes in the wells of the Target group only. </summary>
        [StepTypes(nameof(Mix),
            StepAttributeGroupTypes.Target, StepAttributeGroupTypes.Tips, StepAttributeGroupTypes.TargetMix,
            StepAttributeGroupTypes.TipTouchTarget, StepAttributeGroupTypes.Various)]
        [Transfer(TargetVariable = true)]
        Mix = 4,

        /// <summary> A device step without data. </summary>
        [StepTypes(nameof(Marker))]
        Marker = 5,

        [StepTypes(nameof(Delay), StepAttributeGroupTypes.Delay)]
        Delay = 6,

        [StepTypes(nameof(Message), StepAttributeGroupTypes.Message)]
        Message = 7,

        /// <summary> Limit between the device steps (below) and the steps of the program only (above). </summary>
        ExternalStepMarker = 100,

        [StepTypes(nameof(ManualFilling), StepAttributeGroupTypes.ManualVolume)]
        ManualFilling = 101,

        [StepTypes(nameof(ManualFilling_First), StepAttributeGroupTypes.ManualVolume)]
        ManualFilling_First = 102,

        /// <summary> Dispense step of older method files (wells from Target). </summary>
        [StepTypes(nameof(Dispense),
            StepAttributeGroupTypes.Target, StepAttributeGroupTypes.Pipetting, StepAttributeGroupTypes.Dispense,
            StepAttributeGroupTypes.Tips, StepAttributeGroupTypes.TargetMix, StepAttributeGroupTypes.TipTouchTarget,
            StepAttributeGroupTypes.Various)]
        [Transfer(TargetVariable = true)]
        Dispense = 103,

        /// <summary> Marker of older method files, written to the device as <see cref="Marker"/>. </summary>
        [StepTypes(nameof(LegacyMarker))]
        LegacyMarker = 104,

        Unknown = 1000,
    }
}
