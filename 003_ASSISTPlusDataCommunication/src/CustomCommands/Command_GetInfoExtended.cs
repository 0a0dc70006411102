using System;
using SerialInterface;
using SerialInterface.Commands;
namespace ASSIST_Plus.Data.Communication.CustomCommands
{
    /// <summary>
    /// Reads owner, serial number, volume and model number out of the raw device info reply.
    /// </summary>
    public class Command_GetInfoExtended : Command_GetInfo
    {
        private const int INFOREQUEST_TIMEOUT = 1000; // ms

        /// <summary>
        /// if nothing was read: 0
        /// </summary>
        public int ModelNr { get; private set; }

        /// <summary>
        /// if nothing was read: ""
        /// </summary>
        public string SerialNr { get; private set; }

        /// <summary>
        /// if nothing was read: ""
        /// </summary>
        public string Owner { get; private set; }

        /// <summary>
        /// if nothing was read: 0
        /// </summary>
        public int Volume { get; private set; }

        /// <summary>
        /// FirmwareVersion is never set in this class and stays null unless set elsewhere.
        /// </summary>
        public Version FirmwareVersion { get; private set; }

        public Command_GetInfoExtended()
        {
        }

        public byte[] Data { get; private set; }

        public override void DeserializeData(SerialInterface.SerialInterface.RequestResponsedata response)
        {
            // An error answer, or one too short to hold the model number, can't be read.
            if (response.errorcode != 0 || response.data == null || response.data.Length < 106)
            {
                State = CommandState.ErrorMessageData;
                return;
            }

            // Owner takes bytes 0 to 11 and SerialNr bytes 12 to 21 of the reply; bytes 22 to 25
            // are not read.
            Owner = HelperClass.ParseStringValue(response.data, 0, 12);
            SerialNr = HelperClass.ParseStringValue(response.data, 12, 10);

            // Volume is kept only when the five characters at offset 26 parse as an integer;
            // otherwise it keeps its earlier value (0 on a fresh instance).
            int vol;
            if (int.TryParse(HelperClass.ParseStringValue(response.data, 26, 5), out vol))
                Volume = vol;

            // Byte 105 of the reply holds the model number as one raw byte, so ModelNr ranges 0 to
            // 255.
            ModelNr = response.data[105];

            // Marking the command as Response must come after all fields are set, so readers of
            // State see complete values.
            State = CommandState.Response;
        }

        public override SerialInterface.SerialInterface.RequestResponsedata GetMessageData()
        {
            // The request is built only once: the first call moves State from Request to Message,
            // and every later call returns null.
            if (State == CommandState.Request)
            {
                State = CommandState.Message;
                // Asks for one byte of data and waits up to INFOREQUEST_TIMEOUT (1000 ms) for the
                // reply.
                return new SerialInterface.SerialInterface.RequestResponsedata(1, null,
                    INFOREQUEST_TIMEOUT);
            }

            return null;
        }
    }
}
