namespace ASSIST_Plus.Simulation.Enums
{
    /// <summary>
    /// Gibt die Art des Tip-Touch an.
    /// </summary>
    public enum TipTouchType
    {
        None,
        Liquid,
        Side,
    }
}
