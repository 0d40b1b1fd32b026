<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frm_INEXClosingRates.aspx.cs" Inherits="management_frm_INEXClosingRates" %>
<html>
<head>
    <title>Import INEX Closing Rates</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        function PageLoad() { HideShowGrid('0'); }
        function HideShowGrid(show) { document.getElementById('divMissing').style.display = show == '1' ? '' : 'none'; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Import INEX Closing Rates</h3>
        Rates file (Date,Symbol,ExpiryDate,ClosePrice): <asp:FileUpload ID="OFDSelectFile" runat="server" />
        <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
        <div id="divMissing">
            <h4>Products not found</h4>
            <asp:GridView ID="GvMissingProducts" runat="server" />
        </div>
    </form>
</body>
</html>
