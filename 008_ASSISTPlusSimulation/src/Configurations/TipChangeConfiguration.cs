/*
 * Holds when the tip is changed, parsed from an enum name, plus a DispenseType flag; a name that
 * does not parse falls back to TipChange_Never.
 */
using System;
using ASSIST_Plus.Simulation.Enums;

namespace ASSIST_Plus.Simulation.Configurations
{
    public class TipChangeConfiguration
    {
        
        public TipChangeConfiguration(string tipChange, bool dispenseType)
        {
            TipChangeType tipChangeType;
            // Enum.TryParse is case-sensitive here, so a null or unknown name leaves
            // TipChange_Never instead of throwing.
            if (!Enum.TryParse(tipChange, out tipChangeType))
            {
                tipChangeType = TipChangeType.TipChange_Never;
            }
            TipChange = tipChangeType;
            DispenseType = dispenseType;
        }

        public TipChangeType TipChange { get; }
        public bool DispenseType { get; }

        public static readonly TipChangeConfiguration None = new TipChangeConfiguration("TipChange_Never", false);

    }
}
