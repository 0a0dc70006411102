/*
 * Models one well of a plate or reservoir: its position, orientation, drawing data, selection
 * flags and filling level, and it raises change notifications. Each well keeps its coordinates in
 * two forms, a 1-based column with a row letter and a 0-based x/y pair. A constructor stores one
 * form, and the other is derived on first read through ConvertToReal or ConvertToCalc, both of
 * which need Orientation to be set. The stored filling value is the volume. The height is always
 * computed from the volume and the configuration, and setting a height converts back through
 * CalculateFillingVolume. Equality compares orientation, real coordinates and configuration, and
 * the hash uses the real coordinates.
 */
namespace ASSIST_Plus.Library.Labware.BaseObjects
{
    using ASSIST_Plus.Library.Enums;
    using ASSIST_Plus.Library.FillingState;
    using ASSIST_Plus.Library.Labware.Deck;
    using ASSIST_Plus.Library.Labware.Reservoir;
    using ASSIST_Plus.Utility;
    using ASSIST_Plus.Utility.BuisnessObjects;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Media;
    using DeckOrientation = ASSIST_Plus.Library.Labware.Deck.Orientation;

    /// <summary>
    /// Evaluating this display in the debugger calls the CoordinatesReal getter. That getter may
    /// convert and cache the real coordinates as a side effect, or throw if Orientation is still
    /// null.
    /// </summary>
    [DebuggerDisplay("{this.CoordinatesReal.Item1} - {this.CoordinatesReal.Item2}")]
    public class Well : IDisposable, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Der Layer für die ausgewählten Wells
        /// </summary>
        public const int SELECTION_HIGHLIGHT_ID = 500;

        /// <summary>
        /// Der Layer für zuletzt ausgewählten Wells
        /// </summary>
        public const int SELECTION_PREV_ID = SELECTION_HIGHLIGHT_ID * 2;

        /// <summary>
        /// Generated once when the type is initialized, so it is shared by all wells and differs
        /// between runs of the program.
        /// </summary>
        public static Guid InitialFillingStateID = Guid.NewGuid();

        #region private fields

        /// <summary>
        /// Null until set. It stays null for wells built with the row-letter constructor or through
        /// CreateEmpty.
        /// </summary>
        private Orientation? _orientation;
        /// <summary>
        /// Null means not yet computed. It is filled lazily from _coordinatesReal by the
        /// CoordinatesCalc getter, and cleared by the Orientation setter once real coordinates
        /// exist.
        /// </summary>
        private Pair<int, int> _coordinatesCalc;
        /// <summary>
        /// Null means not yet computed. It is filled lazily from _coordinatesCalc by the
        /// CoordinatesReal getter. Once set, it is kept when the orientation changes.
        /// </summary>
        private Pair<int, char> _coordinatesReal;

        private WellConfigurationBase wellConfiguration;
        private WellSelection selection;
        private Brush fillBrush;
        private Geometry data;
        private Point location;
        private FillingStateList fillingStateList;
        /// <summary>
        /// Only the volume is stored; FillingHeight has no field of its own and is recomputed from
        /// this value on every read.
        /// </summary>
        private int fillingVolume;
        private bool isPrevious;
        private bool isSelected;
        private bool isHighlighted;

        #endregion

        #endregion

        #region Konstruktoren

        /// <summary>
        /// Stores the real coordinates as (column, row letter) and leaves Orientation null, so
        /// Orientation must be set before CoordinatesCalc is read.
        /// </summary>
        public Well(char row, int col, WellConfigurationBase wellConfig)
        {
            this._coordinatesReal = new Pair<int, char>(col, row);
            this.WellConfiguration = wellConfig;
        }

        /// <summary>
        /// The pair is stored in the order (row, col) as given. The setters raise PropertyChanged,
        /// but nothing can be subscribed during construction. Because _coordinatesReal is still
        /// null here, setting Orientation keeps the calculated pair.
        /// </summary>
        public Well(int row, int col, WellConfigurationBase wellConfig, Orientation orientation, WellSelection selectionBrush, SolidColorBrush fillBrush)
        {
            this._coordinatesCalc = new Pair<int, int>(row, col);
            this.WellConfiguration = wellConfig;
            this.Orientation = orientation;
            this.Selection = selectionBrush;
            this.FillBrush = fillBrush;
        }

        /// <summary>
        /// Used only by CreateEmpty. Every field keeps its default, so neither coordinate form nor
        /// an orientation is available.
        /// </summary>
        private Well() { }

        #endregion

        #region Properties

