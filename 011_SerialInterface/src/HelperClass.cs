/*
 * Provides two static helpers: one builds a string from a slice of a byte array, one char per
 * byte, and one appends a timestamped line to a per-day log file, with every writer serialized
 * through one shared lock.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;

namespace SerialInterface
{
    //---------------------------------------------------------------------------------------------------------
    public class HelperClass
    {
        //----------------------------------------------------------------------------------------------
        public static string ParseStringValue(byte[] result, int index, int length)
        {
            // Each byte is cast straight to the char with the same code, with no text decoding;
            // for bytes 72 and 105 at the given index with length 2 the result is "Hi", and length
            // 0 gives an empty string.
            StringBuilder strbuild = new StringBuilder();

            for (int x = 0; x < length; x++)
            {
                strbuild.Append((char)result[index]);
                index++;
            }
            return strbuild.ToString();
        }

        //----------------------------------------------------------------------------------------------
        public static void WriteLogLine(string msg, string postfix)
        {
            lock (obj)
            {
                // Logging stays off unless a Logs folder exists under the current working
                // directory; it is never created here.
                if (!Directory.Exists("Logs"))
                {
                    return;
                }

                // One file per day and postfix; the date text follows the current culture's short
                // date format, with path separators replaced by dashes.
                string date = DateTime.Today.ToShortDateString().Replace('/', '-').Replace('\\', '-');

                using (FileStream stream = File.Open(@"Logs\EVBEDOR - " + date + "_" + postfix + ".txt", FileMode.Append))
                {
                    string parseString = DateTime.Now + " || " + msg;

                    // GetBytes writes no byte-order mark; the constructor flag only affects
                    // GetPreamble.
                    byte[] info = new UTF8Encoding(true).GetBytes(parseString);
                    stream.Write(info, 0, info.Length);

                    // Add a new line after every written string
                    byte[] newline = Encoding.ASCII.GetBytes(Environment.NewLine);
                    stream.Write(newline, 0, newline.Length);
                }
            }
        }
        //----------------------------------------------------------------------------------------------
        private static object obj = new Object();
    }
}
