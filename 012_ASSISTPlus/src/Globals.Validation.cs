using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Utility;
using ASSIST_Plus.Utils;

namespace ASSIST_Plus
{
    public sealed partial class Globals
    {
        partial void CalculateConfig(AssistConfig config)
        {
            if (config.Deck != null)
            {
                config.CalculateFillingState(true);
            }
            ValidateSteps(config);
        }

        partial void ValidateSteps(AssistConfig config)
        {
            config.Steps.ForEach(s => s.ValidateStepTabs());
        }

        partial void ValidateStep(Step step, StepAttributeValueTypes valueType)
        {
            step.ValidateStepTabs(valueType);
        }
    }
}
