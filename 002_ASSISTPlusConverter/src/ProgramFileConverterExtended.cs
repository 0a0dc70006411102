using System;
using System.Collections.Generic;
using System.IO;
using ASSIST_Plus.Converter.Writer;
using ASSIST_Plus.Data.Communication;
using ASSIST_Plus.Data.Communication.ProgramData;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Parses a program file one field at a time in a fixed order; the file has no field tags, so
    /// every read must match the file layout exactly or all later fields shift.
    /// </summary>
    public class ProgramFileConverterExtended
    {
        private ProgramDataContainerExtended _programFile;
        private EndianBinaryReader _binaryReader;
        private byte[] _binaryFile;

        private ProgramFileConverterExtended(byte[] binaryFile)
        {
            this._binaryFile = binaryFile;
            // All multi-byte values in the file are big-endian, whatever the byte order of the
            // host.
            _binaryReader = new EndianBinaryReader(EndianBitConverter.Big, new MemoryStream(this._binaryFile));
        }

        /// <summary>
        /// Calls the read programme function on a specific object
        /// </summary>
        /// <param name="file">The programme file that will be read</param>
        public static void ReadProgramFile(ProgramFile file, bool extended = false)
        {
            // The header is loaded first so the file metadata is available before the body is
            // parsed; the parsed result then replaces the file's program data.
            if (!file.Header.Loaded)
            {
                file.LoadHeaderData();
            }

            ProgramFileConverterExtended converter = new ProgramFileConverterExtended(file.Data);
            file.SetProgramData(converter.Read());
        }

        /// <summary>
        /// Reads the program data from the binary file
        /// </summary>
        /// <returns>The program data</returns>
        private ProgramDataContainerExtended Read()
        {
            // The sections lie one after another in the file, so this order must match the layout.
            // Containers are created first because every reader below adds to their lists.
            InitializeProgramFile();
            ReadHeader();
            ReadSettings();
            ReadDecks();
            ReadReservoirs();
            ReadPlates();
            ReadSteps();

            return _programFile;
        }

        /// <summary>
        /// Method to initialize the program file containers
        /// </summary>
        private void InitializeProgramFile()
        {
            _programFile = new ProgramDataContainerExtended()
            {
                Steps = new List<StepContainer>(),
                Deck_Sections = new List<DeckSectionContainer>(),
                Plates = new List<PlateContainer>(),
                Reservoirs = new List<ReservoirContainer>()
            };
        }

        /// <summary>
        /// Read the header of the lab file
        /// </summary>
        private void ReadHeader()
        {
            ushort fileVersion = ReadU16();
            ushort versionNumber = ReadU16();
            ushort revisionNumber = ReadU16();
            ushort subRevisionNumber = ReadU16();
            // Uses the 16 bytes as they are. Guid(byte[]) reads its first three fields
            // little-endian, so this does not follow the big-endian byte order used everywhere
            // else.
            Guid UUID = new Guid(ReadBytes(16));
            byte pipePNR = ReadByte();
            byte tipPNR = ReadByte();
            // Skips 20 bytes of reserved space after the header fields; the settings, reservoir,
            // plate and step blocks each end with a skip of the same size.
            Seek(20);

            //Fill container
            _programFile.Header_FileVersion = fileVersion;
            _programFile.Header_VIALABVersion = versionNumber;
            _programFile.Header_VIALABSubrevision = subRevisionNumber;
            _programFile.Header_VIALABRevision = revisionNumber;
            _programFile.Header_UUID = UUID;
            _programFile.Header_PipetteId = pipePNR;
            _programFile.Header_TipId = tipPNR;
        }

        /// <summary>
        /// Read the settings of the lab file
        /// </summary>
        private void ReadSettings()
        {
            _programFile.Settings_TipEject = ReadByte();

            Seek(20);
        }

        /// <summary>
        /// Read the deck of the lab file
        /// </summary>
        private void ReadDecks()
        {
            // The count is a 16-bit prefix, so a file can hold at most 65535 of each list, such as
            // deck sections, reservoirs, plates or steps. A count of zero leaves the list empty.
            ushort deckCount = ReadU16();

            for (int i = 0; i < deckCount; i++)
            {
                DeckSectionContainer container = new DeckSectionContainer();
                _programFile.Deck_Sections.Add(container);
                _programFile.Deck_Sections[i].Position_X = ReadI32();
                _programFile.Deck_Sections[i].Position_Y = ReadI32();
                _programFile.Deck_Sections[i].UserOffset_X = ReadI32();
                _programFile.Deck_Sections[i].UserOffset_Y = ReadI32();
                _programFile.Deck_Sections[i].UserOffset_Z = ReadI32();
                // Reads one byte as a char, so only single-byte section identifiers can be
                // represented.
                _programFile.Deck_Sections[i].Section = (char)ReadByte();
            }

            _programFile.Deck_Count = deckCount;
        }

        /// <summary>
        /// Read the reservoir of the lab file
        /// </summary>
        private void ReadReservoirs()
        {
            ushort reservoirCount = ReadU16();

            for (int i = 0; i < reservoirCount; i++)
            {
                ReservoirContainer container = new ReservoirContainer();
                _programFile.Reservoirs.Add(container);
                container.ID = ReadU16();
                container.AnchoirPoint = ReadU16();
                container.NominalVolume = ReadU16();
                container.CompartmentCount = ReadByte();
                // The number of start volumes is set by the byte read just before, so it is
                // between 0 and 255.
                container.StartVolume = new ushort[container.CompartmentCount];
                for (int k = 0; k < container.CompartmentCount; k++)
                {
                    container.StartVolume[k] = ReadU16();
                }
                container.Position_X_Center = ReadI32();
                container.Position_Y_Center = ReadI32();
                container.HeightNominalValue = ReadI32();
                container.HeightZeroVolume = ReadI32();
                container.ClearHeight = ReadI32();
                container.RasterCompartment_X = ReadU16();
                container.RasterCompartment_Y = ReadU16();
                container.FormulaNumber = ReadU16();
                container.Footprint_X = ReadU16();
                container.Footprint_Y = ReadU16();
                container.TotalHeight = ReadU16();

                // Each reservoir record has 20 bytes of padding after it, so the next record
                // starts right after that gap.
                Seek(20);
            }
        }

        /// <summary>
        /// Read the plates of the lab file
        /// </summary>
        private void ReadPlates()
        {
            ushort plateCount = ReadU16();

            for (int i = 0; i < plateCount; i++)
            {
                PlateContainer container = new PlateContainer();
                _programFile.Plates.Add(container);
                container.AnchorPoint = ReadU16();
                container.Position_X = ReadI32();
                container.Position_Y = ReadI32();
                container.Raster_X = ReadU16();
                container.Raster_Y = ReadU16();
                container.ClearHeight = ReadI32();
                container.Footprint_X = ReadU16();
                container.Footprint_Y = ReadU16();
                container.TotalHeight = ReadU16();

                Seek(20);
            }
        }

        /// <summary>
        /// Read the steps of the lab file
        /// </summary>
        private void ReadSteps()
        {
            // The file stores all step types first and then the data for each step, so the table
            // must be read completely before the data.
            ReadStepTable();
            ReadStepData();
        }

        /// <summary>
        /// Read the step table of the lab file
        /// </summary>
        private void ReadStepTable()
        {
            ushort stepCount = ReadU16();

            for (int i = 0; i < stepCount; i++)
            {
                StepContainer container = new StepContainer();
                _programFile.Steps.Add(container);
                _programFile.Steps[i].Step_Type = ReadU16();
            }

            _programFile.Step_Count = stepCount;
        }

        /// <summary>
        /// Method to read the step data of the step
        /// </summary>
        private void ReadStepData()
        {
            //Read out the desired step type
            for (int i = 0; i < _programFile.Step_Count; i++)
            {
                // Steps of type 5 or of any unlisted type read no bytes. Any such step that still
                // has data in the file would throw off every read that follows.
                switch (_programFile.Steps[i].Step_Type)
                {
                    case 0: //Move
                    case 1: //Transfer
                    case 2: //Aliquoting
                    case 3: //Combine
                    case 4: //Consolidate
                        ReadTransferStepData(i);
                        break;
                    case 6: //Delay
                        ReadDelayData(i);
                        break;
                    case 7: //Message
                        ReadMessageData(i);
                        break;

                }
            }
        }

        /// <summary>
        /// Method for reading the transfer step type
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        private void ReadTransferStepData(int step)
        {
            // The sample count from the pipetting block sets the length of every array in the
            // source, target and mix blocks of the same step, so it must be read first.
            ReadTransferPipettingData(step, out int sampleCount);
            ReadTransferSourceData(step, sampleCount);
            ReadTransferTargetData(step, sampleCount);
            ReadTransferWasteData(step);
            ReadTransferTipChangeData(step);
            ReadTransferSourceMixData(step, sampleCount);
            ReadTransferTargetMixData(step, sampleCount);
            ReadTransferTipTouchData(step);
            ReadTransferVariousData(step);
        }

        /// <summary>
        /// Method for reading the pipetting data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        /// <param name="sampleCount">The sample count that is needed</param>
        private void ReadTransferPipettingData(int step, out int sampleCount)
        {
            _programFile.Steps[step].Pipetting = new DataPipettingContainer();
            _programFile.Steps[step].Pipetting.Dispense = new DispenseContainer();
            _programFile.Steps[step].Pipetting.Aspiration = new AspirationContainer();

            sampleCount = ReadU16();
            _programFile.Steps[step].Pipetting.SampleCount = sampleCount;

            _programFile.Steps[step].Pipetting.Volume = new ushort[sampleCount];

            for (int j = 0; j < sampleCount; j++)
            {
                _programFile.Steps[step].Pipetting.Volume[j] = ReadU16();
            }

            _programFile.Steps[step].Pipetting.Aspiration.AspirationSpeed = ReadByte();
            _programFile.Steps[step].Pipetting.Aspiration.ExactAspirationSpeed = ReadU32();
            _programFile.Steps[step].Pipetting.Dispense.DispenseSpeed = ReadByte();
            _programFile.Steps[step].Pipetting.Dispense.ExactDispenseSpeed = ReadU32();
            _programFile.Steps[step].Pipetting.SlowLiquidExit = ReadByte();
            _programFile.Steps[step].Pipetting.Aspiration.AspirationPause = ReadByte();
            _programFile.Steps[step].Pipetting.Dispense.DispensePause = ReadByte();
            _programFile.Steps[step].Pipetting.FirstDispense = ReadU16();

            _programFile.Steps[step].Pipetting.Dispense.LastDispenseType = ReadByte();
            _programFile.Steps[step].Pipetting.Dispense.LastDispensePosX = ReadByte();
            _programFile.Steps[step].Pipetting.Dispense.LastDispensePosY = ReadByte();
            _programFile.Steps[step].Pipetting.Dispense.LastDispenseVolume = ReadU16();
            _programFile.Steps[step].Pipetting.ExtraBlowoutVolume = ReadU16();
            _programFile.Steps[step].Pipetting.BottomAirGapVolume = ReadU16();

            _programFile.Steps[step].Pipetting.Aspiration.AspStartEnd = new List<DispAspStartEndHeightContainer>();
            // All start heights are stored first and then all end heights, not as pairs, so the
            // two loops cannot be merged.
            for (int j = 0; j < sampleCount; j++)
            {
                _programFile.Steps[step].Pipetting.Aspiration.AspStartEnd.Add(new DispAspStartEndHeightContainer());
                _programFile.Steps[step].Pipetting.Aspiration.AspStartEnd[j].StartHeight = ReadI16();
            }

            for (int j = 0; j < sampleCount; j++)
            {
                _programFile.Steps[step].Pipetting.Aspiration.AspStartEnd[j].EndHeight = ReadI16();
            }

            _programFile.Steps[step].Pipetting.Aspiration.AspVariableHeights = ReadByte();
            _programFile.Steps[step].Pipetting.Aspiration.SubmergeDepthAsp = ReadI16();

            _programFile.Steps[step].Pipetting.Dispense.DispStartEnd = new List<DispAspStartEndHeightContainer>();
            for (int j = 0; j < sampleCount; j++)
            {
                _programFile.Steps[step].Pipetting.Dispense.DispStartEnd.Add(new DispAspStartEndHeightContainer());
                _programFile.Steps[step].Pipetting.Dispense.DispStartEnd[j].StartHeight = ReadI16();
            }

            for (int j = 0; j < sampleCount; j++)
            {
                _programFile.Steps[step].Pipetting.Dispense.DispStartEnd[j].EndHeight = ReadI16();
            }

            _programFile.Steps[step].Pipetting.Dispense.DispVariableHeights = ReadByte();
            _programFile.Steps[step].Pipetting.Dispense.SubmergeDepthDisp = ReadI16();

            _programFile.Steps[step].Pipetting.Dispense.DispenseType = ReadByte();
            _programFile.Steps[step].Pipetting.StClearHeight = ReadI32();
            _programFile.Steps[step].Pipetting.TipLoadClearHeight = ReadI32();
        }

        /// <summary>
        /// Method for reading the source data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        /// <param name="sampleCount">The sample count that is needed</param>
        private void ReadTransferSourceData(int step, int sampleCount)
        {
            _programFile.Steps[step].Sources = new DataSourceTargetContainer()
            {
                WellPosContainer = new List<SourceTargetWellPosContainer>()
            };

            _programFile.Steps[step].Sources.SourceType = ReadByte();
            _programFile.Steps[step].Sources.Number = ReadByte();
            for (int j = 0; j < sampleCount; j++)
            {
                _programFile.Steps[step].Sources.WellPosContainer.Add(new SourceTargetWellPosContainer());
                _programFile.Steps[step].Sources.WellPosContainer[j].WellPosX = ReadByte();
                _programFile.Steps[step].Sources.WellPosContainer[j].WellPosY = ReadByte();
            }

            _programFile.Steps[step].Sources.Spacing = ReadU16();
            _programFile.Steps[step].Sources.OffsetX = ReadI32();
            _programFile.Steps[step].Sources.OffsetY = ReadI32();
            _programFile.Steps[step].Sources.MinHeight = ReadI16();
            _programFile.Steps[step].Sources.MaxHeight = ReadI16();
        }

        /// <summary>
        /// Method for reading the target data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        /// <param name="sampleCount">The sample count that is needed</param>
        private void ReadTransferTargetData(int step, int sampleCount)
        {
            _programFile.Steps[step].Targets = new DataSourceTargetContainer()
            {
                WellPosContainer = new List<SourceTargetWellPosContainer>()
            };

            _programFile.Steps[step].Targets.SourceType = ReadByte();
            _programFile.Steps[step].Targets.Number = ReadByte();
            for (int j = 0; j < sampleCount; j++)
            {
                _programFile.Steps[step].Targets.WellPosContainer.Add(new SourceTargetWellPosContainer());
                _programFile.Steps[step].Targets.WellPosContainer[j].WellPosX = ReadByte();
                _programFile.Steps[step].Targets.WellPosContainer[j].WellPosY = ReadByte();
            }

            _programFile.Steps[step].Targets.Spacing = ReadU16();
            _programFile.Steps[step].Targets.OffsetX = ReadI32();
            _programFile.Steps[step].Targets.OffsetY = ReadI32();
            _programFile.Steps[step].Targets.MinHeight = ReadI16();
            _programFile.Steps[step].Targets.MaxHeight = ReadI16();
        }

        /// <summary>
        /// Method for reading the waste data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        private void ReadTransferWasteData(int step)
        {
            _programFile.Steps[step].Waste_WasteType = ReadByte();
            _programFile.Steps[step].Waste_Number = ReadByte();
            _programFile.Steps[step].Waste_Spacing = ReadU16();
            _programFile.Steps[step].Waste_DispHeight = ReadI16();
        }

        /// <summary>
        /// Method for reading the tip change data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        private void ReadTransferTipChangeData(int step)
        {
            _programFile.Steps[step].Tips_TipChange = ReadByte();
            _programFile.Steps[step].Tips_TipChangeRate = ReadByte();
            _programFile.Steps[step].Tips_EjectTarget = ReadByte();
            _programFile.Steps[step].Tips_PreWetting = ReadByte();
        }

        /// <summary>
        /// Method for reading the source mix data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        /// <param name="sampleCount">The sample count that is needed</param>
        private void ReadTransferSourceMixData(int step, int sampleCount)
        {
            _programFile.Steps[step].Sources_mix = new DataMixContainer();
            _programFile.Steps[step].Sources_mix.MixHeightContainer = new List<MixStartEndHeightContainer>();

            _programFile.Steps[step].Sources_mix.Mix = ReadByte();
            _programFile.Steps[step].Sources_mix.Mix_Volume = ReadU16();
            _programFile.Steps[step].Sources_mix.Mix_Speed = ReadByte();
            _programFile.Steps[step].Sources_mix.Mix_ExactSpeed = ReadU32();
            _programFile.Steps[step].Sources_mix.Mix_MixPause = ReadByte();
            _programFile.Steps[step].Sources_mix.Mix_Cycles = ReadByte();

            short[] start_height = new short[sampleCount];
            for (int j = 0; j < sampleCount; j++)
            {
                start_height[j] = ReadI16();
                _programFile.Steps[step].Sources_mix.MixHeightContainer.Add(new MixStartEndHeightContainer());
                _programFile.Steps[step].Sources_mix.MixHeightContainer[j].StartHeight = start_height[j];
            }

            for (int j = 0; j < sampleCount; j++)
            {
                _programFile.Steps[step].Sources_mix.MixHeightContainer[j].EndHeight = ReadI16();
            }

            _programFile.Steps[step].Sources_mix.Mix_AutomaticHeight = ReadByte();
            _programFile.Steps[step].Sources_mix.Mix_SubmergeDepth = ReadI16();

            // For type 4 (Consolidate), the source mix start heights are stored as target start
            // heights. ReadTransferTargetMixData then leaves them in place instead of overwriting
            // them with its own.
            if (_programFile.Steps[step].Step_Type == 4)
            {
                // Indexed by step number, not by sample, so Mix_TargetStartHeight and
                // Mix_SourceStartHeight must already exist and be able to take this index.
                _programFile.Steps[step].Mix_TargetStartHeight[step] = start_height;
            }
            else
            {
                _programFile.Steps[step].Mix_SourceStartHeight[step] = start_height;
            }
        }

        /// <summary>
        /// Method for reading the target mix data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        /// <param name="sampleCount">The sample count that is needed</param>
        private void ReadTransferTargetMixData(int step, int sampleCount)
        {
            _programFile.Steps[step].Targets_mix = new DataMixContainer();
            _programFile.Steps[step].Targets_mix.MixHeightContainer = new List<MixStartEndHeightContainer>();

            _programFile.Steps[step].Targets_mix.Mix = ReadByte();
            _programFile.Steps[step].Targets_mix.Mix_Volume = ReadU16();
            _programFile.Steps[step].Targets_mix.Mix_Speed = ReadByte();
            _programFile.Steps[step].Targets_mix.Mix_ExactSpeed = ReadU32();
            _programFile.Steps[step].Targets_mix.Mix_MixPause = ReadByte();
            _programFile.Steps[step].Targets_mix.Mix_Cycles = ReadByte();
            short[] start_height = new short[sampleCount];
            for (int j = 0; j < sampleCount; j++)
            {
                start_height[j] = ReadI16();
                _programFile.Steps[step].Targets_mix.MixHeightContainer.Add(new MixStartEndHeightContainer());
                _programFile.Steps[step].Targets_mix.MixHeightContainer[j].StartHeight = start_height[j];
            }

            for (int j = 0; j < sampleCount; j++)
            {
                _programFile.Steps[step].Targets_mix.MixHeightContainer[j].EndHeight = ReadI16();
            }

            _programFile.Steps[step].Targets_mix.Mix_AutomaticHeight = ReadByte();
            // The target mix block has an extra blowout byte that the source mix block lacks, so
            // the two blocks differ in length by one byte.
            _programFile.Steps[step].Targets_mix.Mix_TargetBlowout = ReadByte();
            _programFile.Steps[step].Targets_mix.Mix_SubmergeDepth = ReadI16();

            if (_programFile.Steps[step].Step_Type != 4)
            {
                _programFile.Steps[step].Mix_TargetStartHeight[step] = start_height;
            }
        }

        /// <summary>
        /// Method for reading the tip touch data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        private void ReadTransferTipTouchData(int step)
        {
            _programFile.Steps[step].TipTouch_TipTouchTarget = ReadByte();
            _programFile.Steps[step].TipTouch_Height = ReadI16();
            _programFile.Steps[step].TipTouch_Distance = ReadU16();
        }

        /// <summary>
        /// Method for reading the various of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        private void ReadTransferVariousData(int step)
        {
            _programFile.Steps[step].Various_SpeedX = ReadByte();
            _programFile.Steps[step].Various_SpeedY = ReadByte();
            _programFile.Steps[step].Various_SpeedZ = ReadByte();
            Seek(20);
        }

        /// <summary>
        /// Method for reading the delay data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        private void ReadDelayData(int step)
        {
            _programFile.Steps[step].Delay_Time = ReadU16();
            _programFile.Steps[step].Delay_ContinueOnRun = ReadByte();
            Seek(20);
        }

        /// <summary>
        /// Method for reading the message data of the step
        /// </summary>
        /// <param name="step">The step include his data that shall be read</param>
        private void ReadMessageData(int step)
        {
            _programFile.Steps[step].Message_Type = ReadByte();
            // Each message line is a fixed 12-byte field. It is decoded with the reader's encoding
            // and has its surrounding whitespace trimmed.
            _programFile.Steps[step].Message_Line1 = ReadString(12);
            _programFile.Steps[step].Message_Line2 = ReadString(12);
            _programFile.Steps[step].Message_Line3 = ReadString(12);
            Seek(20);
        }

        /// <summary>
        /// Method called when a byte shall be read 
        /// </summary>
        /// <returns>The next byte in the binary file</returns>
        private byte ReadByte()
        {
            return _binaryReader.ReadByte();
        }

        /// <summary>
        /// Methods called when a couple of bites shall be read
        /// </summary>
        /// <param name="count">The length of the desired byte array</param>
        /// <returns>A byte array from the binary file</returns>
        private byte[] ReadBytes(int count)
        {
            return _binaryReader.ReadBytes(count);
        }

        /// <summary>
        /// Method called when a string shall be read
        /// </summary>
        /// <param name="length">The length of the string</param>
        /// <param name="trim">If spaces shall be removed (true) or not (false)</param>
        /// <returns>The string</returns>
        private string ReadString(int length, bool trim = true)
        {
            var bytes = _binaryReader.ReadBytes(length);
            var str = new string(_binaryReader.Encoding.GetChars(bytes));
            // Trim removes whitespace only. Any NUL padding inside the 12 bytes stays in the
            // string.
            return trim ? str.Trim() : str;
        }

        /// <summary>
        /// Method called when a un signed 16 bit number shall be read
        /// </summary>
        /// <returns></returns>
        private ushort ReadU16()
        {
            return _binaryReader.ReadUInt16();
        }

        /// <summary>
        /// Method called when a un signed 32 bit number shall be read
        /// </summary>
        /// <returns></returns>
        private uint ReadU32()
        {
            return _binaryReader.ReadUInt32();
        }

        /// <summary>
        /// Method called when a signed 16 bit number shall be read
        /// </summary>
        /// <returns></returns>
        private short ReadI16()
        {
            return _binaryReader.ReadInt16();
        }

        /// <summary>
        /// Method called when a signed 32 bit number shall be read
        /// </summary>
        /// <returns></returns>
        private int ReadI32()
        {
            return _binaryReader.ReadInt32();
        }

        /// <summary>
        /// Method for setting the cursor at a new place in the file
        /// </summary>
        /// <param name="offset">The desired place in the file</param>
        private void Seek(int offset)
        {
            // The offset is relative to the current position, so every Seek call here skips bytes
            // forward and does not jump to an absolute address.
            _binaryReader.Seek(offset, SeekOrigin.Current);
        }
    }
}
