<%@ Page Language="C#" AutoEventWireup="true" CodeFile="import_MarexMargin.aspx.cs" Inherits="Import_MarexMargin" %>
<html>
<head>
    <title>Import / Compare Marex Margin</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        function PageLoad() { ShowType(); }
        function Page_Load() { ShowType(); }
        function ShowType() {
            document.getElementById('trType').style.display = document.getElementById('ddlImport_Compare').value == 'C' ? '' : 'none';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Import / Compare Marex Margin</h3>
        <table>
            <tr><td>Margin file:</td><td><asp:FileUpload ID="OFDSelectFile" runat="server" /></td></tr>
            <tr><td>Action:</td>
                <td><asp:DropDownList ID="ddlImport_Compare" runat="server" onchange="ShowType()">
                        <asp:ListItem Value="M" Text="Import" />
                        <asp:ListItem Value="C" Text="Compare" />
                    </asp:DropDownList></td></tr>
            <tr id="trType"><td>Show:</td>
                <td><asp:RadioButton ID="rdball" runat="server" GroupName="CompareType" Text="All" Checked="true" />
                    <asp:RadioButton ID="rdbDifference" runat="server" GroupName="CompareType" Text="Differences" /></td></tr>
            <tr><td></td><td><asp:Button ID="BtnSave" runat="server" Text="Save" OnClick="BtnSave_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
