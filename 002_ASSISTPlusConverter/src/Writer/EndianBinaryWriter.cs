using System;
using System.IO;
using System.Text;

namespace ASSIST_Plus.Converter.Writer
{
    /// <summary>
    /// Writes numbers to a stream in the byte order of the given converter and characters in the
    /// given encoding. Every value goes to the stream at once (nothing is buffered), so the stream
    /// holds all bytes written so far; Dispose closes the stream.
    /// </summary>
    public class EndianBinaryWriter : IDisposable
    {
        private readonly EndianBitConverter _bitConverter;
        private readonly Encoding _encoding;
        private Stream _stream;

        public EndianBinaryWriter(EndianBitConverter bitConverter, Stream stream, Encoding encoding)
        {
            _bitConverter = bitConverter;
            _stream = stream;
            _encoding = encoding;
        }

        public void Write(byte value)
        {
            _stream.WriteByte(value);
        }

        public void Write(short value)
        {
            WriteBytes(_bitConverter.GetBytes(value));
        }

        public void Write(ushort value)
        {
            WriteBytes(_bitConverter.GetBytes(value));
        }

        public void Write(int value)
        {
            WriteBytes(_bitConverter.GetBytes(value));
        }

        public void Write(uint value)
        {
            WriteBytes(_bitConverter.GetBytes(value));
        }

        /// <summary>
        /// Writes the character in the writer's encoding (one byte in ASCII).
        /// </summary>
        public void Write(char value)
        {
            WriteBytes(_encoding.GetBytes(new[] { value }));
        }

        public void Flush()
        {
            _stream.Flush();
        }

        public void Dispose()
        {
            _stream?.Dispose();
            _stream = null;
        }

        private void WriteBytes(byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
        }
    }
}
