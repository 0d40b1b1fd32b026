<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmFundFilesIINX.aspx.cs" Inherits="management_frmFundFilesIINX" %>
<html>
<head>
    <title>Import IINX Funds Obligation</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        function BankChanged() { document.getElementById('txtBank_hidden').value = document.getElementById('ddlBank').value; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Import IINX Funds Obligation</h3>
        <table>
            <tr><td>Bank:</td><td><asp:DropDownList ID="ddlBank" runat="server" onchange="BankChanged()" />
                <asp:TextBox ID="txtBank_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Obligation file:</td><td><asp:FileUpload ID="ObligationFile" runat="server" /></td></tr>
            <tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
        </table>
        <asp:HiddenField ID="hdnfile" runat="server" />
        <script type="text/javascript">BankChanged();</script>
    </form>
</body>
</html>
