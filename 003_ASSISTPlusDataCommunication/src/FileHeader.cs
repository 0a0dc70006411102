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
        public Boolean Loaded { get; private set; }

		/// <summary>
		/// Rejects fewer than 46 bytes even though only bytes 0 to 25 are read; BitConverter reads
		/// in the host byte order.
		/// </summary>
		public FileHeader(Byte[] data)
		{
			if (data.Length < 46)
			{
				Logger.Write(LogLevel.ERROR, LogMessage.EXCEPTION_FILEHEADER_TOOSHORT);
				throw new Exception($"Bytearray too short for Header! Needs to be at least 46 byte. Length: {data.Length}");
			}
			FileVersion = BitConverter.ToInt16(data, 0);
			VialabVersion = BitConverter.ToInt16(data, 2);
			VialabRevision = BitConverter.ToInt16(data, 4);
			VialabSubrevision = BitConverter.ToInt16(data, 6);

            Byte[] uuid = new byte[16];
            for (int i = 0; i < uuid.Length; i++)
            {
                // Bytes 8 to 23 form the GUID; with bytes 24 and 25 this covers the 26 bytes read.
                uuid[i] = data[i + 8];
            }
            UUID = new Guid(uuid);
			PipetteId = data[24];
			TipId = data[25];
			// Loaded becomes true only through this constructor; default(FileHeader) has it false.
			Loaded = true;
		}
	}
}
