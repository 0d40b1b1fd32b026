/*
 * Imports a closing-rates CSV chosen in the upload control. BtnSave_Click saves the posted file
 * under a unique name in the web app's SaveCSV folder, copies it under its original name to the
 * SaveCSVsql folder, and passes that copy's path to the Import_INEXClosingRates procedure with the
 * module name and the session user. The first result table carries a message shown in an alert,
 * and rows in the second table fill the missing-products grid. Both file copies are deleted
 * afterwards, and also when any step throws.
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
using System.IO;
using DevExpress.Web.ASPxGridView;
using System.Data.OleDb;
using DevExpress.Web.ASPxEditors;
using System.Data.SqlClient;
public partial class management_frm_INEXClosingRates : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    private string FilePath = "";
    
    /// <summary>
    /// Built with an empty connection string and used as is for the page-access check;
    /// BtnSave_Click replaces it with one on the DBConnectionDefault setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty);
    private GenericStoreProcedure oGenericStoreProcedure;
    private GenericMethod oGenericMethod;

    #region Prevent Refresh Page

    /// <summary>
    /// Runs the page-access check against the requested URL only on the first GET, not on
    /// postbacks.
    /// </summary>
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string URL = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(URL);
        }
    }
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a session user the client SignOff script is queued; the page still renders and
        // PageLoad is queued as well.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "PageLoad", "<script>PageLoad();</script>");
    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string CSVFilePathName = string.Empty;
        string destinationFile = string.Empty;
        oGenericMethod = new GenericMethod();
        oGenericStoreProcedure = new GenericStoreProcedure();
        try
        {
            ///***************open uploaded files***copy on renote server//***same file copy on server              
            string Extension = Path.GetExtension(OFDSelectFile.FileName);
            string dirName = System.IO.Path.GetFullPath(this.OFDSelectFile.PostedFile.FileName);
            string fileName = System.IO.Path.GetFileName(this.OFDSelectFile.PostedFile.FileName);
            // A GUID in "N" format (32 hex digits, no hyphens) names the server copy, so
            // concurrent uploads cannot overwrite each other; the name has no extension.
            CSVFilePathName = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N"));
            OFDSelectFile.PostedFile.SaveAs(CSVFilePathName);
            // The copy keeps the uploaded file's own name and overwrites any existing file of that
            // name, and this path is what the procedure receives.
            destinationFile = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], fileName);
            string[] parameters = new string[3];
            File.Copy(CSVFilePathName, destinationFile, true);

            // The import runs only when the control reports a file and a session user exists; the
            // files are then deleted whether or not the user check passed.
            if (OFDSelectFile.HasFile)
            {
                oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
                oGenericStoreProcedure = new GenericStoreProcedure();
                oGenericMethod = new GenericMethod();
                if (Session["userid"] != null)
                {
                    // Each parameter is one pipe-separated string: name, ADO data type code, size,
                    // value and parameter kind.
                    parameters[0] = "Module|" + (int)GenericStoreProcedure.ParamDBType.adVarChar + "|100|INEXClosingRates|" + (int)GenericStoreProcedure.ParamType.bytString;
                    parameters[1] = "FilePath|" + (int)GenericStoreProcedure.ParamDBType.adVarChar + "|250|" + destinationFile.ToString().Trim() + "|" + (int)GenericStoreProcedure.ParamType.bytString;
                    parameters[2] = "ModifyUser|" + (int)GenericStoreProcedure.ParamDBType.adVarChar + "|50|" + Session["userid"].ToString() + "|" + (int)GenericStoreProcedure.ParamType.bytString;
                    DataSet dsGL = oGenericStoreProcedure.Procedure_DataSet(parameters, "Import_INEXClosingRates");
                    ViewState["dataset"] = dsGL;

                    // When the GS_DEBUGSTATE global setting for the user's segment, passed as
                    // "segment~GS_DEBUGSTATE", equals 1, the text of the procedure call is written
                    // to a file under ExportFiles/ServerDebugging named with a seconds-resolution
                    // timestamp.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                    {
                        string STime = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string dtLogPath = "../ExportFiles/ServerDebugging/Import_EDF_Trades" + STime + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(parameters, "Import_EDF_Trades"), dtLogPath, false);
                    }
                    if (dsGL.Tables.Count > 0)
                    {
                        if (dsGL.Tables[0].Rows.Count > 0)
                        {
                            // JavaScriptStringEncode escapes quotes and line breaks in the
                            // procedure's message so it cannot break the alert script literal.
                            Page.ClientScript.RegisterStartupScript(GetType(), "JScript14", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(dsGL.Tables[0].Rows[0][0].ToString()) + "');</script>");
                        }
                        //****missing products
                        if (dsGL.Tables[1].Rows.Count > 0)
                        {
                            GvMissingProducts.DataSource = dsGL.Tables[1];
                            GvMissingProducts.DataBind();
                            Page.ClientScript.RegisterStartupScript(GetType(), "JScript17", "<script language='javascript'>HideShowGrid('1');</script>");
                        }
                    }
                }
                if (File.Exists(CSVFilePathName))
                {
                    File.Delete(CSVFilePathName);
                }
                if (File.Exists(destinationFile))
                {
                    File.Delete(destinationFile);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception from saving, copying or the import lands here; the user gets a generic
            // file-format alert and whichever copies exist are removed.
            Page.ClientScript.RegisterStartupScript(GetType(), "JScript18", "<script language='javascript'>alert('File Not Imported. May Be Some Problem With File Format. Please Check Once and ReTry!!!');</script>");
            if (File.Exists(CSVFilePathName))
            {
                File.Delete(CSVFilePathName);
            }
            if (File.Exists(destinationFile))
            {
                File.Delete(destinationFile);
            }
        }
        
    }
}
