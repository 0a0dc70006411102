// Stand-in for the Telerik.Reporting package: lengths, sizes, points and margins.
namespace Telerik.Reporting.Drawing
{
    using System.Globalization;

    /// <summary>
    /// The kind of a <see cref="Unit"/>.
    /// </summary>
    public enum UnitType
    {
        Point,
        Cm,
        Mm,
        Inch
    }

    /// <summary>
    /// A length with its unit.
    /// </summary>
    public struct Unit
    {
        public static readonly Unit Zero = new Unit(0D, UnitType.Point);

        public Unit(double value, UnitType type)
        {
            Value = value;
            Type = type;
        }

        public double Value { get; }

        public UnitType Type { get; }

        /// <summary>
        /// Gets the length in points (1/72 inch).
        /// </summary>
        internal double Points
        {
            get
            {
                switch (Type)
                {
                    case UnitType.Cm: return Value * 72D / 2.54D;
                    case UnitType.Mm: return Value * 72D / 25.4D;
                    case UnitType.Inch: return Value * 72D;
                    default: return Value;
                }
            }
        }

        public static Unit Cm(double value) => new Unit(value, UnitType.Cm);

        public static Unit Mm(double value) => new Unit(value, UnitType.Mm);

        public static Unit Point(double value) => new Unit(value, UnitType.Point);

        public static Unit Inch(double value) => new Unit(value, UnitType.Inch);

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture) + Type.ToString().ToLowerInvariant();
    }

    /// <summary>
    /// A width and a height.
    /// </summary>
    public struct SizeU
    {
        public SizeU(Unit width, Unit height)
        {
            Width = width;
            Height = height;
        }

        public Unit Width { get; set; }

        public Unit Height { get; set; }
    }

    /// <summary>
    /// A position from the top left corner of the container.
    /// </summary>
    public struct PointU
    {
        public PointU(Unit x, Unit y)
        {
            X = x;
            Y = y;
        }

        public Unit X { get; set; }

        public Unit Y { get; set; }
    }

    /// <summary>
    /// The page margins.
    /// </summary>
    public struct MarginsU
    {
        public MarginsU(Unit left, Unit right, Unit top, Unit bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public Unit Left { get; set; }

        public Unit Right { get; set; }

        public Unit Top { get; set; }

        public Unit Bottom { get; set; }
    }
}
