using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CTWeb {
	/// <summary>
	/// Base class of the web pages.
	/// </summary>
	public class CTMSBaseWebPage : System.Web.UI.Page {

		/// <summary>Error label declared in the page markup.</summary>
		protected System.Web.UI.WebControls.Label ErrorLbl;

		/// <summary>Caption of the page.</summary>
		public string PageCaption = "";

		/// <summary>Help file of the page.</summary>
		public string PageHelpPath = "";

		/// <summary>Link of the log action.</summary>
		public string CTLogActionHref = "";

		/// <summary>Sets the text and visibility of the error label.</summary>
		public void SetErrorLabel(string text, bool visible) {
			ErrorLbl.Text = text;
			ErrorLbl.Visible = visible;
		}
	}
}
