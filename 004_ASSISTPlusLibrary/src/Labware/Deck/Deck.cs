/*
 * Models a deck as labware with editable width, length, depth and inner width, a stack of sections
 * and a set of section groups. From these it builds two WPF geometries: a rounded-rectangle top
 * outline and a side profile with a notch for each section that holds content. Each dimension
 * setter raises change notifications for the geometries it affects. Path and SideViewPath then
 * hand back a cached geometry, which is rebuilt only when none exists or while edit mode is on.
 * Change tracking combines the deck's own status with its sections'. GetConfigDeckSection maps a
 * selection element or a step attribute group to a section by index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

using ASSIST_Plus.Library.Labware.BaseObjects;

using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;

using ASSIST_Plus.Logic.Enums;

using ASSIST_Plus.Utility;

using System.Windows;
using System.Windows.Media;

using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;


namespace ASSIST_Plus.Library.Labware.Deck
{
	public sealed class Deck : LabwareBase, IEditableDrawingObject
	{
		/// <summary>
		/// Limits for the editable dimensions below, which are converted with
		/// Measurements.CalcPixel only when drawn; XmlIgnore instance properties further down
		/// expose the same values so they can be bound.
		/// </summary>
		public const int MAX_WIDTH = 173;

		public const int MAX_DEPTH = 300;

		public const int MIN_DEPTH = 100;

		public const int MAX_SECTION_DEPTH = 250;

		public const int MIN_SECTION_DEPTH = 50;

		public const int MAX_LENGTH = 500;

		public const int MIN_WIDTH = 50;

		public const int MIN_LENGTH = 100;

		public const int INNER_WIDTH_MIN = 0;

		public const int INNER_WIDTH_MAX = 50;

		/// <summary>
		/// Corner radius of the top-view outline, also used as the starting value of _depth.
		/// </summary>
		public const int CORNERRADIUS = 200;

		private bool _editMode;

		private Geometry _path;

		private Geometry _sideViewPath;

		private int _width;

		private int _length;

		/// <summary>
		/// Starts at CORNERRADIUS, 200, which lies inside the MIN_DEPTH to MAX_DEPTH range of 100
		/// to 300.
		/// </summary>
		private int _depth = CORNERRADIUS;

		private int _innerWidth;

		private ObservableStack<Section> _sections = new ObservableStack<Section>();

		private ObservableCollection<SectionGroup> _sectionGroups =
			new ObservableCollection<SectionGroup>();

		private bool _showHatchet;

		[XmlIgnore] public int MaxDepth { get; } = MAX_DEPTH;

		[XmlIgnore] public  int MinDepth { get; } = MIN_DEPTH;

		[XmlIgnore] public int MinSectionDepth { get; } = MIN_SECTION_DEPTH;

		[XmlIgnore]
		public int MaxSectionDepth { get; } = MAX_SECTION_DEPTH;

		[XmlIgnore]
		public  int MaxWidth { get; } = MAX_WIDTH;

		[XmlIgnore] public int MaxLength { get; } = MAX_LENGTH;

		[XmlIgnore]
		public int MinWidth { get; } = MIN_WIDTH;

		[XmlIgnore]
		public  int MinLength { get; } = MIN_LENGTH;

		[XmlIgnore]
		public int InnerMaxWidth { get; } = INNER_WIDTH_MAX;

		/// <summary>
		/// Parameterless constructor, which XmlSerializer needs to create the deck when reading it
		/// back; a plain new Deck() also resolves here rather than to the optional-argument
		/// overload.
		/// </summary>
		public Deck()
		{
		}

		/// <summary>
		/// Only an explicit true marks a newly created deck as Changed.
		/// </summary>
		public Deck(bool isNew = false)
		{
			if (isNew)
				CurrentStatus = ChangeStatus.Changed;
		}
		public int Width
		{
			get
			{
				return this._width;
			}
			set
			{
				if (this._width == value)
				{
					return;
				}
				this._width = value;
				// Only the top view depends on width, so SideViewPath is not raised here, unlike
				// in Length and Depth.
				OnPropertyChanged("Path");
				OnPropertyChanged("Width");
			}
		}

		public int Length
		{
			get
			{
				return this._length;
			}
			set
			{
				if (this._length == value)
				{
					return;
				}
				this._length = value;
				OnPropertyChanged("Path");
				OnPropertyChanged("SideViewPath");
				OnPropertyChanged("Length");
			}
		}

		public int Depth
		{
			get
			{
				return this._depth;
			}
			set
			{
				if (this._depth == value)
				{
					return;
				}
				this._depth = value;
				OnPropertyChanged("Path");
				OnPropertyChanged("SideViewPath");
				OnPropertyChanged("Depth");
			}
		}

		[XmlIgnore]
		public int SectionDepth
		{
			get
			{
				// The deck-wide value is read from the first section only and is 0 with no
				// sections; depths of 80 and 120 read as 80.
				return this.Sections.FirstOrDefault()?.Depth ?? 0;
			}
			set {
				if (this.SectionDepth == value)
				{
					return;
				}
				// Writes the value to every section, so after setting 100 both sections read 100;
				// with no sections nothing is stored and the getter keeps returning 0.
				this.Sections.ForEach(delegate(Section s)
					{
						s.Depth = value;
					});
				OnPropertyChanged("SectionDepth");
			}
		}

		[XmlIgnore]
		public int InnerMinWidth { get; } = INNER_WIDTH_MIN;

		public int InnerWidth
		{
			get
			{
				return this._innerWidth;
			}
			set
			{
				if (this._innerWidth == value)
				{
					return;
				}
				this._innerWidth = value;
				OnPropertyChanged("Path");
				OnPropertyChanged("InnerWidth");
			}
		}

		[XmlIgnore]
		public Geometry Path
		{
			get {
				// Rebuilt only when no geometry exists yet or while edit mode is on, where each
				// read builds a new one; outside edit mode the Path notifications from the
				// dimension setters reach bindings, but this getter returns the geometry already
				// built.
				if (this._path == null || this._editMode)
				{
					this._path = this.CreatePath();
				}
				return this._path;
			}
		}

		[XmlIgnore]
		public Geometry SideViewPath
		{
			get {
				// Same caching rule as Path, built from the length, the depth and the sections
				// that hold content.
				if (this._sideViewPath == null || this._editMode)
				{
					this._sideViewPath = this.CreateSideViewPath();
				}
				return this._sideViewPath;
			}
		}

		public bool ShowHatchet
		{
			get
			{
				return this._showHatchet;
			}
			set
			{
				if (this._showHatchet == value)
				{
					return;
				}
				this._showHatchet = value;
				OnPropertyChanged("ShowHatchet");
			}
		}

		public ObservableStack<Section> Sections
		{
			get
			{
				return this._sections;
			}
			set {
				if (object.Equals(this._sections, value))
				{
					return;
				}
				this._sections = value;
				// SectionDepth is derived from the first section, so replacing the stack changes
				// it as well.
				this.OnPropertyChanged("SectionDepth");
				this.OnPropertyChanged("Sections");
			}
		}

		[XmlIgnore]
		public ObservableCollection<SectionGroup> SectionGroups
		{
			get
			{
				return this._sectionGroups;
			}
			set
			{
				if (object.Equals(this._sectionGroups, value))
				{
					return;
				}
				this._sectionGroups = value;
				OnPropertyChanged("SectionGroups");
			}
		}

		[XmlIgnore]
		public bool EditMode
		{
			// Write-only switch; toggling it raises Path and SideViewPath so bindings re-read
			// them, and while it is true every read rebuilds the geometry.
			set
			{
				if (this._editMode == value)
				{
					return;
				}
				this._editMode = value;
				this.OnPropertyChanged("Path");
				this.OnPropertyChanged("SideViewPath");
				this.OnPropertyChanged("EditMode");
			}
		}

		[XmlIgnore]
		public override string UniqueName => this.Name ?? "";

		public override bool UnsavedChanges()
		{
			// ChangedSaved counts as unsaved outright. Changed, Deleted and New count when the
			// deck's own flag is set or, failing that, when any section reports unsaved changes.
			// Every other status returns false without asking the sections.
			switch (this.CurrentStatus)
			{
				case ChangeStatus.ChangedSaved:
					return true;
				case ChangeStatus.Changed:
				case ChangeStatus.Deleted:
				case ChangeStatus.New:
					if (!this._unsavedChanges)
						return this.Sections.Any((Section i) => i.UnsavedChanges());
					return true;
				default:
					return false;
			}
		}

		public override void ResetChangeTracker()
		{
			// Sections are reset before the base tracker, so the deck and all its sections end up
			// clean together.
			this.Sections.ForEach(delegate(Section i)
			{
				i.ResetChangeTracker();
			});
			base.ResetChangeTracker();
		}

		private Geometry CreatePath()
		{
			PathGeometry pathGeometry = new PathGeometry();
			// A single figure holds the outline; its start point stays at the origin, and the
			// first border segment moves from there to (0, radius) without a stroke.
			PathFigure pathFigure = new PathFigure();
			pathGeometry.Figures.Add(pathFigure);
			this.CreatePath_1_Border().ForEach(delegate(PathSegment s)
			{
				pathFigure.Segments.Add(s);
			});
			return pathGeometry;
		}

		private Geometry CreateSideViewPath()
		{
			PathGeometry pathGeometry = new PathGeometry();
			PathFigure pathFigure = new PathFigure();
			pathGeometry.Figures.Add(pathFigure);
			foreach (PathSegment item in this.CreateSideViewPathSegments())
			{
				pathFigure.Segments.Add(item);
			}
			return pathGeometry;
		}

		/// <summary>
		/// Returns the section at the element's DeckSection index, or null when that index is
		/// negative or past the end of the stack.
		/// </summary>
		public Section GetConfigDeckSection(SelectionElement selectionElement)
		{
			int deckSection = selectionElement.DeckSection;
			if (deckSection >= 0 && deckSection < this.Sections.Count)
			{
				return this.Sections[deckSection];
			}
			return null;
		}
		public Section GetConfigDeckSection(StepAttributeGroup group)
		{
			Section result = null;
			if (group != null)
			{
				if (group.Type == StepAttributeGroupTypes.ManualVolume)
				{
					// For manual-volume groups the index is the number of ManualSpacing pairs, not
					// a selection; two pairs select Sections[2], the third section.
					int index = group.GetValue<List<Pair<int, int>>>(StepAttributeValueTypes.ManualSpacing).Count();
					result = this.Sections[index];
					return result;
				}
				// A missing selection falls back to a new SelectionElement, whose DeckSection then
				// goes through the same range check.
				SelectionElement value = group.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
				int deckSection = value.DeckSection;
				if (this.Sections.Count > deckSection && deckSection >= 0)
				{
					result = this.Sections[deckSection];
				}
				// Source, diluent and waste-source groups with no selected wells yield null even
				// when the index matched a section.
				if ((group.Type == StepAttributeGroupTypes.Source || group.Type == StepAttributeGroupTypes.Diluent || group.Type == StepAttributeGroupTypes.WasteSource) && (value.Wells == null || !value.Wells.Any()))
				{
					return null;
				}
			}
			return result;
		}

		private IEnumerable<PathSegment> CreatePath_1_Border()
		{
			// The x axis runs along the deck's length and the y axis across its width; the outline
			// is traced clockwise from the left edge, with a quarter arc of the corner radius
			// joining each pair of straight sides.
			double width = Measurements.CalcPixel(this.Width);
			double length = Measurements.CalcPixel(this.Length);
			double radius = Measurements.CalcPixel(CORNERRADIUS);
			yield return new LineSegment(new Point(0.0, radius), false);
			yield return new ArcSegment(new Point(radius, 0.0), new Size(radius, radius), 0.0,
				false, SweepDirection.Clockwise, true);
			yield return new LineSegment(new Point(length - radius, 0.0), true);
			yield return new ArcSegment(new Point(length, radius),
				new Size(radius, radius), 0.0, false, SweepDirection.Clockwise,
				true);
			yield return new LineSegment(new Point(length, width - radius), true);
			yield return new ArcSegment(new Point(length - radius, width),
				new Size(radius, radius), 0.0, false, SweepDirection.Clockwise,
				true);
			yield return new LineSegment(new Point(radius, width), true);
			yield return new ArcSegment(new Point(0.0, width - radius),
				new Size(radius, radius), 0.0, false, SweepDirection.Clockwise,
				true);
			// Closes the outline explicitly by returning to the first point, since the figure is
			// not marked closed.
			yield return new LineSegment(new Point(0.0, radius), true);
		}

		private IEnumerable<PathSegment> CreateSideViewPathSegments()
		{
			double length = Measurements.CalcPixel(this.Length);
			double depth = Measurements.CalcPixel(this.Depth);
			// Only sections with content are drawn, ordered by Location_X so their notches follow
			// one another along the top edge.
			List<Section> sections = (from s in Sections.Where((Section s) => s.Content != null)
									  orderby s.Location_X
									  select s).ToList();
			yield return new LineSegment(new Point(0.0, 0.0), true);
			foreach (Section item in sections)
			{
				double marginLeft = Measurements.CalcPixel(item.Location_X);
				double width = Measurements.CalcPixel(item.Length);
				// Each section becomes a rectangular notch spanning Location_X to Location_X plus
				// Length, with a height from the negated section depth; Location_X 20, Length 40
				// and Depth 30 give corners at x 20 and 60 and height CalcPixel(-30).
				double height = Measurements.CalcPixel(-item.Depth);
				yield return new LineSegment(new Point(marginLeft, 0.0), true);
				yield return new LineSegment(new Point(marginLeft, height), true);
				yield return new LineSegment(new Point(marginLeft + width, height), true);
				yield return new LineSegment(new Point(marginLeft + width, 0.0), true);
			}
			// After the notches the outline runs to the right end, goes to the positive deck depth
			// and returns to the origin.
			yield return new LineSegment(new Point(length, 0.0), true);
			yield return new LineSegment(new Point(length, depth), true);
			yield return new LineSegment(new Point(0.0, depth), true);
			yield return new LineSegment(new Point(0.0, 0.0), true);
		}

		public override void Dispose()
		{
			// Base resources are released first; the groups and sections are then disposed, and
			// both collections are set to null, which also raises their change notifications.
			base.Dispose();
			this.SectionGroups.DisposeList<SectionGroup>();
			this.SectionGroups = null;
			this.Sections.DisposeList<Section>();
			this.Sections = null;
		}
	}
}
