using System;

namespace ASSIST_Plus.Utility.Attribute
{
    /// <summary>
    /// Where Helper looks for the attribute: the target's type, or its named member. Enum and
    /// Field read the member like Member (an enum value is a field of its type); All reads the
    /// member and, when it has none, the type.
    /// </summary>
    public enum AttributeImplementationKind
    {
        Class,
        Member,
        Enum,
        Field,
        All
    }
}
