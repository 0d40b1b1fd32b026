/*
 * Lets a user review and change per-unit brokerage on a client's trades for one date and
 * settlement. On first load date() fixes the trade date from the current settlement or the
 * database date. btn_show_Click gathers instrument ids into the session-backed Instruments list,
 * either from the client's trades when "All" is chosen or from ids the client script sends through
 * the CallServer callback, then bindgrid fills the grid from SP_BrokerageChangeDisplayNSECM.
 * Editing a brokerage box recomputes that row's net rate and marks it "M"; btnupdate_Click sends
 * every row as XML to SP_BrokerageChangeNSECM when at least one row is marked.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.OleDb;

public partial class management_brkgchangeCM : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Field initialisers run on every request, callbacks included, each on a new page instance;
    /// only Instruments outlives the request because it is kept in session.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Filled by bindgrid; Reset there drops tables from any earlier fill on the same instance.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Holds the callback reply: RaiseCallbackEvent sets it and ASP.NET then reads it through
    /// GetCallbackResult on the same page instance.
    /// </summary>
    string data;
    /// <summary>
    /// Comma-separated instrument ids kept in session under BrkgChangeInstruments, null until set;
    /// first load clears it, and the callback or fn_instrument fills it.
    /// </summary>
    private string Instruments { get { return (string)Session["BrkgChangeInstruments"]; } set { Session["BrkgChangeInstruments"] = value; } }
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string URL = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(URL);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "pageload", "<script>Page_Load();</script>");

        // Client handlers for the radio buttons and the type-ahead search boxes are attached once;
        // control attributes persist in view state across postbacks.
        if (!IsPostBack)
        {
            date();
            Instruments = null;
            rdInstrumentAll.Attributes.Add("OnClick", "rdbtnAll('Instruments')");
            rdInstrumentSelected.Attributes.Add("OnClick", "rdbtnSelected('Instruments')");
            txtClient.Attributes.Add("onkeyup", "showOptions(this,'SearchClinetFORBRKGCHANGE',event)");
            txtSelectionID.Attributes.Add("onkeyup", "ajaxshowOption(this,'SearchClinetFORBRKGCHANGE',event)");
        }
        // The CallServer script is registered on every request so the client can always reach
        // RaiseCallbackEvent; replies go to the client ReceiveServerData function.
        string callbackReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        string callbackScript = "function CallServer(arg, context){ " + callbackReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
    }
    private void date()
    {
        // For exchange segment "1" the date comes from the settlement in LastSettNo: characters 0
        // to 6 give the settlement number and character 7 the type suffix.
        if (System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1")
        {
            dtFor.EditFormatString = oconverter.GetDateFormat("Date");
            string[,] settlementDates = oDBEngine.GetFieldValue("Master_Settlements", "(cast(Settlements_StartDateTime as varchar)+','+cast(Settlements_FundsPayin as varchar)+','+cast(Settlements_EndDateTime as varchar))", "settlements_Number='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and settlements_TypeSuffix='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and Settlements_ExchangeSegmentID='" + System.Web.HttpContext.Current.Session["ExchangeSegmentID"] + "'", 1);
            // Unless the lookup yields the marker "n", the start date (first of the three
            // comma-joined values) becomes the value, minimum and maximum, so the picker allows
            // only that date.
            if (settlementDates[0, 0] != "n")
            {
                string[] split = settlementDates[0, 0].ToString().Split(',');
                dtFor.Value = Convert.ToDateTime(split[0]);
                dtFor.MaxDate = Convert.ToDateTime(split[0]);
                dtFor.MinDate = Convert.ToDateTime(split[0]);
            }

        }
        else
        {
            dtFor.EditFormatString = oconverter.GetDateFormat("Date");
            String[] DateValues;
            // Other segments take the third string from the database date's standard formats and
            // parse it back, with no range limits set here.
            DateValues = oDBEngine.GetDate().GetDateTimeFormats();

            dtFor.Value = Convert.ToDateTime(DateValues[2]);
        }

    }
    protected void btn_show_Click(object sender, EventArgs e)
    {
        // The client id comes from txtClient_hidden; an empty value stops the request with an
        // alert.
        if (txtClient_hidden.Text.ToString() == "")
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "JJ", "alert('Please Select Client!');", true);
            return;
        }
      
        fn_instrument();
        // Instruments is still null when "All" found no trades and no selection came through the
        // callback.
        if (Instruments == null)
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "JJ", "alert('Instrument not Found!');", true);
            return;
        }
       
            bindgrid();

    }
 
    private void bindgrid()
    {

        using (SqlConnection cont = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = cont;
            cmd.CommandText = "[SP_BrokerageChangeDisplayNSECM]";
            cmd.CommandType = CommandType.StoredProcedure;          
            // All filters come from session state and the page controls; LastSettNo is split into
            // number and type the same way as in date().
            cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
            cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
            cmd.Parameters.AddWithValue("@MasterSegment", System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());
            cmd.Parameters.AddWithValue("@Client", txtClient_hidden.Text.ToString());
            cmd.Parameters.AddWithValue("@date", dtFor.Value);
            cmd.Parameters.AddWithValue("@SettNo", Session["LastSettNo"].ToString().Substring(0, 7));
            cmd.Parameters.AddWithValue("@SettType", Session["LastSettNo"].ToString().Substring(7, 1));
            cmd.Parameters.AddWithValue("@Instrument", Instruments);
            
                    SqlDataAdapter sda = new SqlDataAdapter();
                    sda.SelectCommand = cmd;
                    // A timeout of 0 lets the procedure run without a time limit.
                    cmd.CommandTimeout = 0;
                    ds.Reset();
                    sda.Fill(ds);
                    sda.Dispose();
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            // Quantity and price are replaced by formatted strings for display;
                            // DBNull values are left as they are.
                            if (ds.Tables[0].Rows[i]["CustomerTrades_UnitPriceQuantity"] != System.DBNull.Value)
                            {
                               ds.Tables[0].Rows[i]["CustomerTrades_UnitPriceQuantity"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal(Convert.ToString(ds.Tables[0].Rows[i]["CustomerTrades_UnitPriceQuantity"])));
                               
                            }
                            if (ds.Tables[0].Rows[i]["UnitPrice"] != System.DBNull.Value)
                            {
                                ds.Tables[0].Rows[i]["UnitPrice"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(Convert.ToString(ds.Tables[0].Rows[i]["UnitPrice"])));
                            }
                        }
                        grdbrkgchange.DataSource = ds;
                        grdbrkgchange.DataBind();



                        // Client id of the first data row's brokerage box, handed to tabindexset
                        // so entry starts there; the code treats ctl02 as the first data row, as
                        // txtUnitBrokerage_TextChanged also does.
                        String ID = "grdbrkgchange_ctl02_txtUnitBrokerage";
                        string heading = txtClient.Text.ToString() + ' ' + ' ' + " For : " + ' ' + ' ' +
                                     oconverter.ArrangeDate2(dtFor.Value.ToString());
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "JSct", "displaydate('" + HttpUtility.JavaScriptStringEncode(heading) + "');", true);



                        ScriptManager.RegisterStartupScript(this, this.GetType(), "DISPLAY", "DISPLAY();", true);
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "tabindexset1", "tabindexset('" + ID + "');", true);
                    }
                    else
                    {
                        // When the procedure returns no rows the client NORECORD(1) script runs
                        // and the grid is not rebound.
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "NORECORD1", "NORECORD(1);", true);
                    }
          
        }
    }
    public void RaiseCallbackEvent(string eventArgument)
    {
        // The argument has the form kind~id;name,id;name,... For any kind other than OrderNo the
        // ids are collected, e.g. "Instruments~12;ABC,15;XYZ" gives ids "12,15" and keeps the
        // pairs "12;ABC,15;XYZ".
        string[] parts = eventArgument.Split('~');
        string ids = "";
        string idsAndNames = "";

        string[] values = parts[1].Split(',');// ids
        for (int a = 0; a < values.Length; a++)
        {

            if (parts[0] != "OrderNo")
            {

                string[] idAndName = values[a].Split(';');//grid1row1
                if (ids == "")
                {

                    ids = idAndName[0];
                    idsAndNames = idAndName[0] + ";" + idAndName[1];
                }
                else
                {
                    ids = ids + "," + idAndName[0];
                    idsAndNames = idsAndNames + "," + idAndName[0] + ";" + idAndName[1];
                }
            }
        }

        // Only the Instruments kind is stored; for other kinds data stays null and the callback
        // returns no value.
        if (parts[0] == "Instruments")
        {

            Instruments = ids;
            data = "Instruments~" + idsAndNames;
        }
    }

    string ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }
    private void fn_instrument()
    {
        // Runs only when "All" is checked; with "Selected" the list left by the callback is used
        // unchanged.
        if (rdInstrumentAll.Checked)
        {

            DataTable symbol = new DataTable();
            // Segments 1, 2, 15 and 4 read equity trades; all others read commodity trades, with
            // the same filters on client, date, settlement, branch hierarchy, segment and company.
            if (System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1" || System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "2" || System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "15" || System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4")
            {
                symbol = oDBEngine.GetDataTable("Master_Equity,Trans_CustomerTrades", "distinct Equity_SeriesID", "CustomerTrades_ProductSeriesID=Equity_SeriesID and Equity_ExchSegmentID='" + System.Web.HttpContext.Current.Session["ExchangeSegmentID"] + "' and CustomerTrades_CustomerID='" + txtClient_hidden.Text.ToString().Replace("'", "''") + "'  and CustomerTrades_TradeDate='" + dtFor.Value + "' and CustomerTrades_SettlementNumber='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and CustomerTrades_SettlementType='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and CustomerTrades_BranchID in(" + Session["userbranchHierarchy"] + ") and CustomerTrades_ExchangeSegment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  CustomerTrades_CompanyID='" + Session["LastCompany"].ToString() + "'");
            }
            else
            {
                symbol = oDBEngine.GetDataTable("Master_Commodity,Trans_ComCustomerTrades", "distinct Commodity_ProductSeriesID", "ComCustomerTrades_ProductSeriesID=Commodity_ProductSeriesID and commodity_ExchangeSegmentID='" + System.Web.HttpContext.Current.Session["ExchangeSegmentID"] + "' and ComCustomerTrades_CustomerID='" + txtClient_hidden.Text.ToString().Replace("'", "''") + "'  and ComCustomerTrades_TradeDate='" + dtFor.Value + "' and ComCustomerTrades_SettlementNumber='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and ComCustomerTrades_SettlementType='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and ComCustomerTrades_BranchID in(" + Session["userbranchHierarchy"] + ") and ComCustomerTrades_ExchangeSegment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  ComCustomerTrades_CompanyID='" + Session["LastCompany"].ToString() + "'");
            }
            if (symbol.Rows.Count > 0)
            {
                for (int i = 0; i < symbol.Rows.Count; i++)
                {
                    // Each distinct series id is appended to what Instruments already holds,
                    // separated by commas; a null list starts with the first id.
                    if (Instruments == null)
                    {
                        Instruments = symbol.Rows[i][0].ToString();
                    }
                    else
                    {
                        Instruments = Instruments + "," + symbol.Rows[i][0].ToString();
                    }
                }
            }
        }
    }
    protected void txtUnitBrokerage_TextChanged(object sender, EventArgs e)
    {
        // Invalid input alerts the user and returns focus to the same box without touching the
        // row.
        string brokerageText = ((TextBox)sender).Text.ToString();
        string rowB = ((TextBox)sender).ClientID;
        decimal brokerage;
        if (!decimal.TryParse(brokerageText, out brokerage))
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "JJ", "alert('Please Enter Valid Brokerage!');tabindexset('" + rowB + "');", true);
            return;
        }
        // The row comes from the box's client id: in grdbrkgchange_ctl05_txtUnitBrokerage, ctl05
        // gives 5, and Rows[5 - 2] is the fourth data row, since ctl02 is taken as the first.
        string[] id1 = rowB.Split('_');
        string nameB = id1[1].ToString();
        int row = Convert.ToInt32(nameB.Substring(3));

        TextBox netamt = (TextBox)grdbrkgchange.Rows[row - 2].FindControl("txtNetRatePerUnit");
        Label lblqty = (Label)grdbrkgchange.Rows[row - 2].FindControl("lblQty");
        Label lblunitprice = (Label)grdbrkgchange.Rows[row - 2].FindControl("lblUnitPrice");
        Label lblcaltype = (Label)grdbrkgchange.Rows[row - 2].FindControl("lblcaltype");
        string strtext = null;
        // A negative quantity adds the brokerage to the unit price; otherwise it is subtracted,
        // e.g. price 100 and brokerage 0.5 give 100.5 or 99.5. Either way the row is marked "M" as
        // changed.
        if (Convert.ToDecimal(lblqty.Text) < 0)
        {
            netamt.Text = Convert.ToString(brokerage + Convert.ToDecimal(lblunitprice.Text));
            lblcaltype.Text = "M";
            // The next box's id is built to move focus down a row: when the digit after "ctl" is
            // 0, "ctl0" plus row+1 is used (ctl05 becomes ctl06), otherwise "ctl" plus row+1
            // (ctl12 becomes ctl13).
            if (Convert.ToInt32(nameB.Substring(3, 1)) == 0)
            {

                strtext = id1[0].ToString() + '_' + nameB.Substring(0, 4) + (row + 1) + '_' + id1[2].ToString();
            }
            else
            {
                strtext = id1[0].ToString() + '_' + nameB.Substring(0, 3) + (row + 1) + '_' + id1[2].ToString();
            }
        }
        else if (brokerage > Convert.ToDecimal(lblunitprice.Text))
        {
            // Reached for a non-negative quantity when the brokerage exceeds the unit price: the
            // row is left unchanged, NORECORD(2) runs and focus stays on this box.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "NORECORD2", "NORECORD(2);", true);
            strtext = rowB;
        }
        else
        {
            netamt.Text = Convert.ToString(-brokerage + Convert.ToDecimal(lblunitprice.Text));
            lblcaltype.Text = "M";
            if (Convert.ToInt32(nameB.Substring(3, 1)) == 0)
            {

                strtext = id1[0].ToString() + '_' + nameB.Substring(0, 4) + (row + 1) + '_' + id1[2].ToString();
            }
            else
            {
                strtext = id1[0].ToString() + '_' + nameB.Substring(0, 3) + (row + 1) + '_' + id1[2].ToString();
            }
        }
        ScriptManager.RegisterStartupScript(this, this.GetType(), "tabindexset", "tabindexset('" + strtext + "');", true);

    }
    protected void btnupdate_Click(object sender, EventArgs e)
    {
        // ss becomes "check" once any row carries the "M" mark, which decides whether anything is
        // sent.
        string ss = null;
        DataTable FinalTable = new DataTable();
        FinalTable.Columns.Add(new DataColumn("CustomertradesId", typeof(string)));
        FinalTable.Columns.Add(new DataColumn("UNITBRKG", typeof(decimal)));
        FinalTable.Columns.Add(new DataColumn("NETRATEPERUNIT", typeof(decimal)));
        FinalTable.Columns.Add(new DataColumn("QTY", typeof(decimal)));
        FinalTable.Columns.Add(new DataColumn("CALTYPE", typeof(string)));
        // Every grid row goes into the table, changed or not, so the procedure receives the full
        // set; the decimal columns take the text of the boxes and labels and convert it.
        foreach (GridViewRow row in grdbrkgchange.Rows)
        {
            Label customertradeid = (Label)(row.FindControl("lblcustomertradeid"));
            TextBox txtUnitBrokerage = (TextBox)(row.FindControl("txtUnitBrokerage"));
            TextBox txtNetRatePerUnit = (TextBox)(row.FindControl("txtNetRatePerUnit"));
            Label lblqty = (Label)(row.FindControl("lblQty"));
            Label lblcaltype = (Label)(row.FindControl("lblcaltype"));
            decimal brokerage;
            // One unparsable brokerage stops the whole update with an alert; nothing is sent.
            if (!decimal.TryParse(txtUnitBrokerage.Text, out brokerage))
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "JJ", "alert('Please Enter Valid Brokerage!');", true);
                return;
            }
            if (lblcaltype.Text == "M")
            {
                ss = "check";
            }
            DataRow datarow = FinalTable.NewRow();
            datarow[0] = customertradeid.Text;
            datarow[1] = txtUnitBrokerage.Text;
            datarow[2] = txtNetRatePerUnit.Text;
            datarow[3] = lblqty.Text;
            datarow[4] = lblcaltype.Text;
            FinalTable.Rows.Add(datarow);
        }

       
        {

            if (ss == "check")
            {
                int result = 0;
                // The table is serialised to XML and passed as a single parameter together with
                // session, client and date values.
                string ALLBRKGDATA = oconverter.ConvertDataTableToXML(FinalTable);
                string constr = System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"];
                SqlConnection con = new SqlConnection(constr);
                con.Open();
                SqlCommand cmd = new SqlCommand("[SP_BrokerageChangeNSECM]", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ALLBRKGDATA", ALLBRKGDATA);
                cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
                cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
                cmd.Parameters.AddWithValue("@Client", txtClient_hidden.Text.ToString());
                cmd.Parameters.AddWithValue("@date", dtFor.Value);
                cmd.Parameters.AddWithValue("@MasterSegment", System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());
                cmd.Parameters.AddWithValue("@CreateUser", System.Web.HttpContext.Current.Session["userid"]);
                result = cmd.ExecuteNonQuery();
                con.Close();
                // The success alert appears only when the procedure reports affected rows; a zero
                // count ends silently.
                if (result > 0)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "JJ", "alert('Update Successfully !!');", true);

                    return;
                }
            }
            else
            {
                // With no row marked "M", the client filter() script runs instead of any database
                // call.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "NOCHANGE", "filter();", true);                
            }
        }
    }
}
