namespace ASSIST_Plus.Simulation.Enums
{
    /// <summary>
    /// Gibt den Typ des Ziels für den letzten Dispensierschritt an.
    /// </summary>
    public enum LastDispenseType
    {
        Source,
        Tip,
    }
}
