/*
 * Imports an uploaded funds file for a chosen clearing bank account. Page_Load reloads the
 * clearing bank accounts of the session's company and segment on every request, binding them to
 * ddlBank only on first load. On save, the file is staged in two folders and Import_IINXFunds is
 * called through the Input arrays with the file path, bank account and session values. The rows it
 * returns go as XML to xmlCashBankInsert, together with a BRS flag derived from the first row's
 * instrument date and the financial year bounds. Staged copies are deleted afterwards and on
 * error.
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
using System.Resources;

public partial class management_frmFundFilesIINX : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Holds the account code picked in ddlBank; it is passed to the import as CashBankAccount.
    /// </summary>
    private string strbankname = "";
    /// <summary>
    /// Path of the staged copy under SaveCSVsql, kept as a field so the catch block can delete it.
    /// </summary>
    string path = "";
    string path1 = "";
    string ObligationFileName = "";
    string BK02FileName = "";
    string s = "";
    string time = "";
    string cannotParse = "";
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    public string[] InputName1 = new string[20];
    public string[] InputType1 = new string[20];
    public string[] InputValue1 = new string[20];
    Converter oconverter = new Converter();
    DataTable dt1 = new DataTable();
    /// <summary>
    /// Rebuilt on every request in Page_Load, so BtnSave_Click checks the current account list.
    /// </summary>
    DataTable dt2 = new DataTable();
    int BRS = 2;
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        // Selects the clearing bank accounts of the session company and exchange segment. The
        // display text joins code, name and bank account number, so code B01, name Main and number
        // 123 show as "B01 - Main [123]". Apostrophes in the company value are doubled before it
        // goes into the filter, and the segment is parsed as an integer, so a non-numeric segment
        // throws here.
        dt2 = oDBEngine.GetDataTable("master_mainaccount", "MainAccount_AccountCode,MainAccount_AccountCode+' - '+MainAccount_Name+' ['+MainAccount_BankAcNumber+']' as AccountNumber", "mainaccount_bankcashtype='Bank' and mainaccount_bankaccounttype='Clearing' and mainaccount_bankcompany='" + System.Web.HttpContext.Current.Session["LastCompany"].ToString().Replace("'", "''") + "' and  mainaccount_exchangesegment=" + Convert.ToInt32(System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim()));
        // Binding only on first load keeps the user's bank selection across postbacks.
        if (!IsPostBack)
        {
            ddlBank.DataSource = dt2;
            ddlBank.DataTextField = "AccountNumber";
            ddlBank.DataValueField = "MainAccount_AccountCode";
            ddlBank.DataBind();
        }

    }
    /// <summary>
    /// Validates the bank list, the file and the selection, then stages the file, runs the import,
    /// posts its rows with the derived BRS flag and cleans up. Any exception ends in one generic
    /// alert plus removal of the staged copies.
    /// </summary>
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string strPath = string.Empty;
        try
        {
            if (dt2 != null)
            {
                if (dt2.Rows.Count > 0)
                {
                    // The import needs a non-empty upload and a selected bank as well as at least
                    // one account.
                    if (ObligationFile.FileContent.Length > 0 && ddlBank.SelectedValue.ToString() != "")
                    {
                        path = string.Empty;
                        path1 = string.Empty;
                        ObligationFileName = string.Empty;
                        s = string.Empty;
                        time = string.Empty;
                        cannotParse = string.Empty;
                        // Get the name of the file that is posted by the User.
                        string FileName = System.IO.Path.GetFullPath(ObligationFile.PostedFile.FileName);
                        // Get the name of the file that is posted by the User.
                        ObligationFileName = System.IO.Path.GetFileName(ObligationFile.PostedFile.FileName);
                        // The location to save to file on the server of your network.
                        strPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N"));
                        // The first copy goes to a GUID-named file under the mapped SaveCSV
                        // folder, so concurrent uploads never share a name there.
                        ObligationFile.PostedFile.SaveAs(strPath);
                        path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], ObligationFileName);
                        // The second copy keeps the uploaded name under SaveCSVsql, replacing any
                        // same-named file; this path is the FilePath value the procedure reads.
                        System.IO.File.Copy(strPath, path, true);
                        strbankname = ddlBank.SelectedValue.ToString();
                        // Clears values left in the parameter arrays before slots 0 to 7 are
                        // filled again.
                        ClearArray();
                        DBEngine objDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                        {
                            // FOR THE IMPORT 1
                            InputName[0] = "Module";
                            InputName[1] = "ModifyUser";
                            InputName[2] = "ExcSegmt";
                            InputName[3] = "ExchangeSegmentID";
                            InputName[4] = "CashBankAccount";
                            InputName[5] = "FilePath";
                            InputName[6] = "ExchangeTrades_CompanyID";
                            InputName[7] = "FinYear";

                            InputType[0] = "V";
                            InputType[1] = "I";
                            InputType[2] = "I";
                            InputType[3] = "I";
                            InputType[4] = "V";
                            InputType[5] = "V";
                            InputType[6] = "V";
                            InputType[7] = "V";

                            InputValue[0] = "InsertTradeData";
                            InputValue[1] = Session["userid"].ToString();
                            InputValue[2] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
                            InputValue[3] = System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim();
                            InputValue[4] = strbankname.ToString();
                            InputValue[5] = path.ToString().Trim();
                            InputValue[6] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
                            InputValue[7] = System.Web.HttpContext.Current.Session["LastFinYear"].ToString().Trim();
                            // When the returned table has no rows, nothing is posted and no alert
                            // is shown, but the staged files are still removed below.
                            DataTable dsStatus = SQLProcedures.SelectProcedureArr("[Import_IINXFunds]", InputName, InputType, InputValue);
                            string filterDate = "";
                            string startdate = "";
                            string enddate = "";
                            int check;
                            DateTime convFilterDate = DateTime.MinValue;
                            DateTime convstartdate = DateTime.MinValue;
                            DateTime convenddate = DateTime.MinValue;

                            if (dsStatus.Rows.Count > 0)
                            {
                                {

                                    // Each date is formatted as yyyy-MM-dd and parsed back, which
                                    // drops the time part; an instrument date at 10:30 becomes
                                    // midnight of that day before it is compared.
                                    if (dsStatus.Rows[0]["CashBank_InstrumentDate"].ToString() != "")
                                    {
                                        DateTime dtfilter = Convert.ToDateTime(dsStatus.Rows[0]["CashBank_InstrumentDate"].ToString());
                                        filterDate = dtfilter.ToString("yyyy-MM-dd");
                                        convFilterDate = Convert.ToDateTime(filterDate);
                                    }
                                    else
                                    {
                                        filterDate = "";
                                    }

                                    if (System.Web.HttpContext.Current.Session["FinYearStart"].ToString() != "")
                                    {
                                        DateTime dtstartdate = Convert.ToDateTime(System.Web.HttpContext.Current.Session["FinYearStart"].ToString());
                                        startdate = dtstartdate.ToString("yyyy-MM-dd");
                                        convstartdate = Convert.ToDateTime(startdate);
                                    }
                                    else
                                    {
                                        startdate = "";
                                    }

                                    if (System.Web.HttpContext.Current.Session["FinYearEnd"].ToString() != "")
                                    {
                                        DateTime dtenddate = Convert.ToDateTime(System.Web.HttpContext.Current.Session["FinYearEnd"].ToString());
                                        enddate = dtenddate.ToString("yyyy-MM-dd");
                                        convenddate = Convert.ToDateTime(enddate);
                                    }
                                    else
                                    {
                                        enddate = "";
                                    }

                                    // BRS becomes 0 when the instrument date lies within the
                                    // financial year start and end inclusive, 1 when it falls
                                    // outside, and 2 when any of the three dates is blank. A date
                                    // equal to the year end still gives 0.
                                    if (convFilterDate != DateTime.MinValue && convstartdate != DateTime.MinValue && convenddate != DateTime.MinValue)
                                    {
                                        if (convFilterDate >= convstartdate && convFilterDate <= convenddate)
                                        { check = 0; } //Current Year Normal.
                                        else { check = 1; }//Previous Year Normal.
                                    }
                                    else { check = 2; }//Blank Date Assign. 

                                    // The whole returned table, not only the first row, is sent as
                                    // XML.
                                    string xmldata = oconverter.ConvertDataTableToXML(dsStatus);

                                    string MyConnectionString = System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"];

                                    using (SqlConnection mycon = new SqlConnection(MyConnectionString))
                                    {
                                        mycon.Open();
                                        SqlCommand ss = new SqlCommand("xmlCashBankInsert", mycon);
                                        ss.CommandType = CommandType.StoredProcedure;
                                        ss.Parameters.AddWithValue("@cashBankData", xmldata);
                                        ss.Parameters.AddWithValue("@createuser", Session["userid"].ToString());
                                        ss.Parameters.AddWithValue("@finyear", Session["LastFinYear"].ToString());
                                        ss.Parameters.AddWithValue("@compID", System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim());
                                        // The bank name comes from the hidden text box
                                        // txtBank_hidden rather than from ddlBank.
                                        ss.Parameters.AddWithValue("@CashBankName", txtBank_hidden.Text.ToString());
                                        // @TDate is DBNull when the first row had no instrument
                                        // date; otherwise it is that date as yyyy-MM-dd text.
                                        ss.Parameters.AddWithValue("@TDate", filterDate == "" ? (object)DBNull.Value : Convert.ToDateTime(filterDate).ToString("yyyy-MM-dd"));
                                        ss.Parameters.AddWithValue("@BRS", check);

                                        ss.ExecuteNonQuery();
                                        mycon.Close();
                                    }
                                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
                                }
                            }
                            // Both staged copies are removed once the import has run, whether or
                            // not rows came back.
                            if (System.IO.File.Exists(strPath))
                            {
                                System.IO.File.Delete(strPath);
                            }
                            if (System.IO.File.Exists(path))
                            {
                                System.IO.File.Delete(path);
                            }
                        }
                    }

                }
                else
                {
                    // This branch is reached only when dt2 has no rows, so the bank alert is
                    // registered first here.
                    if (dt2.Rows.Count == 0 || dt2 == null)
                    {
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript3", "<script language='javascript'>alert('Please enter bank!');</script>");
                    }
                    else if (ddlBank.SelectedValue.ToString() == "")
                    {
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript3", "<script language='javascript'>alert('Please enter bank!');</script>");
                    }
                    if (ObligationFile.FileContent.Length == 0)
                    {
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript3", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            // A failed save, copy, procedure call or date parse lands here; one generic format
            // alert is shown and whichever staged copies exist are deleted.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('File Not Imported. May Be Some Problem With File Format. Please Check Once and ReTry!!!');</script>");
            if (System.IO.File.Exists(strPath))
            {
                System.IO.File.Delete(strPath);
            }
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }
        }
    }

    /// <summary>
    /// Acts only on names containing "Obligation" and otherwise returns an empty string. It records
    /// the name in hdnfile, reads every line, skips the first and keeps the trimmed text of the
    /// last line read. It then recreates the file, discarding its contents, and writes a line break
    /// into it. A file of header, a, b returns "b", and a one-line file returns "". An IOException
    /// is swallowed and whatever was kept so far is returned.
    /// </summary>
    public string ReadFile(string Filename)
    {
        string s = "";
        StreamReader SrIn = null;
        StreamWriter SwOut = null;
        if (Filename.Contains("Obligation"))
        {
            try
            {
                hdnfile.Value = Filename;
                int linecnt = 0;
                SrIn = File.OpenText(Filename);
                while (SrIn.EndOfStream != true)
                {
                    linecnt++;

                    string strFormat = "";
                    strFormat = SrIn.ReadLine().ToString();

                    if (linecnt <= 1)
                    {
                        strFormat = "";
                    }
                    else
                    {
                        s = strFormat.ToString().Trim();
                    }
                }
                SrIn.Close();
                SwOut = File.CreateText(Filename);
                SwOut.WriteLine(SwOut.NewLine);
            }
            catch (IOException ex)
            {

            }
        }
        return s;
    }

    public void ClearArray()
    {
        // The length passed is one less than the array size, so slots 0 to 18 of each 20-slot
        // array are reset while slot 19 keeps its value; the arrays ending in 1 are not touched.
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
}
