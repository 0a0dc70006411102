// Stand-in for the Telerik.Reporting package: the base classes of report items.
namespace Telerik.Reporting
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Telerik.Reporting.Drawing;

    /// <summary>
    /// An element of a report: the report itself, its sections and the items in them.
    /// </summary>
    public abstract class ReportItemBase
    {
        protected ReportItemBase()
        {
            Items = new ItemCollection(this);
        }

        public string Name { get; set; }

        public Style Style { get; } = new Style();

        /// <summary>
        /// Gets or sets the name a <see cref="StyleSelector"/> selects.
        /// </summary>
        public string StyleName { get; set; }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// Gets the property bindings evaluated for each data object ("Visible", "Value", "DataSource", "Style.BackgroundColor").
        /// </summary>
        public BindingCollection Bindings { get; } = new BindingCollection();

        public ItemCollection Items { get; }

        public ReportItemBase Parent { get; internal set; }

        /// <summary>
        /// The child items; adding one makes this item its parent.
        /// </summary>
        public class ItemCollection : Collection<ReportItemBase>
        {
            private readonly ReportItemBase _owner;

            internal ItemCollection(ReportItemBase owner)
            {
                _owner = owner;
            }

            public void AddRange(IEnumerable<ReportItemBase> items)
            {
                foreach (var item in items)
                    Add(item);
            }

            protected override void InsertItem(int index, ReportItemBase item)
            {
                item.Parent = _owner;
                base.InsertItem(index, item);
            }
        }
    }

    /// <summary>
    /// An item placed in a section or container.
    /// </summary>
    public abstract class ReportItem : ReportItemBase
    {
        public PointU Location { get; set; }

        public SizeU Size { get; set; }

        public Unit Width
        {
            get => Size.Width;
            set => Size = new SizeU(value, Size.Height);
        }

        public Unit Height
        {
            get => Size.Height;
            set => Size = new SizeU(Size.Width, value);
        }
    }

    /// <summary>
    /// Binds a property of an item to an expression, e.g. ("Visible", "= Fields.HasDescriptionDots").
    /// </summary>
    public class Binding
    {
        public Binding(string propertyPath, string expression)
        {
            PropertyPath = propertyPath;
            Expression = expression;
        }

        public string PropertyPath { get; set; }

        public string Expression { get; set; }
    }

    public class BindingCollection : Collection<Binding>
    {
    }
}
