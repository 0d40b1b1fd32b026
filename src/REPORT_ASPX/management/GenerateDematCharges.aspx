<%@ Page Language="C#" AutoEventWireup="true" CodeFile="GenerateDematCharges.aspx.cs" Inherits="management_GenerateDematCharges" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<html>
<head>
    <title>Generate Demat Charges</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        function Page_Load() {
            var generate = document.getElementById('ddlaction').value == '0';
            document.getElementById('btnshow').style.display = generate ? '' : 'none';
            document.getElementById('btndel').style.display = generate ? 'none' : '';
            height();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Generate / Delete Demat Charges</h3>
        <table>
            <tr><td>From:</td><td><dxe:ASPxDateEdit ID="DTFROM" runat="server" EditFormatString="dd-MM-yyyy" /></td>
                <td>To:</td><td><dxe:ASPxDateEdit ID="DTTO" runat="server" EditFormatString="dd-MM-yyyy" /></td></tr>
            <tr><td>Bill date:</td><td><dxe:ASPxDateEdit ID="DTBill" runat="server" EditFormatString="dd-MM-yyyy" /></td>
                <td>Action:</td><td><asp:DropDownList ID="ddlaction" runat="server" onchange="Page_Load()">
                        <asp:ListItem Value="0" Text="Generate" />
                        <asp:ListItem Value="1" Text="Delete" />
                    </asp:DropDownList></td></tr>
            <tr><td></td><td colspan="3">
                <asp:Button ID="btnshow" runat="server" Text="Generate" OnClick="btnshow_Click" />
                <asp:Button ID="btndel" runat="server" Text="Delete" OnClick="btndel_Click" /></td></tr>
        </table>
        <div id="lblmsg" runat="server"></div>
    </form>
</body>
</html>
