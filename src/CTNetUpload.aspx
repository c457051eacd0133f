<%@ Page language="c#" Codebehind="CTNetUpload.cs" AutoEventWireup="false" Inherits="CTNetUpload.CTNetUpload" %>
<html>
<head>
<title><%= PageCaption %></title>
<script>if(<%= CloseWindowVal %>) window.close();</script>
</head>
<body>
<form runat="server" method="post" enctype="multipart/form-data">
<asp:Label id="ErrorLbl" runat="server" /><br>
<asp:Label id="SelIntfLbl" runat="server" Text="Import service:" />
<select id="ImportSvcList" runat="server"></select><br>
<asp:CheckBox id="PrivateDownLoad" runat="server" Text="Private" /><br>
<asp:Label id="Label1" runat="server" Text="File 1:" /><input type="file" id="filMyFile1" runat="server"><br>
<asp:Label id="Label2" runat="server" Text="File 2:" /><input type="file" id="filMyFile2" runat="server"><br>
<asp:Label id="Label3" runat="server" Text="File 3:" /><input type="file" id="filMyFile3" runat="server"><br>
<asp:Label id="Label4" runat="server" Text="File 4:" /><input type="file" id="filMyFile4" runat="server"><br>
<asp:Button id="cmdSend" runat="server" Text="Send" />
</form>
</body>
</html>
