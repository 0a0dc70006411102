using System;

namespace ASSIST_Plus.Utility.Attribute
{
    /// <summary>
    /// Where Helper looks for the attribute: the target's type, or its named member.
    /// </summary>
    public enum AttributeImplementationKind
    {
        Class,
        Member
    }
}
