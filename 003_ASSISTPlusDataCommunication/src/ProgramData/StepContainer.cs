/*
 * Gathers everything one program step carries: its type, pipetting settings, source and target
 * containers, and waste, tip, mix, tip touch, speed, delay and message settings, and gives the
 * step value equality. Equals first checks reference identity, then compares the members in turn
 * and stops at the first difference. Nested containers are compared through their types' ==
 * operators, so pipetting, source and target settings compare by value through the classes defined
 * alongside this one, and these in turn reach the dispense settings, volume array and well lists.
 * The static operators settle the null and same-instance cases and otherwise call Equals.
 */
using System;
using System.Collections.Generic;

namespace ASSIST_Plus.Data.Communication.ProgramData
{
    /// <summary>
    /// Step container containing all the information of the step
    /// </summary>
    public class StepContainer
    {
        public UInt16 Step_Type { get; set; }
        public DataPipettingContainer Pipetting { get; set; }
        public DataSourceTargetContainer Sources { get; set; }
        public DataSourceTargetContainer Targets { get; set; }

        public int Waste_WasteType { get; set; }
        public int Waste_Number { get; set; }
        public UInt16 Waste_Spacing { get; set; }   // spacing between wells on multiple containers
        public Int16 Waste_DispHeight { get; set; }
        public int Tips_TipChange { get; set; }
        public int Tips_TipChangeRate { get; set; }
        public int Tips_EjectTarget { get; set; }
        public int Tips_PreWetting { get; set; }
        public DataMixContainer Sources_mix { get; set; }
        public DataMixContainer Targets_mix { get; set; }
        // Height settings after changes for one mix step
        public Dictionary<int, Int16[]> Mix_SourceStartHeight = new Dictionary<int, Int16[]>();
        public Dictionary<int, Int16[]> Mix_TargetStartHeight = new Dictionary<int, Int16[]>();
        public int TipTouch_TipTouchTarget { get; set; }
        public Int16 TipTouch_Height { get; set; }
        public UInt16 TipTouch_Distance { get; set; }
        public int Various_SpeedX { get; set; }
        public int Various_SpeedY { get; set; }
        public int Various_SpeedZ { get; set; }
        public UInt16 Delay_Time { get; set; }
        public int Delay_ContinueOnRun { get; set; }
        public int Message_Type { get; set; }
        public string Message_Line1 { get; set; }
        public string Message_Line2 { get; set; }
        public string Message_Line3 { get; set; }

        public override bool Equals(object obj)
        {
            // obj is typed as object, so the overloaded operator below does not apply here and
            // this is a plain reference check; the same instance is equal to itself without
            // walking the members.
            if (this == obj)
            {
                return true;
            }

            // The type pattern fails for null and for other types, so both fall through to return
            // false.
            if (obj is StepContainer sc)
            {
                if (sc.Step_Type != this.Step_Type)
                    return false;
                // Uses the DataPipettingContainer operator, which returns true for two nulls and
                // false when only one side is null before it compares values.
                if (sc.Pipetting != this.Pipetting)
                    return false;
                // Sources and Targets go through DataSourceTargetContainer's ==, so two distinct
                // objects with the same well positions, offsets and heights are equal.
                if (sc.Sources != this.Sources)
                    return false;
                if (sc.Targets != this.Targets)
                    return false;
                if (sc.Waste_WasteType != this.Waste_WasteType)
                    return false;
                if (sc.Waste_Number != this.Waste_Number)
                    return false;
                if (sc.Waste_Spacing != this.Waste_Spacing)
                    return false;
                if (sc.Waste_DispHeight != this.Waste_DispHeight)
                    return false;
                if (sc.Tips_TipChange != this.Tips_TipChange)
                    return false;
                if (sc.Tips_TipChangeRate != this.Tips_TipChangeRate)
                    return false;
                if (sc.Tips_EjectTarget != this.Tips_EjectTarget)
                    return false;
                if (sc.Tips_PreWetting != this.Tips_PreWetting)
                    return false;
                if (sc.Sources_mix != this.Sources_mix)
                    return false;
                if (sc.Targets_mix != this.Targets_mix)
                    return false;
                if (sc.TipTouch_TipTouchTarget != this.TipTouch_TipTouchTarget)
                    return false;
                if (sc.TipTouch_Height != this.TipTouch_Height)
                    return false;
                if (sc.TipTouch_Distance != this.TipTouch_Distance)
                    return false;
                if (sc.Various_SpeedX != this.Various_SpeedX)
                    return false;
                if (sc.Various_SpeedY != this.Various_SpeedY)
                    return false;
                if (sc.Various_SpeedZ != this.Various_SpeedZ)
                    return false;
                if (sc.Delay_Time != this.Delay_Time)
                    return false;
                if (sc.Delay_ContinueOnRun != this.Delay_ContinueOnRun)
                    return false;
                if (sc.Message_Type != this.Message_Type)
                    return false;
                // String != compares text, so two separately built messages with the same
                // characters match, and null only matches null.
                if (sc.Message_Line1 != this.Message_Line1)
                    return false;
                if (sc.Message_Line2 != this.Message_Line2)
                    return false;
                if (sc.Message_Line3 != this.Message_Line3)
                    return false;

                return true;
            }
            return false;
        }
        public static bool operator ==(StepContainer a, StepContainer b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // The object casts keep these checks from calling this operator again; a.Equals is
            // reached only when both operands are non-null and distinct.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            return a.Equals(b);
        }
        public static bool operator !=(StepContainer a, StepContainer b)
        {
            return !(a == b);
        }
    }
}
