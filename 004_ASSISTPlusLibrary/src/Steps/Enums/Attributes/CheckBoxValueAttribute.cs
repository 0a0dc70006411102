/*
 * Holds the display texts for a yes/no value's true and false states. The texts are looked up
 * through Library.GetLocalizedString from the given keys when the attribute instance is created.
 */
using System;


namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class CheckBoxValueAttribute : System.Attribute
    {
        public CheckBoxValueAttribute(string trueText = "Common_Yes", string falseText = "Common_No")
        {
            TrueText = Library.GetLocalizedString(trueText);
            FalseText = Library.GetLocalizedString(falseText);
        }

        public string TrueText { get; private set; }
        public string FalseText { get; private set; }
    }
}
