namespace ASSIST_Plus.Simulation.Enums
{
    /// <summary>
    /// Gibt den Typ des Ziels für den letzten Aspirierungs-zurück-Schritt an.
    /// </summary>
    public enum LastAspirationBackToType
    {
        Tip,
        Waste,
    }
}
