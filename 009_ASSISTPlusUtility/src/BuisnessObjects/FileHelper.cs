/*
 * Static helpers that save and load ConfigBase-derived objects as XML, to a file path or a stream,
 * through DataAccess. The overloads without a type pass typeof(T). The others let the caller name
 * the exact type the serializer uses. Writes return DataAccess's result directly. Reads catch any
 * exception, log it and return false.
 */
using System;
using System.IO;
using ASSIST_Plus.Data;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Logic.BuisnessObjects;

namespace ASSIST_Plus.Utility.BuisnessObjects
{
    public sealed class FileHelper
    {
        /// <summary>Writes context object to XML file</summary>
        public static bool WriteConfig<T>(T context, string fileName)
            where T : ConfigBase
        {
            return DataAccess.WriteXml(context, fileName, typeof(T));
        }

        /// <summary>Writes context object to XML stream</summary>
        public static bool WriteConfig<T>(T context, Stream stream)
            where T : ConfigBase
        {
            return DataAccess.WriteXml(context, stream, typeof(T));
        }

        /// <summary>
        /// specificType replaces typeof(T) in the serializer, for example a derived runtime type of
        /// context.
        /// </summary>
        public static bool WriteConfig<T>(T context, string fileName, Type specificType)
            where T : ConfigBase
        {
            return DataAccess.WriteXml(context, fileName, specificType);
        }

        public static bool WriteConfig<T>(T context, Stream stream, Type specificType)
            where T : ConfigBase
        {
            return DataAccess.WriteXml(context, stream, specificType);
        }

        public static bool ReadConfig<T>(string fileName, out T context)
            where T : ConfigBase
        {
            return ReadConfig(fileName, out context, typeof(T));
        }

        public static bool ReadConfig<T>(Stream stream, out T context)
            where T : ConfigBase
        {
            return ReadConfig(stream, out context, typeof(T));
        }

        public static bool ReadConfig<T>(string fileName, out T context, Type specificType)
            where T : ConfigBase
        {
            // The out parameter must be assigned before the try, so a thrown exception leaves
            // context null.
            context = null;
            try
            {
                return DataAccess.ReadXml(fileName, out context, specificType);
            }
            catch (Exception e)
            {
                // The file name is passed to the log entry so the failing path appears there.
                // Returning false makes read failures look the same as a false result from
                // DataAccess.
                Logger.Exception(e, LogMessage.CONFIG_NotExisting,
                    fileName);
                return false;
            }
        }

        public static bool ReadConfig<T>(Stream stream, out T context, Type specificType)
            where T : ConfigBase
        {
            context = null;
            try
            {
                return DataAccess.ReadXml(stream, out context, specificType);
            }
            catch (Exception e)
            {
                // A stream has no name, so the log entry is written without one.
                Logger.Exception(e, LogMessage.Config_NoStream);
                return false;
            }
        }
    }
}
