using System.Collections.Generic;

namespace SerialInterface
{
    /// <summary>
    /// Builds request frames and parses response frames. Both directions use the same frame:
    /// <code>
    /// byte 0       0x02 (start)
    /// bytes 1-2    message type, big-endian
    /// byte 3       error code (0 = no error; 0 in requests)
    /// bytes 4-7    length n of the data, big-endian
    /// n bytes      data
    /// 1 byte       checksum: XOR of bytes 1 to 7+n
    /// </code>
    /// </summary>
    public class StdProtocol
    {
        private const byte START = 0x02;
        private const int HEADER_LENGTH = 8;

        /// <summary>
        /// error code of a response whose frame was broken (bad checksum or length)
        /// </summary>
        public const int FRAME_ERROR = -1;

        private readonly List<byte> _received = new List<byte>();
        private readonly object _lock = new object();

        /// <summary>
        /// a parsed response
        /// </summary>
        public class ResponseMessage
        {
            public int messageTyp;
            public byte[] data;
            public int errorCode;
        }

        /// <summary>
        /// builds the frame of a request
        /// </summary>
        /// <param name="packet">message type and data</param>
        /// <returns>the frame, or null if the packet can't be sent (message error)</returns>
        public byte[] GetRequest(SerialInterface.RequestResponsedata packet)
        {
            lock (_lock)
            {
                // the input buffer of the port is discarded before each request, so the parser
                // starts over as well
                _received.Clear();
            }
            if (packet == null || packet.messagetyp < 0 || packet.messagetyp > 0xFFFF)
            {
                return null;
            }

            var data = packet.data ?? new byte[0];
            var frame = new byte[HEADER_LENGTH + data.Length + 1];
            frame[0] = START;
            frame[1] = (byte)(packet.messagetyp >> 8);
            frame[2] = (byte)packet.messagetyp;
            frame[3] = (byte)packet.errorcode;
            frame[4] = (byte)(data.Length >> 24);
            frame[5] = (byte)(data.Length >> 16);
            frame[6] = (byte)(data.Length >> 8);
            frame[7] = (byte)data.Length;
            data.CopyTo(frame, HEADER_LENGTH);
            frame[frame.Length - 1] = Checksum(frame);
            return frame;
        }

        /// <summary>
        /// takes the next received byte
        /// </summary>
        /// <param name="ch">received byte</param>
        /// <returns>the response once its frame is complete, else null</returns>
        public ResponseMessage GetResponse(char ch)
        {
            lock (_lock)
            {
                // bytes before a start byte belong to no frame
                if (_received.Count == 0 && ch != START)
                {
                    return null;
                }
                _received.Add((byte)ch);
                if (_received.Count < HEADER_LENGTH)
                {
                    return null;
                }

                int length = _received[4] << 24 | _received[5] << 16 | _received[6] << 8 | _received[7];
                if (length >= 0 && _received.Count < HEADER_LENGTH + length + 1)
                {
                    return null;
                }

                var frame = _received.ToArray();
                _received.Clear();
                var response = new ResponseMessage()
                {
                    messageTyp = frame[1] << 8 | frame[2],
                    errorCode = FRAME_ERROR
                };
                if (length >= 0 && Checksum(frame) == frame[frame.Length - 1])
                {
                    response.errorCode = frame[3];
                    response.data = new byte[length];
                    System.Array.Copy(frame, HEADER_LENGTH, response.data, 0, length);
                }
                return response;
            }
        }

        /// <summary>
        /// XOR of all bytes between the start byte and the checksum
        /// </summary>
        private static byte Checksum(byte[] frame)
        {
            byte sum = 0;
            for (int i = 1; i < frame.Length - 1; i++)
            {
                sum ^= frame[i];
            }
            return sum;
        }
    }
}
