/*
 * Parses the fixed leading fields of a program file header from raw bytes: four 16-bit version
 * numbers, a 16-byte identifier and two one-byte ids.
 */
using System;
using ASSIST_Plus.Logging;

namespace ASSIST_Plus.Data.Communication
{
	public struct FileHeader
	{
		public Int16 FileVersion { get; private set; }
		public Int16 VialabVersion { get; private set; }
		public Int16 VialabRevision { get; private set; }
		public Int16 VialabSubrevision { get; private set; }
		public Guid UUID { get; private set; }
		public Byte PipetteId { get; private set; }
		public Byte TipId { get; private set; }
        /// <summary>
        /// Only the constructor sets this, so a default-constructed struct reports false.
        /// </summary>
        public Boolean Loaded { get; private set; }

		/// <summary>
		/// Rejects fewer than 46 bytes even though only bytes 0 to 25 are read; the numbers are
		/// big-endian, as the file is written.
		/// </summary>
		public FileHeader(Byte[] data)
		{
			if (data.Length < 46)
			{
				Logger.Write(LogLevel.Error, LogMessage.COMMUNICATION_ErrorReadingHeader);
				throw new Exception($"Bytearray too short for Header! Needs to be at least 46 byte. Length: {data.Length}");
			}
			// Each pair is read high byte first; for example 0x00, 0x03 gives 3.
			FileVersion = (Int16)(data[0] << 8 | data[1]);
			VialabVersion = (Int16)(data[2] << 8 | data[3]);
			VialabRevision = (Int16)(data[4] << 8 | data[5]);
			VialabSubrevision = (Int16)(data[6] << 8 | data[7]);

            Byte[] uuid = new byte[16];
            for (int i = 0; i < uuid.Length; i++)
            {
                uuid[i] = data[i + 8];
            }
            // Guid(byte[]) takes its bytes in the same order that Guid.ToByteArray produces them.
            UUID = new Guid(uuid);
			PipetteId = data[24];
			TipId = data[25];
			Loaded = true;
		}
	}
}
