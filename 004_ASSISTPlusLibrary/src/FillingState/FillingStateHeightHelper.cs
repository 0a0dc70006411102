using ASSIST_Plus.Library.Labware.Reservoir;
using System;

namespace ASSIST_Plus.Library.FillingState
{
    /// <summary>
    /// All sizes are in 0.01 mm and volumes in 0.01 µL. Dividing by 100 gives mm and µL (1 µL = 1
    /// mm³). Results are truncated back to 0.01 mm.
    /// </summary>
    public class FillingStateHeightHelper
    {
        /// <summary>
        /// Calculates the height of a cube when filled with <paramref name="volume"/> which has a v-shaped ending.
        /// </summary>
        /// <param name="size">Side length of cube in 0.01 mm</param>
        /// <param name="vshapeHeight">Height of the v-shape in 0.01 mm</param>
        /// <param name="volume">Cube's volume in 0.01 µL</param>
        public static int CalculateCubeVSharpFillingHeight(int size, int vshapeHeight, int volume)
        {
            double cubeL = (size / 100.0);
            double cubeW = (size / 100.0);
            double vol = (volume / 100.0);
            double h = (vshapeHeight / 100.0);
            // Pyramid volume L·W·h/3, scaled back to 0.01 µL. Example: size 800, vshape 300 gives
            // 8·8·3/3 = 64 µL, which is 6400.
            double rectVol = ((cubeL * cubeW * h) / 3) * 100;
            if (volume > rectVol)
            {
                // Above the pyramid, the remaining volume fills a straight square column stacked
                // on the V-part height.
                return CalculateCubeFillingHeight(size, (int)(volume - rectVol)) + vshapeHeight;
            }
            else
            {
                // Inside the pyramid the cross-section grows with h², so the height is the cube
                // root of 3·V·h²/L².
                return (int)(Math.Pow((3 * vol * Math.Pow(h, 2)) / Math.Pow(cubeL, 2), 1.0 / 3.0) * 100);
            }
        }

        /// <summary>
        /// Calculates the height of a cube when filled with <paramref name="volume"/> which has a v-shaped ending with a half circular base.
        /// </summary>
        /// <param name="size">Side length of cube in 0.01 mm</param>
        /// <param name="volume">Cube's volume in 0.01 µL</param>
        public static int CalculateCubeCircleFillingHeight(int size, int volume, int approxIterations = 4)
        {
            // The lower half-cylinder, of diameter size and length size, holds half of a full
            // cylinder of that size.
            int halveCubeVolume = FillingStateVolumeHelper.CalculateCylindricSquareVolume(size, size) / 2;
            int cubeHeight;
            if (volume > halveCubeVolume)
            {
                cubeHeight = CalculateCubeFillingHeight(size, volume - halveCubeVolume);
                return (size / 2) + cubeHeight;
            }
            else
            {
                // No closed form exists for a partly filled half-cylinder. The height is found by
                // stepping from a quarter of the size, reversing direction and shrinking the step
                // each time the volume is overshot.
                int height = (size / 2) / 2;
                int stepSize = ((size / 2) / 2) / 10;
                int overUnder = 0;
                for (int i = 0; i < approxIterations; i++)
                {
                    int loopcounter = 0;
                    while (true)
                    {
                        int vol = FillingStateVolumeHelper.CalculateCubeCircleVolume(size, height);
                        if (overUnder == 0)
                        {
                            overUnder = vol < volume ? 1 : -1;
                        }
                        else if (overUnder == 1 && vol > volume)
                        {
                            overUnder = -1;
                            // Steps shrink by 10 while above 10 and then halve. Reaching 0 ends
                            // the search early.
                            stepSize /= stepSize > 10 ? 10 : 2;
                            break;
                        }
                        else if (overUnder == -1 && vol < volume)
                        {
                            overUnder = 1;
                            stepSize /= stepSize > 10 ? 10 : 2;
                            break;
                        }
                        height += overUnder * stepSize;
                        if (height < 0)
                        {
                            height = 0;
                            overUnder *= -1;
                            stepSize /= stepSize > 10 ? 10 : 2;
                            break;
                        }
                        else if (height > (size / 2))
                        {
                            height = size / 2;
                            overUnder *= -1;
                            stepSize /= stepSize > 10 ? 10 : 2;
                            break;
                        }
                        // Caps the steps per pass, so a target that is never crossed still
                        // terminates.
                        if (loopcounter > Math.Pow(10, approxIterations + 1) + 1)
                        {
                            break;
                        }
                        loopcounter++;
                    }
                    if (stepSize == 0)
                    {
                        break;
                    }
                }
                return height;
            }
        }

        /// <summary>
        /// Calculates the height of a cube when filled with <paramref name="volume"/>.
        /// </summary>
        /// <param name="size">Side length of cube in 0.01 mm</param>
        /// <param name="volume">Cube's volume in 0.01 µL</param>
        public static int CalculateCubeFillingHeight(int size, int volume)
        {
            return CalculateCubeFillingHeight(size, size, volume);
        }

