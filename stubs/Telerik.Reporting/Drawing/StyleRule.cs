// Stand-in for the Telerik.Reporting package: style rules of a report's style sheet.
namespace Telerik.Reporting.Drawing
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Chooses the items a style rule applies to.
    /// </summary>
    public interface ISelector
    {
        bool Matches(ReportItemBase item);
    }

    /// <summary>
    /// Selects the items of a type (and of the types derived from it).
    /// </summary>
    public class TypeSelector : ISelector
    {
        public TypeSelector(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public bool Matches(ReportItemBase item) => Type != null && Type.IsInstanceOfType(item);
    }

    /// <summary>
    /// Selects the items whose <see cref="ReportItemBase.StyleName"/> is the given name.
    /// </summary>
    public class StyleSelector : ISelector
    {
        public StyleSelector(string styleName)
        {
            StyleName = styleName;
        }

        public string StyleName { get; }

        public bool Matches(ReportItemBase item) => !string.IsNullOrEmpty(StyleName) && StyleName == item.StyleName;
    }

    /// <summary>
    /// A style applied to the items one of its selectors matches.
    /// </summary>
    public class StyleRule
    {
        public SelectorCollection Selectors { get; } = new SelectorCollection();

        public Style Style { get; } = new Style();
    }

    public class SelectorCollection : Collection<ISelector>
    {
        public void AddRange(IEnumerable<ISelector> selectors)
        {
            foreach (var selector in selectors)
                Add(selector);
        }
    }

    /// <summary>
    /// The style rules of a report; a later rule wins over an earlier one.
    /// </summary>
    public class StyleSheet : Collection<StyleRule>
    {
        public void AddRange(IEnumerable<StyleRule> rules)
        {
            foreach (var rule in rules)
                Add(rule);
        }
    }
}
