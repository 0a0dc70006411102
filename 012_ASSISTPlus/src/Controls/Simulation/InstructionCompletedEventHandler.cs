/*
 * Declares the delegate type for events signalling that an instruction has completed.
 */
using System;

namespace ASSIST_Plus.Controls.Simulation
{
    public delegate void InstructionCompletedEventHandler(object sender, EventArgs e);
}
