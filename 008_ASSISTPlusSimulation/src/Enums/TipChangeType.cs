namespace ASSIST_Plus.Simulation.Enums
{
    /// <summary>
    /// Gibt an wann die Spitze gewechselt werden soll.
    /// </summary>
    public enum TipChangeType
    {
        TipChange_Never,
        TipChange_AfterStep,
        TipChange_ModeA,
        TipChange_ModeB,
        TipChange_ModeC,
    }
}
