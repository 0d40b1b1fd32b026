/*
 * Generates and deletes demat charges for a chosen date range, using the segment, company, user
 * and financial year held in session. Generation runs in a fixed order through GenerateCharges.
 * First Deletion calls Delete_DematCharges and sets isProceed from what it returns. Next Procedure
 * runs Sp_GenerateDematCharges and stores its result as XML in ViewState. That XML is read back
 * and its first table is posted as journal vouchers, and Updation runs last. The delete action
 * uses Deletion alone, and the shared dataset field carries results between these steps within one
 * request.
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
using System.IO;
using DevExpress.Web.ASPxHtmlEditor;
using System.Collections.Generic;
using System.Resources;

public partial class management_GenerateDematCharges : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    /// <summary>
    /// Database helper built from the DBConnectionDefault setting; here it serves the page access
    /// check and the server's current date.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Reset by the stored procedure steps and replaced in JournalVoucherCreate, where it receives
    /// the voucher procedure's result.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Shared by Deletion, Procedure, Updation and GenerateCharges within one request; each adapter
    /// fill adds its result to it, and GenerateCharges reloads it from the ViewState XML.
    /// </summary>
    DataSet dataset = new DataSet();
    DataTable dtALLdate = new DataTable();
    Converter oconverter = new Converter();
    DateTime BillDate = DateTime.MinValue;
    /// <summary>
    /// Set only by Deletion and false by default, so generation and both success alerts happen only
    /// after Deletion has returned nothing blocking.
    /// </summary>
    private bool isProceed;


    /// <summary>
    /// The access check runs against the request URL on the first request only; postbacks skip it.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string path = System.Web.HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(path);
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing user id registers the client-side SignOff script, but server processing of the
        // page still continues.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");
        // Defaulting the dates only on first load keeps user-chosen dates across postbacks.
        if (!IsPostBack)
        {
            Date();
        }

    }
    /// <summary>
    /// Both range pickers get the same edit format and the database server's current date; turning
    /// that date into a short date string and parsing it back drops the time part, so both start at
    /// midnight of that day.
    /// </summary>
    private void Date()
    {
        DTFROM.EditFormatString = oconverter.GetDateFormat("Date");
        DTTO.EditFormatString = oconverter.GetDateFormat("Date");
        DTFROM.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
        DTTO.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
    }

    /// <summary>
    /// Acts only when the action dropdown value is "0"; other values do nothing here. The success
    /// alert depends on isProceed, which Deletion sets inside GenerateCharges.
    /// </summary>
    protected void btnshow_Click(object sender, EventArgs e)
    {
        if (ddlaction.SelectedItem.Value.ToString() == "0")
        {
            GenerateCharges();
            if (isProceed)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "JJ", "alert('Generated Successfully !!');", true);
            }
        }
    }

    /// <summary>
    /// Runs Sp_GenerateDematCharges for the selected range with session segment, company, user and
    /// financial year, plus the dropdown action, which is "0" when reached from GenerateCharges.
    /// The result is written as XML into ViewState under "dataset", the place GenerateCharges reads
    /// it back from.
    /// </summary>
    private void Procedure()
    {
        using (SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand ss = new SqlCommand();
            ss.Connection = con;
            ss.CommandText = "[Sp_GenerateDematCharges]";
            ss.CommandType = CommandType.StoredProcedure;
            ss.Parameters.AddWithValue("@segmentid", Convert.ToInt32(Session["usersegid"].ToString()));
            ss.Parameters.AddWithValue("@companyID", Session["LastCompany"].ToString());
            ss.Parameters.AddWithValue("@FromDate", DTFROM.Value);
            ss.Parameters.AddWithValue("@ToDate", DTTO.Value);
            ss.Parameters.AddWithValue("@createuser", Convert.ToInt32(Session["userid"].ToString()));
            ss.Parameters.AddWithValue("@finyear", System.Web.HttpContext.Current.Session["LastFinYear"]);
            ss.Parameters.AddWithValue("@action", ddlaction.SelectedItem.Value.ToString());


            SqlDataAdapter sda = new SqlDataAdapter();
            sda.SelectCommand = ss;
            // A CommandTimeout of 0 means no time limit, so a long charge run is not cut off.
            ss.CommandTimeout = 0;
            ds.Reset();
            // The connection is still closed here, so the adapter opens it for the fill and closes
            // it again.
            sda.Fill(dataset);
            sda.Dispose();
            StringWriter sw = new StringWriter();
            dataset.WriteXml(sw);
            // Storing the XML in ViewState sends it to the browser with the page state and returns
            // it on the next postback.
            this.ViewState["dataset"] = sw.ToString();
            dataset.Dispose();
        }
    }
    /// <summary>
    /// Posts the given rows as journal vouchers through xmlJournalVoucherInsert_Update, sending the
    /// whole table as XML with the bill date from DTBill, blank narration, settlement and bill
    /// fields, and the prefix "NA". The GenerateDate column is removed from the caller's own table
    /// first, so it is absent from the XML and from the table afterwards.
    /// </summary>
    private void JournalVoucherCreate(DataTable DtJournalVoucher)
    {
        DtJournalVoucher.Columns.Remove("GenerateDate");
        string xmldata = oconverter.ConvertDataTableToXML(DtJournalVoucher);
        string MyConnectionString = System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"];
        using (SqlConnection mycon = new SqlConnection(MyConnectionString))
        {
            mycon.Open();
            SqlCommand ss = new SqlCommand("[xmlJournalVoucherInsert_Update]", mycon);
            ss.CommandType = CommandType.StoredProcedure;
            ss.Parameters.AddWithValue("@journalData", xmldata);
            ss.Parameters.AddWithValue("@createuser", Convert.ToInt32(Session["userid"].ToString()));
            ss.Parameters.AddWithValue("@finyear", System.Web.HttpContext.Current.Session["LastFinYear"]);
            ss.Parameters.AddWithValue("@compID", Session["LastCompany"].ToString());
            ss.Parameters.AddWithValue("@JournalVoucher_Narration", "");
            ss.Parameters.AddWithValue("@JournalVoucherDetail_TransactionDate", DTBill.Value);
            ss.Parameters.AddWithValue("@JournalVoucher_SettlementNumber ", "");
            ss.Parameters.AddWithValue("@JournalVoucher_SettlementType", "");
            ss.Parameters.AddWithValue("@JournalVoucher_BillNumber", "");
            ss.Parameters.AddWithValue("@JournalVoucher_Prefix", "NA");
            ss.Parameters.AddWithValue("@segmentid", Convert.ToInt32(Session["usersegid"].ToString()));
            // The voucher procedure's result replaces ds with a fresh DataSet.
            ds = new DataSet();
            SqlDataAdapter sda = new SqlDataAdapter();
            sda.SelectCommand = ss;
            ss.CommandTimeout = 0;
            ds.Reset();
            sda.Fill(ds);
            sda.Dispose();
        }

    }

    /// <summary>
    /// Calls Delete_DematCharges for the range, bill date, segment, company and financial year, and
    /// decides isProceed from its output. A first result table with rows and columns blocks the
    /// caller: a red message goes into lblmsg, the client height() call is registered and isProceed
    /// becomes false. No table, or an empty first table, clears the message and sets isProceed
    /// true.
    /// </summary>
    private void Deletion()
    {
        using (SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand ss = new SqlCommand();
            ss.Connection = con;
            ss.CommandText = "[Delete_DematCharges]";
            ss.CommandType = CommandType.StoredProcedure;
            ss.Parameters.AddWithValue("@Segmentid", Convert.ToInt32(Session["usersegid"].ToString()));
            ss.Parameters.AddWithValue("@FromDate", DTFROM.Value);
            ss.Parameters.AddWithValue("@ToDate", DTTO.Value);
            ss.Parameters.AddWithValue("@BillDate", DTBill.Value);
            ss.Parameters.AddWithValue("@CompanyID", Session["LastCompany"].ToString());
            ss.Parameters.AddWithValue("@Finyear",System.Web.HttpContext.Current.Session["LastFinYear"]);
            SqlDataAdapter sda = new SqlDataAdapter();
            sda.SelectCommand = ss;
            ss.CommandTimeout = 0;
            ds.Reset();
            sda.Fill(dataset);
            sda.Dispose();
            string finalTable = string.Empty;
            // For example, a first table of 2 rows and 1 column shows the block message, while a
            // first table of 0 rows lets the caller proceed.
            if (dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0)
            {
                if (dataset.Tables[0].Columns.Count > 0)
                {
                    finalTable = "<table border=\"1\"><tr ><td colspan=\"2\" style=\"color:red;font-Weight:bold\">Please Delete Already Generated Data Beyond the Selected Date(s), To Proceed</td></tr>";
                    finalTable = finalTable + "</table>";
                    lblmsg.InnerHtml = finalTable;
                    isProceed = false;
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "hh", "height();", true);
                }
                else
                {
                    finalTable = string.Empty;
                    isProceed = true;
                    lblmsg.InnerHtml = string.Empty;
                }
            }
            else
            {
                finalTable = string.Empty;
                isProceed = true;
                lblmsg.InnerHtml = string.Empty;
            }
        }
    }

    /// <summary>
    /// Runs Update_DematCharges with the same range, bill date, segment, company and financial year
    /// as Deletion; its result is added to dataset and not read afterwards.
    /// </summary>
    private void Updation()
    {
        using (SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand ss = new SqlCommand();
            ss.Connection = con;
            ss.CommandText = "[Update_DematCharges]";
            ss.CommandType = CommandType.StoredProcedure;
            ss.Parameters.AddWithValue("@Segmentid", Convert.ToInt32(Session["usersegid"].ToString()));
            ss.Parameters.AddWithValue("@FromDate", DTFROM.Value);
            ss.Parameters.AddWithValue("@ToDate", DTTO.Value);
            ss.Parameters.AddWithValue("@BillDate", DTBill.Value);
            ss.Parameters.AddWithValue("@CompanyID", Session["LastCompany"].ToString());
            ss.Parameters.AddWithValue("@Finyear",System.Web.HttpContext.Current.Session["LastFinYear"]);
            
            
            SqlDataAdapter sda = new SqlDataAdapter();
            sda.SelectCommand = ss;
            ss.CommandTimeout = 0;
            ds.Reset();
            sda.Fill(dataset);
            sda.Dispose();
        }
    }

    /// <summary>
    /// Acts only when the action dropdown value is "1"; the success alert appears only when
    /// Deletion set isProceed true.
    /// </summary>
    protected void btndel_Click(object sender, EventArgs e)
    {
        if (ddlaction.SelectedItem.Value.ToString() == "1")
        {
            Deletion();
            if (isProceed)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "JJ", "alert('Delete Successfully !!');", true);
            }
        }
    }

    /// <summary>
    /// Order matters here. Procedure must run before the ViewState read, because that is where it
    /// stores the generated XML. dataset.Clear removes the rows left by the earlier fills before
    /// the XML rows are loaded. The first table after loading is the one posted as vouchers, and
    /// Updation runs after the vouchers are written.
    /// </summary>
    private void GenerateCharges()
    {
        Deletion();

        if (isProceed)
        {
            Procedure();
            dataset.Clear();
            StringReader sr = new StringReader((string)this.ViewState["dataset"]);
            dataset.ReadXml(sr);
            JournalVoucherCreate(dataset.Tables[0]);
            Updation();
        }
    }
}