        /// <summary>
        /// Die Coordinaten der Wells
        /// (1, 'A'|1,0)
        /// Darstellung in Protokoll Editor
        /// </summary>
        public Pair<int, char> CoordinatesReal
        {
            get
            {
                if (this._coordinatesReal is null)
                {
                    // Orientation.Value throws InvalidOperationException when no orientation has
                    // been set.
                    this._coordinatesReal = ConvertToReal(_coordinatesCalc, Orientation.Value, WellConfiguration);
                }
                return this._coordinatesReal;
            }
        }

        /// <summary>
        /// Die Coordinaten der Wells
        /// (0, 0|0,0)
        /// Darstellung im Worklistbuilder (x/y Darstellung des Bildes)
        /// </summary>
        public Pair<int, int> CoordinatesCalc
        {
            get
            {
                if (this._coordinatesCalc is null)
                {
                    // Like the real getter, this needs an orientation, because Orientation.Value
                    // throws when it is null.
                    _coordinatesCalc = ConvertToCalc(this._coordinatesReal, Orientation.Value, WellConfiguration);
                }
                return _coordinatesCalc;
            }
        }

        /// <summary>
        /// Die Ausrichtung des Labwares
        /// </summary>
        public Orientation? Orientation
        {
            get
            {
                if (this._orientation.HasValue)
                {
                    return this._orientation.Value;
                }

                // The default of a nullable is null, so this getter returns exactly what the field
                // holds.
                return default;
            }
            set
            {
                if (EqualityComparer<Orientation?>.Default.Equals(this._orientation, value))
                {
                    return;
                }

                this._orientation = value;
                // Once real coordinates are known, they act as the fixed reference. Clearing the
                // calculated pair makes the next read recompute the x/y position for the new
                // orientation, while the row and column label stays the same.
                if (this._coordinatesReal != null)
                {
                    this._coordinatesCalc = null;
                }
                // Both coordinate properties are announced because their derived values can differ
                // under the new orientation.
                this.OnPropertyChanged(nameof(CoordinatesReal));
                this.OnPropertyChanged(nameof(CoordinatesCalc));
                this.OnPropertyChanged(nameof(Orientation));
            }
        }

        public WellConfigurationBase WellConfiguration
        {
            get { return this.wellConfiguration; }

            private set
            {
                if (Equals(this.wellConfiguration, value))
                {
                    return;
                }

                this.wellConfiguration = value;
                this.OnPropertyChanged(nameof(CoordinatesReal));
                this.OnPropertyChanged(nameof(CoordinatesCalc));
                // FillingHeight is announced because it is derived from the configuration as well
                // as the volume.
                this.OnPropertyChanged(nameof(FillingHeight));
                this.OnPropertyChanged(nameof(WellConfiguration));
            }
        }

        public WellSelection Selection
        {
            get { return this.selection; }
            set
            {
                if (this.selection == value)
                {
                    return;
                }

                this.selection = value;
                this.OnPropertyChanged(nameof(Selection));
            }
        }

        /// <summary>
        /// Die Füllung des Wells als Geometrie
        /// </summary>
        public Brush FillBrush
        {
            get { return this.fillBrush; }
            set
            {
                if (Equals(this.fillBrush, value))
                {
                    return;
                }

                this.fillBrush = value;
                this.OnPropertyChanged(nameof(FillBrush));
            }
        }

        /// <summary>
        /// Die Geometrie des Wells
        /// </summary>
        public Geometry Data
        {
            get { return this.data; }
            set
            {
                if (Equals(this.data, value))
                {
                    return;
                }

                this.data = value;
                this.OnPropertyChanged(nameof(Data));
            }
        }

        /// <summary>
        /// Der Punkt an welchem der Well gezeichnet wird
        /// </summary>
        public Point Location
        {
            get { return this.location; }
            set
            {
                if (EqualityComparer<Point>.Default.Equals(this.location, value))
                {
                    return;
                }

                this.location = value;
                this.OnPropertyChanged(nameof(Location));
            }
        }

        /// <summary>
        /// Mehrere Filling States pro Well
        /// </summary>
        public FillingStateList FillingStateList
        {
            get
            {
                return this.fillingStateList;
            }

            set
            {
                if (Equals(this.fillingStateList, value))
                {
                    return;
                }

                this.fillingStateList = value;
                this.OnPropertyChanged(nameof(FillingStateList));
            }
        }

