/*
 * Tests the serial framing and two device commands. StdProtocol turns a request packet into a
 * frame, and it rebuilds a response from the received characters one at a time. The commands first
 * hand out their request through GetMessageData. DeserializeData then reads the answer bytes into
 * fields and sets State to Response or ErrorMessageData. ProgramFile takes a listed or read file
 * and loads its header from the bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Data.Communication.CustomCommands;
using SerialInterface;
using SerialInterface.Commands;
using Xunit;
using Packet = SerialInterface.SerialInterface.RequestResponsedata;

namespace ASSISTPlus.Tests
{
    public class SerialTests
    {
        // hands the bytes over one at a time, as the port does
        private static StdProtocol.ResponseMessage Parse(StdProtocol protocol, IEnumerable<byte> bytes)
        {
            StdProtocol.ResponseMessage response = null;
            foreach (var b in bytes)
            {
                // Checking for null before each byte proves that no response is returned before
                // the frame's last byte arrives.
                Assert.Null(response);
                response = protocol.GetResponse((char)b);
            }
            return response;
        }

        [Fact]
        public void StdProtocol_RequestFrameParsesBack()
        {
            var protocol = new StdProtocol();
            var frame = protocol.GetRequest(new Packet(514, new byte[] { 1, 2, 3 }) { errorcode = 4 });
            // Type 514 is 0x0202, so the frame opens with the start byte and the type's two bytes.
            // The error code 4, the length 3 and the data follow. The last byte is the XOR of the
            // bytes after the start byte. Zeros drop out of the XOR, so the expression lists only
            // the non-zero bytes: 2^2^4^3^1^2^3 = 7.
            Assert.Equal(new byte[] { 0x02, 0x02, 0x02, 4, 0, 0, 0, 3, 1, 2, 3, 2 ^ 2 ^ 4 ^ 3 ^ 1 ^ 2 ^ 3 }, frame);

            // a byte before the start byte belongs to no frame
            var response = Parse(protocol, new byte[] { 0x55 }.Concat(frame));
            Assert.Equal(514, response.messageTyp);
            Assert.Equal(4, response.errorCode);
            Assert.Equal(new byte[] { 1, 2, 3 }, response.data);
        }

        [Fact]
        public void StdProtocol_BrokenFrameOrPacketIsAnError()
        {
            var protocol = new StdProtocol();
            var frame = protocol.GetRequest(new Packet(1, new byte[] { 9 }));
            // Index 8 is the first data byte, as in the frame above. Changing it from 9 to 8
            // breaks the checksum, so the response carries FRAME_ERROR and no data.
            frame[8] = 8;
            var response = Parse(protocol, frame);
            Assert.Equal(StdProtocol.FRAME_ERROR, response.errorCode);
            Assert.Null(response.data);

            Assert.Null(protocol.GetRequest(null));
            // 0x10000 needs more than the two bytes the frame gives the type, so no frame is
            // built.
            Assert.Null(protocol.GetRequest(new Packet(0x10000, null)));
        }

        [Fact]
        public void GetInfoExtended_ReadsDeviceInfo()
        {
            // The answer holds the owner in the first 12 bytes, the serial number from offset 12,
            // the volume as ASCII digits from offset 26 and the model number in byte 105. 106
            // bytes is the smallest size accepted, as the next test shows.
            var info = new byte[106];
            Encoding.ASCII.GetBytes("Lab 1".PadRight(12) + "SN12345678").CopyTo(info, 0);
            Encoding.ASCII.GetBytes("01250").CopyTo(info, 26);
            info[105] = 27;

            var command = new Command_GetInfoExtended();
            Assert.Equal(1, command.GetMessageData().messagetyp);
            // The request is handed out only once; a second call returns null.
            Assert.Null(command.GetMessageData());
            command.DeserializeData(new Packet(1, info));

            Assert.Equal(CommandState.Response, command.State);
            Assert.Equal("Lab 1".PadRight(12), command.Owner);
            Assert.Equal("SN12345678", command.SerialNr);
            // The digits "01250" are read as the number 1250.
            Assert.Equal(1250, command.Volume);
            Assert.Equal(27, command.ModelNr);
        }

        [Fact]
        public void GetInfoExtended_ShortAnswerIsMessageError()
        {
            var command = new Command_GetInfoExtended();
            command.GetMessageData();
            // One byte short of the 106 the info answer needs.
            command.DeserializeData(new Packet(1, new byte[105]));
            Assert.Equal(CommandState.ErrorMessageData, command.State);
        }

        private static IEnumerable<byte> Entry(string name, int size)
        {
            // Each list entry is the ASCII name, a zero byte, then the size in four bytes, most
            // significant first. For example, 70000 = 0x00011170 gives 0, 1, 0x11, 0x70, so that
            // entry checks more than 16 bits are read.
            return Encoding.ASCII.GetBytes(name).Concat(new byte[] { 0, (byte)(size >> 24), (byte)(size >> 16), (byte)(size >> 8), (byte)size });
        }

        [Fact]
        public void ProgramList_ReadsEntries()
        {
            var data = Entry("PLATE.00.p_app", 300).Concat(Entry("B.00.p_app", 70000)).ToArray();
            var command = new Command_Fileaccess_ListCustomAssistPlus();
            command.GetMessageData();
            command.DeserializeData(new Packet(0x0201, data));

            Assert.Equal(CommandState.Response, command.State);
            Assert.Equal(new[] { "PLATE.00.p_app", "B.00.p_app" }, command.Files.Select(f => f.name));
            Assert.Equal(new[] { 300, 70000 }, command.Files.Select(f => f.size));
            // ProgramName is the file name without its ".00.p_app" ending.
            Assert.Equal("PLATE", new ProgramFile(command.Files[0]).ProgramName);

            var truncated = new Command_Fileaccess_ListCustomAssistPlus();
            // Dropping the last size byte leaves the second entry incomplete. This gives
            // ErrorMessageData even though GetMessageData was never called on this command.
            truncated.DeserializeData(new Packet(0x0201, data.Take(data.Length - 1).ToArray()));
            Assert.Equal(CommandState.ErrorMessageData, truncated.State);
        }

        [Fact]
        public void ReadFile_SendsNameAndLoadsHeader()
        {
            var read = new Command_Readfile("PLATE.00.p_app");
            var request = read.GetMessageData();
            Assert.Equal(514, request.messagetyp);
            Assert.Equal("PLATE.00.p_app", Encoding.ASCII.GetString(request.data));
            // The generated dummy file supplies a header with version 3.34.14 and pipette 27,
            // which are checked below.
            read.DeserializeData(new Packet(514, DummyProgramGenerator.GenerateDummyFile()));

            var program = new ProgramFile(new Command_Fileaccess_ListCustomAssistPlus.MetaData { name = read.Filename, size = read.Data.Length }, read.Data);
            Assert.Equal(LoadedState.HeaderLoaded, program.LoadedState);
            Assert.Equal(new[] { 3, 34, 14 }, new int[] { program.Header.VialabVersion, program.Header.VialabRevision, program.Header.VialabSubrevision });
            Assert.Equal(27, program.Header.PipetteId);

            // LoadHeaderData throws on this 45-byte buffer; any exception type satisfies the test.
            Assert.ThrowsAny<Exception>(() => program.LoadHeaderData(new byte[45]));
        }
    }
}
