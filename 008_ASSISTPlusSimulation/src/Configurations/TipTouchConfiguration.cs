/*
 * Describes a tip touch; the constructor used fixes the type: height with distance gives Side,
 * height alone gives Liquid, and the private one builds the None instance.
 */
using ASSIST_Plus.Simulation.Enums;

namespace ASSIST_Plus.Simulation.Configurations
{
    public class TipTouchConfiguration
    {

        public TipTouchConfiguration(int height, int distance)
        {
            Type = TipTouchType.Side;
            Height = height;
            Distance = distance;
        }

        public TipTouchConfiguration(int height)
        {
            Type = TipTouchType.Liquid;
            Height = height;
        }

        private TipTouchConfiguration()
        {
            Type = TipTouchType.None;
        }

        /// <summary>
        /// Set only by the Side constructor and stays 0 for Liquid and None.
        /// </summary>
        public int Distance { get; }
        public int Height { get; }
        public TipTouchType Type { get; }
        
        public static readonly TipTouchConfiguration None = new TipTouchConfiguration();

    }
}
