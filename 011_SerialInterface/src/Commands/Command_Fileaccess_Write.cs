using System.Collections.Generic;
using System.Text;

namespace SerialInterface.Commands
{
    /// <summary>
    /// Stores a file on the device (message type 0x0203). The request data is the file name in
    /// ASCII ended by a 0 byte, followed by the file content; the answer carries only the error code.
    /// </summary>
    public class Command_Fileaccess_Write : Command
    {
        private const int FILEWRITE_MESSAGETYP = 0x0203;
        // the whole file travels with the request (115200 baud: about 11 kB/s)
        private const int FILEWRITE_TIMEOUT = 10000; // ms

        public string Filename { get; private set; }

        public byte[] Content { get; private set; }

        public Command_Fileaccess_Write(string filename, byte[] content) : base(CommandTyp.FileWriteCommand)
        {
            Filename = filename;
            Content = content;
        }

        public override void DeserializeData(SerialInterface.RequestResponsedata response)
        {
            State = response.errorcode == 0 ? CommandState.Response : CommandState.ErrorMessageData;
        }

        public override SerialInterface.RequestResponsedata GetMessageData()
        {
            if (State == CommandState.Request)
            {
                State = CommandState.Message;
                var data = new List<byte>(Encoding.ASCII.GetBytes(Filename)) { 0 };
                data.AddRange(Content);
                return new SerialInterface.RequestResponsedata(FILEWRITE_MESSAGETYP, data.ToArray(), FILEWRITE_TIMEOUT);
            }

            return null;
        }
    }
}
