using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.IO;

using CTWeb;

namespace CTNetUpload {
	/// <summary>
	/// File upload page.
	/// </summary>
	public class CTNetUpload : CTMSBaseWebPage {

#region Constants
		
		/// <summary>A QueryString key for the index of the selected import service.</summary>
		public const string cCurrImportSvcName = "CurrImportSvcIndexStr";

		/// <summary>A QueryString key for redirecting after success</summary>
		public const string cBackPageName = "BackPageName";

		/// <summary>A QueryString key for disabling the private download box.</summary>
		public const string cDisableRepBoxName = "DisableRepBox";

		/// <summary>A QueryString key for uploading to an individual directory named by the user.</summary>
		public const string cOnlyRepDLName = "OnlyRepDownLoad";

		/// <summary>A QueryString key passed back to the calling page.</summary>
		public const string cShowImportedFilesName = "ShowImportedFiles";

		/// <summary>A QueryString key for the last service name.</summary>
		public const string cLastSvcName = "LastSvcName";

		/// <summary>A QueryString key for displaying all the available services.</summary>
		public const string cShowIntfFilesName = "ShowIntfFilesList";

		/// <summary>Key in idi file for the display name of the service.</summary>
		public const string cDOWNLOAD_SERVICE_NAME = "DOWNLOAD_SERVICE_NAME";

		/// <summary>Section name in idi file holding the service settings.</summary>
		public const string cFILE_RETRIEVAL = "##FILE_RETRIEVAL##";

#endregion //Constants

#region Window controls

		protected System.Web.UI.WebControls.Button cmdSend;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.HtmlControls.HtmlInputFile filMyFile2;
		protected System.Web.UI.HtmlControls.HtmlInputFile filMyFile3;
		protected System.Web.UI.HtmlControls.HtmlInputFile filMyFile1;
		protected System.Web.UI.HtmlControls.HtmlSelect ImportSvcList;
		protected System.Web.UI.WebControls.CheckBox PrivateDownLoad;
		private string CTUserName;		
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.HtmlControls.HtmlInputFile filMyFile4;
		protected System.Web.UI.WebControls.Label SelIntfLbl;
		private string IDISpecName;
		#endregion //Window controls

		// properties
		public string BackPageNameVal {
			get {
				string strBackPage = Request.QueryString[cBackPageName];
				Uri uriBackPage;
				// Resolves the back page against the current request URL. A missing value, an
				// unparsable one, or one on another host yields an empty string, and the send
				// handler then closes the window instead of redirecting.
				if(strBackPage == null || strBackPage.Length < 1 || !Uri.TryCreate(Request.Url, strBackPage, out uriBackPage)
					|| uriBackPage.Authority != Request.Url.Authority)
					return "";
				string strLastSvcName = "";
				if(ImportSvcList.Visible && ImportSvcList.SelectedIndex > -1 && ImportSvcList.Items.Count > 0)
					strLastSvcName = "&" + cLastSvcName + "="+ Path.GetFileNameWithoutExtension(ImportSvcList.Items[ImportSvcList.SelectedIndex].Value);
				
				// For example, "list.aspx" with ShowImportedFiles "true" and "orders.idi" selected
				// gives "list.aspx?ShowImportedFiles=true&LastSvcName=orders".
				return strBackPage + "?" + cShowImportedFilesName +"="+ ViewState[cShowImportedFilesName] + strLastSvcName;
			}
		}

		public string CloseWindowVal {
			get {
				if(this.ViewState["CloseWindowVal"] != null)
					return this.ViewState["CloseWindowVal"].ToString();
				else
					return "false";
			}
		}

