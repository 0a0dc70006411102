using System.Collections.Generic;
using ASSIST_Plus.Simulation.Configurations;
using ASSIST_Plus.Utility;

namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Wells, die von Hand befüllt werden; die Listen gehören eintragsweise zusammen.
    /// </summary>
    public class ManualFillingInstruction : InstructionBase
    {
        /// <param name="positionList">Die befüllten Positionen.</param>
        /// <param name="channelConfigList">Die Kanalabstände je Position.</param>
        /// <param name="volumeList">Das Volumen je Position in 0,01 µl.</param>
        /// <param name="position">Die Position der Instruktion, <c>null</c> wenn es keine gibt.</param>
        public ManualFillingInstruction(List<PipettePosition> positionList, List<ChannelConfiguration> channelConfigList, List<int> volumeList, PipettePosition position = null)
            : base(InstructionType.ManualFilling, position, null)
        {
            PositionList = positionList;
            ChannelConfigList = channelConfigList;
            VolumeList = volumeList;
        }

        public List<PipettePosition> PositionList { get; private set; }

        public List<ChannelConfiguration> ChannelConfigList { get; private set; }

        public List<int> VolumeList { get; private set; }

        /// <inheritdoc />
        public override void Dispose()
        {
            base.Dispose();
            PositionList.DisposeList();
            PositionList = null;
            ChannelConfigList = null;
            VolumeList = null;
        }
    }
}
