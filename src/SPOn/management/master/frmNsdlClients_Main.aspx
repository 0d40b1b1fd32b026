<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmNsdlClients_Main.aspx.cs" Inherits="management_frmNsdlClients_Main" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxGridView" TagPrefix="dxwgv" %>
<html>
<head>
    <title>NSDL Clients</title>
    <script type="text/javascript" src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>NSDL Clients</h3>
        <a href="javascript:ClientGrid.PerformCallback('s')">Filter</a> |
        <a href="javascript:ClientGrid.PerformCallback('All')">All Records</a>
        <dxwgv:ASPxGridView ID="ClientGrid" runat="server" ClientInstanceName="ClientGrid" DataSourceID="ClientGridDataSource"
            AutoGenerateColumns="False" OnCustomCallback="ClientGrid_CustomCallback">
            <Columns>
                <asp:BoundField DataField="NsdlClients_BenAccountID" HeaderText="Client ID" />
                <asp:BoundField DataField="NsdlClients_Name" HeaderText="Name" />
                <asp:BoundField DataField="NsdlClients_PAN" HeaderText="PAN" />
                <asp:BoundField DataField="NsdlClients_City" HeaderText="City" />
            </Columns>
        </dxwgv:ASPxGridView>
        <asp:SqlDataSource ID="ClientGridDataSource" runat="server" ConnectionString="<%$ ConnectionStrings:crmConnectionString %>"
            SelectCommand="select NsdlClients_BenAccountID, NsdlClients_Name, NsdlClients_PAN, NsdlClients_City from Master_NsdlClients order by NsdlClients_Name" />
    </form>
</body>
</html>
