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
        /// Three deck points: position X/Y, offsets X/Y/Z (all 0) and the section letter, 21 bytes
        /// each.
        /// </summary>
        private void GenerateDeck()
        {
            WriteUShort(3);
            WriteInt(500);
            WriteInt(500);
            WriteBytes(new Byte[12]);
            WriteByte((Byte)'A');
            WriteInt(5000);
            WriteInt(500);
            WriteBytes(new Byte[12]);
            WriteByte((Byte)'B');
            WriteInt(10000);
            WriteInt(500);
            WriteBytes(new Byte[12]);
            WriteByte((Byte)'C');
        }

        /// <summary>
        /// One reservoir with 12 compartments on deck point 0.
        /// </summary>
        private void GenerateReservoir()
        {
            WriteUShort(1);
            WriteUShort(0); // id
            WriteUShort(0); // deck point
            WriteUShort(150); // nominal volume
            WriteByte(12); // compartments
            for (int i = 0; i < 12; i++)
            {
                WriteUShort(120); // start volume
            }
            WriteInt(500); // pickup x
            WriteInt(500); // pickup y
            WriteInt(30000); // height nominal volume
            WriteInt(500); // height volume 0
            WriteInt(40000); // clear height
            WriteUShort(900); // raster x
            WriteUShort(0); // raster y
            WriteUShort(0); // formula
            WriteUShort(12776); // footprint x
            WriteUShort(8548); // footprint y
            WriteUShort(4400); // total height
            WriteBytes(new Byte[20]);
        }

        /// <summary>
        /// Two plates on deck points 1 and 2, 44 bytes each.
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
            WriteUShort(12776); // footprint x
            WriteUShort(8548); // footprint y
            WriteUShort(1440); // total height
            WriteBytes(new Byte[20]);

            WriteUShort(2);

            WriteInt(1200);
            WriteInt(1000);

            WriteUShort(900);
            WriteUShort(900);
            WriteInt(10000);
            WriteUShort(12776); // footprint x
            WriteUShort(8548); // footprint y
            WriteUShort(1440); // total height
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
            GenerateTransferStep_WasteData();
            GenerateTransferStep_TipChangeData();
            GenerateTransferStep_MixData();
            GenerateTransferStep_TipTouchData();
            GenerateTransferStep_VariousData();
        }

        /// <summary>
        /// 12 samples: their volumes, then speeds and dispense settings, then 12 start and 12 end
        /// heights for aspiration and for dispense.
        /// </summary>
        private void GenerateTransferStep_PipettingData()
        {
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
            WriteByte(8); // aspiration speed
            WriteUInt(0); // exact aspiration speed
            WriteByte(8); // dispense speed
            WriteUInt(0); // exact dispense speed
            WriteByte(0); // slow liquid exit
            WriteByte(0); // aspiration pause
            WriteByte(0); // dispense pause
            WriteUShort(10); // first dispense volume
            WriteByte(0); // last dispense type
            WriteByte(0); // last dispense well x
            WriteByte(0); // last dispense well y
            WriteUShort(10); // last dispense volume
            WriteUShort(0); // extra blow out volume
            WriteUShort(0); // bottom air gap volume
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
            WriteByte(0); // aspiration variable heights
            WriteShort(20); // aspiration submerge depth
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
            WriteByte(0); // dispense variable heights
            WriteShort(20); // dispense submerge depth
            WriteByte(0); // dispense type
            WriteInt(40000); // source target clear height
            WriteInt(40000); // tip load clear height
        }

        /// <summary>
        /// Source and then target: type, number and 12 wells (26 bytes), spacing, offsets X/Y and
        /// minimal/maximal height; each half is 40 bytes.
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
            WriteShort(500); // minimal height
            WriteShort(4500); // maximal height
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
            WriteShort(500); // minimal height
            WriteShort(4500); // maximal height
        }

        /// <summary>
        /// No waste: type, number, spacing and height all 0, 6 bytes.
        /// </summary>
        private void GenerateTransferStep_WasteData()
        {
            WriteBytes(new Byte[6]);
        }

        private void GenerateTransferStep_TipChangeData()
        {
            WriteByte(1);
            WriteByte(0);
            WriteByte(0);
            WriteByte(0); // pre-wetting
        }

        private void GenerateTransferStep_MixData()
        {
            WriteByte(1);
            WriteUShort(250); // premix volume
            WriteByte(8);
            WriteUInt(0); // exact speed
            WriteByte(0);
            WriteByte(0);

            // Twelve start heights, then twelve end heights, 48 bytes.
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);

            WriteByte(1); // automatic height
            WriteShort(0); // submerge depth

            WriteByte(1); // post mix enabled bool
            WriteUShort(250); // post mix tip volume
            WriteByte(8); // post mix speed
            WriteUInt(0); // exact speed
            WriteByte(0);
            WriteByte(0);

            // Twelve start heights, then twelve end heights, 48 bytes.
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);
            WriteUShort(20);

            WriteByte(1); // automatic height
            WriteByte(0); // blow out
            WriteShort(0); // submerge depth
        }

        private void GenerateTransferStep_TipTouchData()
        {
            WriteByte(1); // tip touch type
            WriteShort(50); // tip touch height
            WriteUShort(10); // tip touch distance
        }

        private void GenerateTransferStep_VariousData()
        {
            WriteByte(8);
            WriteByte(8);
            WriteByte(8);
            WriteBytes(new Byte[20]);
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
        /// Pads with spaces or cuts to exactly length characters, then encodes as ASCII, as the
        /// readers decode text, so the field is always length bytes; a null str throws.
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
            var data = Encoding.ASCII.GetBytes(str);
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
