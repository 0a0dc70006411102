using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Simulation.Instructions;
using System;
using System.Collections.Generic;

namespace ASSIST_Plus.Simulation.Factories
{
  /// <summary>
  /// Stellt Funktionalitäten für die Erstellung der Protokoll-Instruktionen für <see cref="Step"/>s bereit.
  /// </summary>
  public abstract class InstructionFactoryBase : IInstructionFactory
  {
    /// <summary>
    /// Returns the instructions and whether a tip is mounted afterwards; hasTip is the state left
    /// by the previous step.
    /// </summary>
    public abstract Tuple<IEnumerable<IInstruction>, bool> CreateInstructions(bool hasTip);

    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="InstructionFactoryBase"/>-Klasse.
    /// </summary>
    /// <param name="config">Die aktuelle <see cref="AssistConfig"/>.</param>
    /// <param name="step">Der aktuelle <see cref="Step"/>.</param>
    protected InstructionFactoryBase(AssistConfig config, Step step)
    {
      // Both arguments are required; derived constructors rely on Step being set when they check
      // its type.
      if (config is null) throw new ArgumentNullException("config");
      if (step is null) throw new ArgumentNullException("step");

      // The step must belong to this configuration, because deck, channels and tip data are read
      // from the same config.
      if (!config.Steps.Contains(step))
        throw new ArgumentException("Der angegebene Step ist nicht in der Konfiguration enthalten.", "step");

      this.Config = config;
      this.Step = step;
    }

    /// <summary>
    /// Die aktuell verwendete <see cref="AssistConfig"/>.
    /// </summary>
    public AssistConfig Config { get; }

    /// <summary>
    /// Der aktuell verwendete <see cref="Step"/>.
    /// </summary>
    public Step Step { get; }

    /// <summary>
    /// Das aktuell verwendete <see cref="Deck"/>.
    /// </summary>
    protected Deck Deck
    {
      // Read through the config on every access, so it always follows the config's current deck.
      get { return this.Config.Deck; }
    }
  }
}
