using System;

namespace CTWeb {
	/// <summary>
	/// String constants shared by the web pages.
	/// </summary>
	public class CTConst {

		/// <summary>File filter of the import service files.</summary>
		public const string cIdiFilesFilter = "*.idi";

		/// <summary>Folder of the web scripts under the installation folder.</summary>
		public const string CTWebScriptsFName = "CTWebScripts";

		/// <summary>Folder of the import services under the web scripts folder.</summary>
		public const string CTScriptsFName = "Scripts";

		/// <summary>Default upload folder under the web scripts folder.</summary>
		public const string CTUploadFName = "Upload";

		/// <summary>A QueryString key for the user name.</summary>
		public const string cUID = "UID";

		/// <summary>A QueryString key for the destination folder under the web scripts folder.</summary>
		public const string cFileDest = "FileDest";
	}
}
