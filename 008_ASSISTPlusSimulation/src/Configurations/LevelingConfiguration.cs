using ASSIST_Plus.Utility.BuisnessObjects;

namespace ASSIST_Plus.Simulation.Configurations
{
    public class LevelingConfiguration
    {

        public LevelingConfiguration(Pair<int, int> well, int startHeight, int endHeight)
        {
            Well = well;
            StartHeight = startHeight;
            EndHeight = endHeight;
        }

        public LevelingConfiguration(Pair<int, int> well, int immersionDepth)
        {
            Well = well;
            ImmersionDepth = immersionDepth;
        }

        public Pair<int, int> Well { get; }
        /// <summary>
        /// Required when <see cref="IsAutoLevelingEnabled" /> is false.
        /// </summary>
        public int? StartHeight { get; }
        /// <summary>
        /// Required when <see cref="IsAutoLevelingEnabled" /> is false.
        /// </summary>
        public int? EndHeight { get; }
        /// <summary>
        /// Required when <see cref="IsAutoLevelingEnabled" /> is true.
        /// </summary>
        public int? ImmersionDepth { get; }
        /// <summary>
        /// Gibt an ob Setwise- oder Autoleveling benutzt werden soll.
        /// </summary>
        public bool IsAutoLevelingEnabled => ImmersionDepth.HasValue;

        public LevelingConfiguration Reverse()
        {
            if (!IsAutoLevelingEnabled)
            {
                return new LevelingConfiguration(Well, EndHeight.Value, StartHeight.Value);
            }
            else
            {
                return new LevelingConfiguration(Well, ImmersionDepth.Value);
            }
        }

        public static readonly LevelingConfiguration Default = new LevelingConfiguration(null, 0);

    }
}
