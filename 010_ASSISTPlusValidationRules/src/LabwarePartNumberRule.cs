/*
 * Fails when the comma-separated part number list has more than 50 entries: 50 commas give 51
 * pieces and fail. A null part number passes, because the lifted comparison is false.
 */
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;
using System.Linq;

namespace ASSIST_Plus.Validation.Rules
{
    public class LabwarePartNumberRule<L> : Rule<L> where L : LabwareBase, new()
    {
        public static char SPLIT_CHAR = ',';

        public override IRuleResult Invoke()
        {
            return new RuleResult(!(Model.PartNumber?.Split(SPLIT_CHAR).Count() > 50), "Validation_Labware_PartNumbersTooMany");
        }
    }
}
