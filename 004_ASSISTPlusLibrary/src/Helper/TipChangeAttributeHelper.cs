using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ASSIST_Plus.Library.Helper
{
    /// <summary>
    /// Maps stored tip-change values to the localization keys shown per step type. Step types not
    /// listed fall back to the generic dropdown values.
    /// </summary>
    public static class TipChangeAttributeHelper
    {
        /// <summary>
        /// Only RepeatDispense offers ModeB, and no step type offers ModeC. The keys are the stored
        /// values and the values are localization keys.
        /// </summary>
        private static readonly Dictionary<StepTypes, Dictionary<string, string>> TipChangeAttibuteDictionary = new()
        {
            { StepTypes.RepeatDispense, new Dictionary<string, string> { { TIPCHANGE_NEVER, "TipChange_Never" }, { TIPCHANGE_AFTERSTEP, "TipChange_AfterStep" }, 
                { TIPCHANGE_MODEA, "TipChange_RepeatDispense_ModeA" }, { TIPCHANGE_MODEB, "TipChange_RepeatDispense_ModeB" } } },
            { StepTypes.Transfer, new Dictionary<string, string> { { TIPCHANGE_NEVER, "TipChange_Never" }, { TIPCHANGE_AFTERSTEP, "TipChange_AfterStep" }, 
                { TIPCHANGE_MODEA, "TipChange_Transfer_ModeA" } } },
            { StepTypes.Dilute, new Dictionary<string, string> { { TIPCHANGE_NEVER, "TipChange_Never" }, { TIPCHANGE_AFTERSTEP, "TipChange_AfterStep" }, 
                { TIPCHANGE_MODEA, "TipChange_Dilute_ModeA" } } },
            { StepTypes.MultiAspirate, new Dictionary<string, string> { { TIPCHANGE_NEVER, "TipChange_Never" }, { TIPCHANGE_AFTERSTEP, "TipChange_AfterStep" }, 
                { TIPCHANGE_MODEA, "TipChange_MultiAspirate_ModeA" } } },
            { StepTypes.Mix, new Dictionary<string, string> { { TIPCHANGE_NEVER, "TipChange_Never" }, { TIPCHANGE_AFTERSTEP, "TipChange_AfterStep" },
                { TIPCHANGE_MODEA, "TipChange_Mix_ModeA" } } }
        };

        /// <summary>
        /// Constant value of TipChange_Never
        /// </summary>
        public const string TIPCHANGE_NEVER = "TipChange_Never";

        /// <summary>
        /// Constant value of TipChange_AfterStep
        /// </summary>
        public const string TIPCHANGE_AFTERSTEP = "TipChange_AfterStep";

        /// <summary>
        /// Constant value of TipChange_ModeA
        /// </summary>
        public const string TIPCHANGE_MODEA = "TipChange_ModeA";

        /// <summary>
        /// Constant value of TipChange_ModeB
        /// </summary>
        public const string TIPCHANGE_MODEB = "TipChange_ModeB";

        /// <summary>
        /// Constant value of TipChange_ModeC
        /// </summary>
        public const string TIPCHANGE_MODEC = "TipChange_ModeC";

        /// <summary>
        /// Function which converts a TipChange's display text to its DB-value <para></para>
        /// Returns <paramref name="value"/> itself if it is unknown (default fallback)
        /// </summary>
        public static string ConvertToAttributeValue(string value, StepTypes stepType, DropDownValueAttribute dropDownValueAttribute)
        {
            if (TipChangeAttibuteDictionary.ContainsKey(stepType))
            {
                Dictionary<string, string> attributeDict = TipChangeAttibuteDictionary[stepType];
                foreach (var item in attributeDict.Keys)
                {
                    // Compares against the localized text. If no localizer is set, Invoke yields
                    // null and nothing matches unless value is null.
                    if (Library.GetLocalizedString?.Invoke(attributeDict[item]) == value)
                        return item;
                }
            }
            // Falls back to any dropdown value whose localized text matches. If none does, the
            // input is returned unchanged.
            return dropDownValueAttribute.Values.FirstOrDefault(v => Library.GetLocalizedString?.Invoke(v) == value) ?? value;
        }

        /// <summary>
        /// Function which converts the value to its diplay name (usefull values or "User displayable name")
        /// </summary>
        public static string ConvertToDisplayText(string value, StepTypes stepType, string defaultValue = null)
        {
            // A null value becomes defaultValue, or the literal "NULL", before lookup. It is then
            // localized like any key.
            if (value == null)
                value = defaultValue ?? "NULL";
            if (TipChangeAttibuteDictionary.ContainsKey(stepType))
            {
                Dictionary<string, string> attributeDict = TipChangeAttibuteDictionary[stepType];
                if (attributeDict.Keys.Contains(value))
                    return Library.GetLocalizedString?.Invoke(attributeDict[value]);
                else value = defaultValue ?? value ?? "NULL";
            }
            // Unknown values are passed to the localizer as their own key. The result is null when
            // no localizer is set.
            return Library.GetLocalizedString?.Invoke(value);
        }

        /// <summary>
        /// Function, which retruns the dictionary of the specifed <paramref name="stepType"/>
        /// </summary>
        /// <returns>
        /// Dictionary for the given StepType, or <see langword="null"/> if there is none
        /// </returns>
        public static Dictionary<string, string> GetDictionaryEntry(StepTypes stepType)
        {
            // Returns the shared inner dictionary itself. Changes made by a caller affect all
            // later conversions.
            if (TipChangeAttibuteDictionary.ContainsKey(stepType))
                return TipChangeAttibuteDictionary[stepType];
            return null;
        }
    }
}