		private void DirSearch(string sDir) {
			
			string strDisplayName;
			ListItem oItem;
			IniFile IDIfile;
			
			try {

				// Each idi file becomes one item whose text is, for example, "Orders --
				// (orders.idi)" and whose value is the file name. After the loop, IDISpecName
				// holds the last file's name.
				foreach(string d in Directory.GetFiles(sDir, CTConst.cIdiFilesFilter)) {
					IDIfile = new IniFile(d);
					IDISpecName = Path.GetFileNameWithoutExtension(d);
					strDisplayName = IDIfile.IniReadValue(cFILE_RETRIEVAL, cDOWNLOAD_SERVICE_NAME);
					strDisplayName =  strDisplayName + " -- (" + Path.GetFileName(d) + ")";
					oItem = new ListItem(strDisplayName, Path.GetFileName(d));
					ImportSvcList.Items.Add(oItem);
				}

            }
			
			catch (System.Exception excpt) {
                // Errors are only written to the console, so the list keeps whatever was added
                // before the failure.
                Console.WriteLine(excpt.Message);
			}

		}
		private void LoadIdiFiles() {

			string strSearchDir = CTLicense.GetInstallationDir()
				+ CTConst.CTWebScriptsFName +  "\\" + CTConst.CTScriptsFName + "\\";

			// Cleared so that reloading does not duplicate entries.
			ImportSvcList.Items.Clear();

			DirSearch(strSearchDir);
		}

