using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ASSIST_Plus.Controls
{
    /// <summary>
    /// Auswahlcontrol für Quell-/Zielträgerselektion mit Druckfunktion
    /// </summary>
    public class SourceTargetSelectionPrintControl : SourceTargetSelectionControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceTargetSelectionPrintControl"/> class.
        /// </summary>
        public SourceTargetSelectionPrintControl() : base(true) { }

        #endregion
    }
}