        /// <summary>
        /// Der Füllstatus des Wells in ul
        /// </summary>
        public int FillingVolume
        {
            get { return this.fillingVolume; }
            set
            {
                if (this.fillingVolume == value)
                {
                    return;
                }

                this.fillingVolume = value;
                // FillingHeight is announced first because it is derived from the volume and has
                // no setter path of its own that runs here.
                this.OnPropertyChanged(nameof(this.FillingHeight));
                this.OnPropertyChanged(nameof(this.FillingVolume));
            }

        }

        public int FillingHeight
        {
            // Math.Max clamps negative results to zero. This matters for reservoirs, whose helpers
            // also receive non-positive volumes unchanged.
            get { return Math.Max(CalculateFillingHeight(this.WellConfiguration, this.FillingVolume), 0); }

            set
            {
                // The comparison is with the derived height, so assigning the height currently
                // shown changes nothing, even if a different volume would map to it.
                if (this.FillingHeight == value)
                {
                    return;
                }

                // The height is turned into a volume and stored through FillingVolume, so the
                // volume stays the only stored quantity.
                FillingVolume = CalculateFillingVolume(this.WellConfiguration, value);
                this.OnPropertyChanged(nameof(this.FillingHeight));
            }
        }

        /// <summary>
        /// Stellt dar ob der gegeben Well der zuletzt gewählte Well ist.
        /// </summary>
        public bool IsPrevious
        {
            get { return this.isPrevious; }

            set
            {
                if (this.isPrevious == value)
                {
                    return;
                }

                this.isPrevious = value;
                this.OnPropertyChanged(nameof(this.IsPrevious));
            }
        }

