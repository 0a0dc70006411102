using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SerialInterface.Commands;

namespace ASSIST_Plus.Data.Communication
{
    /// <summary>
    /// Builds a fixed program image in memory; sections are appended strictly in the order Generate
    /// calls them, because a reader finds each field only by its byte offset.
    /// </summary>
    public sealed class DummyProgramGenerator
    {
        private List<Byte> Data { get; set; }

        /// <summary>
        /// Returns a copy of the bytes, so the caller cannot change the generator's list; null only
        /// if Data was never set.
        /// </summary>
        private Byte[] DataArray
        {
            get { return Data?.ToArray(); }
            set { Data = new List<Byte>(value); }
        }

        private DummyProgramGenerator()
        {
            Data = new List<byte>();
        }

        /// <summary>
        /// Data is replaced first, so calling Generate again starts over instead of appending a
        /// second image.
        /// </summary>
        private void Generate()
        {
            Data = new List<byte>();
            GenerateHeader();
            GenerateSettings();
            GenerateDeck();
            GenerateReservoir();
            GeneratePlates();
            GenerateStepTable();
            GenerateTransferStep();
        }

        /// <summary>
        /// The header takes 4 ushorts (8 bytes), a 16-byte GUID, 2 bytes and 20 reserved bytes, 46
        /// in all, the minimum length FileHeader accepts.
        /// </summary>
        private void GenerateHeader()
        {
            WriteUShort(0);
            WriteUShort(3);
            WriteUShort(34);
            WriteUShort(14);
            // default(Guid) is all zeros, so every generated file has the same id.
            var guid = default(Guid);
            WriteBytes(guid.ToByteArray());
            WriteByte(27);
            WriteByte(0);
            WriteBytes(new Byte[20]);
        }

        /// <summary>
        /// One byte followed by 20 zero bytes, 21 bytes in all.
        /// </summary>
        private void GenerateSettings()
        {
            WriteByte(0);
            WriteBytes(new Byte[20]); // remaining settings. currently no settings. written as zeroes
        }

        /// <summary>
        /// A ushort followed by six 4-byte ints, 26 bytes.
        /// </summary>
        private void GenerateDeck()
        {
            WriteUShort(3);
            WriteInt(500);
            WriteInt(500);
            WriteInt(5000);
            WriteInt(500);
            WriteInt(10000);
            WriteInt(500);
        }

        private void GenerateReservoir()
        {
            WriteUShort(1);
            WriteUShort(0);
            WriteUShort(0);
            WriteUShort(150);
            WriteUShort(120);
            WriteInt(500);
            WriteInt(500);
            WriteInt(30000);
            WriteInt(500);
            WriteInt(40000);
            WriteByte(12);
            WriteUShort(900);
            WriteUShort(0);
            WriteBytes(new Byte[20]);
        }

        /// <summary>
        /// The leading ushort appears to be a plate count; two plate blocks follow, of 36 and 34
        /// bytes, since only the first block has the extra ushort at 239.
        /// </summary>
        private void GeneratePlates()
        {
            WriteUShort(2);
            WriteUShort(1);

            WriteInt(1200);
            WriteInt(1000);

            WriteUShort(900);
            WriteUShort(900);
            WriteInt(10000);
            WriteBytes(new Byte[20]);

            WriteUShort(2);

            WriteInt(1200);
            WriteInt(1000);

            WriteUShort(900);
            WriteUShort(900);
            WriteInt(10000);
            WriteBytes(new Byte[20]);
        }

        /// <summary>
        /// Two ushorts, 4 bytes.
        /// </summary>
        private void GenerateStepTable()
        {
            WriteUShort(1);
            WriteUShort(0);
        }

        /// <summary>
        /// The sub-sections are written back to back in this order with no separators, so
        /// reordering these calls shifts every later field.
        /// </summary>
        private void GenerateTransferStep()
        {
            GenerateTransferStep_PipettingData();
            GenerateTransferStep_SourceTargetData();
            GenerateTransferStep_TipChangeData();
            GenerateTransferStep_MixData();
            GenerateTransferStep_TipTouchData();
            GenerateTransferStep_VariousData();
        }

        private void GenerateTransferStep_PipettingData()
        {
            // Each group of ushorts is preceded by a ushort whose value matches the count of
            // ushorts that follow: 12 here, then 10, then 20; changing a count without changing
            // the values breaks the layout.
            WriteUShort(12);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteUShort(250);
            WriteByte(8);
            WriteByte(8);
            WriteByte(0); // affectedbysourcedefaults
            WriteByte(0); // affectedbytargetdefaults
            WriteUShort(10);
            WriteByte(0); // affectedbysourcexyoffsets
            WriteByte(0); // affectedbysourcedepthoffsets
            WriteByte(0); // affectedbysourcedepthoffsets
            // This count is 10, yet 24 ushorts follow before the next byte.
            WriteUShort(10);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteByte(0); // bias empty
            // This count is 20, yet 24 ushorts follow.
            WriteUShort(20);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteUShort(50);
            WriteByte(0); // affected by empty bias
            WriteByte(0); // affected by preset
        }

        /// <summary>
        /// The same 26 bytes, ushort and two ints are written twice, once per side; each half is 36
        /// bytes.
        /// </summary>
        private void GenerateTransferStep_SourceTargetData()
        {
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteUShort(90);
            WriteInt(0);
            WriteInt(-100);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0);
            WriteUShort(90);
            WriteInt(0);
            WriteInt(-100);
        }

        private void GenerateTransferStep_TipChangeData()
        {
            WriteByte(1);
            WriteByte(0);
            WriteByte(0);
        }