        /// <summary>
        /// Calculates the height of a cube when filled with <paramref name="volume"/>.
        /// </summary>
        /// <param name="width">Width of cube in 0.01 mm</param>
        /// <param name="length">Length of cube in 0.01 mm</param>
        /// <param name="volume">Cube's volume in 0.01 µL</param>
        public static int CalculateCubeFillingHeight(int width, int length, int volume)
        {
            return (int)((volume / 100.0) / ((width / 100.0) * (length / 100.0)) * 100);
        }

        /// <summary>
        /// Calculates the height of the IXVEREN V-shape reservoir when filled with <paramref name="volume"/>.
        /// </summary>
        public static int CalculateIxverenReservoirFillingHeight(ReservoirType type, int volume)
        {
            // Converts to mL. The piecewise-linear segments per reservoir type are empirical
            // height-versus-volume fits.
            double vol = volume / 1000.0 / 100.0;
            double h = 0;
            switch (type)
            {
                case ReservoirType.V_Shape_10:
                    if (vol >= 5.8)
                        h = 11.8 - (7.14 - 0.714 * vol);
                    else if (vol >= 1.8)
                        h = 11.8 - (10.25 - 1.25 * vol);
                    else if (vol > 0)
                        h = 11.8 - (11.6 - 2 * vol);
                    else h = 0;
                    break;
                case ReservoirType.V_Shape_25:
                    if (vol >= 11.3)
                        h = 12.5 - (10.41 - 0.417 * vol);
                    else if (vol >= 1.7)
                        h = 12.5 - (12.35 - 0.588 * vol);
                    else if (vol > 0)
                        h = 12.5 - (14.8 - 2 * vol);
                    else h = 0;
                    break;
                case ReservoirType.V_Shape_100:
                    if (vol >= 49.2)
                        h = 22.9 - (16.67 - 0.167 * vol);
                    else if (vol >= 5.6)
                        h = 22.9 - (18.94 - 0.213 * vol);
                    else if (vol > 0)
                        h = 22.9 - (25.71 - 1.429 * vol);
                    else h = 0;
                    break;
            }
            // Zero or negative volume gives 0. Unknown reservoir types also give 0, because h
            // stays 0.
            return Math.Max(0, (int)Math.Round(h * 100, MidpointRounding.ToEven));
        }

        /// <summary>
        /// Calculates the height of a cylinder when filled with <paramref name="volume"/>.
        /// </summary>
        /// <param name="diameter">Diameter of the base in 0.01 mm</param>
        /// <param name="volume">Cylinder's volume in 0.01 µL</param>
        public static int CalculateCylindricSquareFillingHeight(int diameter, int volume)
        {
            // Plain cylinder, V/(π r²). The diameter is divided by 200 to get the radius in mm.
            return (int)(((volume / 100.0) / (Math.PI * Math.Pow(diameter / 200.0, 2))) * 100);
        }

        /// <summary>
        /// Calculates the height of a sphere with a small hole at the bottom when filled with <paramref name="volume"/>.
        /// </summary>
        /// <param name="diameter">Diameter of the sphere in 0.01 mm</param>
        /// <param name="volume">Sphere's volume in 0.01 µL</param>
        public static int CalculateCylindricSphereFillingHeight(int diameter, int volume)
        {
            // Volume of whole sphere
            double vs = ((4.0 / 3.0) * (Math.PI * Math.Pow((diameter / 100.0) / 2, 3)));
            // Above the lower hemisphere, the rest fills a cylinder stacked on the radius height.
            // The radius is diameter/2 in 0.01 mm.
            if ((volume / 100.0) > (vs / 2))
            {
                return (int)(CalculateCylindricSquareFillingHeight(diameter, (int)(volume - ((vs / 2) * 100))) + (diameter / 2.0));
            }
            double v = volume / 100.0;
            double r = (diameter / 100.0) / 2;
            // Trigonometric solution of the cubic for a spherical cap of volume v. It is valid for
            // v between 0 and half the sphere.
            double alpha = Math.Acos(1 - ((2 * v) / vs));
            double div = Math.Cos((Math.PI + alpha) / 3);
            return (int)(r * (1.0 - 2 * div) * 100);
        }

        /// <summary>
        /// Calculates the height of a cone when filled with <paramref name="volume"/>.
        /// </summary>
        /// <param name="diameter">Diameter of the base in 0.01 mm</param>
        /// <param name="vheight">Height of the cone in 0.01 mm</param>
        /// <param name="volume">Cone's volume in 0.01 µL</param>
        public static int CalculateCylindricConeFillingHeight(int diameter, int vheight, int volume)
        {
            double cone = ((Math.PI / 3.0) * Math.Pow(diameter / 200.0, 2) * (vheight / 100.0)) * 100;
            // Beyond the cone tip volume, the rest fills a cylinder above the cone height.
            if (cone < volume)
            {
                return CalculateCylindricSquareFillingHeight(diameter, (int)((volume) - (cone))) + vheight;
            }
            
            if (diameter > 0)
            {
                // Inside the cone the area scales with h², so the height is the cube root of
                // 3·V·h²/(π r²). A diameter of 0 returns 0 to avoid dividing by zero.
                return (int)(Math.Pow((3 * (volume / 100.0) * Math.Pow(vheight / 100.0, 2)) / (Math.PI * Math.Pow(diameter / 200.0, 2)), 1.0 / 3.0) * 100);
            }
            else return 0;
        }
    }
}
