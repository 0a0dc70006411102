/*
 * Describes a text input by its default text, its maximum length and whether line breaks are
 * accepted, all three fixed by the constructor.
 */
using System;

namespace ASSIST_Plus.Library.Steps.Enums.Attributes
{
    public class TextValueAttribute : System.Attribute
    {
        public TextValueAttribute(string defaultValue, int maxLength, bool acceptReturn)
        {
            DefaultValue = defaultValue;
            MaxLength = maxLength;
            AcceptReturn = acceptReturn;
        }

        public bool AcceptReturn { get; private set; }
        public string DefaultValue { get; private set; }
        public int MaxLines { get; private set; }
        public int MaxLength { get; private set; }
    }
}