        /// <summary>
        /// Stell dar ob der gegeben Well ausgewählt ist.
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }

            set
            {
                if (this.isSelected == value)
                {
                    return;
                }

                this.isSelected = value;
                this.OnPropertyChanged(nameof(this.IsSelected));
            }
        }

        /// <summary>
        /// Stellt dar ob der gegeben Well hervorgehoben ist.
        /// </summary>
        public bool IsHighlighted
        {
            get { return this.isHighlighted; }

            set
            {
                if (this.isHighlighted == value)
                {
                    return;
                }

                this.isHighlighted = value;
                this.OnPropertyChanged(nameof(IsHighlighted));
            }
        }

        #endregion


        #region Methoden
        /// <summary>
        /// Turns a volume into a filling height by choosing a geometry helper from the
        /// configuration type, well shape and bottom shape. A null configuration returns 0.
        /// CalculateFillingVolume is the matching inverse, with the same branch structure.
        /// </summary>
        public static int CalculateFillingHeight(WellConfigurationBase wellConfiguration, int volume)
        {
            if (wellConfiguration != null)
            {
                // Reservoir configurations are handled before the plate checks, so their Shape and
                // BottomShape are never read.
                if (wellConfiguration is ReservoirWellConfiguration reservoirConfig)
                {
                    //Berechnung für den Reservoir
                    switch (reservoirConfig.Type)
                    {
                        case ReservoirType.Block:
                            // Only Block reservoirs use their own Size and Length. Every other
                            // reservoir type is computed from the type alone.
                            return FillingStateHeightHelper.CalculateCubeFillingHeight(reservoirConfig.Size, reservoirConfig.Length, volume);

                        default:
                            return FillingStateHeightHelper.CalculateIxverenReservoirFillingHeight(reservoirConfig.Type, volume);
                    }
                }
                else
                {
                    // This zero shortcut applies only to plate wells. Reservoir volumes reach the
                    // helpers even when zero or negative.
                    if (volume <= 0)
                    {
                        return 0;
                    }
                    switch (wellConfiguration.Shape)
                    {
                        case WellShape.Circle:

                            //Berechnung für Platten
                            switch (wellConfiguration.BottomShape)
                            {
                                case WellBottomShape.Square:
                                // CShape bottoms are treated the same as flat square bottoms.
                                case WellBottomShape.CShape:
                                    return FillingStateHeightHelper.CalculateCylindricSquareFillingHeight(wellConfiguration.Size, volume);

                                case WellBottomShape.Circle:
                                    return FillingStateHeightHelper.CalculateCylindricSphereFillingHeight(wellConfiguration.Size, volume);

                                case WellBottomShape.VShape:
                                    return FillingStateHeightHelper.CalculateCylindricConeFillingHeight(wellConfiguration.Size, wellConfiguration.VShapeDepth, volume);
                            }

                            // A bottom shape not listed above leaves the inner switch and the
                            // method returns 0.
                            break;

                        case WellShape.Square:

                            //Berechnung für Platten
                            switch (wellConfiguration.BottomShape)
                            {
                                case WellBottomShape.Square:
                                case WellBottomShape.CShape:
                                    return FillingStateHeightHelper.CalculateCubeFillingHeight(wellConfiguration.Size, volume);

                                case WellBottomShape.Circle:
                                    return FillingStateHeightHelper.CalculateCubeCircleFillingHeight(wellConfiguration.Size, volume, 4);

                                case WellBottomShape.VShape:
                                    return FillingStateHeightHelper.CalculateCubeVSharpFillingHeight(wellConfiguration.Size, wellConfiguration.VShapeDepth, volume);
                            }

                            break;

                        default:
                            // Any well shape other than Circle or Square is rejected with an
                            // exception instead of returning 0.
                            throw new InvalidOperationException($"Nicht unterstützte {typeof(WellShape).Name}: {wellConfiguration.Shape}");
                    }
                }
            }
            return 0;
        }


        /// <summary>
        /// Turns a height into a volume, following the same branch structure as
        /// CalculateFillingHeight. There is no null check here. A null configuration returns 0 only
        /// when height is 0 or less, because the configuration is read only after that check.
        /// </summary>
        public static int CalculateFillingVolume(WellConfigurationBase wellConfiguration, int height)
        {
            if (wellConfiguration is ReservoirWellConfiguration reservoirConfig)
            {
                //Berechnung für den Reservoir
                switch (reservoirConfig.Type)
                {
                    case ReservoirType.Block:
                        return FillingStateVolumeHelper.CalculateCubeVolume(reservoirConfig.Size, reservoirConfig.Length, height);

                    default:
                        return FillingStateVolumeHelper.CalculateIxverenReservoirFillingVolume(reservoirConfig.Type, height);
                }
            }
            else
            {
                // As in the height calculation, this shortcut applies only to plates. Reservoir
                // heights reach the helpers unchanged.
                if (height <= 0)
                {
                    return 0;
                }
                switch (wellConfiguration.Shape)
                {
                    case WellShape.Circle:

                        //Berechnung für Platten
                        switch (wellConfiguration.BottomShape)
                        {
                            case WellBottomShape.Square:
                            case WellBottomShape.CShape:
                                return FillingStateVolumeHelper.CalculateCylindricSquareVolume(wellConfiguration.Size, height);

                            case WellBottomShape.Circle:
                                return FillingStateVolumeHelper.CalculateCylindricSphereVolume(wellConfiguration.Size, height);

                            case WellBottomShape.VShape:
                                return FillingStateVolumeHelper.CalculateCylindricConeFillingVolume(wellConfiguration.Size, wellConfiguration.VShapeDepth, height);
                        }

                        break;

                    case WellShape.Square:

                        //Berechnung für Platten
                        switch (wellConfiguration.BottomShape)
                        {
                            case WellBottomShape.Square:
                            case WellBottomShape.CShape:
                                return FillingStateVolumeHelper.CalculateCubeVolume(wellConfiguration.Size, height);

                            case WellBottomShape.Circle:
                                return FillingStateVolumeHelper.CalculateCubeCircleVolume(wellConfiguration.Size, height);

                            case WellBottomShape.VShape:
                                // The argument order differs from the height calculation: here the
                                // height comes before VShapeDepth.
                                return FillingStateVolumeHelper.CalculateCubeVSharpVolume(wellConfiguration.Size, height, wellConfiguration.VShapeDepth);
                        }
                        // A bottom shape that is not listed ends in the final return 0.
                        break;

                    default:
                        throw new InvalidOperationException($"Nicht unterstützte {typeof(WellShape).Name}: {wellConfiguration.Shape}");
                }
            }

            return 0;
        }

        /// <summary>
        /// Erstellt einen leeren Well ohne Inhalt
        /// </summary>
        public static Well CreateEmpty()
        {
            // The result has no coordinates and no orientation. Reading either coordinate property
            // throws, but Equals and GetHashCode still work on it.
            return new Well();
        }

        /// <summary>
        /// Umrechnung in den internen Koordinatensystem (x/y Darstellung im Bild)
        /// </summary>
        public static Pair<int, int> ConvertToCalc(Pair<int, char> coordinatesReal, Orientation orientation, WellConfigurationBase wellConfiguration)
        {
            //Umrechnung der internen Koordinaten in x/y-Text
            int collumn = coordinatesReal.Item1 - 1;
            int row = coordinatesReal.Item2 - 65;  // 65 = 'A'

            // Only Landscape is matched explicitly. Every other orientation takes the rotated
            // branch, which is the only one that reads wellConfiguration.
            switch (orientation)
            {
                case DeckOrientation.Landscape:
                    // Landscape keeps the column as x. Example: (3, 'B') gives (2, 1).
                    return new Pair<int, int>(collumn, row);

                default:
                    // Portrait rotates the plate: the row becomes x and columns are counted from
                    // the other end. Example with 12 columns: (3, 'B') gives (1, 12 - 2 - 1 = 9).
                    int yOut = wellConfiguration.CollumnCount - collumn - 1;
                    return new Pair<int, int>(row, yOut);
            }
        }

        /// <summary>
        /// Umrechnung in das reale Koordinaten System (1/A|1/H)
        /// </summary>
        public static Pair<int, char> ConvertToReal(Pair<int, int> coordinatesCalc, Orientation orientation, WellConfigurationBase wellConfiguration)
        {
            // This mirrors ConvertToCalc, so a pair converted one way and back returns unchanged
            // for the same orientation and column count.
            switch (orientation)
            {
                case DeckOrientation.Landscape:
                    // Inverse of the landscape case in ConvertToCalc. Example: (2, 1) gives (3,
                    // 'B').
                    return new Pair<int, char>(coordinatesCalc.Item1 + 1, (char)(65 + coordinatesCalc.Item2));

                default:
                    // Inverse of the portrait case; the +1 and -1 cancel. Example with 12
                    // columns: (1, 9) gives (12 - 9 = 3, 'B').
                    int x = wellConfiguration.CollumnCount - coordinatesCalc.Item2;
                    // Row indexes above 25 give characters past 'Z'.
                    char y = (char)(65 + coordinatesCalc.Item1);
                    return new Pair<int, char>(x, y);
            }
        }

        /// <summary>
        /// Returns the well to an unselected look. IsPrevious can be kept so the last selection
        /// stays marked. Each setter raises PropertyChanged only when the value actually changes.
        /// </summary>
        public void ResetState(bool keepPrevious = false)
        {
            this.IsSelected = false;
            if (!keepPrevious) { this.IsPrevious = false; }
            this.IsHighlighted = false;

            this.Selection = WellSelection.None;
            this.FillBrush = null;
        }

        #endregion

        #region Interfaces impl

        /// <summary>
        /// Vergleicht diesen Well mit einen Zweiten
        /// </summary>
        /// <param name="obj">Zweiten Well</param>
        /// <returns>Well ist engleich zum 2.Well</returns>
        public override bool Equals(object obj)
        {
            // When a Well is compared with itself, this check returns true before any coordinate
            // getter runs.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // With an orientation, the real coordinates are compared, and reading them may compute
            // and cache them on either well. Without one, the raw fields are compared so that no
            // conversion is needed and nothing throws. For example, two empty wells compare equal.
            if (obj is Well objToCompare)
            {

                //Prüfung von Grundlegenden Eigenschaften 
                if (objToCompare.Orientation != this.Orientation ||
                    (this.Orientation.HasValue
                        ? !Equals(objToCompare.CoordinatesReal, this.CoordinatesReal)
                        : !Equals(objToCompare._coordinatesReal, this._coordinatesReal) || !Equals(objToCompare._coordinatesCalc, this._coordinatesCalc)))
                {
                    return false;
                }

                // Wells at the same position but with different configurations are not equal.
                if (objToCompare.WellConfiguration != this.WellConfiguration)
                {
                    return false;
                }
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The zero case covers exactly the wells whose real coordinates cannot be derived.
            // Wells that are equal always share an orientation and their real coordinates, so they
            // get the same hash. Reading CoordinatesReal here may compute and cache it.
            return this._coordinatesReal is null && !this.Orientation.HasValue ? 0 : this.CoordinatesReal.GetHashCode();

        }

        public void Dispose()
        {
            // Both coordinate caches are dropped, but Orientation is left as it was.
            this._coordinatesCalc = null;
            this._coordinatesReal = null;
            this.Data = null;

            // DisposeList returns on a list that was never set; the list is emptied before the
            // reference is dropped.
            this.FillingStateList.DisposeList();
            this.FillingStateList = null;

            // The configuration is cleared last, and its private setter raises notifications for
            // the coordinates and FillingHeight.
            this.WellConfiguration = null;
        }
        #endregion

        #region INotifyPropertyChanged impl
        /// <summary>
        /// The attribute targets the event's backing field, so subscribers are left out when the
        /// object is serialized by a formatter that honours NonSerialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// wrap this in a nullconditional function for thread safety
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Handlers run synchronously on the calling thread. Every setter here calls this only
            // after updating its field, so handlers read the new value.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
