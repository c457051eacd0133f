using System;
using System.IO;

namespace CTWeb {
	/// <summary>
	/// Reads values from an ini file.
	/// </summary>
	public class IniFile {

		private string path;

		/// <summary>Opens the ini file at the given path.</summary>
		public IniFile(string INIPath) {
			path = INIPath;
		}

		/// <summary>Returns the value of Key in [Section], or "" when there is none.</summary>
		public string IniReadValue(string Section, string Key) {

			bool bInSection = false;
			foreach(string strLine in File.ReadAllLines(path)) {
				string strTrim = strLine.Trim();
				if(strTrim.StartsWith("[") && strTrim.EndsWith("]"))
					bInSection = string.Equals(strTrim.Substring(1, strTrim.Length - 2).Trim(), Section, StringComparison.OrdinalIgnoreCase);
				else if(bInSection) {
					int nEq = strTrim.IndexOf('=');
					if(nEq > 0 && string.Equals(strTrim.Substring(0, nEq).Trim(), Key, StringComparison.OrdinalIgnoreCase))
						return strTrim.Substring(nEq + 1).Trim();
				}
			}
			return "";
		}
	}
}
