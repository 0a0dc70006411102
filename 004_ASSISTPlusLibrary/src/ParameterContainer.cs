/*
 * Carries settings passed to another process as one argument string and converts them in both
 * directions by reflection over its public properties. ToArgumentString writes each property as
 * Name:'value' joined by semicolons, and FromArgumentString splits that text, matches each name to
 * a property and converts the value with StringToType.
 */
using ASSIST_Plus.Library.Enums;
using ASSIST_Plus.Logging;
using ASSIST_Plus.Utility;
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace ASSIST_Plus.Library
{
	public class ParameterContainer
	{
		public ReportDebugMode DebugMode { get; set; }

		[XmlIgnore]
		public string R_ServerHandleOut { get; set; }
		[XmlIgnore]
		public string R_ServerHandleIn { get; set; }
		[XmlIgnore]
		public string R_ProcessName { get; set; }
		[XmlIgnore]
		public int? R_ProcessID { get; set; }

		/// <summary>
		/// Computed from DebugMode: Advanced, Full and Advanced_Set give Trace, and any other mode
		/// gives Info.
		/// </summary>
		[XmlIgnore]
		public LogLevel C_DebugLogLevel
		{
			get
			{
				if (this.DebugMode == ReportDebugMode.Advanced ||
					this.DebugMode == ReportDebugMode.Full ||
					this.DebugMode == ReportDebugMode.Advanced_Set)
				{
					return LogLevel.Trace;
				}
				else
				{
					return LogLevel.Info;
				}
			}
		}

		public static ParameterContainer FromArgumentString(string args)
		{
			ParameterContainer result = new ParameterContainer();

			PropertyInfo[] propInfos = typeof(ParameterContainer).GetProperties();

			// Values must not contain ';', because the text is split on it before quotes are
			// looked at.
			string[] paramStrs = args.Split(';');
			foreach (string ps in paramStrs)
			{
				int index = ps.IndexOf(':');

				string pName = ps.Substring(0, index);
				// Skips ":'" and drops the closing quote; for "DebugMode:'Full'" the colon is at
				// 9, giving Substring(11, 4) = "Full". An entry without ':' makes Substring throw
				// ArgumentOutOfRangeException.
				string pValue = ps.Substring(index + 2, ps.Length - index - 3);

				// Names that match no property are skipped without error.
				PropertyInfo p = propInfos.FirstOrDefault(pi => pi.Name == pName);
				if (p != null)
				{
					object value = StringToType(p.PropertyType, pValue);
					p.SetValue(result, value);
					Console.WriteLine(string.Format("\t\t\t{0}:'{1}'", pName, value ?? "[NULL]"));
				}
			}

			return result;
		}

		public static string ToArgumentString(ParameterContainer settings)
		{
			string result = "";

			PropertyInfo[] propInfos = typeof(ParameterContainer).GetProperties();
			foreach (PropertyInfo pi in propInfos)
			{
				//Ignore Calculated Properties.
				if (pi.Name.StartsWith("C_"))
					continue;

				// A null value is written as '', which reads back as an empty string or a null
				// int?.
				result += string.Format("{0}:'{1}';", pi.Name, pi.GetValue(settings));
			}

			return result.Trim(';');
		}

		private static object StringToType(Type targetType, string value)
		{
			if (targetType == typeof(bool))
			{
				// Text that does not parse as a bool becomes false.
				bool.TryParse(value, out bool bResult);
				return bResult;
			}
			else if (targetType == typeof(int?))
			{
				if (int.TryParse(value, out int iResult))
					return iResult;
				else
					return null;
			}
			else if (targetType == typeof(double))
			{
				if (double.TryParse(value, out double dResult))
					return dResult;
				else
					return null;
			}
			else if (targetType == typeof(string))
			{
				return value;
			}
			else if (targetType.IsEnum)
			{
				// Matching ignores case, and an unknown name makes Enum.Parse throw.
				return Enum.Parse(targetType, value, true);
			}

			// Any property type not handled above is set to null.
			return null;
		}
	}
}
