/*
 * Tracks one program through stages of loading: metadata alone, then the raw bytes with a parsed
 * header, then a program data container. LoadedState records the latest stage set, and each loader
 * or setter overwrites it whatever its current value. Equality and hashing rest only on the
 * metadata's name and size.
 */
using System;
using ASSIST_Plus.Data.Communication.ProgramData;
using SerialInterface.Commands;
using ASSIST_Plus.Logging;

namespace ASSIST_Plus.Data.Communication
{
    public class ProgramFile
    {
        public Command_Fileaccess_ListCustomAssistPlus.MetaData MetaData { get; private set; }
        public FileHeader Header { get; private set; }
        public ProgramDataContainer ProgramData { get; private set; }
        public ProgramDataContainerExtended ProgramDataExtended { get; private set; }
        public LoadedState LoadedState { get; private set; }
        public byte[] Data { get; private set; }
        /// <summary>
        /// Removes the last 9 characters of the name; a name shorter than 9 throws, and a null
        /// MetaData throws when the state is not NotLoaded.
        /// </summary>
        public string ProgramName
        {
            get
            {
                if (LoadedState != LoadedState.NotLoaded)
                {
                    // For a name of 13 characters, n is 4 and only the first four characters are
                    // returned.
                    var n = MetaData.name.Length - 9;
                    return MetaData.name.Remove(n);
                }
                return "NoMetaData";
            }
        }

        public ProgramFile(Command_Fileaccess_ListCustomAssistPlus.MetaData metaData)
        {
            MetaData = metaData;
            LoadedState = LoadedState.MetaDataLoaded;
        }

        public ProgramFile(Command_Fileaccess_ListCustomAssistPlus.MetaData metaData, Byte[] data)
        {
            MetaData = metaData;
            Data = data;
            // Parses immediately, so data shorter than 46 bytes throws here before the state is
            // set.
            Header = new FileHeader(data);
            LoadedState = LoadedState.HeaderLoaded;
        }

        public void LoadHeaderData()
        {
            // Data is set only by the two-argument constructor or the overload below; after the
            // metadata-only constructor it is null and parsing fails.
            Header = new FileHeader(Data);
            LoadedState = LoadedState.HeaderLoaded;
        }

        public void LoadHeaderData(byte[] data)
        {
            Data = data;
            Header = new FileHeader(data);
            LoadedState = LoadedState.HeaderLoaded;
        }

        public void SetProgramData(ProgramDataContainer programData)
        {
            ProgramData = programData;
            // Either overload marks the file complete, though only the matching container is set
            // and the other stays null.
            LoadedState = LoadedState.CompletelyLoaded;
        }

        public void SetProgramData(ProgramDataContainerExtended programData)
        {
            ProgramDataExtended = programData;
            LoadedState = LoadedState.CompletelyLoaded;
        }

        public override bool Equals(object obj)
        {
            var helper = obj as ProgramFile;
            // Header, data and load state play no part, so two instances with the same name and
            // size are equal.
            return (MetaData.name == helper?.MetaData.name && MetaData.size == helper?.MetaData.size);
        }

        /// <summary>
        /// Combines name and size, matching the fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return ((MetaData.name?.GetHashCode() ?? 0) * 397) ^ MetaData.size.GetHashCode();
            }
        }

        #region Overrides
        public override string ToString()
        {
            return ProgramName;
        }
        #endregion
    }
}
