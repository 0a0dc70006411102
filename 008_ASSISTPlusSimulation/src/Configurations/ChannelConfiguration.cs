#region Using

using System;

#endregion

namespace ASSIST_Plus.Simulation.Configurations
{
    /// <summary>
    /// Objects of this class contain the configuration of a multi-channel pipette head for a test-tast. An object of this class is unique.
    /// </summary>
    public class ChannelConfiguration
    {
        /// <summary>
        /// Creates a new object of the <see cref="ChannelConfiguration"/> class.
        /// </summary>
        /// <param name="channelCount">The number of channels used in the pipette head.</param>
        /// <param name="stepWidth">The distance between two channels in wells.</param>
        public ChannelConfiguration(int channelCount, int stepWidth)
        {
            ChannelCount = channelCount;
            // A step width below 1 is raised to 1, e.g. 0 or -2 both become 1. Channels therefore
            // never share a well. ChannelCount is stored unchecked.
            StepWidth = Math.Max(stepWidth, 1);
        }

        /// <summary>
        /// Gets the number of channels used in the pipette head.
        /// </summary>
        public int ChannelCount { get; }

        /// <summary>
        /// Gets the distance between two channels in wells.
        /// </summary>
        public int StepWidth { get; }

        /// <summary>
        /// Gets the settings for a single channel pipette.
        /// </summary>
        public static readonly ChannelConfiguration Default = new ChannelConfiguration(1,1);

        #region operators
        
        /// <summary>
        /// Compares for inequality.
        /// </summary>
        /// <returns><c>true</c> if the values of <paramref name="a" /> and <paramref name="b" /> are not equal, otherwise <c>false</c>.</returns>
        public static bool operator !=(ChannelConfiguration a, ChannelConfiguration b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Compares for equality.
        /// </summary>
        /// <returns><c>true</c> if the values of <paramref name="a" /> and <paramref name="b" /> are equal, otherwise <c>false</c>.</returns>
        public static bool operator ==(ChannelConfiguration a, ChannelConfiguration b)
        {
            // Also covers two null operands, which are equal.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // Returning here keeps a null left operand from reaching Equals and throwing.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            return a.Equals(b);
        }
        #endregion

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            // Equal configurations always hash alike, but swapped values collide: 8 channels at
            // step 1 and 1 channel at step 8 both give 8 ^ 1 = 9.
            return ChannelCount ^ StepWidth;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj is ChannelConfiguration item)
            {
                // Equality is by value on both properties. Because StepWidth is clamped first,
                // configurations built with step 0 and step 1 compare equal.
                if (ChannelCount != item.ChannelCount)
                {
                    return false;
                }

                if (StepWidth != item.StepWidth)
                {
                    return false;
                }

                return true;
            }
            return false;
        }
    }
}
