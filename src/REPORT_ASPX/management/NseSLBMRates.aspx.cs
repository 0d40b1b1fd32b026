/*
 * Imports an uploaded file through the SLBM_BhavCopy stored procedure and reports the outcome. The
 * upload is saved under a random name below the SaveCSV folder, then copied under its own name
 * into the SaveCSVsql folder, whose path is handed to the procedure. Both copies are deleted
 * afterwards, on success or error. The procedure's first table supplies an alert message, and its
 * second table, when it has rows, is bound to GvMissingProducts and revealed on the client.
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

public partial class management_NseSLBMRates : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Built with an empty connection string for the page access check; BtnSave_Click replaces it
    /// with one built from DBConnectionDefault before reading the server date.
    /// </summary>
    private DBEngine oDBEngine = new DBEngine(String.Empty);
    private GenericStoreProcedure oGenericStoreProcedure;
    private GenericMethod oGenericMethod;
    string FilePath = "";
    /// <summary>
    /// The access check runs against the request URL on the first request only.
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
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>PageLoad();</script>");

    }
    /// <summary>
    /// Stages the upload, runs the import for the signed-in user, shows the procedure's message and
    /// grid, and removes the staged copies. Any exception ends in a single generic alert.
    /// </summary>
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string CSVFilePathName = string.Empty;
        string files = string.Empty;
        oGenericMethod = new GenericMethod();
        oGenericStoreProcedure = new GenericStoreProcedure();

        try
        {
            //HTML input Types File

            string Extension = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            string FileName = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            string FileName1 = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);

            // The location to save to file on the server of your network.
            CSVFilePathName = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + Guid.NewGuid().ToString("N"));
            // The first copy goes to a GUID-named file of 32 hex digits with no extension under
            // the mapped SaveCSV folder, so two uploads never share a name there.
            OFDSelectFile.PostedFile.SaveAs(CSVFilePathName);

            // The second copy keeps the uploaded file name under SaveCSVsql, and this is the path
            // the procedure receives; copying with overwrite true replaces any file of that name
            // already there.
            files = System.IO.Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName1);

            string[] parameters = new string[3];

            System.IO.File.Copy(CSVFilePathName, files, true);


            if (OFDSelectFile.HasFile)
            {
                oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
                oGenericStoreProcedure = new GenericStoreProcedure();
                oGenericMethod = new GenericMethod();
                // Without a user id in session no procedure runs, but the staged copies are still
                // removed below.
                if (Session["userid"] != null)
                {
                    // Each parameter is one pipe-separated string of name, database type, size,
                    // value and parameter kind, in that order, as handed to Procedure_DataSet.
                    parameters[0] = "Module|" + GenericStoreProcedure.ParamDBType.Int + "|100" + "|SLBM_BhavCopy|" + GenericStoreProcedure.ParamType.Value;
                    parameters[1] = "FilePath|" + GenericStoreProcedure.ParamDBType.Int + "|250" + "|" + files.ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Value;
                    parameters[2] = "ModifyUser|" + GenericStoreProcedure.ParamDBType.Int + "|50" + "|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Value;
                    DataSet DsBhavCopy = oGenericStoreProcedure.Procedure_DataSet(parameters, "SLBM_BhavCopy");
                    // The result set is kept in ViewState for later postbacks of the page.
                    ViewState["dataset"] = DsBhavCopy;
                    // When the segment's GS_DEBUGSTATE global setting is 1, text built from the
                    // same parameter array is written to a file under ExportFiles/ServerDebugging.
                    // The yyyyMMddHHmmss stamp from the database clock gives each second its own
                    // file name.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                    {
                        string TimeDebuging = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        String ProcedureDebugPath = "../ExportFiles/ServerDebugging/Import_BerkeleyTrades" + TimeDebuging + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(parameters, "Import_BerkeleyTrades"), ProcedureDebugPath, false);
                    }
                    if (DsBhavCopy.Tables.Count > 0)
                    {
                        if (DsBhavCopy.Tables[0].Rows.Count > 0)
                        {
                            // The message is JavaScript-string-encoded so quotes or line breaks in
                            // it cannot break the alert script.
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('" + HttpUtility.JavaScriptStringEncode(DsBhavCopy.Tables[0].Rows[0][0].ToString()) + "');</script>");
                        }
                        if (DsBhavCopy.Tables[1].Rows.Count > 0)
                        {
                            GvMissingProducts.DataSource = DsBhavCopy.Tables[1];
                            GvMissingProducts.DataBind();
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript17", "<script language='javascript'>HideShowGrid('1');</script>");

                        }
                    }

                }
                // Both staged copies are removed after the import so neither folder keeps the
                // upload.
                if (File.Exists(CSVFilePathName))
                {
                    File.Delete(CSVFilePathName);
                }
                if (File.Exists(files))
                {
                    File.Delete(files);
                }
            }
        }
        catch (Exception ex)
        {
            // A failed save, copy or procedure call lands here; one generic format alert is shown
            // and whichever staged copies exist are deleted.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", "<script language='javascript'>alert('File Not Imported. May Be Some Problem With File Format. Please Check Once and ReTry!!!');</script>");
            if (File.Exists(CSVFilePathName))
            {
                File.Delete(CSVFilePathName);
            }
            if (File.Exists(files))
            {
                File.Delete(files);
            }
        }
    }
}
