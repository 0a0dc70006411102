using ASSIST_Plus.Library.Labware.Reservoir;
using System;

namespace ASSIST_Plus.Library.FillingState
{
    /// <summary>
    /// Inverse of <see cref="FillingStateHeightHelper"/>: the volume up to a filling height. All
    /// sizes are in 0.01 mm and volumes in 0.01 µL (1 µL = 1 mm³). Results are truncated to 0.01 µL.
    /// </summary>
    public class FillingStateVolumeHelper
    {
        /// <summary>
        /// Calculates the volume of a cylinder filled up to <paramref name="height"/>.
        /// </summary>
        /// <param name="diameter">Diameter of the base in 0.01 mm</param>
        /// <param name="height">Filling height in 0.01 mm</param>
        public static int CalculateCylindricSquareVolume(int diameter, int height)
        {
            // π r² h, the radius in mm is the diameter divided by 200.
            return (int)((Math.PI * Math.Pow(diameter / 200.0, 2) * (height / 100.0)) * 100);
        }

        /// <summary>
        /// Calculates the volume of a cube filled up to <paramref name="height"/>.
        /// </summary>
        /// <param name="size">Side length of cube in 0.01 mm</param>
        /// <param name="height">Filling height in 0.01 mm</param>
        public static int CalculateCubeVolume(int size, int height)
        {
            return CalculateCubeVolume(size, size, height);
        }

        /// <summary>
        /// Calculates the volume of a cube filled up to <paramref name="height"/>.
        /// </summary>
        /// <param name="width">Width of cube in 0.01 mm</param>
        /// <param name="length">Length of cube in 0.01 mm</param>
        /// <param name="height">Filling height in 0.01 mm</param>
        public static int CalculateCubeVolume(int width, int length, int height)
        {
            return (int)(((width / 100.0) * (length / 100.0) * (height / 100.0)) * 100);
        }

        /// <summary>
        /// Calculates the volume of a cube with a half circular base filled up to <paramref name="height"/>.
        /// </summary>
        /// <param name="size">Side length of cube in 0.01 mm</param>
        /// <param name="height">Filling height in 0.01 mm</param>
        public static int CalculateCubeCircleVolume(int size, int height)
        {
            // The base is a half-cylinder of diameter size and length size.
            if (height > size / 2)
            {
                int halveCubeVolume = CalculateCylindricSquareVolume(size, size) / 2;
                return halveCubeVolume + CalculateCubeVolume(size, height - (size / 2));
            }
            if (height <= 0)
            {
                return 0;
            }
            // Circular segment of height h times the length: r²·acos((r-h)/r) - (r-h)·√(2rh-h²).
            double r = size / 200.0;
            double h = height / 100.0;
            double area = (Math.Pow(r, 2) * Math.Acos((r - h) / r)) - ((r - h) * Math.Sqrt((2 * r * h) - Math.Pow(h, 2)));
            return (int)(area * (size / 100.0) * 100);
        }

        /// <summary>
        /// Calculates the volume of a cube with a v-shaped ending filled up to <paramref name="height"/>.
        /// </summary>
        /// <param name="size">Side length of cube in 0.01 mm</param>
        /// <param name="height">Filling height in 0.01 mm</param>
        /// <param name="vshapeHeight">Height of the v-shape in 0.01 mm</param>
        public static int CalculateCubeVSharpVolume(int size, int height, int vshapeHeight)
        {
            double cubeL = (size / 100.0);
            double cubeW = (size / 100.0);
            double h = (vshapeHeight / 100.0);
            // Pyramid volume L·W·h/3 in 0.01 µL.
            double rectVol = ((cubeL * cubeW * h) / 3) * 100;
            if (height > vshapeHeight)
            {
                // Above the pyramid a straight square column.
                return (int)(rectVol + CalculateCubeVolume(size, height - vshapeHeight));
            }
            if (height <= 0)
            {
                return 0;
            }
            // Inside the pyramid the cross-section grows with y², so the volume is L·W·y³/(3·h²).
            double y = height / 100.0;
            return (int)(((cubeL * cubeW * Math.Pow(y, 3)) / (3 * Math.Pow(h, 2))) * 100);
        }

