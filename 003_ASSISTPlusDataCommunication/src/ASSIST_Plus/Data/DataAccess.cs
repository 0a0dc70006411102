/*
 * Serializes objects to and from XML with XmlSerializer, on a file path or on a caller's stream,
 * and deletes files. Every method catches its own exceptions, logs them through Logger and returns
 * false instead, so callers must test the bool and, for reads, the out value. The serialized type
 * can be given apart from T, so a concrete or derived type can be read into, or written from, a
 * base-typed variable.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ASSIST_Plus.Logging;

namespace ASSIST_Plus.Data
{
    /// <summary>
    /// Provides functions to read and write Xml-Files
    /// </summary>
    public class DataAccess
    {
        /// <summary>
        /// Reads data from a Xml-File
        /// </summary>
        public static bool ReadXml<T>(string fileName, out T context) where T : class
        {
            // Passes T itself as the serialized type.
            return ReadXml(fileName, out context, typeof(T));
        }

        public static bool ReadXml<T>(string fileName, out T context, Type specificType) where T : class
        {
            // Set first so that every false return leaves context null.
            context = null;

            try
            {
                // A missing file raises no exception; it falls through to the error log below and
                // returns false.
                if (File.Exists(fileName))
                {
                    using (StreamReader stream = new StreamReader(fileName))
                    {
                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(specificType);
                            // The as cast gives null when the result is not a T, yet the method
                            // still returns true, so a true result does not by itself mean context
                            // is set.
                            context = serializer.Deserialize(stream) as T;
                            return true;
                        }
                        catch (Exception e)
                        {
                            Logger.Exception(e, LogMessage.CONFIG_NotExisting, fileName);
                            return false;
                        }
                    }
                }
                Logger.Write(LogLevel.Error, LogMessage.CONFIG_NotExisting, formatParameter: fileName);
                return false;
            }
            catch (Exception e)
            {
                // Catches failures while opening the file, such as an inaccessible or locked path.
                Logger.Exception(e, LogMessage.CONFIG_NotExisting, fileName);
                return false;
            }
        }

        public static bool ReadXml<T>(Stream stream, out T context, Type specificType) where T : class
        {
            context = null;

            try
            {
                // Disposing this reader also closes the caller's stream, so the stream cannot be
                // read again after this call.
                using (StreamReader s = new StreamReader(stream))
                {
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(specificType);
                        context = serializer.Deserialize(s) as T;
                        return true;
                    }
                    catch (Exception e)
                    {
                        Logger.Exception(e, LogMessage.Config_NoStream);
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e, LogMessage.Config_NoStream);
                return false;
            }
        }

        /// <summary>
        /// Writes data into a Xml-File
        /// </summary>
        public static bool WriteXml<T>(T entry, string fileName, Type specificType = null)
        {
            try
            {
                // Path.GetDirectoryName is empty for a bare file name, which is then written to
                // the current directory without creating any folder.
                if (!String.IsNullOrEmpty(Path.GetDirectoryName(fileName)) && !Directory.Exists(Path.GetDirectoryName(fileName)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                }

                XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
                // XmlWriter.Create on a path replaces any existing file of that name.
                using (XmlWriter writer = XmlWriter.Create(fileName, settings))
                {
                    // A null specificType falls back to T; passing the entry's derived type here
                    // lets a base-typed T serialize the concrete object.
                    XmlSerializer serializer = new XmlSerializer(specificType ?? typeof(T));
                    serializer.Serialize(writer, entry);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Exception(e, LogMessage.CONFIG_CouldNotBeSaved, fileName);
                return false;
            }
        }

        public static bool WriteXml<T>(T entry, Stream stream, Type specificType = null)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
                // With default settings the writer leaves the caller's stream open after it is
                // disposed.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    XmlSerializer serializer = new XmlSerializer(specificType ?? typeof(T));
                    serializer.Serialize(writer, entry);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Exception(e, LogMessage.CONFIG_CouldNotBeWritten);
                return false;
            }
        }

        /// <summary>
        /// Deletes a Xml-File
        /// </summary>
        public static bool DeleteXml(string path)
        {
            try
            {
                // File.Delete does not throw for a file that does not exist, so that case also
                // returns true.
                File.Delete(path);
                return true;
            }
            catch (Exception e)
            {
                Logger.Exception(e, LogMessage.CONFIG_CouldNotBeDeleted, path);
                return false;
            }
        }
    }
}
