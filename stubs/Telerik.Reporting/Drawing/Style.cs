// Stand-in for the Telerik.Reporting package: the style of a report item.
namespace Telerik.Reporting.Drawing
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Color = System.Drawing.Color;

    public enum HorizontalAlign
    {
        Left,
        Center,
        Right,
        Justify
    }

    public enum VerticalAlign
    {
        Top,
        Middle,
        Bottom
    }

    public enum BorderType
    {
        None,
        Solid,
        Dashed,
        Dotted,
        Double,
        Groove,
        Ridge,
        Inset,
        Outset
    }

    public enum ImageSizeMode
    {
        AutoSize,
        Center,
        Normal,
        ScaleProportional,
        Stretch
    }

    /// <summary>
    /// Style values of an item or a style rule; only the values set here count, the rest come
    /// from the style rules and (for font, colour and alignment) from the containing item.
    /// </summary>
    public class Style
    {
        /// <summary>
        /// The values set, by name ("Color", "Font.Size", "BorderStyle.Top", ...).
        /// </summary>
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public Style()
        {
            BorderColor = new BorderColor(this);
            BorderStyle = new BorderStyle(this);
            BorderWidth = new BorderWidth(this);
            Padding = new Padding(this);
            Font = new Font(this);
        }

        public Color Color { get => Get(Color.Black); set => Set(value); }

        public Color BackgroundColor { get => Get(Color.Transparent); set => Set(value); }

        public HorizontalAlign TextAlign { get => Get(HorizontalAlign.Left); set => Set(value); }

        public VerticalAlign VerticalAlign { get => Get(VerticalAlign.Top); set => Set(value); }

        public bool Visible { get => Get(true); set => Set(value); }

        public BorderColor BorderColor { get; }

        public BorderStyle BorderStyle { get; }

        public BorderWidth BorderWidth { get; }

        public Padding Padding { get; }

        public Font Font { get; }

        internal T Get<T>(T defaultValue, [CallerMemberName] string name = null) => Values.TryGetValue(name, out var value) ? (T)value : defaultValue;

        internal void Set(object value, [CallerMemberName] string name = null) => Values[name] = value;
    }

    /// <summary>
    /// A group of style values stored in its style under "Group.Name".
    /// </summary>
    public abstract class StylePart
    {
        private readonly Style _style;
        private readonly string _group;

        internal StylePart(Style style, string group)
        {
            _style = style;
            _group = group;
        }

        protected T Get<T>(T defaultValue, [CallerMemberName] string name = null) => _style.Get(defaultValue, _group + "." + name);

        protected void Set(object value, [CallerMemberName] string name = null) => _style.Set(value, _group + "." + name);
    }

    /// <summary>
    /// Border colours; a side not set takes <see cref="Default"/>.
    /// </summary>
    public class BorderColor : StylePart
    {
        internal BorderColor(Style style) : base(style, nameof(BorderColor)) { }

        public Color Default { get => Get(Color.Black); set => Set(value); }

        public Color Top { get => Get(Default); set => Set(value); }

        public Color Bottom { get => Get(Default); set => Set(value); }

        public Color Left { get => Get(Default); set => Set(value); }

        public Color Right { get => Get(Default); set => Set(value); }
    }

    /// <summary>
    /// Border line types; a side not set takes <see cref="Default"/>.
    /// </summary>
    public class BorderStyle : StylePart
    {
        internal BorderStyle(Style style) : base(style, nameof(BorderStyle)) { }

        public BorderType Default { get => Get(BorderType.None); set => Set(value); }

        public BorderType Top { get => Get(Default); set => Set(value); }

        public BorderType Bottom { get => Get(Default); set => Set(value); }

        public BorderType Left { get => Get(Default); set => Set(value); }

        public BorderType Right { get => Get(Default); set => Set(value); }
    }

    /// <summary>
    /// Border widths; a side not set takes <see cref="Default"/>.
    /// </summary>
    public class BorderWidth : StylePart
    {
        internal BorderWidth(Style style) : base(style, nameof(BorderWidth)) { }

        public Unit Default { get => Get(Unit.Point(1D)); set => Set(value); }

        public Unit Top { get => Get(Default); set => Set(value); }

        public Unit Bottom { get => Get(Default); set => Set(value); }

        public Unit Left { get => Get(Default); set => Set(value); }

        public Unit Right { get => Get(Default); set => Set(value); }
    }

    /// <summary>
    /// The space between the border and the content.
    /// </summary>
    public class Padding : StylePart
    {
        internal Padding(Style style) : base(style, nameof(Padding)) { }

        public Unit Left { get => Get(Unit.Zero); set => Set(value); }

        public Unit Right { get => Get(Unit.Zero); set => Set(value); }

        public Unit Top { get => Get(Unit.Zero); set => Set(value); }

        public Unit Bottom { get => Get(Unit.Zero); set => Set(value); }
    }

    /// <summary>
    /// The font of the text.
    /// </summary>
    public class Font : StylePart
    {
        internal Font(Style style) : base(style, nameof(Font)) { }

        public string Name { get => Get("Arial"); set => Set(value); }

        public Unit Size { get => Get(Unit.Point(10D)); set => Set(value); }

        public bool Bold { get => Get(false); set => Set(value); }

        public bool Italic { get => Get(false); set => Set(value); }

        public bool Underline { get => Get(false); set => Set(value); }
    }
}
