/*
 * Checks that the two program readers, ProgramFileConverter and ProgramFileConverterExtended,
 * agree on one program file. WriteProgram builds a big-endian byte layout by hand, and both
 * readers must read it back field by field. A file written by BinaryConverter must also read back
 * in both readers, and a file cut short must make both throw. Load wraps any byte array as a
 * ProgramFile, and each reader fills ProgramData or ProgramDataExtended on that object. Every read
 * gets a fresh ProgramFile from Load, so no reader starts from a file another read has already
 * filled.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ASSIST_Plus.Converter;
using ASSIST_Plus.Converter.Writer;
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using Xunit;
using MetaData = SerialInterface.Commands.Command_Fileaccess_ListCustomAssistPlus.MetaData;

namespace ASSISTPlus.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// Fixed, so the read UUID can be compared. It is written with Guid.ToByteArray, whose
        /// first three components are little-endian, unlike the big-endian fields around it.
        /// </summary>
        private static readonly Guid Id = Guid.Parse("0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0");

        /// <summary>
        /// The metadata size is taken from the array length, so the declared size always matches
        /// the bytes handed over.
        /// </summary>
        private static ProgramFile Load(byte[] data) => new ProgramFile(new MetaData { name = "TEST.00.p_app", size = data.Length }, data);

        // A program as BinaryConverter.WriteBinaryFile lays it out: Transfer (2 samples, source mix on,
        // target mix off), Marker, Mix (1 sample, its mix in the source slot), Delay, Message.
        private static byte[] WriteProgram()
        {
            var stream = new MemoryStream();
            // Big-endian writer with ASCII encoding: every multi-byte value goes high byte first,
            // and each char is ASCII-encoded.
            var w = new EndianBinaryWriter(EndianBitConverter.Big, stream, Encoding.ASCII);
            // Writes count zero bytes for the fields the test leaves at zero.
            void Bytes(int count) { for (int i = 0; i < count; i++) w.Write((byte)0); }
            void U16(int v) => w.Write((ushort)v);
            void I16(int v) => w.Write((short)v);
            // Pads to 12 characters with spaces, so each message line fills a fixed 12-byte field.
            // A longer string is not cut and would move every later field.
            void Text(string s) { foreach (var c in s.PadRight(12)) w.Write(c); }

            // header, settings
            foreach (var v in new[] { 0, 3, 34, 14 }) U16(v);
            foreach (var b in Id.ToByteArray()) w.Write(b);
            // The pipette goes out as one byte. The plain reader is expected to give 27 and the
            // extended reader Voyager_8CH_50ul.
            w.Write((byte)Pipettes.Voyager_8CH_50ul);
            w.Write((byte)0);
            Bytes(20);
            // The only nonzero byte between the two 20-byte runs; the extended reader returns it
            // as Settings_TipEject = 1.
            w.Write((byte)1);
            Bytes(20);
            // deck: position, offset X/Y/Z, section
            U16(2);
            // Each deck point writes two 32-bit ints (1000, 2000), then 32-bit X, Y and Z offsets
            // and a one-byte section letter. That gives Deck_Offset_X {10, -40}, Z[1] = -60 and
            // sections "AB".
            foreach (var (x, y, z, section) in new[] { (10, -20, 30, 'A'), (-40, 50, -60, 'B') })
            {
                w.Write(1000); w.Write(2000); w.Write(x); w.Write(y); w.Write(z); w.Write(section);
            }
            // one reservoir with 2 compartments, one plate
            U16(1);
            // The byte 2 is followed by two U16 values of 15, which the extended reader returns as
            // StartVolume {15, 15}.
            U16(0); U16(0); U16(15); w.Write((byte)2); U16(15); U16(15);
            foreach (var v in new[] { 5000, 4000, 0, 300, 4500 }) w.Write(v);
            U16(900); U16(0); U16(0); U16(12776); U16(8548); U16(4400); Bytes(20);
            U16(1);
            // The last U16 before the padding, 1444, is what the extended reader reports as the
            // plate's TotalHeight.
            U16(1); w.Write(1400); w.Write(1100); U16(900); U16(900); w.Write(1944); U16(12776); U16(8548); U16(1444); Bytes(20);
            // step table
            U16(5);
            // Five step type codes, returned unchanged as Step_Types. Only four bodies follow: the
            // marker at index 1 writes no bytes, and the mix step at index 2 reuses the transfer
            // layout.
            foreach (var t in new[] { 0, 5, 4, 6, 7 }) U16(t);

            // Writes one pipetting body for n samples, with n taken from volumes. aspHeights and
            // mixHeights need n entries each, because every per-sample block below is sized by n.
            void Transfer(int[] volumes, int[] aspHeights, int[] mixHeights)
            {
                int n = volumes.Length;
                U16(n);
                foreach (var v in volumes) U16(v);
                w.Write((byte)5); w.Write(0u); w.Write((byte)6); w.Write(0u);
                Bytes(3); U16(0); Bytes(3); U16(0); I16(0); I16(0);
                foreach (var h in aspHeights) I16(h);
                Bytes(2 * n); w.Write((byte)1); I16(0);
                Bytes(4 * n); w.Write((byte)1); I16(0); w.Write((byte)1); w.Write(2000); w.Write(2000);
                // Side 0, then side 1; sample i writes the pair (i, side). So the entry at index 1
                // carries X = 1, which the test reads back as
                // Targets.WellPosContainer[1].WellPosX.
                for (int side = 0; side < 2; side++)
                {
                    w.Write((byte)side); w.Write((byte)0);
                    for (int i = 0; i < n; i++) { w.Write((byte)i); w.Write((byte)side); }
                    U16(90); w.Write(0); w.Write(0); I16(100); I16(2400);
                }
                Bytes(6);
                w.Write((byte)1); Bytes(3);
                // source mix slot active, target mix slot inactive: 4n + 12 bytes and the blow-out byte
                w.Write((byte)1); U16(300); w.Write((byte)5); w.Write(0u); w.Write((byte)0); w.Write((byte)3);
                // The mix heights fill the source slot; the byte 3 just before them reads back as
                // Sources_mix.Mix_Cycles.
                foreach (var h in mixHeights) I16(h);
                Bytes(2 * n + 3);
                // Inactive target slot: a zero flag, then 4n + 12 bytes and one more, all zero, so
                // Targets_mix.Mix reads 0.
                w.Write((byte)0); Bytes(4 * n + 12 + 1);
                Bytes(5);
                // Three one-byte 10s; the extended reader's Various_SpeedZ is expected to be 10.
                w.Write((byte)10); w.Write((byte)10); w.Write((byte)10); Bytes(20);
            }

            // n = 2: volumes 1000 and 2000, aspiration heights 15 and 25, source mix heights 35
            // and 45.
            Transfer(new[] { 1000, 2000 }, new[] { 15, 25 }, new[] { 35, 45 });
            // The mix step: one sample with zero volume and heights and mix height 55. The plain
            // reader files it under Step_Mix_TargetStartHeight[2], although it was written in the
            // source slot.
            Transfer(new[] { 0 }, new[] { 0 }, new[] { 55 });
            // Delay body: time 90 and a flag byte of 1, read back as Delay_Time and
            // Delay_ContinueOnRun.
            U16(90); w.Write((byte)1); Bytes(20);
            // Message body: a zero type byte and three 12-byte lines. The readers must return the
            // text without its padding spaces.
            w.Write((byte)0); Text("Add buffer"); Text("then"); Text("press Run"); Bytes(20);
            return stream.ToArray();
        }

        [Fact]
        public void ProgramFile_InBinaryConverterLayout_ReadsBackInBothReaders()
        {
            var data = WriteProgram();

            var file = Load(data);
            ProgramFileConverter.ReadProgramFile(file);
            var program = file.ProgramData;
            Assert.Equal(new[] { 3, 34, 14 }, new[] { program.Header_VIALABVersion, program.Header_VIALABRevision, program.Header_VIALABSubrevision });
            Assert.Equal(Id, program.Header_UUID);
            Assert.Equal(27, program.Header_PipetteId);
            Assert.Equal(new[] { 10, -40 }, program.Deck_Offset_X);
            Assert.Equal(-60, program.Deck_Offset_Z[1]);
            Assert.Equal("AB", new string(program.Deck_Section));
            Assert.Equal(new ushort[] { 0, 5, 4, 6, 7 }, program.Step_Types);
            Assert.Equal(new short[] { 15, 25 }, program.Step_Pipetting_AspirationStartHeight[0]);
            Assert.Equal(new short[] { 35, 45 }, program.Step_Mix_SourceStartHeight[0]);
            // a mix-only step keeps its mix heights as target heights
            Assert.Equal(new short[] { 55 }, program.Step_Mix_TargetStartHeight[2]);

            // A new ProgramFile from the same bytes, so the extended reader starts from an unread
            // file.
            var extended = Load(data);
            ProgramFileConverterExtended.ReadProgramFile(extended);
            var ext = extended.ProgramDataExtended;
            Assert.Equal(new[] { 3, 34, 14 }, new[] { ext.Header_VIALABVersion, ext.Header_VIALABRevision, ext.Header_VIALABSubrevision });
            Assert.Equal(Pipettes.Voyager_8CH_50ul, (Pipettes)ext.Header_PipetteId);
            Assert.Equal(1, ext.Settings_TipEject);
            Assert.Equal(new[] { 50, -60 }, new[] { ext.Deck_Sections[1].UserOffset_Y, ext.Deck_Sections[1].UserOffset_Z });
            Assert.Equal(new ushort[] { 15, 15 }, ext.Reservoirs[0].StartVolume);
            Assert.Equal(1444, ext.Plates[0].TotalHeight);
            var transfer = ext.Steps[0];
            Assert.Equal(new ushort[] { 1000, 2000 }, transfer.Pipetting.Volume);
            Assert.Equal(1, transfer.Targets.WellPosContainer[1].WellPosX);
            Assert.Equal(3, transfer.Sources_mix.Mix_Cycles);
            Assert.Equal(0, transfer.Targets_mix.Mix);
            Assert.Equal(10, transfer.Various_SpeedZ);
            Assert.Equal(90, ext.Steps[3].Delay_Time);
            Assert.Equal(1, ext.Steps[3].Delay_ContinueOnRun);
            Assert.Equal(new[] { "Add buffer", "then", "press Run" }, new[] { ext.Steps[4].Message_Line1, ext.Steps[4].Message_Line2, ext.Steps[4].Message_Line3 });

            // read a second time, each step equals the one read before
            var again = Load(data);
            ProgramFileConverterExtended.ReadProgramFile(again);
            // Compares the two step lists element by element with each step's Equals.
            Assert.Equal(ext.Steps, again.ProgramDataExtended.Steps);
        }

        [Fact]
        public void BinaryConverter_ProgramWithoutDeck_ReadsBackWithDelayAndMessageType()
        {
            // Steps with volumes need a pipette (PresentationCore), so no mix pause is written here.
            var config = new AssistConfig();
            // Only a Delay and a Message step, so the written file holds no pipetting body.
            config.Steps.Add(Step.CreateStep(StepTypes.Delay));
            config.Steps.Add(Step.CreateStep(StepTypes.Message));
            config.Steps[0].GetValueGroup(StepAttributeGroupTypes.Delay).SetValue(StepAttributeValueTypes.DelayTime, 90);
            var message = config.Steps[1].GetValueGroup(StepAttributeGroupTypes.Message);
            message.SetValue(StepAttributeValueTypes.Message1, "Add buffer");
            // The message type is set by its key string and is expected back as Message_Type 1.
            message.SetValue(StepAttributeValueTypes.MessageType, "MessageType_Confirm");
            var stream = new MemoryStream();
            // The bytes are taken with ToArray after the using block; MemoryStream.ToArray still
            // works once the stream is closed.
            using (var converter = new BinaryConverter(config, stream))
                converter.WriteBinaryFile();

            var file = Load(stream.ToArray());
            ProgramFileConverter.ReadProgramFile(file);
            // 6 and 7 match the delay and message codes in WriteProgram's step table.
            Assert.Equal(new ushort[] { 6, 7 }, file.ProgramData.Step_Types);
            var extended = Load(stream.ToArray());
            ProgramFileConverterExtended.ReadProgramFile(extended);
            var steps = extended.ProgramDataExtended.Steps;
            Assert.Equal(90, steps[0].Delay_Time);
            Assert.Equal("Add buffer", steps[1].Message_Line1);
            Assert.Equal(1, steps[1].Message_Type);
        }

        [Fact]
        public void TruncatedProgram_Throws()
        {
            // ends inside the second deck point
            var truncated = WriteProgram().Take(100).ToArray();

            // 8 header bytes + 16 UUID + 43 settings = 67. Adding 2 for the deck count gives 69,
            // and at 21 bytes per point the first ends at 90 and the second at 111. Byte 100
            // therefore falls inside the second point, and both readers must throw
            // EndOfStreamException.
            Assert.Throws<EndOfStreamException>(() => ProgramFileConverter.ReadProgramFile(Load(truncated)));
            Assert.Throws<EndOfStreamException>(() => ProgramFileConverterExtended.ReadProgramFile(Load(truncated)));
        }
    }
}
