using System.Text;
using SerialInterface;
using SerialInterface.Commands;
namespace ASSIST_Plus.Data.Communication.CustomCommands
{
    /// <summary>
    /// Reads one file from the device; the raw reply bytes are stored as they arrive.
    /// </summary>
    public class Command_Readfile : Command
    {
        private byte[] _rawdata = null;

        /// <summary>
        /// Auch Laufwerk und Dateipfad z.B. ram0:/config/VIALAB_3.0.0.bin
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// the file as read from the device (null until answered)
        /// </summary>
        public byte[] Data => _rawdata;

        /// <summary>
        /// Filename includes the drive prefix and the path on the device.
        /// </summary>
        public Command_Readfile(string filename) : base(CommandTyp.FileReadCommand)
        {
            Filename = filename;
        }

        public override void DeserializeData(SerialInterface.SerialInterface.RequestResponsedata response)
        {
            // The reply buffer is kept as is, without parsing; callers read the file contents from
            // it.
            _rawdata = response.data;
            // an error answer (e.g. no such file) holds no file
            State = response.errorcode == 0 ? CommandState.Response : CommandState.ErrorMessageData;
        }

        public override SerialInterface.SerialInterface.RequestResponsedata GetMessageData()
        {
            // Same one-shot pattern as the info request: only the first call from Request state
            // yields a message.
            if (State == CommandState.Request)
            {
                State = CommandState.Message;
                // Message type 514 (0x0202, file read) carries the file name in ASCII and waits up
                // to 5000 ms, longer than the info request because a file transfer takes more time.
                return new SerialInterface.SerialInterface.RequestResponsedata(514, Encoding.ASCII.GetBytes(Filename),
                    5000);
            }

            return null;
        }
    }
}
