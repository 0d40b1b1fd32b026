<%@ Page Language="C#" AutoEventWireup="true" CodeFile="general.aspx.cs" Inherits="management_DPAccount_general" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<html>
<head>
    <title>DP Account</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript" src="/js/lookup.js"></script>
    <script type="text/javascript">
        function PageLoad() {
            if (document.getElementById('rbsegment_0').checked) displaynotseg(); else displayseg();
        }
        function displayseg() { document.getElementById('trSegment').style.display = ''; }
        function displaynotseg() { document.getElementById('trSegment').style.display = 'none'; }
        function CloseWindow1() { if (window.opener) window.close(); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>DP Account</h3>
        <table>
            <tr><td>Company:</td><td><asp:DropDownList ID="cmbCompany" runat="server" /></td></tr>
            <tr><td>Account type:</td>
                <td><asp:DropDownList ID="cmbAcType" runat="server">
                        <asp:ListItem Value="[CLIBEN]" Text="Client Beneficiary" />
                        <asp:ListItem Value="[POOL]" Text="Pool" />
                        <asp:ListItem Value="[MRGINP]" Text="Margin Pledgor" />
                        <asp:ListItem Value="[MRGINR]" Text="Margin Pledgee" />
                    </asp:DropDownList></td></tr>
            <tr><td>Segment:</td>
                <td><asp:RadioButtonList ID="rbsegment" runat="server" RepeatDirection="Horizontal" onclick="PageLoad()">
                        <asp:ListItem Value="A" Text="All" Selected="True" />
                        <asp:ListItem Value="S" Text="Segment" />
                    </asp:RadioButtonList></td></tr>
            <tr id="trSegment"><td>Exchange segment:</td>
                <td><asp:TextBox ID="txtName" runat="server" autocomplete="off" /><asp:TextBox ID="txtName_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Account name:</td><td><asp:TextBox ID="txtAccountName" runat="server" /></td></tr>
            <tr><td>Short name:</td><td><asp:TextBox ID="txtACShortName" runat="server" /></td></tr>
            <tr><td>DP:</td>
                <td><asp:TextBox ID="txtDPName" runat="server" autocomplete="off" /><asp:TextBox ID="txtDPName_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Client ID:</td><td><asp:TextBox ID="txtCLIENTID" runat="server" /></td></tr>
            <tr><td>CM BP ID:</td><td><asp:TextBox ID="txtCMBPID" runat="server" /></td></tr>
            <tr><td>Pledge account:</td><td><asp:CheckBox ID="chkpledge" runat="server" /></td></tr>
            <tr><td>Basis:</td>
                <td><asp:DropDownList ID="ddlbasis" runat="server">
                        <asp:ListItem Value="A" Text="Active" />
                        <asp:ListItem Value="C" Text="Closed" />
                    </asp:DropDownList></td></tr>
            <tr><td>ILFS code:</td><td><asp:TextBox ID="txtifslcode" runat="server" /></td></tr>
            <tr><td>POA ID:</td><td><asp:TextBox ID="txtPOAID" runat="server" /></td></tr>
            <tr><td>Pledge type:</td>
                <td><dxe:ASPxComboBox ID="cmbPRAcType" runat="server">
                        <asp:ListItem Value="" Text="" />
                        <asp:ListItem Value="Margin Pledge" Text="Margin Pledge" />
                        <asp:ListItem Value="Margin Re-Pledge" Text="Margin Re-Pledge" />
                    </dxe:ASPxComboBox></td></tr>
            <tr><td></td><td><asp:Button ID="btnupdate" runat="server" Text="Save" OnClick="btnupdate_Click" /></td></tr>
        </table>
        <asp:Label ID="lblMessage" runat="server" />
    </form>
</body>
</html>