        /// <summary>
        /// Calculates the volume of a sphere with a small hole at the bottom filled up to <paramref name="height"/>.
        /// </summary>
        /// <param name="diameter">Diameter of the sphere in 0.01 mm</param>
        /// <param name="height">Filling height in 0.01 mm</param>
        public static int CalculateCylindricSphereVolume(int diameter, int height)
        {
            double r = (diameter / 100.0) / 2;
            // Above the lower hemisphere, the rest fills a cylinder stacked on the radius height.
            if (height > diameter / 2.0)
            {
                double vs = ((4.0 / 3.0) * (Math.PI * Math.Pow(r, 3)));
                return (int)(((vs / 2) * 100) + CalculateCylindricSquareVolume(diameter, (int)(height - (diameter / 2.0))));
            }
            if (height <= 0)
            {
                return 0;
            }
            // Spherical cap: π·h²·(3r - h)/3.
            double h = height / 100.0;
            return (int)(((Math.PI * Math.Pow(h, 2) * ((3 * r) - h)) / 3) * 100);
        }

        /// <summary>
        /// Calculates the volume of a cone filled up to <paramref name="height"/>.
        /// </summary>
        /// <param name="diameter">Diameter of the base in 0.01 mm</param>
        /// <param name="vheight">Height of the cone in 0.01 mm</param>
        /// <param name="height">Filling height in 0.01 mm</param>
        public static int CalculateCylindricConeFillingVolume(int diameter, int vheight, int height)
        {
            double cone = ((Math.PI / 3.0) * Math.Pow(diameter / 200.0, 2) * (vheight / 100.0)) * 100;
            // Above the cone tip, the rest fills a cylinder.
            if (height > vheight)
            {
                return (int)(cone + CalculateCylindricSquareVolume(diameter, height - vheight));
            }
            if (height > 0)
            {
                // Inside the cone the area scales with y², so the volume is π·r²·y³/(3·h²).
                double y = height / 100.0;
                return (int)(((Math.PI * Math.Pow(diameter / 200.0, 2) * Math.Pow(y, 3)) / (3 * Math.Pow(vheight / 100.0, 2))) * 100);
            }
            else return 0;
        }

        /// <summary>
        /// Calculates the volume of the IXVEREN V-shape reservoir when filled up to <paramref name="height"/>.
        /// </summary>
        public static int CalculateIxverenReservoirFillingVolume(ReservoirType type, int height)
        {
            // Inverts the piecewise-linear fits of the height helper, h = top - (a - b·vol) in mm
            // and mL. A segment is chosen by the height its lower volume bound gives.
            double h = height / 100.0;
            double vol = 0;
            if (h <= 0)
            {
                return 0;
            }
            switch (type)
            {
                case ReservoirType.V_Shape_10:
                    if (h >= 11.8 - (7.14 - 0.714 * 5.8))
                        vol = (7.14 - (11.8 - h)) / 0.714;
                    else if (h >= 11.8 - (10.25 - 1.25 * 1.8))
                        vol = (10.25 - (11.8 - h)) / 1.25;
                    else
                        vol = (11.6 - (11.8 - h)) / 2;
                    break;
                case ReservoirType.V_Shape_25:
                    if (h >= 12.5 - (10.41 - 0.417 * 11.3))
                        vol = (10.41 - (12.5 - h)) / 0.417;
                    else if (h >= 12.5 - (12.35 - 0.588 * 1.7))
                        vol = (12.35 - (12.5 - h)) / 0.588;
                    else
                        vol = (14.8 - (12.5 - h)) / 2;
                    break;
                case ReservoirType.V_Shape_100:
                    if (h >= 22.9 - (16.67 - 0.167 * 49.2))
                        vol = (16.67 - (22.9 - h)) / 0.167;
                    else if (h >= 22.9 - (18.94 - 0.213 * 5.6))
                        vol = (18.94 - (22.9 - h)) / 0.213;
                    else
                        vol = (25.71 - (22.9 - h)) / 1.429;
                    break;
            }
            // Back from mL to 0.01 µL. Unknown reservoir types give 0.
            return Math.Max(0, (int)(vol * 1000.0 * 100.0));
        }
    }
}
