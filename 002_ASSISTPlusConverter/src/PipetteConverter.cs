using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using ASSIST_Plus.Attribute;
using ASSIST_Plus.Library.Labware.Pipette;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Maps pipette models to and from the numeric keys stored in program files, using the
    /// PipetteAttribute on each Pipettes enum member as the link between the two.
    /// </summary>
    public class PipetteConverter
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards; keys compare by volume,
        /// channels and Voyager flag, so each combination maps to exactly one enum value.
        /// </summary>
        static Dictionary<PipetteAttribute, Pipettes> _pipettes;

        /// <summary>
        /// Static constructor initializing the dictionary
        /// </summary>
        static PipetteConverter()
        {
            _pipettes = new Dictionary<PipetteAttribute, Pipettes>();

            // Enum values that carry no attribute, or whose attribute duplicates an earlier one,
            // are left out of the map, so the first enum member with a given attribute wins.
            foreach (Pipettes piettes in Enum.GetValues(typeof(Pipettes)))
            {
                //Read out the attribute of the pipette enum element
                PipetteAttribute attribute = Extensions.GetAttribute<PipetteAttribute>(piettes);

                //Check if the pipette attribute is valid
                if (attribute != null && !_pipettes.ContainsKey(attribute))
                {
                    //Add the enum value of a pipette with the desired attribute
                    _pipettes.Add(attribute, piettes);
                }
                else
                {
                    // A missing or duplicate attribute only breaks into an attached debugger; in a
                    // normal run it is skipped silently.
                    if (Debugger.IsAttached)
                    {
                        Debugger.Break();
                    }
                }
            }
        }

        /// <summary>
        /// Converts the given pipette into an integer
        /// </summary>
        /// <param name="pipette">The pipette that will be converted</param>
        /// <returns>The numerical pipette value</returns>
        public static int ConvertPipette(Pipette pipette)
        {
            //Check if all container are given
            if (_pipettes != null && pipette != null)
            {
                //Get the correct pipette attribute
                PipetteAttribute foundAttribute = _pipettes.Keys.FirstOrDefault(p => p.Voyager == pipette.IsVoyager && p.Channels == pipette.Channels && p.Volume == pipette.PipetteDefaultVolume);

                //Search for the enum value of the desired pipette
                if (foundAttribute != null && _pipettes.TryGetValue(foundAttribute, out Pipettes value))
                {
                    // The enum's numeric value is the key written to the lab file.
                    return (int)value;
                }
            }
            // Zero is returned for a null pipette or for one with no matching attribute, so zero
            // cannot be told apart from an enum member whose value is zero.
            return 0;
        }

        /// <summary>
        /// Converts the given pipette key into an pipette object
        /// </summary>
        /// <param name="pipetteKey">The pipette key that is stored in the lab file</param>
        /// <param name="pipetteLibrary">The pipette library that contains all pipettes</param>
        /// <returns>The pipette</returns>
        public static Pipette ConvertPipette(int pipetteKey, ObservableCollection<Pipette> pipetteLibrary)
        {
            //Check for valid argument parameters
            if (pipetteKey >= 0)
            {
                //Get the attribute of the pipette by its enum value
                PipetteAttribute attribute = _pipettes.FirstOrDefault(pip => (int)pip.Value == pipetteKey).Key;

                // A key with no enum member of that value gives no attribute, and so no pipette.
                if (attribute == null)
                {
                    return null;
                }

                //Get the desired pipette
                return pipetteLibrary.FirstOrDefault(pip => pip.IsVoyager == attribute.Voyager && pip.Channels == attribute.Channels && pip.PipetteDefaultVolume == attribute.Volume);

            }
            // Negative keys give null. A pipetteLibrary with no match also gives null rather than
            // an exception.
            return null;
        }
    }
}
