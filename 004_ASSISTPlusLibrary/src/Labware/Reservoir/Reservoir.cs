/*
 * Reservoir labware on the deck, pairing a ReservoirWellConfiguration with ReservoirMeasurements.
 * Besides naming and equality, it derives pipetting geometry for a deck orientation: the centre of
 * the first well, the step between wells, and whether the pickup zone is long enough for a
 * multi-channel pipette. Portrait swaps the X and Y roles of the well configuration relative to
 * Landscape.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;

namespace ASSIST_Plus.Library.Labware.Reservoir
{
    public sealed class Reservoir : DeckContentBase<ReservoirWellConfiguration, ReservoirMeasurements>
    {


        #region Konstruktoren

        public Reservoir()
        {

        }

        public Reservoir(bool isNew = false) : base(isNew)
        {
            
        }

        #endregion


       
        /// <summary>
        /// Wells is null-guarded, so a missing configuration leaves the volume blank. Example: a
        /// NominalWellVolume of 2500000 gives 25 in front of ml.
        /// </summary>
        [XmlIgnore] public override string UniqueName { get { return $"{Manufacturer} {Wells?.NominalWellVolume / 100 / 1000} ml {Name}"; } }

        #region Overrides
        public override int GetHashCode() { return base.GetHashCode(); }

        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                // ReSharper disable once MergeCastWithTypeCheck
                if (obj is Reservoir labware) { return true; }
            }

            return false;
        }
        #endregion





        /// <summary>
        /// Landscape returns the centre of the first well. Portrait rotates that point: the well's
        /// Y offset is mirrored against FootprintWidthMM and becomes X. Example: FootprintWidthMM
        /// 8550, FirstHolePosition_Y 500 and Length 7000 give x = 8550 - 500 - 3500 = 4550.
        /// </summary>
        public Point GetPickup(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.Landscape:

                    double x = 0;
                    double y = 0;

                    x = Wells.FirstHolePosition_X + Wells.Size / 2;
                    y = Wells.FirstHolePosition_Y + (Wells.Length / 2);

                    return new Point(x, y);

                case Orientation.Portrait:

                    x = 0;
                    y = 0;

                    x = Measurements.FootprintWidthMM - Wells.FirstHolePosition_Y - Wells.Length / 2;
                    y = Wells.FirstHolePosition_X + (Wells.Size / 2);

                    return new Point(x, y);

                default: throw new NotImplementedException("Orientierungstyp unbekannt!");
            }
        }

        /// <summary>
        /// Only the column pitch is returned and the row step is zero. Landscape puts the pitch in
        /// the width component, Portrait in the height component.
        /// </summary>
        public Size GetRaster(Orientation orientation)
        {
            switch (orientation)
            {
                case Orientation.Landscape:

                    double x = 0;
                    double y = 0;

                    x = Wells.CollumnGap;
                    y = 0;

                    return new Size(x, y);

                case Orientation.Portrait:

                    x = 0;
                    y = 0;

                    x = Wells.CollumnGap;
                    y = 0;

                    return new Size(y, x);

                default: throw new NotImplementedException("Orientierungstyp unbekannt!");
            }
        }

        /// <summary>
        /// Compares the span between the outer channels with the pickup zone of column 0. Example:
        /// 8 channels at MinSpacing 900 need 6300; a zone from 700 to 7300 offers 6600, so the
        /// check passes.
        /// </summary>
        public bool CheckPipettePickupZone(Pipette.Pipette pipette, Orientation orientation)
        {
            var requestedArea = (pipette.Channels - 1) * pipette.MinSpacing;

            var coordinates = Measurements.GetPickupZoneCoordinates(Wells, 0, orientation);
            var minY = coordinates.Item2;                     // min Y aller Wells
            var maxY = coordinates.Item3;  // max Y aller Wells
            var faktor = maxY - minY;

            if (faktor < requestedArea)
            {
                return false;
            }

            return true;
        }
    }
}
