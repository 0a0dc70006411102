/*
 * Parses a big-endian binary program file into a ProgramDataContainer. It keeps the header fields,
 * deck offsets, step types and per-step start heights, and skips every other region by fixed or
 * sample-dependent byte counts. ReadProgramFile is the entry point: it loads the header if needed,
 * wraps the file's bytes in a reader and stores the parsed container back on the file. Read walks
 * the sections in file order, because each section starts where the previous section's reads and
 * skips left the shared stream position. The extended flag changes only how the settings section
 * is consumed.
 */
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Data.Communication.ProgramData;
using ASSIST_Plus.Converter.Writer;
using System;
using System.IO;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Each instance parses one byte array once; with the constructor private, instances are
    /// created only inside ReadProgramFile.
    /// </summary>
    public class ProgramFileConverter
    {
        /// <summary>
        /// Created by InitializeProgramFile, filled section by section and returned by Read.
        /// </summary>
        private ProgramDataContainer _programFile;
        /// <summary>
        /// Its stream position is the single cursor that every Read and Seek helper below advances.
        /// </summary>
        private EndianBinaryReader _binaryReader;

        private byte[] _binaryFile;

        /// <summary>
        /// Selects the settings layout; both layouts consume 21 bytes, so later offsets do not
        /// depend on it.
        /// </summary>
        private bool _extended;

        private ProgramFileConverter(byte[] binaryFile, bool extended)
        {
            _binaryFile = binaryFile;
            _extended = extended;

            // Big-endian means the bytes 0x01 0x02 read as a U16 give 258, not 513.
            _binaryReader = new EndianBinaryReader(EndianBitConverter.Big, new MemoryStream(_binaryFile));
        }

        public static void ReadProgramFile(ProgramFile file, bool extended = false)
        {
            // Header data is loaded before the raw bytes are taken from the file.
            if (!file.Header.Loaded)
            {
                file.LoadHeaderData();
            }

            var converter = new ProgramFileConverter(file.Data, extended);
            file.SetProgramData(converter.Read());
        }

        private ProgramDataContainer Read()
        {
            // Must run first: it creates the four height dictionaries that the step readers index
            // by step number.
            InitializeProgramFile();
            ReadHeader();
            ReadSettings();
            ReadDecks();
            ReadReservoirs();
            ReadPlates();
            ReadSteps();
            return _programFile;
        }

        private void InitializeProgramFile()
        {
            _programFile = new ProgramDataContainer()
            {
                Step_Pipetting_AspirationStartHeight = new System.Collections.Generic.Dictionary<int, short[]>(),
                Step_Pipetting_DisperseStartHeight = new System.Collections.Generic.Dictionary<int, short[]>(),
                Step_Mix_SourceStartHeight = new System.Collections.Generic.Dictionary<int, short[]>(),
                Step_Mix_TargetStartHeight = new System.Collections.Generic.Dictionary<int, short[]>()
            };
        }

        /// <summary>
        /// The header is 4 × 2 + 16 + 1 + 1 + 20 = 46 bytes, the last 20 skipped.
        /// </summary>
        private void ReadHeader()
        {
            var fileVersion = ReadU16();
            var vialabVersion = ReadU16();
            var vialabRevision = ReadU16();
            var vialabSubrevision = ReadU16();
            // The 16 bytes go to the Guid constructor as read, which applies its own byte order
            // rather than the reader's big-endian conversion.
            var uuid = new Guid(ReadBytes(16));
            var pipetteId = ReadByte();
            var tipId = ReadByte();
            // length: 20 (unused)
            Seek(20);

            _programFile.Header_FileVersion = fileVersion;
            _programFile.Header_VIALABVersion = vialabVersion;
            _programFile.Header_VIALABSubrevision = vialabSubrevision;
            _programFile.Header_VIALABRevision = vialabRevision;
            _programFile.Header_UUID = uuid;
            _programFile.Header_PipetteId = pipetteId;
            _programFile.Header_TipId = tipId;
        }

        //Reading settings with support for newer Firmware
        private void ReadSettings()
        {
            // Extended reads 1 tip-eject byte and skips 20; otherwise all 21 bytes are skipped.
            if (_extended)
            {
                _programFile.Settings_TipEject = ReadByte();
                // length: 20
                Seek(20);
            }
            else
            {
                // length: 1 (edge detection)
                // length: 1 (motor direction)
                // length: 1 (sync behavior)
                // length: 1 (control Flags)
                // length: 17 (unused)
                Seek(21);
            }
        }

        //Reading deck offsets and sections
        private void ReadDecks()
        {
            // Each deck record is 8 skipped bytes + three I32 offsets + 1 section byte = 21 bytes,
            // so 2 decks take 2 + 42 bytes.
            var deckCount = ReadU16();

            int[] deckOffsetX = new int[deckCount];
            int[] deckOffsetY = new int[deckCount];
            int[] deckOffsetZ = new int[deckCount];
            char[] deckSection = new char[deckCount];

            for (int i = 0; i < deckCount; i++)
            {
                Seek(8);
                deckOffsetX[i] = ReadI32();
                deckOffsetY[i] = ReadI32();
                deckOffsetZ[i] = ReadI32();
                // The byte becomes a char by code value, e.g. 0x41 gives 'A'.
                deckSection[i] = (char) ReadByte();
            }

            _programFile.Deck_Count = deckCount;
            _programFile.Deck_Offset_X = deckOffsetX;
            _programFile.Deck_Offset_Y = deckOffsetY;
            _programFile.Deck_Offset_Z = deckOffsetZ;
            _programFile.Deck_Section = deckSection;
        }

        //Skipping Reservoirs
        private void ReadReservoirs()
        {
            // Reservoir records vary in length: 6 + 1 + 52 + 2 × wellCount bytes, e.g. 4 wells
            // give 67 bytes. Only the well count is read, to size the skip, and nothing is stored.
            var reservoirCount = ReadU16();

            byte[] wellCount = new byte[reservoirCount];

            for (int i = 0; i < reservoirCount; i++)
            {
                Seek(6);
                wellCount[i] = ReadByte();
                Seek(52 + 2*wellCount[i]);
            }
        }

        //Skipping Plates
        private void ReadPlates()
        {
            // Plates are fixed at 44 bytes each; 3 plates skip 132 bytes.
            ushort plateCount = ReadU16();
            // length: 44 * plateCount
            Seek(44*plateCount);
        }

        private void ReadSteps()
        {
            // The table must come first, because ReadStepData picks each record's layout from
            // Step_Types.
            ReadStepTable();
            ReadStepData();
        }

        //Reading StepID and StepType
        private void ReadStepTable()
        {
            // The table is one U16 type per step, in the same order as the step records that
            // follow.
            var stepCount = ReadU16();

            ushort[] stepTypes = new ushort[stepCount];
            for (int i = 0; i < stepCount; i++)
            {
                stepTypes[i] = ReadU16();
            }

            _programFile.Step_Count = stepCount;
            _programFile.Step_Types = stepTypes;
        }

        //Starting new Method because of item variance
        private void ReadStepData()
        {
            for (int i = 0; i < _programFile.Step_Count; i++)
            {
                // A type matching no case reads and skips nothing, so the next record is read from
                // the current position.
                switch (_programFile.Step_Types[i])
                {
                    case (ushort)StepType.NORMAL:
                    case (ushort)StepType.NESTED2:
                    case (ushort)StepType.NESTED3:
                    case (ushort)StepType.REVERSE:
                    case (ushort)StepType.MIX_ONLY:
                        ReadTransferStepData(i);
                        break;
                    case (ushort)StepType.DELAY:
                        ReadDelayData(i);
                        break;
                    case (ushort)StepType.MESSAGE:
                        ReadMessageData(i);
                        break;
                }
            }
        }

        /// <summary>
        /// The sample count n is read first and sizes the later sections. The whole record is 138 +
        /// 22n bytes, e.g. 204 bytes for n = 3.
        /// </summary>
        private void ReadTransferStepData(int step)
        {
            int sampleCount;
            ReadTransferPipettingData(step, out sampleCount);
            ReadTransferSourceData(step, sampleCount);
            ReadTransferTargetData(step, sampleCount);
            ReadTransferWasteData(step);
            ReadTransferTipChangeData(step);
            ReadTransferSourceMixData(step, sampleCount);
            ReadTransferTargetMixData(step, sampleCount);
            ReadTransferTipTouchData(step);
            ReadTransferVariousData(step);
        }

        private void ReadTransferPipettingData(int step, out int sampleCount)
        {
            // The sample count n read here sizes every per-sample array and skip in this record.
            sampleCount = ReadU16(); // also known as Skipped Wells
            // length: 8 skip
            // length: 6 liquid class
            // length: 2 line speed
            // length: 4 zeros
            // length: 4 set amount
            Seek(24 + 2 * sampleCount);

            // Aspiration Start Height
            short[] aspHeight = new short[sampleCount];
            for (int i = 0; i < sampleCount; i++)
                aspHeight[i] = ReadI16();

            // length: 3 unknown
            Seek(3 + 2 * sampleCount);

            // Dispense Start Height
            short[] dispHeight = new short[sampleCount];
            for (int k = 0; k < sampleCount; k++)
                dispHeight[k] = ReadI16();

            // length: 12 unknown
            Seek(12 + 2 * sampleCount);

            // Keyed by step index, so steps of other types have no entry in these dictionaries.
            _programFile.Step_Pipetting_AspirationStartHeight[step] = aspHeight;
            _programFile.Step_Pipetting_DisperseStartHeight[step] = dispHeight;
        }

        /// <summary>
        /// Source and target blocks are both 16 + 2n bytes, and neither stores anything.
        /// </summary>
        private void ReadTransferSourceData(int step, int sampleCount)
        {
            //skipping to start of wells
            // length: 16
            Seek(16 + 2 * sampleCount);
        }

        private void ReadTransferTargetData(int step, int sampleCount)
        {
            Seek(16 + 2 * sampleCount);
        }

        private void ReadTransferWasteData(int step)
        {
            // length: 6
            Seek(6);
        }

        private void ReadTransferTipChangeData(int step)
        {
            // length: 4
            Seek(4);
        }

        /// <summary>
        /// The source mix block is 10 + 2n + 3 + 2n = 13 + 4n bytes.
        /// </summary>
        private void ReadTransferSourceMixData(int step, int sampleCount)
        {
            //skipping empty entries not supported by the firmware
            // length: 10
            Seek(10);

            //reading one height in spec
            short[] srcMixHeight = new short[sampleCount];
            for (int i = 0; i < sampleCount; i++)
                srcMixHeight[i] = ReadI16();

            // length: 3 unknown
            Seek(3 + 2 * sampleCount);

            // source start row = target start height on MIX_ONLY steps
            if (_programFile.Step_Types[step] == (int) StepType.MIX_ONLY)
                _programFile.Step_Mix_TargetStartHeight[step] = srcMixHeight;
            else
                _programFile.Step_Mix_SourceStartHeight[step] = srcMixHeight;

        }

        /// <summary>
        /// The target mix block is 10 + 2n + 4 + 2n = 14 + 4n bytes.
        /// </summary>
        private void ReadTransferTargetMixData(int step, int sampleCount)
        {
            // skipping empty entries not supported by the firmware
            // length: 10
            Seek(10);

            //reading one height in spec
            short[] tarMixHeight = new short[sampleCount];
            for (int i = 0; i < sampleCount; i++)
                tarMixHeight[i] = ReadI16();

            // length: 4 unknown
            Seek(4 + 2 * sampleCount);

            //We also need to read the target height as we would lose this info otherwise
            if (_programFile.Step_Types[step] != (int) StepType.MIX_ONLY)
                _programFile.Step_Mix_TargetStartHeight[step] = tarMixHeight;
        }

        /// <summary>
        /// The fixed tail of a transfer record is 6 waste + 4 tip change + 5 tip touch + 23 various
        /// = 38 bytes.
        /// </summary>
        private void ReadTransferTipTouchData(int step)
        {
            // length: 5
            Seek(5);
        }

        private void ReadTransferVariousData(int step)
        {
            // length: 23
            Seek(23);
        }

        /// <summary>
        /// Delay records are a fixed 23 bytes whatever their contents.
        /// </summary>
        private void ReadDelayData(int step)
        {
            // skip delayed ms (4), delay events (1), unknown (18)
            // length: 23
            Seek(23);
        }

        /// <summary>
        /// Message records are skipped as a fixed 57 bytes.
        /// </summary>
        private void ReadMessageData(int step)
        {
            // length: 57
            Seek(57);
        }

        private byte ReadByte()
        {
            return _binaryReader.ReadByte();
        }

        private byte[] ReadBytes(int count)
        {
            return _binaryReader.ReadBytes(count);
        }

        private string ReadString(int length, bool trim = true)
        {
            var bytes = _binaryReader.ReadBytes(length);
            // Decodes with the reader's own Encoding; trimming removes leading and trailing
            // whitespace only.
            var value = new string(_binaryReader.Encoding.GetChars(bytes));
            return trim ? value.Trim() : value;
        }

        private ushort ReadU16()
        {
            // The reader combines the two bytes most-significant first, as set up in the
            // constructor.
            return _binaryReader.ReadUInt16();
        }

        private uint ReadU32()
        {
            return _binaryReader.ReadUInt32();
        }

        private short ReadI16()
        {
            return _binaryReader.ReadInt16();
        }

        private int ReadI32()
        {
            return _binaryReader.ReadInt32();
        }

        private void Seek(int offset)
        {
            // Moves relative to the current position, so each skip's length must match the file
            // layout exactly or every later read is shifted.
            _binaryReader.Seek(offset, SeekOrigin.Current);
        }
    }
}
