/*
 * Imports an uploaded margin file through the Import_MarexMargin stored procedure, or compares it
 * and returns an Excel sheet. BtnSave_Click saves the upload twice. The first copy goes under a
 * random GUID name in the SaveCSV folder. The second goes under its original name in the
 * SaveCSVsql folder. The click handler then passes the second path, session values and the chosen
 * mode to the procedure through the shared InputName, InputType and InputValue arrays. In "M" mode
 * the user gets a success or failure alert. In compare mode the first result table goes to
 * ExportToExcel_Generic. Any exception ends in one generic alert.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ExportCSV.Classes;
using System.Data.SqlClient;

public partial class Import_MarexMargin : System.Web.UI.Page
{

    /// <summary>
    /// Built from the DBConnectionDefault setting; Page_PreInit uses it for the page access check.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    DataSet ds = new DataSet();
    #region Prevent Refresh Page

    /// <summary>
    /// Runs the access check only on the first request, not on postbacks, and passes it the full
    /// request URL.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            String Url = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(Url);
        }

    }
    #endregion

    #region PageLoad and page variables
    ExcelFile objExcel = new ExcelFile();
    Converter oconverter = new Converter();
    /// <summary>
    /// The three arrays are read by index: slot i of InputName, InputType and InputValue together
    /// describe one procedure parameter, and there are 20 slots.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    string path = "";
    string[] arrobj = new string[2];
    string[] farr = new string[2];
    string[] srrd = new string[4];
    string[] yy1 = new string[4];
    System.Data.DataTable dt1 = new System.Data.DataTable();
    string stringdate = "";
    System.Data.DataTable dt = new System.Data.DataTable();
    string[] date = new string[0];
    string[] date1 = new string[0];
    private string data;
    private FileInfo FFIXCSV;
    private FileInfo scriptxt;
    private string OutPut;
    private string UploadPath;
    private string strCon;
    #endregion
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // Registering SignOff does not stop the rest of Page_Load, so BtnSave_Click checks the
        // session again on its own.
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }

        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        if (!IsPostBack)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoadL", "<script>PageLoad();</script>");
        }
    }
    #region Button Save and other funtions

    /// <summary>
    /// Both copies of the upload are deleted only when the procedure returns at least one table; an
    /// exception leaves them on disk.
    /// </summary>
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {
            // Returns before anything is written to disk when no file was chosen.
            if (OFDSelectFile.HasFile == false)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", "<script language='javascript'>alert('Please Choose File First!!!');</script>");
                return;
            }
            // A missing session user returns silently, with no alert and no file saved.
            if (Session["userid"] == null)
            {
                return;
            }


            String Extension = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            String FilePath = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            String FileName = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);

            // Format "N" gives 32 hex digits with no dashes and no extension, so concurrent
            // uploads never share a name in SaveCSV.
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N"));

            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            FFIXCSV = new FileInfo(UploadPath);
            // This local path hides the field of the same name. The third argument to File.Copy
            // lets a file already in SaveCSVsql with the same name be overwritten.
            String path = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            System.IO.File.Copy(UploadPath, path, true);



            ClsSQLCSV csv = new ClsSQLCSV();
            DBEngine objEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
            if (Session["userid"] != null)
            {

                #region DP Charge Setting dt

                // Resets the parameter slots before the seven below are filled in.
                ClearArray();
                InputName[0] = "FilePath";
                InputName[1] = "CompanyID";
                InputName[2] = "SegmentID";
                InputName[3] = "ModifyUser";
                InputName[4] = "ImportType";
                InputName[5] = "Type";
                InputName[6] = "FinYear";

                InputType[0] = "V";
                InputType[1] = "V";
                InputType[2] = "V";
                InputType[3] = "I";
                InputType[4] = "C";
                InputType[5] = "C";
                InputType[6] = "V";

                InputValue[0] = path.Trim();
                // These session values are read with ToString, so a missing key throws
                // NullReferenceException and ends in the generic alert of the catch block.
                InputValue[1] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                InputValue[2] = HttpContext.Current.Session["usersegid"].ToString();
                InputValue[3] = HttpContext.Current.Session["userid"].ToString();
                // Mode "M" sends ImportType "M" with an empty Type. Any other selection sends
                // ImportType "C" with Type "A" when rdball is checked and "D" otherwise.
                if (ddlImport_Compare.SelectedValue == "M")
                {
                    InputValue[4] = "M";
                    InputValue[5] = "";
                }
                else
                {
                    InputValue[4] = "C";
                    if (rdball.Checked)
                    {
                        InputValue[5] = "A";
                    }
                    else
                    {
                        InputValue[5] = "D";
                    }
                }
                InputValue[6] = HttpContext.Current.Session["LastFinYear"].ToString();

                DataSet dtt = new DataSet();

                // The procedure's result sets come back as the tables of dtt; only Tables[0] is
                // read below.
                dtt = SQLProcedures.SelectProcedureArrDS("[Import_MarexMargin]", InputName, InputType, InputValue);
               
                // With zero tables nothing is deleted and no message or export is produced.
                if (dtt.Tables.Count > 0)
                {
                    
                    // Both the GUID copy and the SaveCSVsql copy are removed before any message or
                    // export.
                    if (File.Exists(UploadPath))
                    {
                        File.Delete(UploadPath);
                    }

                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }

                    if (ddlImport_Compare.SelectedValue == "M")
                    {
                        // Success is judged only by the first table having at least one row.
                        if (dtt.Tables[0].Rows.Count > 0)
                        {
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript12", "<script language='javascript'>Page_Load();</script>");
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('Import Successfully');</script>");
                        }
                        else
                        {
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript12", "<script language='javascript'>Page_Load();</script>");
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('File Not Imported. May Be Some Problem With File Format. Please Check Once and ReTry!!!');</script>");

                        }
                    }

                    else
                    {
                        if (dtt.Tables[0].Rows.Count > 0)
                        {
                            // The version string "2007" is passed through to GenericExcelExport
                            // unchanged.
                            ExportToExcel_Generic(dtt.Tables[0], "2007");

                        }
                        else
                        {
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript16", "<script language='javascript'>Page_Load();</script>");
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", "<script language='javascript'>alert('No Record Found');</script>");

                        }
                    }
                }
                #endregion
            }
        }
        catch (Exception ex)
        {
            // Catches every failure in the handler, including session lookups, file I/O and the
            // procedure call.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript16", "<script language='javascript'>Page_Load();</script>");
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", "<script language='javascript'>alert('Some Problem With Import/Compare.Sorry For InConvienence. Please try again');</script>");
        }

    }



    #endregion

    #region Extral Funtions

    /// <summary>
    /// Array.Clear with count Length - 1 resets slots 0 to 18 of each 20-slot array.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }

    /// <summary>
    /// Builds the sheet header and file name, then hands the table to GenericExcelExport to write
    /// into ~/Documents/.
    /// </summary>
    private void ExportToExcel_Generic(DataTable Dt, String ExcelVersion)
    {
        DBEngine objengine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
        GenericExcelExport oGenericExcelExport = new GenericExcelExport();
        String RelativePath = "";
        // ColList, ColType and Colwidth describe twelve columns by position. The first two are "V"
        // with sizes 20 and 10, and the other ten are "N" with "18,4".
        String[] ColList = { "V", "V", "N", "N", "N", "N", "N", "N", "N", "N", "N", "N" };
        String[] ColType = { "20", "10", "18,4", "18,4", "18,4", "18,4", "18,4", "18,4", "18,4", "18,4", "18,4", "18,4" };
        String[] Colwidth = { "15", "15", "18", "15", "15", "15", "18", "15", "20", "20", "15", "15" };
        System.Data.DataTable companyName;
        // Single quotes in the company id are doubled before it is placed in the quoted filter
        // text; Rows[0] below throws if no company matches.
        companyName = objengine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + HttpContext.Current.Session["LastCompany"].ToString().Replace("'", "''") + "'");
        String sDate = objengine.GetDate(113).ToString();
        // The date text with colons and spaces removed becomes the file-name suffix, so each
        // export gets a name based on the time.
        String sTime = sDate.Replace(":", "");
        sTime = sTime.Replace(" ", "");


        // Three header lines: the date text, "company - segment", and the fixed title "Cash
        // Balance".
        String[] strHead = { sDate, companyName.Rows[0][0].ToString() + " - " + HttpContext.Current.Session["Segmentname"].ToString(), "Cash Balance" };
        String FileName = "ImportMarexMargin_" + sTime;
        RelativePath = "~/Documents/";
        oGenericExcelExport.ExportToExcel(ColList, ColType, Colwidth, Dt, Server.MapPath(RelativePath), ExcelVersion, FileName, strHead, null);
    }

    
    #endregion
}
