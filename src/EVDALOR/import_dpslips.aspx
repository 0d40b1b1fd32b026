<%@ Page Language="C#" AutoEventWireup="true" CodeFile="import_dpslips.aspx.cs" Inherits="importdpslips" %>
<html>
<head>
    <title>Import DP Slips</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Import DP Slip Reports</h3>
        <table>
            <tr><td>DM report:</td><td><asp:FileUpload ID="DMFile" runat="server" /></td></tr>
            <tr><td>VERPT report:</td><td><asp:FileUpload ID="VERPTFile" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="BtnImport" runat="server" Text="Import" OnClick="BtnImport_Click" /></td></tr>
        </table>
        <asp:Label ID="lblImportStatus" runat="server" />
    </form>
</body>
</html>
