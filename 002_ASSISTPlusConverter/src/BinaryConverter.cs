/*
 * Serializes an AssistConfig to a binary file or stream, writing every field in sequence through
 * one big-endian writer with ASCII text. WriteBinaryFile drives the output in this order: header,
 * settings, deck points, reservoir records, plate records, a table of step types, then one data
 * record per supported step. Each part follows the previous one with no offsets or tags, so the
 * call order is the byte layout. Labware is referred to by position: anchors count occupied deck
 * sections, and source, target and waste numbers count reservoirs, or plates and tube holders, in
 * the order their records were written. Inside a transfer record, one sample count worked out per
 * step sizes every per-sample array, padding short lists with zeros and cutting long ones. Small
 * helpers at the bottom log each named value and scale lengths and volumes before casting them to
 * 8, 16 or 32 bits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

using ASSIST_Plus.Converter.Writer;
using ASSIST_Plus.Library;
using ASSIST_Plus.Library.Labware.BaseObjects;
using ASSIST_Plus.Library.Labware.Deck;
using ASSIST_Plus.Library.Labware.Plate;
using ASSIST_Plus.Library.Labware.Reservoir;
using ASSIST_Plus.Library.Labware.Tubeholder;
using ASSIST_Plus.Library.PipettingHeights;
using ASSIST_Plus.Library.Steps;
using ASSIST_Plus.Library.Steps.Enums;
using ASSIST_Plus.Library.Steps.Enums.Attributes;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility.BuisnessObjects;
using ASSIST_Plus.Utility.BuisnessObjects.Complex;
using ASSIST_Plus.Attribute;

namespace ASSIST_Plus.Converter
{
    /// <summary>
    /// Meant to be used once per output: construct with a path or a stream, call WriteBinaryFile,
    /// then Dispose to flush. All methods share _writer and _config and append to the same stream,
    /// so they only produce a valid layout when run in the order WriteBinaryFile uses.
    /// </summary>
    public class BinaryConverter : IDisposable
    {
        #region Constants

        /// <summary>
        /// Public extension constant; this class does not use it and writes to whatever path or
        /// stream it is given.
        /// </summary>
        public const string BINFILEEXT = ".p_app"; // max. 8 Zeichen
        /// <summary>
        /// Written as the first u16 of the header, so every file produced here starts with the
        /// bytes 00 00.
        /// </summary>
        public const int BINSPECVERSION = 0; // nochnicht nicht beachtet

        #endregion Constants

        #region Fields

        /// <summary>
        /// Holds the output path, or the text "Stream" when the stream constructor is used; no
        /// writing method reads it.
        /// </summary>
        private string _filePath; // leere Möglichkeit für Unit Tests mit Memory Streams
        /// <summary>
        /// Shared by every Write helper, so the file layout is exactly the sequence of helper
        /// calls. Dispose sets it to null.
        /// </summary>
        private EndianBinaryWriter _writer;
        /// <summary>
        /// Source of all written data. The section writers and the clear-height scans read its
        /// deck, global parameters, pipette and steps, so it must be non-null while writing.
        /// </summary>
        private AssistConfig _config;
        /// <summary>
        /// Optional callback for user notices, taking a text and a display time. The stream
        /// constructor leaves it null, and every call uses ?.Invoke, so a null callback skips the
        /// notice.
        /// </summary>
        private Action<string, TimeSpan?> _notify;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// FileMode.Create truncates any existing file at filePath, and FileShare.None keeps other
        /// handles from opening it until the writer is disposed.
        /// </summary>
        public BinaryConverter(AssistConfig config, string filePath, Action<string, TimeSpan?> notify)
        {
            // config may be null for this log call only; the writing methods need a non-null
            // config.
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_Initialized, formatParameter: new[] { config?.FilePath?.FullPath, filePath });
            _notify = notify;
            _filePath = filePath;
            _config = config;
            // Big-endian converter: every u16, i16, i32 and u32 goes out most significant byte
            // first. Text uses the ASCII encoding.
            _writer = new EndianBinaryWriter(EndianBitConverter.Big,
                                                new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None),
                                                System.Text.Encoding.ASCII);
        }

        // for automatisation with streams
        public BinaryConverter(AssistConfig config, Stream stream)
        {
            // Placeholder so _filePath is not null. This path writes no log entry and sets no
            // notify callback.
            _filePath = "Stream";
            _config = config;
            // Same big-endian, ASCII setup as the file constructor, so both paths write the same
            // bytes for the same config.
            _writer = new EndianBinaryWriter(EndianBitConverter.Big,
                                                stream,
                                                System.Text.Encoding.ASCII);
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Writes the whole output in one pass. Sections are laid out back to back with no lengths
        /// or offsets, so a change in the size of any section moves all later data. Example: one
        /// more occupied deck section adds 21 bytes before the reservoir count.
        /// </summary>
        public void WriteBinaryFile()
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_StartWrite);

            // File Header
            WriteHeader();

            // Einstellungsdaten
            WriteSettings();

            // Deck
            WriteDeck();

            // Reservoir
            WriteReservoirs();

            // Platten
            WritePlates();

            // Marker für Steps
            WriteSteps();

            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_EndWrite);
        }

        /// <summary>
        /// Flushes before disposing so buffered bytes reach the stream. The fields are nulled
        /// afterwards, so any later call, a second Dispose included, fails on the null writer.
        /// </summary>
        public void Dispose()
        {
            _writer.Flush();
            _config = null;
            _writer.Dispose();
            _writer = null;
        }

        /// <summary>
        /// The header is a fixed 46 bytes: four u16 fields (8 bytes), the 16-byte UUID, two single
        /// bytes and 20 reserve bytes.
        /// </summary>
        private void WriteHeader()
        {
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_StartHeader);

            //File Version
            WriteUShort(BINSPECVERSION, "u16 File Version");

            //VIALINK Version
            Version assistVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;

            // The version comes from the entry assembly, or from the executing one when there is
            // no entry assembly. Each part is cast to ushort. A Version without a build part
            // reports Build as -1, which the cast writes as 65535.
            WriteUShort(assistVersion.Major, "u16 VIALINK Version");

            //VIALINK Revision
            WriteUShort(assistVersion.Minor, "u16 VIALINK Revision");

            //VIALINK Subrevision
            WriteUShort(assistVersion.Build, "u16 VIALINK Subrevision");

            // Eindeutiger Bezeichner der VTK-Datei, wird auch in der Datenbank gespeichert
            Guid guid = _config.UniqueIdentifier;
            // Guid.ToByteArray gives 16 bytes with its first three fields in little-endian order.
            // They are written one byte at a time, so the big-endian writer does not reorder them.
            WriteBytes(guid.ToByteArray(), "UUID");

            // PipettenId
            int pipetteId = PipetteConverter.ConvertPipette(_config.Pipette);

            // The converter's int result keeps only its low byte through the cast in WriteByte.
            WriteByte(pipetteId, "u8 Pipetten-ID");

            // Tip ID
            WriteByte((byte)(_config?.Tip?.Length ?? 0), "u8 Tip-ID");

            // Reserve
            WriteBytes(new byte[20], "Reserve");

            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_EndHeader);
        }

        /// <summary>
        /// The settings block is 21 bytes: one flag byte set to 1 and 20 reserve bytes.
        /// </summary>
        private void WriteSettings()
        {
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_StartSettings);

            // tipEjectAdter
            WriteByte(1, "u16  TipEject am Schluss");

            // Reserve
            WriteBytes(new byte[20], "Reserve");
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_EndSettings);
        }

        /// <summary>
        /// Writes a u16 count, then 21 bytes for each occupied section in deck order: X and Y as
        /// i32, three offset i32 values, and one byte holding the first character of the section
        /// name. An empty name writes 0, the default char. The order of occupied sections here is
        /// the anchor numbering used by reservoirs and plates.
        /// </summary>
        private void WriteDeck()
        {
            // Deck
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_StartDeck);

            // Without a deck (as without reservoirs and plates below) a zero count is written, so
            // the step table stays where readers look for it. The debugger stops only when one is
            // attached.
            if (_config.Deck == null)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                WriteUShort(0, "u16 Anzahl");
                return;
            }

            // 1. Anzahl
            WriteUShort(_config.Deck.Sections.Count(s => s.Content != null), "u16 Anzahl");
            // Offsets are keyed by index in the full section list, empty sections included. A
            // missing list, or no entry for a section, gives zero offsets.
            var offsets = (_config.GlobalParameters.GetValue<List<SectionOffsetElement>>(StepAttributeValueTypes.SectionOffsets));

            // 2. Deckpunkt mit X-Pos.,Y-Pos

            int actCounter = -1;
            // actCounter only numbers the log labels. It equals the point's position among
            // occupied sections, which is the anchor number reservoirs and plates refer to.
            foreach (var section in _config.Deck.Sections.Where(s => s.Content != null))
            {
                actCounter++;
                WriteIntLength(section.Location_X, string.Format("i32 X Pos.Pkt.{0}", actCounter));
                WriteIntLength(section.Location_Y, string.Format("i32 Y Pos.Pkt.{0}", actCounter));

                // The lookup uses the position in Sections, not actCounter. With sections [empty,
                // plate], the plate is point 0 but matches the offset whose Section is 1.
                var offsetValue = offsets?.FirstOrDefault(o => o.Section == _config.Deck.Sections.IndexOf(section)) ?? new SectionOffsetElement();

                WriteIntLength((int)(offsetValue?.X ?? 0), string.Format("i32 Offset X Pos. {0}", actCounter));
                WriteIntLength((int)(offsetValue?.Y ?? 0), string.Format("i32 Offset Y Pos. {0}", actCounter));
                WriteIntLength((int)(offsetValue?.Z ?? 0), string.Format("i32 Offset Z Pos. {0}", actCounter));

                // Sektion
                WriteByte(section.Name.ToCharArray().FirstOrDefault(), "Section");
            }

            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_EndDeck);
        }

        /// <summary>
        /// Writes a u16 count, then one record per reservoir section in deck order. With Landscape
        /// or Portrait orientation a record is 59 bytes plus 2 per compartment, so a Block with 8
        /// columns takes 59 + 16 = 75 bytes.
        /// </summary>
        private void WriteReservoirs()
        {
            // Reservoir
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_StartReservoir);
            if (_config.Deck == null)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                WriteUShort(0, "u16 Anzahl Reservoir");
                return;
            }

            // 1. Wieviele sind vorhanden
            WriteUShort(_config.Deck.Sections.Count(i => i.Content is Reservoir), "u16 Anzahl Reservoir");

            // Same filter and order as the count above and as GetSectionNumber's reservoir
            // numbering, so a source or target number of 0 means the first record written here.
            foreach (var reservoirSection in _config.Deck.Sections.Where(i => i.Content is Reservoir))
            {
                // The ID is the enum value of the well type. The anchor is the section's position
                // among occupied sections, so deck [plate, empty, reservoir] gives anchor 1. The
                // nominal volume uses integer division by 1000, so 150000 becomes 150 and 99999
                // becomes 99.
                var reservoir = reservoirSection.Content as Reservoir;

                // 2. Welches Reservoir (ID)
                WriteUShort((int)reservoir.Wells.Type, "u16 Reservoir ID");

                // 3. Ankerpunkt (nicht Ziffer der Steps)
                WriteUShort(_config.Deck.Sections.Where(i => i.Content != null).ToList().IndexOf(reservoirSection), "u16 Ankerpunkt#");

                //4 Nominalvolumen
                WriteUShort(reservoir.Wells.NominalWellVolume / 1000, "u16 Nominalvolumen"); // 1/100µl -> 1/100ml

                // 5. Verdunstungsvolumen
                int evaporation = 0;
                // Block reservoirs get one compartment per column, at least 1. All other types
                // get one.
                if (reservoir.Wells.Type == ReservoirType.Block)
                {
                    evaporation = reservoir.Wells.CollumnCount > 0 ? reservoir.Wells.CollumnCount : 1;
                }
                else
                {
                    evaporation = 1;
                }

                // This byte equals the number of u16 start volumes that follow, so the record
                // length varies with it: 8 compartments add 16 bytes.
                WriteByte(evaporation, "u8 Anzahl Compartments");

                //5.1 Startvolumen je Evap Compartment

                for (int i = 0; i < evaporation; i++)
                {
                    // Every compartment gets the same start volume, which is the nominal volume
                    // with the same /1000 scaling.
                    WriteUShort(reservoir.Wells.NominalWellVolume / 1000, $"u16 Startvolumen {i + 1}"); // 1/100µl -> 1/100ml
                }
                //6. Pickup Position
                Point pickup = reservoir.GetPickup(reservoirSection.ContentOrientation);

                // X
                WriteIntLength((int)pickup.X, "i32 X-Pos. Pickup");

                // Y
                WriteIntLength((int)pickup.Y, "i32 Y-Pos.Pickup");

                // Z Nominalvol, sys.Well 0
                WriteIntLength(0, "i32 Höhe Nominalvol.");

                // Z Z-Depth, sys.Well 0
                WriteIntLength(reservoir.Measurements.HeightMM - reservoir.Wells.Depth, "i32 Höhe Volumen 0");

                // Z Clear Height
                WriteIntLength(reservoir.Measurements.GetClearHeight(_config.GlobalParameters, reservoirSection), "i32 Clear Height");

                // Evaporation
                if (reservoir.Wells.Type == ReservoirType.Block)
                {
                    // The raster is asked for with the section's orientation. Width and height are
                    // truncated to int and written as u16.
                    Size raster = reservoir.GetRaster(reservoirSection.ContentOrientation);
                    WriteUShortLength((int)raster.Width, "u16\tRaster Compartments");
                    WriteUShortLength((int)raster.Height, "u16\tRaster Compartments");
                    // The formula number is 0 in both branches. Each branch writes 6 bytes, so the
                    // record length does not depend on the reservoir type.
                    WriteUShort(0, "u16 Formelnummer");
                }
                else
                {
                    WriteUShortLength(0, "u16\tRaster Compartments");
                    WriteUShortLength(0, "u16\tRaster Compartments");
                    WriteUShort(0, "u16 Formelnummer");
                }

                //7. Footprint

                if (reservoirSection.ContentOrientation == Orientation.Landscape)
                {
                    // Landscape puts the length on X and the width on Y; Portrait swaps them. Any
                    // other orientation writes no footprint, which makes the record 4 bytes
                    // shorter.
                    WriteUShortLength(reservoir.Measurements.FootprintLengthMM, "u16 Footprint X");
                    WriteUShortLength(reservoir.Measurements.FootprintWidthMM, "u16 Footprint Y");
                }
                else if (reservoirSection.ContentOrientation == Orientation.Portrait)
                {
                    WriteUShortLength(reservoir.Measurements.FootprintWidthMM, "u16 Footprint X");
                    WriteUShortLength(reservoir.Measurements.FootprintLengthMM, "u16 Footprint Y");
                }

                //8. Gesamthöhe

                WriteUShortLength(reservoir.Measurements.HeightMM, "u16 Total Height");

                // Reserve
                WriteBytes(new byte[20], "Reserve");
            }

            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_EndReservoir);
        }

        /// <summary>
        /// Writes a u16 count, then a 44-byte record for each plate or tube holder in deck order,
        /// given Landscape or Portrait orientation: anchor, first-well X and Y, two raster gaps,
        /// clear height, footprint, total height and 20 reserve bytes.
        /// </summary>
        private void WritePlates()
        {
            // Platten
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_StartPlates);

            if (_config.Deck == null)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                WriteUShort(0, "u16 Anzahl Platten");
                return;
            }
            // 1. Wieviele sind vorhanden
            WriteUShort(_config.Deck.Sections.Count(i => i.Content is Plate || i.Content is Tubeholder), "u16 Anzahl Platten");

            // Same filter as the count and as GetSectionNumber's plate numbering, so a source or
            // target number of 1 means the second record written here.
            foreach (var plateSection in _config.Deck.Sections.Where(i => i.Content is Plate || i.Content is Tubeholder))
            {
                IDeckContent plate;
                if ((plate = plateSection.Content) != null)
                {
                    // 2. Ankerpunkt
                    WriteUShort(_config.Deck.Sections.Where(i => i.Content != null).ToList().IndexOf(plateSection), "u16 Ankerpunkt#");

                    // 3. Koordinate Reference
                    // 3.1 X

                    if (plateSection.ContentOrientation == Orientation.Landscape)
                    {
                        // Landscape writes the column gap on X and the row gap on Y; every other
                        // orientation swaps the gaps. The first-hole position is asked for with
                        // the orientation in both branches.
                        Point hole00 = plate.GetFirstHolePositionByOrientation(plateSection.ContentOrientation);
                        // 3.1 X
                        WriteIntLength((int)hole00.X, "i32 X Pos.Well 0 / 0");

                        // 3.2 Y
                        WriteIntLength((int)hole00.Y, "i32 Y Pos.Well 0 / 0");

                        // 4. Rasterweite X
                        WriteUShortLength(plate.Wells.CollumnGap, "u16 Raster X");

                        // 4. Rasterweite Y
                        WriteUShortLength(plate.Wells.RowGap, "u16 Raster Y");
                    }
                    else
                    {
                        Point hole00 = plate.GetFirstHolePositionByOrientation(plateSection.ContentOrientation);
                        // 3.1 X
                        WriteIntLength((int)hole00.X, "i32 X Pos.Well 0 / 0");

                        // 3.2 Y
                        WriteIntLength((int)hole00.Y, "i32 Y Pos.Well 0 / 0");

                        // 4. Rasterweite X
                        WriteUShortLength(plate.Wells.RowGap, "u16 Raster X");

                        // 4. Rasterweite Y
                        WriteUShortLength(plate.Wells.CollumnGap, "u16 Raster Y");
                    }

                    // 5. Clear Height
                    WriteInt(plate.Measurements.GetClearHeight(_config.GlobalParameters, plateSection), "i32 Clear Height");

                    // 6. Footprint
                    if (plateSection.ContentOrientation == Orientation.Landscape)
                    {
                        WriteUShortLength(plate.Measurements.FootprintLengthMM, "u16 Footprint X");
                        WriteUShortLength(plate.Measurements.FootprintWidthMM, "u16 Footprint Y");
                    }
                    else if (plateSection.ContentOrientation == Orientation.Portrait)
                    {
                        WriteUShortLength(plate.Measurements.FootprintWidthMM, "u16 Footprint X");
                        WriteUShortLength(plate.Measurements.FootprintLengthMM, "u16 Footprint Y");
                    }

                    // 7. Gesamthöhe
                    WriteUShortLength(plate.Measurements.HeightMM, "u16 Total Height");

                    // Reserve inkl. Evaporation
                    WriteBytes(new byte[20], "Reserve");
                }
            }
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_EndPlates);
        }

        /// <summary>
        /// Step records carry no type tag. The only type information in the output is the table,
        /// which is written before the data.
        /// </summary>
        private void WriteSteps()
        {
            WriteStepTable();
            WriteStepData();
        }

        /// <summary>
        /// Writes a u16 count, then one u16 type for each qualifying step, in _config.Steps order.
        /// The count takes steps below ExternalStepMarker plus LegacyMarker steps.
        /// </summary>
        private void WriteStepTable()
        {
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_StartStepTable);

            // 1. Anzahl Steps (Loops mit drin)
            WriteUShort(_config.Steps.Where(s => s.Type < StepTypes.ExternalStepMarker || s.Type == StepTypes.LegacyMarker).Count(), "u16 Anzahl Steps");

            foreach (var step in _config.Steps)
            {
                // 2. StepTyp
                ushort stepType = (ushort)step.Type;
                // LegacyMarker steps go out with the Marker type value, both in the table check
                // below and in the written type.
                if (stepType == (ushort)StepTypes.LegacyMarker)
                {
                    stepType = (ushort)StepTypes.Marker;
                }

                // ExternalStepMarker and the types above it get no table entry.
                if (stepType < (ushort)StepTypes.ExternalStepMarker)
                {
                    WriteUShort(stepType, "u16 Steptyp");
                }
            }

            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_EndStepTable);
        }

        /// <summary>
        /// Only the transfer-like types, Delay and Message write data. Any other type, markers
        /// included, writes nothing here, so its table entry has no record.
        /// </summary>
        private void WriteStepData()
        {
            foreach (var step in _config.Steps)
            {
                Logger.Write(LogLevel.Info, LogMessage.CONVERTER_WriteStepData, formatParameter: new[] { step.Type.ToString() });
                switch (step.Type)
                {
                    // These five types share one transfer layout. Their differences are handled
                    // inside it through checks on the step type.
                    case StepTypes.RepeatDispense:
                    case StepTypes.Mix:
                    case StepTypes.Transfer:
                    case StepTypes.Dilute:
                    case StepTypes.MultiAspirate:
                        WriteTransferStepData(step);
                        break;
                    case StepTypes.Delay:
                        WriteDelayData(step);
                        break;
                    case StepTypes.Message:
                        WriteMessageData(step);
                        break;
                }
            }
        }

        /// <summary>
        /// Collects each attribute group once, computes sampleCount, then writes the blocks in
        /// fixed order: pipetting, source, target, waste, tips, source mix, target mix, tip touch,
        /// various. The tips and various groups are read without null checks, so every transfer
        /// step needs them. RepeatDispense and Dilute also need a pipetting group.
        /// </summary>
        private void WriteTransferStepData(Step step)
        {
            // 6.2.1.1. PIPETTIEREN: source Quell-Wells im Format BYTE;BYTE –1/xx
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_StartTransferData);

            var sourceGroup = step.GetValueGroup(StepAttributeGroupTypes.Source);
            // Missing groups or selections fall back to an empty SelectionElement, so later code
            // can read DeckSection and Wells without checking the element for null.
            var sourceSelectionElement = sourceGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();

            var transferGroup = step.GetValueGroup(StepAttributeGroupTypes.Target);
            var targetSelectionElement = transferGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();

            var wasteGroup = step.GetValueGroup(StepAttributeGroupTypes.Waste);
            var wasteSelectionElement = wasteGroup?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();

            var aspSettingsGroup = step.GetValueGroup(StepAttributeGroupTypes.Aspiration);
            var dispSettingsGroup = step.GetValueGroup(StepAttributeGroupTypes.Dispense);

            var pipettingGroup = step.GetValueGroup(StepAttributeGroupTypes.Pipetting);

            var tipChangeGroup = step.GetValueGroup(StepAttributeGroupTypes.Tips);

            var sourceMixGroup = step.GetValueGroup(StepAttributeGroupTypes.SourceMix);

            var targetMixGroup = step.GetValueGroup(StepAttributeGroupTypes.TargetMix);

            var tipTouchGroup = step.GetValueGroup(StepAttributeGroupTypes.TipTouchTarget);

            var variousGroup = step.GetValueGroup(StepAttributeGroupTypes.Various);

            // sampleCount sets the length of every per-sample array in this step: volumes, wells,
            // heights and mix heights are all padded or cut to it. A Mix counts the target
            // wells. Other types let the TransferAttribute pick the variable side. With no
            // attribute, or none of its flags set, the count stays 0.
            var sampleCount = 0;
            // Reads a TransferAttribute declared on the enum member. Example: a type with
            // SourceVariable and 5 source wells gives sampleCount 5.
            var transferAttribute = step.Type.GetAttribute<TransferAttribute>();
            if (step.Type == StepTypes.Mix)
            {
                sampleCount = targetSelectionElement.Wells?.Count ?? 0;
            }
            else if (transferAttribute != null)
            {
                if (transferAttribute.BothSidesEqual || transferAttribute.SourceVariable)
                {
                    sampleCount = sourceSelectionElement.Wells?.Count ?? 0;
                }
                else if (transferAttribute.TargetVariable)
                {
                    sampleCount = targetSelectionElement.Wells?.Count ?? 0;
                }
                else
                {
                    if (Debugger.IsAttached)
                    {
                        Debugger.Break();
                    }
                }
            }

            // For a Mix, the target wells and target mix move into the source slot. The
            // target slot is then written from null groups, so it comes out as an empty selection
            // with default values. sampleCount was already taken from the target wells above.
            if (step.Type == StepTypes.Mix)
            {
                // Only the groups are swapped. sourceSelectionElement and targetSelectionElement
                // keep the values fetched above and go unchanged into the pipetting block.
                sourceGroup = transferGroup;
                sourceMixGroup = targetMixGroup;

                transferGroup = null;
                targetMixGroup = null;
            }

            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_PipettingData);
            WriteTransferPipettingData(step.Type, pipettingGroup, aspSettingsGroup, dispSettingsGroup, sourceSelectionElement, targetSelectionElement, wasteSelectionElement, sampleCount);

            // Source
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_SourceData);
            // Source and target use the same writer, each with its matching aspiration or dispense
            // group. Each block is 16 + 2 × sampleCount bytes, so with 3 samples the target block
            // starts 22 bytes after the source block.
            WriteTransferSourceTargetData(sourceGroup, aspSettingsGroup, sampleCount);

            // Target
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_TargetData);
            WriteTransferSourceTargetData(transferGroup, dispSettingsGroup, sampleCount);

            // Waste
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_WasteData);
            // The waste block is 6 bytes whether or not waste is used.
            WriteTransferWasteData(wasteGroup, pipettingGroup);

            // Tip
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_TipChangeData);
            WriteTransferTipChangeData(tipChangeGroup);

            // SourceMix
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_SourceMixData);
            // An active mix block is 13 + 4 × sampleCount bytes, plus one blow-out byte in the
            // target slot of steps other than Mix. The inactive padding has the same length.
            WriteTransferMixData(sourceMixGroup, step, sampleCount);

            // TargetMix
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_TargetMixData);
            WriteTransferMixData(targetMixGroup, step, sampleCount);

            // TipTouch
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_TargetTipTouchData);
            WriteTransferTipTouchData(tipTouchGroup);
            // VariousData

            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_VariousData);
            WriteTransferVariousData(variousGroup);

            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_EndTransferData);
        }

        /// <summary>
        /// Writes the pipetting block: sample count, per-sample volumes, speeds and pauses,
        /// last-dispense settings, per-sample aspiration and dispense heights, and two clear
        /// heights found by scanning deck sections. Its length is 41 + 10 × sampleCount bytes, so 4
        /// samples take 81 bytes.
        /// </summary>
        private void WriteTransferPipettingData(StepTypes stepType, StepAttributeGroup pipetteGroup, StepAttributeGroup aspGroup, StepAttributeGroup dispGroup, SelectionElement sourceSelectionElement, SelectionElement targetSelectionElement, SelectionElement wasteSelectionElement, int sampleCount)
        {
            // 1. Sampelanzahl
            WriteUShort(sampleCount, "u16 Number of Samples");

            // A MultiAspirate takes its volumes per source well, and every other type per target
            // well, as CopyContentContainer.InsertValues stores them.
            List<Pair<int, int>> transferWells = stepType == StepTypes.MultiAspirate ? sourceSelectionElement.Wells : targetSelectionElement.Wells;

            // A Mix step has no Pipetting, Aspiration or Dispense group: their fields are written
            // as 0 (and the heights as variable).
            var volumeList = pipetteGroup?.GetValue<List<VolumeElement>>(StepAttributeValueTypes.DispenseVolume) ?? new List<VolumeElement>();

            // Each transfer well gets the first VolumeElement whose Well equals it, or volume 0.
            // With wells [(0,0),(0,1)] and only (0,1) set to 500, the list is [0, 500]. Volumes
            // that match no well are dropped.
            var shadowVolumes = transferWells?.Select(w => volumeList.FirstOrDefault(v => v.Well.Equals(w)) ?? new VolumeElement(w, 0)).ToList() ?? new List<VolumeElement>();

            if (shadowVolumes == null)
            {
                shadowVolumes = new List<VolumeElement>();
            }

            // 2. Volumen
            for (int samleNumber = 0; samleNumber < sampleCount; samleNumber++)
            {
                // Pads or cuts to sampleCount: with 2 volumes and sampleCount 3, the third entry
                // is written as 0.
                if (samleNumber < shadowVolumes.Count && shadowVolumes[samleNumber] != null)
                {
                    WriteVolumeValue(shadowVolumes[samleNumber].Volume, $"u16 Volume[{samleNumber}]");
                }
                else
                {
                    WriteVolumeValue(0, $"u16 Volume[{samleNumber}]");
                }
            }

            // 3. Aspiration Speed in % relativ to max Speed
            int aspSpeed = pipetteGroup?.GetValue<int>(StepAttributeValueTypes.AspirationSpeed) ?? 0;
            // The speeds are percent values written as one byte each. The four-byte exact speed
            // field after each is written as 0.
            WriteByte(aspSpeed, $"u8  Aspiration Speed ");

            WriteUInt(0, "u32 Exact Asp. Speed");

            // 4. Disp Speed in % relativ to max Speed
            var dispSpeed = pipetteGroup?.GetValue<int>(StepAttributeValueTypes.DispenseSpeed) ?? 0;
            WriteByte(dispSpeed, $"u8  Dispense Speed");

            WriteUInt(0, "u32 Exact Disp. Speed");

            // 5. Slow Down Aspiration|Dispense
            var slowLiquidExit = pipetteGroup?.GetValue<bool>(StepAttributeValueTypes.SlowLiquidExit) ?? false;
            WriteBool(slowLiquidExit, "u8\tSlow Liquid Exit");

            var aspPause = pipetteGroup?.GetValue<int>(StepAttributeValueTypes.AspirationDelay) ?? 0;
            WriteByte(aspPause, "u8\tAspiration Pause");

            var dispPause = pipetteGroup?.GetValue<int>(StepAttributeValueTypes.DispenseDelay) ?? 0;
            WriteByte(dispPause, "u8\tDispense Pause");

            // 9. Erste Dispense Volumen
            var firstDispVolume = pipetteGroup?.GetValue<int>(StepAttributeValueTypes.FirstDispenseVolume) ?? 0;
            // Scaled by WriteVolumeValue like all volumes, so the written value depends on the
            // pipette's default volume.
            WriteVolumeValue(firstDispVolume, "u16 First Dispense");

            // 10. letzte Dispense Volumen
            var lastDispenseVolume = stepType == StepTypes.RepeatDispense ? pipetteGroup.GetValue<int>(StepAttributeValueTypes.LastDispenseVolume) : 0;

            // 11. letzter Disp type
            int lastDispType = 0;
            // RepeatDispense with a last volume writes type 1 when the rest goes back to the
            // source, otherwise 3. For Dilute, back-to choice index 0 (tip) gives 3 and index 1
            // (waste) gives 4. A missing attribute counts as index 0. A choice not in the list, or
            // at any later index, gives 0.
            if (stepType == StepTypes.RepeatDispense && lastDispenseVolume > 0)
            {
                // The comparison is exact and case-sensitive, so any other string, null included,
                // gives 3. This branch and the RepeatDispense last-volume read call pipetteGroup
                // without a null check.
                lastDispType = pipetteGroup.GetValue<string>(StepAttributeValueTypes.LastDispenseType) == "Source" ? 1 : 3;
            }
            else if (stepType == StepTypes.Dilute)
            {
                // Dilute also reads pipetteGroup directly, so a Dilute step needs a Pipetting
                // group.
                var strType = pipetteGroup.GetValue<string>(StepAttributeValueTypes.LastAspirationBackTo);
                int index = StepAttributeValueTypes.LastAspirationBackTo.GetAttribute<DropDownValueAttribute>()?.Values.IndexOf(strType) ?? 0;
                if (index < 0)
                {
                    lastDispType = 0;
                }
                else if (index == 0)
                {
                    lastDispType = 3;
                }
                else if (index == 1)
                {
                    lastDispType = 4;
                }
            }
            WriteByte(lastDispType, "u8 Last Disp.Type");

            // 12 letztes Disp source | waste
            Pair<int, int> startWell = null;

            // Type 1 takes the first source well and type 4 the first waste well. Type 3 leaves
            // startWell null and writes (0, 0). An empty well list also gives (0, 0) through
            // FirstOrDefault.
            if ((stepType == StepTypes.RepeatDispense || stepType == StepTypes.Dilute) && lastDispType > 0)
            {
                if (lastDispType == 1)
                {
                    startWell = sourceSelectionElement.Wells.FirstOrDefault();
                }
                else if (lastDispType == 4)
                {
                    startWell = wasteSelectionElement.Wells.FirstOrDefault();
                }

                WriteByte(startWell?.Item1 ?? 0, "u8 Last Disp.Well Pos.X[0]");
                WriteByte(startWell?.Item2 ?? 0, "u8 Last Disp.Well Pos.Y[0]");
            }
            else
            {
                WriteByte(0, "u8 Last Disp.Well Pos.X[0]");
                WriteByte(0, "u8 Last Disp.Well Pos.Y[0]");
            }

            // 13. Volumen last dispense
            WriteVolumeValue(lastDispenseVolume, "u16 Last Dispense Volume");

            // 14. ExtraBlowOutVolume
            WriteShortLength(0, "Extra BlowOut Volume");

            // 15. BottomAirGapVolume
            WriteShortLength(0, "Bottom Air Gap Volume");

            // 16. Aspiration Start Height global
            var aspStartHeights = aspGroup?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();

            // Heights are written at factor 1, which the log labels as 1/10 mm, truncated: 1234
            // becomes 123. Missing entries are padded with 0.
            for (int i = 0; i < sampleCount; i++)
            {
                if (aspStartHeights.Count > i)
                {
                    WriteShortLength(aspStartHeights[i].StartHeight, $"u16 Aspiration Start Height[{i}]", 1);
                }
                else
                {
                    WriteShortLength(0, $"u16 Aspiration Start Height[{i}]", 1);
                }
            }

            // 17. Aspiration End Height global
            for (int i = 0; i < sampleCount; i++)
            {
                // End heights come from the same list as the start heights, in a second pass, so
                // all start heights come before all end heights.
                if (aspStartHeights.Count > i)
                {
                    WriteShortLength(aspStartHeights[i].EndHeight, $"i16\tAspiration End Height[{i}]", 1);
                }
                else
                {
                    WriteShortLength(0, $"i16\tAspiration End Height[{i}]", 1);
                }
            }

            // 18. Variable HeightsrbasteWidth
            var aspFixedHeight = aspGroup?.GetValue<bool>(StepAttributeValueTypes.HeightConfigType) ?? false;
            // The byte is set when the heights are variable (following the filling level), the
            // inverse of HeightConfigType (fixed heights).
            WriteBool(!aspFixedHeight, "u8 Asp. Variable Height");

            WriteShortLength(0, "i16 Eintauchtiefe Aspirate", 1);

            // 19. Disp Entripheights
            var dispStartHeights = dispGroup?.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
            // Dispense heights use the dispense group's list with the same padding and factor as
            // aspiration.
            for (int i = 0; i < sampleCount; i++)
            {
                if (dispStartHeights.Count > i)
                {
                    WriteShortLength(dispStartHeights[i].StartHeight, $"i16 Dispense Start Height[{i}]", 1);
                }
                else
                {
                    WriteShortLength(0, $"i16 Dispense Start Height[{i}]", 1);
                }
            }

            // 20 Disp End Height global
            for (int i = 0; i < sampleCount; i++)
            {
                if (dispStartHeights.Count > i)
                {
                    WriteShortLength(dispStartHeights[i].EndHeight, $"i16\tDispense End Height[{i}]", 1);
                }
                else
                {
                    WriteShortLength(0, $"i16\tDispense End Height[{i}]", 1);
                }
            }

            // 21 Disp Variable Heights
            var dispFixedHeight = dispGroup?.GetValue<bool>(StepAttributeValueTypes.HeightConfigType) ?? false;
            WriteBool(!dispFixedHeight, "u8 Disp. Variable Height");

            WriteShortLength(0, "i16 Eintauchtiefe Dispense", 1);

            // 22 Dispense Type
            var dispContactModus = pipetteGroup?.GetValue<bool>(StepAttributeValueTypes.DispenseType) ?? false;
            // The byte is the inverse of DispenseType.
            WriteBool(!dispContactModus, "u8 Dipense-Type");

            // 23 SourceTargetClear Height
            int mySection = sourceSelectionElement.DeckSection;
            int destSection = targetSelectionElement.DeckSection;
            int sourceTargetClearHeight = 0;

            // Takes the largest clear height over every occupied section from the lower to the
            // higher of the two indices, inclusive. Source 4 and target 1 scan sections 1 to 4,
            // just like source 1 and target 4. If either index is negative, the result stays 0.
            if (mySection >= 0 && destSection >= 0)
            {
                // Quell und Ziel Section auch bestimmen für Rückziehen
                int first = mySection < destSection ? mySection : destSection;

                int last = mySection > destSection ? mySection : destSection;

                for (int i = first; i <= last; ++i)
                {
                    // Indices past the end of Sections are skipped rather than read.
                    if (_config.Deck.Sections.Count > i && _config.Deck.Sections[i].Content != null)
                    {
                        var height = _config.Deck.Sections[i].Content?.Measurements?.GetClearHeight(_config.GlobalParameters, _config.Deck.Sections[i]) ?? 0;

                        if (height > sourceTargetClearHeight)
                        {
                            sourceTargetClearHeight = height;
                        }
                    }
                }
            }
            WriteIntLength(sourceTargetClearHeight, "i32 Source Target Clear Height");

            // 24 TipLoad ClearHeight: Höhe der Wanne
            int tipLoadClearHeight = 0;

            // For a Mix the working section is the target's, matching the swap into the
            // source slot.
            if (stepType == StepTypes.Mix)
            {
                mySection = targetSelectionElement.DeckSection;
            }

            // Scans sections 0 through mySection and keeps the largest clear height. With heights
            // 300, 900 and 500 in sections 0 to 2 and mySection 1, the value is 900; a negative
            // mySection writes 0.
            if (mySection >= 0)
            {
                // für Tiptouch Section der TipLoad bestimmen
                for (int i = 0; i <= mySection; ++i)
                {
                    if (_config.Deck.Sections.Count > i && _config.Deck.Sections[i].Content != null)
                    {
                        var height = _config.Deck.Sections[i].Content?.Measurements?.GetClearHeight(_config.GlobalParameters, _config.Deck.Sections[i]) ?? 0;

                        if (height > tipLoadClearHeight)
                        {
                            tipLoadClearHeight = height;
                        }
                    }
                }
            }
            WriteIntLength(tipLoadClearHeight, "i32 TipLoad Clear Height");
        }

        /// <summary>
        /// Writes one source or target block of 16 + 2 × sampleCount bytes: type, number, well
        /// pairs, spacing, two offsets and a Z range. All values come from the group's selection
        /// and its deck section.
        /// </summary>
        private void WriteTransferSourceTargetData(StepAttributeGroup group, StepAttributeGroup aspDispGroup, int sampleCount)
        {
            //1. Source/Target
            //1.1 Type
            SelectionElement pointGroup = group?.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
            int mySection = pointGroup.DeckSection;
            // DeckSection indexes Sections directly. A negative value means no section, but a
            // non-negative one must lie inside the list.
            Section section = mySection >= 0 ? _config.Deck.Sections[mySection] : null;

            // Only an existing group without a usable section raises the notification. A null
            // group, as in the target slot of a Mix, is silent and writes defaults.
            if (section == null || section.Content == null)
            {
                //Daten ungültig
                if (group != null)
                {
                    _notify?.Invoke($"Data for {group.Type.ToString()} not valid/not complete", new TimeSpan(0, 0, 3));
                }
            }

            // 0 for a reservoir, 1 for anything else, including no section at all.
            int sourcetargetType = section?.Content is Reservoir ? 0 : 1;
            WriteByte(sourcetargetType, "u8 Target/Sourcetyp");

            //1.2 Nummer
            var number = GetSectionNumber(section);
            // Position of this section among reservoirs, or among plates and tube holders,
            // matching the record order written earlier; 0 when there is no section.
            WriteByte(number, "u8 Nummer");

            //1.3 Source Target Wells
            var wells = pointGroup.Wells;

            // sampleCount sets how many pairs are written, padding with (0, 0). Wells is read only
            // when sampleCount is above 0, and then must not be null.
            for (int samleNumber = 0; samleNumber < sampleCount; samleNumber++)
            {
                //Achtung: Jeder Step hat min 1 Well also hier ist kein Array nötig
                if (samleNumber < wells.Count)
                {
                    WriteByte(wells[samleNumber].Item1, $"u8 Well Pos.X[{samleNumber}]");
                    WriteByte(wells[samleNumber].Item2, $"u8 Well Pos.Y[{samleNumber}]");
                }
                else
                {
                    WriteByte(0, $"u8    Well Pos.X[{samleNumber}]");
                    WriteByte(0, $"u8    Well Pos.Y[{samleNumber}]");
                }
            }

            //1.4 spacing
            var spacing = pointGroup.Spacing;
            // Spacing is written at 1/10 of the stored value (factor 1): 450 becomes 45.
            WriteUShortLength(spacing, "u16 Spacing", 1);

            //1.5 XOffset
            var xOffset = group?.GetValue<int?>(StepAttributeValueTypes.OffsetX);
            // A missing group or offset writes 0 through the nullable overload.
            WriteIntLength(xOffset, "Offset X Pos.");

            //1.6 YOffset
            var yOffset = group?.GetValue<int?>(StepAttributeValueTypes.OffsetY);
            WriteIntLength(yOffset, "Offset Y Pos.");

            // 1.7 Min & Max Z Position
            var minHeight = ((section?.Content?.Measurements?.HeightMM ?? 0) - (section?.Content?.Wells?.Depth ?? 0) + (section?.Depth ?? 0));
            // The lowest Z is the labware height minus the well depth plus the section depth, e.g.
            // 1440 − 1070 + 0 = 370. Missing parts count as 0, and factor 0 leaves the value
            // unscaled.
            WriteShortLength(minHeight, "i16 Minimal Height");

            // The highest Z is the labware height plus the section depth plus 500, so with no
            // section it is 500.
            var maxHeight = ((section?.Content?.Measurements?.HeightMM ?? 0) + (section?.Depth ?? 0) + 500);
            WriteShortLength(maxHeight, "i16 Maximal Height");
        }

        /// <summary>
        /// Numbers a section by its position among sections of the same kind, in the order
        /// WriteReservoirs and WritePlates write their records. Deck [plate, reservoir, tube
        /// holder] gives 0 for the reservoir and 1 for the tube holder. Returns 0 for a null
        /// section or empty content.
        /// </summary>
        private int GetSectionNumber(Section section)
        {
            int num = 0;

            if (section?.Content != null)
            {
                if (section.Content is Reservoir)
                {
                    num = _config.Deck.Sections.Where(i => i.Content != null && i.Content is Reservoir).ToList().IndexOf(section);
                }
                else
                {
                    num = _config.Deck.Sections.Where(i => i.Content != null && (i.Content is Plate || i.Content is Tubeholder)).ToList().IndexOf(section);
                }
            }
            return num;
        }

        /// <summary>
        /// Writes the 6-byte waste block. Real waste data is written only when LastAspirationBackTo
        /// sits at index 1 of its dropdown list, and then the waste group must exist. A missing
        /// dropdown attribute gives index 0 and the zero branch.
        /// </summary>
        public void WriteTransferWasteData(StepAttributeGroup wasteGroup, StepAttributeGroup pipettingGroup)
        {
            // 1.1 Type
            string typeString = pipettingGroup?.GetValue<string>(StepAttributeValueTypes.LastAspirationBackTo);
            var typeIndex = StepAttributeValueTypes.LastAspirationBackTo.GetAttribute<DropDownValueAttribute>()?.Values.IndexOf(typeString) ?? 0;

            // Index 1 (waste) is the same back-to choice that gives last-dispense type 4. Both
            // branches write 6 bytes, so the layout does not shift.
            if (typeIndex == 1)
            {
                SelectionElement pointGroup = wasteGroup.GetValue<SelectionElement>(StepAttributeValueTypes.Selection) ?? new SelectionElement();
                int mySection = pointGroup.DeckSection;
                // Same indexing rule as for source and target: a non-negative DeckSection must lie
                // inside Sections.
                Section section = mySection >= 0 ? _config.Deck.Sections[mySection] : null;

                if (section == null || section.Content == null)
                {
                    //Daten ungültig
                    _notify?.Invoke($"Data for {wasteGroup.Type.ToString()} not valid/not complete", new TimeSpan(0, 0, 3));
                }

                int sourcetargetType = section?.Content is Reservoir ? 0 : 1;
                WriteByte(sourcetargetType, "u8 Wastetyp");

                //1.2 Nummer
                var number = GetSectionNumber(section);
                WriteByte(number, "u8 Nummer");

                //1.3 spacing
                var spacing = pointGroup.Spacing;
                WriteUShortLength(spacing, "u16 Spacing", 1);

                //1.4 Dispense Pos
                var startDispHeight = wasteGroup.GetValue<int>(StepAttributeValueTypes.WasteHeight);
                // The waste height is written at 1/10 of its stored value: 250 becomes 25.
                WriteShortLength(startDispHeight, " i16 Disp. Height", 1);
            }
            else
            {
                //1.1 Type
                WriteByte(0, "u8 Wastetyp");

                //1.2 Nummer
                WriteByte(0, "u8 Nummer");

                //1.3 spacing
                WriteUShortLength(0, "u16 Spacing", 1);

                //1.4 Dispense Pos
                WriteUShortLength(0, " u16 Disp. Height");
            }
        }

        /// <summary>
        /// Writes 4 bytes. The tip change choice is written as its index in the dropdown list, and
        /// an unknown choice becomes 0, the same as the first entry.
        /// </summary>
        private void WriteTransferTipChangeData(StepAttributeGroup tipGroup)
        {
            string type = tipGroup.GetValue<string>(StepAttributeValueTypes.TipChange);
            int typeIndex = StepAttributeValueTypes.TipChange.GetAttribute<DropDownValueAttribute>()?.Values.IndexOf(type) ?? 0;

            if (typeIndex < 0) { typeIndex = 0; }
            WriteByte(typeIndex, "u8 Tip Change");
            // The rate and eject target bytes are written as 0.
            WriteByte(0, "u8 Tip Change Rate");
            WriteByte(0, "u8 Eject Target");

            var prewetting = tipGroup.GetValue<bool>(StepAttributeValueTypes.PreWetting);
            WriteBool(prewetting, "u8 PreWetting");
        }

        /// <summary>
        /// Writes one mix block. When active it holds: flag, volume, speed, a zero u32, pause,
        /// cycles, the start and end heights per sample, a zero flag, an optional blow-out byte and
        /// a zero i16. Without blow-out that is 13 + 4 × sampleCount bytes.
        /// </summary>
        private void WriteTransferMixData(StepAttributeGroup mixGroup, Step step, int sampleCount)
        {
            // The MixActive value alone decides whether the full mix data or the padding
            // follows. A null group counts as false.
            bool isMixActive = mixGroup?.GetValue<bool>(StepAttributeValueTypes.MixActive) ?? false;

            //0. Target / Source -> Target true, false = Source
            WriteBool(isMixActive, "u8  Source/Target Mix");

            if (isMixActive)
            {
                //1. Volumen
                var volume = mixGroup.GetValue<int>(StepAttributeValueTypes.MixVolume);
                WriteVolumeValue(volume, "u16 Volume");

                //2. Speed
                var speed = mixGroup.GetValue<int>(StepAttributeValueTypes.MixSpeed);
                WriteByte(speed, "u8  Speed");

                WriteUInt(0, "u32 Exact Mix Speed");

                //3. Pause
                var mixPause = mixGroup.GetValue<int>(StepAttributeValueTypes.MixPause);
                WriteByte(mixPause, "u8\tMix Pause");

                //4. Zyklen
                var zyclelCount = mixGroup.GetValue<int>(StepAttributeValueTypes.MixCycles);
                WriteByte(zyclelCount, "u8  Cycles");

                //5. Start Height
                var mixHeights = mixGroup.GetValue<List<HeightElement>>(StepAttributeValueTypes.Heights) ?? new List<HeightElement>();
                // Mix heights are padded to sampleCount with 0 and written at factor 1, the same
                // as the pipetting heights.
                for (int i = 0; i < sampleCount; i++)
                {
                    if (mixHeights.Count > i)
                    {
                        WriteShortLength(mixHeights[i].StartHeight, $"i16 Height Start[{i}]", 1);
                    }
                    else
                    {
                        WriteShortLength(0, $"i16 Height Start[{i}]", 1);
                    }
                }

                //6. End Height
                for (int i = 0; i < sampleCount; i++)
                {
                    if (mixHeights.Count > i)
                    {
                        WriteShortLength(mixHeights[i].EndHeight, $"u16 Aspiration Start Height[{i}]", 1);
                    }
                    else
                    {
                        WriteShortLength(0, $"u16 Aspiration Start Height[{i}]", 1);
                    }
                }

                //7. Autom Height
                WriteBool(false, "u8 Autom. Height");

                //7.1 Blow out if target mix only
                if (mixGroup.Type == StepAttributeGroupTypes.TargetMix && step.Type != StepTypes.Mix)
                {
                    var blowOut = mixGroup.GetValue<bool>(StepAttributeValueTypes.BlowOut);
                    WriteBool(blowOut, "u8\tBlow Out");
                }

                WriteShortLength(0, "i16 Eintauchtiefe", 1);
            }
            else
            {
                // The padding matches the active length, so the offsets after this block do not
                // depend on MixActive. It is 4 × sampleCount bytes for the heights plus 12 fixed
                // bytes plus the blow-out byte; sampleCount 3 gives 24 + addBytes, after the flag.
                int addBytes = 0;

                // A TargetMix group reserves the extra blow-out byte, except in the source slot
                // of a Mix step (as above). A null group reserves it only on a Mix step.
                if (mixGroup?.Type == StepAttributeGroupTypes.TargetMix && step.Type != StepTypes.Mix)
                {
                    addBytes = 1;
                }

                // On a Mix step the target slot arrives here as a null group, and one byte is
                // reserved for it.
                if (mixGroup == null && step.Type == StepTypes.Mix)
                {
                    addBytes = 1;
                }

                WriteBytes(new byte[(2 * sampleCount * 2) + 12 + addBytes], "Mix inaktiv daher nur leere Bytes");
            }
        }

        /// <summary>
        /// Writes 5 bytes in both branches: type, height and distance. Height and distance are
        /// written at factor 1.
        /// </summary>
        private void WriteTransferTipTouchData(StepAttributeGroup tipTouchGroup)
        {
            var enabled = tipTouchGroup?.GetValue<bool>(StepAttributeValueTypes.TipTouchActive) ?? false;
            int type = 0;

            if (enabled)
            {
                var tipTouchUseDirection = tipTouchGroup?.GetValue<bool>(StepAttributeValueTypes.TipTouchType) ?? false;

                // 1 when TipTouchType is set, 2 otherwise; the inactive branch writes 0.
                type = tipTouchUseDirection ? 1 : 2;

                //1. Type
                WriteByte(type, "u8  TipTouch Type");

                //2. Höhe
                var height = tipTouchGroup?.GetValue<int>(StepAttributeValueTypes.TipTouchHeight) ?? 0;
                WriteShortLength(height, "i16 Height", 1);

                //3. Distanz
                var dist = tipTouchGroup?.GetValue<int>(StepAttributeValueTypes.TipTouchDistance);
                // In type 1 the distance is forced to 0. A missing distance also writes 0 through
                // the nullable overload.
                WriteUShortLength(tipTouchUseDirection ? 0 : dist, "u16 Distance", 1);
            }
            else
            {
                WriteByte(0, "u8  TipTouch Type");
                WriteShortLength(0, "u16 Height", 1);
                WriteShortLength(0, "i16 Distance", 1);
            }
        }

        /// <summary>
        /// Three speed bytes and 20 reserve bytes. The various group is read without a null check,
        /// so it must be present.
        /// </summary>
        private void WriteTransferVariousData(StepAttributeGroup variousGroup)
        {
            //1. Speed X
            var xSpeed = variousGroup.GetValue<int>(StepAttributeValueTypes.SpeedX);
            WriteByte(xSpeed, "u8  Speed X - Achse");

            //2. Speed Y
            var ySpeed = variousGroup.GetValue<int>(StepAttributeValueTypes.SpeedY);
            WriteByte(ySpeed, "u8  Speed Y - Achse");

            //3. Speed Z
            var zSpeed = variousGroup.GetValue<int>(StepAttributeValueTypes.SpeedZ);
            WriteByte(zSpeed, "u8  Speed Z - Achse");

            WriteBytes(new byte[20], "Reserve");
        }

        /// <summary>
        /// The delay record is 23 bytes: u16 seconds, one flag and 20 reserve bytes. The delay
        /// group must exist.
        /// </summary>
        private void WriteDelayData(Step step)
        {
            // Delay
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_StartDelayData);
            var delayGroup = step.GetValueGroup(StepAttributeGroupTypes.Delay);

            // 1. Time in s
            var delayTime = delayGroup.GetValue<int>(StepAttributeValueTypes.DelayTime);
            WriteUShort(delayTime, "u16 Zeit[s]");

            // 2. pause on run  / Start
            var pausOnRun = delayGroup.GetValue<bool>(StepAttributeValueTypes.ContinueOnRun);
            // The flag is the ContinueOnRun value as stored.
            WriteBool(pausOnRun, "u8  Weiter bei Start/ Run");

            // Reserve
            WriteBytes(new byte[20], "Reserve");

            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_EndDelayData);
        }

        /// <summary>
        /// The message record is 57 bytes: a type index, three rows of 12 characters and 20 reserve
        /// bytes, with ASCII writing one byte per character.
        /// </summary>
        private void WriteMessageData(Step step)
        {
            // Message
            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_StartMessageData);

            var messageGroup = step.GetValueGroup(StepAttributeGroupTypes.Message);

            // 1. Message Typ
            var messageTypeString = messageGroup.GetValue<string>(StepAttributeValueTypes.MessageType);
            var messageTypeIndex = StepAttributeValueTypes.MessageType.GetAttribute<DropDownValueAttribute>()?.Values.IndexOf(messageTypeString) ?? 0;

            // A type not in the dropdown gives IndexOf -1, which the byte cast writes as 255. A
            // missing dropdown attribute gives 0.
            WriteByte(messageTypeIndex, "u8 Typ");

            // 2. Zeile#1
            var row1 = messageGroup.GetValue<string>(StepAttributeValueTypes.Message1) ?? string.Empty;
            // Each row is cut to 12 characters and then padded with spaces by WriteString, so it
            // always fills 12 characters; "Hello" gets 7 spaces.
            WriteString(row1.Length > 12 ? row1.Substring(0, 12) : row1, "Message Zeile 1 ASCII, aufgefüllt mit Spaces", 12);

            // 3. Zeile#2
            var row2 = messageGroup.GetValue<string>(StepAttributeValueTypes.Message2) ?? string.Empty;
            WriteString(row2.Length > 12 ? row2.Substring(0, 12) : row2, "Message Zeile 1 ASCII, aufgefüllt mit Spaces", 12);

            //4. Zeile#3
            var row3 = messageGroup.GetValue<string>(StepAttributeValueTypes.Message3) ?? string.Empty;
            WriteString(row3.Length > 12 ? row3.Substring(0, 12) : row3, "Message Zeile 1 ASCII, aufgefüllt mit Spaces", 12);

            // Reserve
            WriteBytes(new byte[20], "Reserve");

            Logger.Write(LogLevel.Info, LogMessage.CONVERTER_EndMessageData);
        }

        /// <summary>
        /// Volumes are written as u16, divided by 10 when the pipette's default volume is over
        /// 5000. 12345 becomes 1234 in that case and stays 12345 otherwise. Values above 65535 wrap
        /// in the cast.
        /// </summary>
        private void WriteVolumeValue(int volume, string valueName)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteVolumeValue, formatParameter: new[] { valueName, volume.ToString() });
            int act = volume;
            if (_config.Pipette.PipetteDefaultVolume > 5000)
            {
                act = volume / 10;
            }

            WriteUShort((ushort)act);
        }

        /// <summary>
        /// The length helpers divide by 10 to the power faktor and truncate toward zero. Per the
        /// log text, faktor 1 turns 1/100 mm into 1/10 mm: 1239 becomes 123 and −15 becomes −1. The
        /// cast to the field width then wraps values that do not fit. Null counts as 0.
        /// </summary>
        private void WriteShortLength(int? length, string valueName, int faktor = 0)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteLengthValue, formatParameter: new[] { valueName, length.ToString(), faktor == 0 ? "1/100mm" : "1/10mm" });
            int val = (int)((length ?? 0) / Math.Pow(10, faktor));
            WriteShort((short)val);
        }

        private void WriteShortLength(int length, string valueName, int faktor = 0)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteLengthValue, formatParameter: new[] { valueName, length.ToString(), faktor == 0 ? "1/100mm" : "1/10mm" });
            int val = (int)(length / Math.Pow(10, faktor));
            WriteShort((short)val);
        }

        /// <summary>
        /// Unsigned variant: negative results wrap, so −1 goes out as 65535.
        /// </summary>
        private void WriteUShortLength(int? length, string valueName, int faktor = 0)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteLengthValue, formatParameter: new[] { valueName, length.ToString(), faktor == 0 ? "1/100mm" : "1/10mm" });
            int val = (int)((length ?? 0) / Math.Pow(10, faktor));
            WriteUShort((ushort)val);
        }

        private void WriteUShortLength(int length, string valueName, int faktor = 0)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteLengthValue, formatParameter: new[] { valueName, length.ToString(), faktor == 0 ? "1/100mm" : "1/10mm" });
            int val = (int)(length / Math.Pow(10, faktor));
            WriteUShort((ushort)val);
        }

        /// <summary>
        /// The 32-bit variants write the quotient as an i32. Null is logged and written as 0.
        /// </summary>
        private void WriteIntLength(int? length, string valueName, int faktor = 0)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteLengthValue, formatParameter: new[] { valueName, length?.ToString() ?? "0", faktor == 0 ? "1/100mm" : "1/10mm" });
            int val = (int)((length ?? 0) / Math.Pow(10, faktor));
            WriteInt(val);
        }

        private void WriteIntLength(int length, string valueName, int faktor = 0)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteLengthValue, formatParameter: new[] { valueName, length.ToString(), faktor == 0 ? "1/100mm" : "1/10mm" });
            int val = (int)(length / Math.Pow(10, faktor));
            WriteInt(val);
        }

        /// <summary>
        /// A boolean takes one byte: 1 for true, 0 for false.
        /// </summary>
        private void WriteBool(bool value, string valueName)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteBoolValue, formatParameter: new[] { valueName, value.ToString() });
            WriteByte((byte)(value ? 1 : 0));
        }

        /// <summary>
        /// Writes each character through the writer, then pads with spaces up to length. A length
        /// of 0 means no padding, and text longer than length is not cut here; WriteMessageData
        /// trims its rows before calling.
        /// </summary>
        private void WriteString(string value, string valueName, int length = 0)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteStringValue, formatParameter: new[] { valueName, value, length.ToString() });
            for (int i = 0; i < value.Length; i++)
            {
                _writer.Write(value[i]);
            }

            if (length > 0 && value.Length < length)
            {
                for (int i = value.Length; i < length; i++)
                {
                    _writer.Write(' ');
                }
            }
        }

        /// <summary>
        /// Logs the whole array once, then writes it byte by byte without logging each byte.
        /// </summary>
        private void WriteBytes(byte[] values, string valueName)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteByteArrayValue, formatParameter: new[] { valueName, string.Join(";", values) });
            foreach (byte val in values)
            {
                WriteByte(val);
            }
        }

        private void WriteByte(byte value)
        {
            _writer.Write(value);
        }

        /// <summary>
        /// Null becomes 0. Other values keep only their low byte, so 300 is written as 44.
        /// </summary>
        private void WriteByte(int? value, string valueName)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteByteValue, formatParameter: new[] { valueName, value?.ToString() ?? "0" });
            WriteByte((byte)(value ?? 0));
        }

        private void WriteByte(int value, string valueName)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteByteValue, formatParameter: new[] { valueName, value.ToString() });
            WriteByte((byte)value);
        }

        /// <summary>
        /// Null takes defaultValue, which is 0 unless given.
        /// </summary>
        private void WriteUShort(int? value, string valueName, int defaultValue = 0)
        {
            WriteUShort(value ?? defaultValue, valueName);
        }

        private void WriteUShort(ushort value)
        {
            _writer.Write(value);
        }

        private void WriteShort(short value)
        {
            _writer.Write(value);
        }

        /// <summary>
        /// Logs the value, then writes its low 16 bits: 70000 goes out as 4464.
        /// </summary>
        private void WriteUShort(int value, string valueName)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteShortValue, formatParameter: new[] { valueName, value.ToString() });
            WriteUShort((ushort)value);
        }

        private void WriteInt(int value, string valueName)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteIntValue, formatParameter: new[] { valueName, value.ToString() });
            _writer.Write(value);
        }

        private void WriteInt(int value)
        {
            _writer.Write(value);
        }

        /// <summary>
        /// Used only for the exact speed fields, each written as 0.
        /// </summary>
        private void WriteUInt(uint value, string valueName)
        {
            Logger.Write(LogLevel.Trace, LogMessage.CONVERTER_WriteIntValue, formatParameter: new[] { valueName, value.ToString() });
            _writer.Write(value);
        }

        #endregion Methods
    }
}
