using System.Collections.Generic;

namespace SerialInterface.Commands
{
    /// <summary>
    /// Asks the device for the list of its stored programs (message type 0x0201, no data).
    /// The answer holds one entry per file: the name in ASCII ended by a 0 byte, then the size
    /// as 4 bytes big-endian.
    /// </summary>
    public class Command_Fileaccess_ListCustomAssistPlus : Command
    {
        private const int FILELIST_MESSAGETYP = 0x0201;
        private const int FILELIST_TIMEOUT = 5000; // ms

        /// <summary>
        /// name and size of a file on the device
        /// </summary>
        public class MetaData
        {
            public string name;
            public int size;
        }

        /// <summary>
        /// files of the last answer
        /// </summary>
        public List<MetaData> Files { get; private set; } = new List<MetaData>();

        public Command_Fileaccess_ListCustomAssistPlus() : base(CommandTyp.FileListCommand)
        {
        }

        public override void DeserializeData(SerialInterface.RequestResponsedata response)
        {
            if (response.errorcode != 0)
            {
                State = CommandState.ErrorMessageData;
                return;
            }

            var data = response.data ?? new byte[0];
            var files = new List<MetaData>();
            int index = 0;
            while (index < data.Length)
            {
                int end = System.Array.IndexOf(data, (byte)0, index);
                // an entry needs its 0 byte and the 4 size bytes behind it
                if (end < 0 || end + 4 >= data.Length)
                {
                    State = CommandState.ErrorMessageData;
                    return;
                }
                files.Add(new MetaData()
                {
                    name = HelperClass.ParseStringValue(data, index, end - index),
                    size = data[end + 1] << 24 | data[end + 2] << 16 | data[end + 3] << 8 | data[end + 4]
                });
                index = end + 5;
            }

            Files = files;
            State = CommandState.Response;
        }

        public override SerialInterface.RequestResponsedata GetMessageData()
        {
            // built once: Request -> Message
            if (State == CommandState.Request)
            {
                State = CommandState.Message;
                return new SerialInterface.RequestResponsedata(FILELIST_MESSAGETYP, null, FILELIST_TIMEOUT);
            }

            return null;
        }
    }
}
