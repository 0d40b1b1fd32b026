<%@ Page Language="C#" AutoEventWireup="true" CodeFile="DpChargeHeads.aspx.cs" Inherits="management_DpChargeHeads" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxGridView" TagPrefix="dxwgv" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxGridView.Export" TagPrefix="dxwgv" %>
<html>
<head>
    <title>DP Charge Heads</title>
    <script type="text/javascript" src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>DP Charge Heads</h3>
        <a href="javascript:DpChargeHeadsGrid.PerformCallback('s')">Filter</a> |
        <a href="javascript:DpChargeHeadsGrid.PerformCallback('All')">All Records</a> |
        <asp:DropDownList ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
            <asp:ListItem Value="0" Text="Export to" />
            <asp:ListItem Value="1" Text="PDF" />
            <asp:ListItem Value="2" Text="XLS" />
            <asp:ListItem Value="3" Text="RTF" />
            <asp:ListItem Value="4" Text="CSV" />
        </asp:DropDownList>
        <dxwgv:ASPxGridView ID="DpChargeHeadsGrid" runat="server" ClientInstanceName="DpChargeHeadsGrid" DataSourceID="DpChargeHeadsGridDataSource"
            AutoGenerateColumns="False" OnCustomCallback="DpChargeHeadsGrid_CustomCallback">
            <Columns>
                <asp:BoundField DataField="DPCharge_Code" HeaderText="Code" />
                <asp:BoundField DataField="DPCharge_Name" HeaderText="Name" />
                <asp:BoundField DataField="DPCharge_StaxApplicable" HeaderText="Service Tax" />
            </Columns>
        </dxwgv:ASPxGridView>
        <asp:SqlDataSource ID="DpChargeHeadsGridDataSource" runat="server" ConnectionString="<%$ ConnectionStrings:crmConnectionString %>" />
        <dxwgv:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="DpChargeHeadsGrid" />
    </form>
</body>
</html>
