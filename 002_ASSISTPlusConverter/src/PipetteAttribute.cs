using System;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Tags each Pipettes enum member with its volume, channel count and Voyager flag; these three
    /// values are what PipetteConverter uses to match a library pipette.
    /// </summary>
    public class PipetteAttribute : System.Attribute
    {
        /// <summary>
        /// Property giving back the volume of the pipette
        /// </summary>
        public int Volume
        {
            get;
            private set;
        }

        /// <summary>
        /// Property giving back the number of channels of the pipette
        /// </summary>
        public int Channels
        {
            get;
            private set;
        }

        /// <summary>
        /// Property giving back true if the pipette is a voyager, else false if it is vector
        /// </summary>
        public bool Voyager
        {
            get;
            private set;
        }

        /// <summary>
        /// Property indicating if the pipette is ASSIST or ASSIST_PLUS material, has no practical usage yet
        /// </summary>
        public bool IsAssistTwo
        {
            get;
            private set;
        }

        /// <summary>
        /// The ctor of the pipette attribute
        /// </summary>
        /// <param name="volume">The volume of the pipette</param>
        /// <param name="channels">The number of channels of the pipette</param>
        /// <param name="voyager">If it is an voyager pipette</param>
        public PipetteAttribute(int volume, int channels, bool voyager, bool isAssistTwo = true)
        {
            // IsAssistTwo is never set here, so it keeps its default of false whatever value is
            // passed.
            Volume = volume;
            Channels = channels;
            Voyager = voyager;
        }

        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                //Objects are equal if they are pointing to the same memory
                return true;
            }

            // Equality uses Volume, Channels and Voyager only. IsAssistTwo has no effect, so two
            // attributes that differ only in it count as the same dictionary key.
            PipetteAttribute attribute;
            if ((attribute = obj as PipetteAttribute) != null)
            {
                if (Volume != attribute.Volume)
                {
                    return false;
                }

                if (Channels != attribute.Channels)
                {
                    return false;
                }

                if (Voyager != attribute.Voyager)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        //In case of pipette attribute the hash code is only getting the xor of volume and channel
        public override int GetHashCode()
        {
            // Stays consistent with Equals because both fields are part of equality. Voyager is
            // left out, so a Voyager and a Vector pipette of the same size share a hash bucket.
            // For example, volume 10 with 8 channels gives 10 ^ 8 = 2.
            return Volume ^ Channels;
        }
    }
}
