/*
 * Attribute holding one string, set once through its constructor.
 */
using System;

namespace ASSIST_Plus.Utility.Attribute
{
    public sealed class StringAttribute : System.Attribute
    {
        public StringAttribute(string value) { Value = value; }

        public string Value { get; }
    }
}
