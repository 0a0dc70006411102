using System.IO;
using System.Text;

namespace ASSIST_Plus.Converter.Writer
{
    /// <summary>
    /// Reads numbers from a stream in the byte order of the given converter and text as ASCII.
    /// Reading past the end of the stream throws an <see cref="EndOfStreamException"/>.
    /// </summary>
    public class EndianBinaryReader
    {
        private readonly EndianBitConverter _bitConverter;
        private readonly Stream _stream;

        public EndianBinaryReader(EndianBitConverter bitConverter, Stream stream)
        {
            _bitConverter = bitConverter;
            _stream = stream;
            Encoding = Encoding.ASCII;
        }

        /// <summary>
        /// The encoding of the text fields.
        /// </summary>
        public Encoding Encoding { get; }

        public byte ReadByte()
        {
            return ReadBytes(1)[0];
        }

        public byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int actual = _stream.Read(buffer, read, count - read);
                if (actual == 0)
                {
                    throw new EndOfStreamException($"Only {read} of {count} bytes left at position {_stream.Position}.");
                }
                read += actual;
            }
            return buffer;
        }

        public ushort ReadUInt16()
        {
            return _bitConverter.ToUInt16(ReadBytes(2), 0);
        }

        public short ReadInt16()
        {
            return _bitConverter.ToInt16(ReadBytes(2), 0);
        }

        public uint ReadUInt32()
        {
            return _bitConverter.ToUInt32(ReadBytes(4), 0);
        }

        public int ReadInt32()
        {
            return _bitConverter.ToInt32(ReadBytes(4), 0);
        }

        public long Seek(int offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }
    }
}
