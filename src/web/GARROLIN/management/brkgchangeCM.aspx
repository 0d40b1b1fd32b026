<%@ Page Language="C#" AutoEventWireup="true" CodeFile="brkgchangeCM.aspx.cs" Inherits="management_brkgchangeCM" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxEditors" TagPrefix="dxe" %>
<html>
<head>
    <title>Brokerage Change (Cash Market)</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript" src="/js/lookup.js"></script>
    <script type="text/javascript">
        var picked = [];
        function show(id, visible) { document.getElementById(id).style.display = visible ? '' : 'none'; }
        function Page_Load() {
            show('spanInstruments', document.getElementById('rdInstrumentSelected').checked);
            show('divGrid', document.getElementById('grdbrkgchange') != null);
        }
        function rdbtnAll(obj) { show('span' + obj, false); }
        function rdbtnSelected(obj) { show('span' + obj, true); }
        function InstrumentPicked(id, text) {
            picked.push(id + ';' + text);
            document.getElementById('txtSelectionID').value = '';
            CallServer('Instruments~' + picked.join(','), '');
        }
        function ReceiveServerData(rValue, context) {
            var items = rValue.split('~')[1].split(',');
            document.getElementById('lblPicked').textContent = items.map(function (i) { return i.split(';')[1]; }).join(', ');
        }
        function displaydate(text) { document.getElementById('lblFor').textContent = text; }
        function DISPLAY() { show('divGrid', true); }
        function NORECORD(n) { alert(n == 1 ? 'No Record Found' : 'Brokerage cannot be more than the price'); }
        function tabindexset(id) { var el = document.getElementById(id); if (el) el.focus(); }
        function filter() { show('divGrid', false); alert('No brokerage changed'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Brokerage Change (Cash Market)</h3>
        <table>
            <tr><td>Date:</td><td><dxe:ASPxDateEdit ID="dtFor" runat="server" /></td></tr>
            <tr><td>Client:</td>
                <td><asp:TextBox ID="txtClient" runat="server" autocomplete="off" /><asp:TextBox ID="txtClient_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Instruments:</td>
                <td><asp:RadioButton ID="rdInstrumentAll" runat="server" GroupName="Instrument" Text="All" Checked="true" />
                    <asp:RadioButton ID="rdInstrumentSelected" runat="server" GroupName="Instrument" Text="Selected" />
                    <span id="spanInstruments"><asp:TextBox ID="txtSelectionID" runat="server" autocomplete="off" /> <span id="lblPicked"></span></span></td></tr>
            <tr><td></td><td><asp:Button ID="btn_show" runat="server" Text="Show" OnClick="btn_show_Click" /></td></tr>
        </table>
        <div id="divGrid">
            <span id="lblFor"></span>
            <asp:GridView ID="grdbrkgchange" runat="server" ClientIDMode="AutoID" AutoGenerateColumns="False">
                <Columns>
                    <asp:TemplateField HeaderText="Trade"><ItemTemplate><asp:Label ID="lblcustomertradeid" runat="server" Text='<%# Eval("CustomerTrades_ID") %>' /></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="Symbol" HeaderText="Instrument" />
                    <asp:TemplateField HeaderText="Quantity"><ItemTemplate><asp:Label ID="lblQty" runat="server" Text='<%# Eval("CustomerTrades_UnitPriceQuantity") %>' /></ItemTemplate></asp:TemplateField>
                    <asp:TemplateField HeaderText="Price"><ItemTemplate><asp:Label ID="lblUnitPrice" runat="server" Text='<%# Eval("UnitPrice") %>' /></ItemTemplate></asp:TemplateField>
                    <asp:TemplateField HeaderText="Unit Brokerage"><ItemTemplate><asp:TextBox ID="txtUnitBrokerage" runat="server" AutoPostBack="true"
                        OnTextChanged="txtUnitBrokerage_TextChanged" Text='<%# Eval("UnitBrokerage") %>' /></ItemTemplate></asp:TemplateField>
                    <asp:TemplateField HeaderText="Net Rate"><ItemTemplate><asp:TextBox ID="txtNetRatePerUnit" runat="server" Text='<%# Eval("NetRatePerUnit") %>' /></ItemTemplate></asp:TemplateField>
                    <asp:TemplateField><ItemTemplate><asp:Label ID="lblcaltype" runat="server" /></ItemTemplate></asp:TemplateField>
                </Columns>
            </asp:GridView>
            <asp:Button ID="btnupdate" runat="server" Text="Update" OnClick="btnupdate_Click" />
        </div>
    </form>
</body>
</html>