        private void GenerateTransferStep_MixData()
        {
            WriteByte(1);
            WriteUShort(250); // premix volume
            WriteByte(8);
            WriteByte(0);
            WriteByte(0);

            // Twelve x/y pairs labelled a to l, 48 bytes.
            WriteUShort(20); // premix aspirate xoffset pair a
            WriteUShort(20); // premix aspirate y offset pair a
            WriteUShort(20); // premix aspirate xoffset pair b
            WriteUShort(20); // premix aspirate y offset pair b
            WriteUShort(20); // premix aspirate xoffset pair c
            WriteUShort(20); // premix aspirate y offset pair c
            WriteUShort(20); // premix aspirate xoffset pair d
            WriteUShort(20); // premix aspirate y offset pair d
            WriteUShort(20); // premix aspirate xoffset pair e
            WriteUShort(20); // premix aspirate y offset pair e
            WriteUShort(20); // premix aspirate xoffset pair f
            WriteUShort(20); // premix aspirate y offset pair f
            WriteUShort(20); // premix aspirate xoffset pair g
            WriteUShort(20); // premix aspirate y offset pair g
            WriteUShort(20); // premix aspirate xoffset pair h
            WriteUShort(20); // premix aspirate y offset pair h
            WriteUShort(20); // premix aspirate xoffset pair i
            WriteUShort(20); // premix aspirate y offset pair i
            WriteUShort(20); // premix aspirate xoffset pair j
            WriteUShort(20); // premix aspirate y offset pair j
            WriteUShort(20); // premix aspirate xoffset pair k
            WriteUShort(20); // premix aspirate y offset pair k
            WriteUShort(20); // premix aspirate xoffset pair l
            WriteUShort(20); // premix aspirate y offset pair l

            WriteByte(1);

            WriteByte(1); // post mix enabled bool
            WriteUShort(250); // post mix tip volume
            WriteByte(8); // post mix target id
            WriteByte(0);
            WriteByte(0);

            WriteUShort(20); // postmix dispense xoffset pair a
            WriteUShort(20); // postmix dispense y offset pair a
            WriteUShort(20); // postmix dispense xoffset pair b
            WriteUShort(20); // postmix dispense y offset pair b
            WriteUShort(20); // postmix dispense xoffset pair c
            WriteUShort(20); // postmix dispense y offset pair c
            WriteUShort(20); // postmix dispense xoffset pair d
            WriteUShort(20); // postmix dispense y offset pair d
            WriteUShort(20); // postmix dispense xoffset pair e
            WriteUShort(20); // postmix dispense y offset pair e
            WriteUShort(20); // postmix dispense xoffset pair f
            WriteUShort(20); // postmix dispense y offset pair f
            WriteUShort(20); // postmix dispense xoffset pair g
            WriteUShort(20); // postmix dispense y offset pair g
            WriteUShort(20); // postmix dispense xoffset pair h
            WriteUShort(20); // postmix dispense y offset pair h
            WriteUShort(20); // postmix dispense xoffset pair i
            WriteUShort(20); // postmix dispense y offset pair i
            WriteUShort(20); // postmix dispense xoffset pair j
            WriteUShort(20); // postmix dispense y offset pair j
            WriteUShort(20); // postmix dispense xoffset pair k
            WriteUShort(20); // postmix dispense y offset pair k
            WriteUShort(20); // postmix dispense xoffset pair l
            WriteUShort(20); // postmix dispense y offset pair l

            WriteByte(1); // affected by tip change
            WriteByte(0); // affected by plate defaults
        }

        private void GenerateTransferStep_TipTouchData()
        {
            WriteByte(1); // tip touch before aspirate bool
            WriteUShort(50); // tip touch before aspirate touch duration
            WriteUShort(10); // tip touch before aspirate retract distance

            WriteByte(1); // tip touch after dispense bool
            WriteUShort(50); // tip touch after dispense tip touch duration
            WriteUShort(10); // tip touch after dispense retract distance
        }

        private void GenerateTransferStep_VariousData()
        {
            WriteByte(8);
            WriteByte(8);
            WriteByte(8);
        }

        private void WriteByte(Byte value)
        {
            Data.Add(value);
        }

        private void WriteBytes(Byte[] value)
        {
            Data.AddRange(value);
        }

        private void WriteBool(Boolean value)
        {
            Data.Add((Byte) (value ? 1 : 0));
        }

        /// <summary>
        /// Multi-byte values are written big-endian: on a little-endian host the bytes are
        /// reversed, so WriteUShort(3) appends 0x00 0x03 and WriteInt(-100) appends FF FF FF 9C.
        /// </summary>
        private void WriteShort(Int16 value)
        {
            var array = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(array);
            }
            Data.AddRange(array);
        }

        private void WriteUShort(UInt16 value)
        {
            var array = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(array);
            }
            Data.AddRange(array);
        }

        private void WriteUInt(UInt32 value)
        {
            var array = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(array);
            }
            Data.AddRange(array);
        }

        private void WriteInt(Int32 value)
        {
            var array = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(array);
            }
            Data.AddRange(array);
        }

        /// <summary>
        /// Pads with spaces or cuts to exactly length characters, then encodes as UTF-16
        /// big-endian, so the field is always 2 * length bytes; a null str throws.
        /// </summary>
        private void WriteString(String str, int length)
        {
            while (str.Length < length)
            {
                str += " "; // padding
            }
            if (str.Length >= length)
            {
                str = str.Substring(0, length);
            }
            var data = Encoding.BigEndianUnicode.GetBytes(str);
            Data.AddRange(data);
        }

        /// <summary>
        /// Each call builds a fresh generator, so results do not depend on earlier calls.
        /// </summary>
        public static Byte[] GenerateDummyFile()
        {
            var generator = new DummyProgramGenerator();
            generator.Generate();
            return generator.DataArray;
        }
    }
}
