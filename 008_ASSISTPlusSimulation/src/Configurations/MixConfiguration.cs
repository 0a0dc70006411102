/*
 * Immutable holder of mixing parameters: cycle count, pause and volume, set once by the
 * constructor and read-only afterwards.
 */
namespace ASSIST_Plus.Simulation.Configurations
{
    public class MixConfiguration
    {

        public MixConfiguration(int cycles, int pause, int volume)
        {
            Cycles = cycles;
            Pause = pause;
            Volume = volume;
        }
        
        public int Cycles { get; }
        public int Pause { get; }
        public int Volume { get; }
        
    }
}
