namespace ASSIST_Plus.Simulation.Instructions
{
    /// <summary>
    /// Gibt den Typ der Operation des Pipettierroboters an.
    /// </summary>
    public enum InstructionType
    {
        /// <summary>
        /// Default when an instruction has no robot operation.
        /// </summary>
        None,
        Aspirate,
        Dispense,
        Move,
        Mix,
        TipTouch,
        EjectTip,
        LoadTip,
        Message,
        Delay,
        /// <summary>
        /// Wells filled by hand, without the robot.
        /// </summary>
        ManualFilling,
    }
}