		private void Page_Load(object sender, System.EventArgs e) {

			// Put user code to initialize the page here
			SetErrorLabel("", false);
			CTLogActionHref = "";


			// Everything below runs only on the first request. Values needed later by
			// cmdSend_Click are kept in ViewState.
			if(IsPostBack)
				return;

			PageHelpPath = "CTNetUploadPage.htm";
			PageCaption = "Jalnelin/net File Upload Page";
			LoadIdiFiles();
			string strUserName = Request.QueryString[CTWeb.CTConst.cUID];
			if(strUserName != null)
				CTUserName = strUserName;
			else
				CTUserName = "";

			string strCurrImportSvcName = Request.QueryString[cCurrImportSvcName];
			if(strCurrImportSvcName != null)
				ImportSvcList.SelectedIndex = Convert.ToInt32(strCurrImportSvcName);

			string strImportList = Request.QueryString[cShowIntfFilesName];
			if(strImportList != null) {
				// Only the exact, case-sensitive value "true" shows the list. Any other value
				// hides it.
				ImportSvcList.Visible = Request.QueryString[cShowIntfFilesName].Equals("true");
				SelIntfLbl.Visible = Request.QueryString[cShowIntfFilesName].Equals("true");
			}
			else {
				ImportSvcList.Visible = false;
				SelIntfLbl.Visible = false;
			}

			string strPrivateDownLoad = Request.QueryString[cOnlyRepDLName];
			if(strPrivateDownLoad != null)
				PrivateDownLoad.Checked = !Request.QueryString[cOnlyRepDLName].Equals("false");
			else
				PrivateDownLoad.Checked = true;
			
			string strDisableRepBox = Request.QueryString[cDisableRepBoxName];
			if(strDisableRepBox != null)
				PrivateDownLoad.Enabled = !Request.QueryString[cDisableRepBoxName].Equals("true");
			else
				PrivateDownLoad.Enabled = true;

			string strFileDest = Request.QueryString[CTConst.cFileDest];
			if(strFileDest != null)
				ViewState.Add(CTConst.cFileDest, strFileDest);
			ViewState.Add("CloseWindowVal", "false");
			ViewState.Add(CTConst.cUID, CTUserName);

			string strShowImportedFiles = Request.QueryString[cShowImportedFilesName];
			if(strShowImportedFiles != null)
				ViewState.Add(cShowImportedFilesName, strShowImportedFiles);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e) {
			//
			// CODEGEN : This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.cmdSend.Click += new System.EventHandler(this.cmdSend_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private static bool IsInsideFolder(string strPath, string strBaseDir) {

			string strFullBase = Path.GetFullPath(strBaseDir);
			if(!strFullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
				strFullBase += Path.DirectorySeparatorChar;
			string strFullPath = Path.GetFullPath(strPath);
			if(!strFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				strFullPath += Path.DirectorySeparatorChar;
			return strFullPath.StartsWith(strFullBase, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// FileMode.Create overwrites an existing file with the same name.
		/// </summary>
		private void WriteToFile(String strPath, ref Byte[] Buffer) {

			// Create a file
			using(FileStream newFile = new FileStream(strPath, FileMode.Create)) {
				// Write data to the file
				newFile.Write(Buffer, 0, Buffer.Length);
			}
		}

		private void SaveOneFile(HtmlInputFile filMyFile) {

			// Missing or empty inputs are skipped without error.
			if(filMyFile.PostedFile != null) {

				// Get a reference to PostedFile object
				HttpPostedFile myFile = filMyFile.PostedFile;
					
				// Get size of uploaded file
				int nFileLen = myFile.ContentLength;

				// make sure the size of uploaded file is not zero
				if (nFileLen > 0) {

					// Allocate a buffer for reading of the file
					byte[] myData = new byte[nFileLen];

					// Read uploaded file from the Stream
					myFile.InputStream.Read(myData, 0, nFileLen);

					// Create a name for the file to store

					string strDestFName = Path.GetFileName(myFile.FileName);
                            
					string strBaseDir = CTLicense.GetInstallationDir()
						+ CTConst.CTWebScriptsFName +  "\\";
					string strDestPath = (string)ViewState[CTConst.cFileDest];								
					if(strDestPath != null) {
						strDestPath = CTLicense.GetInstallationDir()
							+ CTConst.CTWebScriptsFName +  "\\" + strDestPath + "\\";
					}
					else {
						strDestPath = CTLicense.GetInstallationDir()
							+ CTConst.CTWebScriptsFName +  "\\" + CTConst.CTUploadFName + "\\";
					}
					// Checked before any directory is created, because FileDest comes from the
					// query string.
					if(!IsInsideFolder(strDestPath, strBaseDir))
						return;
					if(!(Directory.Exists(strDestPath)))
						Directory.CreateDirectory(strDestPath); 

					// make directories
					if(ImportSvcList.Visible && ImportSvcList.Items.Count > 0) {
						IDISpecName = Path.GetFileNameWithoutExtension(ImportSvcList.Items[ImportSvcList.SelectedIndex].Value);
						strDestPath = strDestPath + IDISpecName +"\\" ;
						if(!(Directory.Exists(strDestPath)))
							Directory.CreateDirectory(strDestPath); 						
					}

					// The field is reloaded from ViewState because Page_Load returns early on
					// postback and never sets it then.
					CTUserName = (string)ViewState[CTConst.cUID];
					if(PrivateDownLoad.Checked) {

						strDestPath = strDestPath + CTUserName +"\\" ;
	
					}
					// Checked again because the service name and the user name, which also come
					// from the request, were appended after the first check.
					if(!IsInsideFolder(strDestPath, strBaseDir))
						return;
					if(!(Directory.Exists(strDestPath)))
						Directory.CreateDirectory(strDestPath); 

					// Write data into a file
					strDestFName = strDestPath + strDestFName;
					// The stored file must lie directly under the final destination folder.
					if(!IsInsideFolder(strDestFName, strDestPath))
						return;
					WriteToFile(strDestFName, ref myData);
				}
			}

		}
		/// <summary>
		/// Each input is saved independently. A rejected path returns from SaveOneFile without
		/// affecting the others.
		/// </summary>
		private void cmdSend_Click(object sender, System.EventArgs e) {
		
			SaveOneFile(filMyFile1);
			SaveOneFile(filMyFile2);
			SaveOneFile(filMyFile3);
			SaveOneFile(filMyFile4);

			// Without a usable back page, CloseWindowVal becomes "true".
			if(BackPageNameVal == null || BackPageNameVal.Length < 1)
				ViewState.Add("CloseWindowVal", "true");
			else
				Response.Redirect(BackPageNameVal);

		}

	}
}
