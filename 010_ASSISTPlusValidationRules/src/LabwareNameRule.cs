/*
 * Fails a labware name that contains any character the platform forbids in paths, or a forward or
 * back slash. A null or whitespace name passes; "Plate/96" fails and "Plate 96" passes.
 */
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Validation.Rules.Result;
using DotNetRuleEngine.Core;
using DotNetRuleEngine.Core.Interface;
using System.IO;
using System.Linq;

namespace ASSIST_Plus.Validation.Rules
{
    public class LabwareNameRule<L> : Rule<L> where L : LabwareBase, new()
    {
        private static char[] INVALID_CHARS = { '/', '\\' };

        public override IRuleResult Invoke()
        {
            var result = true;
            foreach (char c in Path.GetInvalidPathChars().Union(INVALID_CHARS))
                if (!string.IsNullOrWhiteSpace(Model.Name) && Model.Name.Contains(c))
                    result = false;

            return new RuleResult(result, "Validation_Labware_NameInvalidCharacter");
        }
    }
}
