/*
 * Records one step's volume change for a well as a node in a doubly linked chain, where each
 * node's start volume is read from its predecessor's end volume.
 */
using System;

namespace ASSIST_Plus.Library.FillingState
{
    public class FillingState : IDisposable
    {
        public FillingState(Guid stepID, int volumeChange)
        {
            StepID = stepID;
            VolumeChange = volumeChange;
            ResetVolume = false;
        }

        public FillingState PrevState { get; set; }

        public FillingState NextState { get; set; }

        public Guid StepID { get; private set; }

        public int VolumeChange { get; set; }

        public bool ResetVolume { get; set; }

        public int StartVolume => PrevState?.EndVolume ?? 0;

        /// <summary>
        /// With ResetVolume set, the change is taken as the absolute volume: start 200 and change
        /// 50 end at 50, not 250.
        /// </summary>
        public int EndVolume => ResetVolume ? VolumeChange : StartVolume + VolumeChange;

        public void Dispose()
        {
            PrevState = null;
            NextState = null;
        }
    }
}
