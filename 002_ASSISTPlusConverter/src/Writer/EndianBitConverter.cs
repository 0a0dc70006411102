using System;

namespace ASSIST_Plus.Converter.Writer
{
    /// <summary>
    /// Converts numbers to and from bytes in a fixed byte order, whatever the byte order of the
    /// host. The program files and the report pipes use <see cref="Big"/>.
    /// </summary>
    public abstract class EndianBitConverter
    {
        /// <summary>
        /// The big-endian converter: the most significant byte comes first.
        /// </summary>
        public static EndianBitConverter Big { get; } = new BigEndianBitConverter();

        public byte[] GetBytes(short value)
        {
            return GetBytes(value, 2);
        }

        public byte[] GetBytes(ushort value)
        {
            return GetBytes(value, 2);
        }

        public byte[] GetBytes(int value)
        {
            return GetBytes(value, 4);
        }

        public byte[] GetBytes(uint value)
        {
            return GetBytes(value, 4);
        }

        public short ToInt16(byte[] value, int startIndex)
        {
            return unchecked((short)FromBytes(value, startIndex, 2));
        }

        public ushort ToUInt16(byte[] value, int startIndex)
        {
            return unchecked((ushort)FromBytes(value, startIndex, 2));
        }

        public int ToInt32(byte[] value, int startIndex)
        {
            return unchecked((int)FromBytes(value, startIndex, 4));
        }

        public uint ToUInt32(byte[] value, int startIndex)
        {
            return unchecked((uint)FromBytes(value, startIndex, 4));
        }

        /// <summary>
        /// Returns the position of the byte with the given significance (0 = least significant)
        /// in a field of <paramref name="length"/> bytes.
        /// </summary>
        protected abstract int IndexOf(int significance, int length);

        private byte[] GetBytes(long value, int length)
        {
            var bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                bytes[IndexOf(i, length)] = unchecked((byte)(value >> (8 * i)));
            }
            return bytes;
        }

        private long FromBytes(byte[] value, int startIndex, int length)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            if (startIndex < 0 || startIndex > value.Length - length)
            {
                throw new ArgumentOutOfRangeException(nameof(startIndex));
            }

            long result = 0;
            for (int i = 0; i < length; i++)
            {
                result |= (long)value[startIndex + IndexOf(i, length)] << (8 * i);
            }
            return result;
        }

        private sealed class BigEndianBitConverter : EndianBitConverter
        {
            protected override int IndexOf(int significance, int length)
            {
                return length - 1 - significance;
            }
        }
    }
}
