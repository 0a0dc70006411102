using System;
using System.Collections.Generic;
using System.Linq;
using ASSIST_Plus.Extensions;
using ASSIST_Plus.Library.Labware;
using ASSIST_Plus.Library.Labware.BaseObjects;
using static ASSIST_Plus.Attribute.Extensions;

namespace ASSIST_Plus.ViewModels.Dialogs
{
    /// <summary>
    /// Base of the view models of the labware configuration windows: the component being edited,
    /// which stays in edit mode (its drawing follows every change) until the window closes.
    /// </summary>
    public abstract class LabwareConfigurationWindowViewModel<T> where T : LabwareBase, IEditableDrawingObject
    {
        #region Constructor

        protected LabwareConfigurationWindowViewModel(T component)
        {
            Component = component;
            Component.EditMode = true;

            // Changes are tracked while the window is open, so that closing it without saving
            // reloads the component from its file (LabwareComponentConfigContainer).
            Component.EnableChangeTracker();
            if (Component is IDeckContent content)
            {
                content.Wells.EnableChangeTracker();
                content.Measurements.EnableChangeTracker();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The edited component; LabwareComponentConfigContainer checks and saves it.
        /// </summary>
        public T Component { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Called by the window when it has closed.
        /// </summary>
        public void EndEditMode()
        {
            Component.EditMode = false;
        }

        /// <summary>
        /// The members of an enum with their localized description, for the selection boxes.
        /// </summary>
        protected static List<KeyValuePair<E, string>> GetEnumEntries<E>() where E : Enum
        {
            return Enum.GetValues(typeof(E)).Cast<E>()
                       .Select(e => new KeyValuePair<E, string>(e, e.GetDescription().GetLocalizedString()))
                       .ToList();
        }

        #endregion
    }
}
