<%@ WebHandler Language="C#" Class="Lookup" %>
// The site's lookup handler for the search boxes: key and the typed text q give lines "id|text" of the matches.
using System.Data;
using System.Web;
using System.Web.SessionState;

public class Lookup : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        if (context.Session["userid"] == null) return;
        string q = (context.Request.QueryString["q"] ?? "").Replace("'", "''").ToUpperInvariant();
        string client = (context.Request.QueryString["client"] ?? "").Replace("'", "''");
        DBEngine oDBEngine = new DBEngine(string.Empty);
        DataTable dt;
        switch (context.Request.QueryString["key"])
        {
            case "SearchSegName":
                dt = oDBEngine.GetDataTable("Master_ExchangeSegments", "ExchangeSegment_ID, ExchangeSegment_Name", "upper(ExchangeSegment_Name) like '%" + q + "%'", "ExchangeSegment_Name");
                break;
            case "DPSearch":
                dt = oDBEngine.GetDataTable("Master_DP", "DP_ID, DP_Name+' ['+DP_ID+']'", "upper(DP_Name) like '%" + q + "%' or DP_ID like '" + q + "%'", "DP_Name");
                break;
            case "SearchClinetFORBRKGCHANGE":
                dt = oDBEngine.GetDataTable("Master_Clients", "Clients_ID, Clients_Name+' ['+Clients_UCC+']'", "upper(Clients_Name) like '%" + q + "%' or upper(Clients_UCC) like '" + q + "%'", "Clients_Name");
                break;
            case "ClientInstruments":
                dt = oDBEngine.GetDataTable("Master_Equity, Trans_CustomerTrades", "distinct Equity_SeriesID, Equity_TickerSymbol+' '+Equity_Series",
                    "CustomerTrades_ProductSeriesID=Equity_SeriesID and CustomerTrades_CustomerID='" + client + "' and Equity_TickerSymbol like '" + q + "%'", "2");
                break;
            default:
                return;
        }
        foreach (DataRow row in dt.Rows) context.Response.Write(row[0] + "|" + row[1] + "\n");
    }
}
