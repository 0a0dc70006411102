/*
 * Lists the rules a plate must pass, starting with the shared name and part-number checks, then
 * footprint width, length and height bounds, well fit and overlap, row and column counts, well
 * diameter and separation. Unqualified names such as WellFitRule resolve through the
 * PlateValidation namespace, so they are not the tubeholder rules of the same name.
 */
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Validation.Rules.PlateValidation;
using DotNetRuleEngine.Core;
using System.Collections.Generic;

namespace ASSIST_Plus.Validation.Rules
{
    internal sealed class PlateRules : BaseRules<Plate>
    {
        /// <summary>
        /// Get all rules for plate
        /// </summary>
        public override IEnumerable<Rule<Plate>> GetRules()
        {
            yield return new LabwareNameRule<Plate>();
            yield return new LabwarePartNumberRule<Plate>();
            yield return new MinPlateWidthRule();
            yield return new MaxPlateWidthRule();
            yield return new MinPlateLengthRule();
            yield return new MaxPlateLengthRule();
            yield return new MaxPlateHeightRule();
            yield return new WellFitRule();
            yield return new WellOverlapRule();
            yield return new MinWellRowCountRule();
            yield return new MaxWellRowCountRule();
            yield return new MinWellColumnCountRule();
            yield return new MaxWellColumnCountRule();
            yield return new MinWellDiameterRule();
            yield return new MaxWellDiameterRule();
            yield return new MinWellSeparationRule();
        }
    }
}
