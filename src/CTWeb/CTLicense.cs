using System;
using System.Configuration;
using System.IO;

namespace CTWeb {
	/// <summary>
	/// Installation settings.
	/// </summary>
	public class CTLicense {

		/// <summary>Returns the installation folder from the appSettings key InstallationDir, ending with a separator.</summary>
		public static string GetInstallationDir() {

			string strDir = ConfigurationManager.AppSettings["InstallationDir"];
			if(!strDir.EndsWith("\\") && !strDir.EndsWith("/"))
				strDir += Path.DirectorySeparatorChar;
			return strDir;
		}
	}
}
