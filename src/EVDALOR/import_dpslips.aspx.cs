/*
 * Turns two uploaded fixed-width text files, a DM file and a VERPT file, into "~"-separated files
 * and loads them with SP_import_dpslips. Each upload is saved in SaveCSVsql with a per-request
 * GUID suffix. The file is read line by line: a header line naming an instruction type sets the
 * current type, and each detail line that starts with a number is sliced into fixed columns with
 * that type added. The rows are written to a file under c:\ and copied to SaveCSV and SaveCSVsql.
 * The fields path and path1 are then repointed to those copies, which ImportFile reads, so the
 * order of the steps in BtnImport_Click matters. Every file involved is deleted at the end.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.IO;
using System.Text;

public partial class importdpslips : System.Web.UI.Page
{
    #region Global Variables//---------------------------------
    SqlConnection con;
    string strCon;
    SqlCommand cmd;
    string FilePath;
    string FilePath1;
    string FileName;
    string FileName1;
    string UploadPath;
    string UploadPath1;
    string path;
    string path1;
    string path_uid;
    string path1_uid;
    /// <summary>
    /// One GUID per page instance, shared by all file names built during one request.
    /// </summary>
    string uid = Guid.NewGuid().ToString("N");
    string cur_datetime;
    StreamReader strReader;
    StreamReader strReader1;
    string readline = string.Empty;
    string readline1 = string.Empty;

    /// <summary>
    /// strBuilder collects the reshaped DM rows and strBuilder1 the VERPT rows; WriteNewFile and
    /// WriteNewFile_VERPT write them out.
    /// </summary>
    StringBuilder strBuilder = new StringBuilder();
    StringBuilder strBuilder1 = new StringBuilder();
    string txtNewFilePath = string.Empty;
    string txtNewFilePath1 = string.Empty;
    decimal qty;
    string newFName;
    string newFName1;
    /// <summary>
    /// Appended to in WriteNewFile, so the c:\ path is built from whatever text these builders
    /// already hold.
    /// </summary>
    StringBuilder FileParentPath = new StringBuilder();
    StringBuilder FileParentPath1 = new StringBuilder();
    DBEngine oDBEngine = new DBEngine(string.Empty);
    #endregion------------------------------------------------

    protected void Page_PreInit(object sender, EventArgs e)
    {
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    }

   /// <summary>
   /// Sends the current values of the path and path1 fields, not the argument, to SP_import_dpslips
   /// along with the session user id.
   /// </summary>
   protected void ImportFile(string filePath)
{
   strCon = System.Configuration.ConfigurationManager.ConnectionStrings["crmConnectionString"].ToString();
   con = new SqlConnection(strCon);
   cmd = new SqlCommand();
   cmd.Connection = con;
   cmd.CommandType = CommandType.StoredProcedure;
   cmd.CommandText = "[SP_import_dpslips]";
   cmd.Parameters.Add("@FilePath", SqlDbType.VarChar);
   cmd.Parameters.Add("@FilePath1", SqlDbType.VarChar);
   cmd.Parameters.Add("@user", SqlDbType.VarChar);
   cmd.Parameters["@FilePath"].Value = path;
   cmd.Parameters["@FilePath1"].Value = path1;
   // A missing session user throws here, before the try block, so the error reaches the caller's
   // catch.
   cmd.Parameters["@user"].Value = Session["userid"].ToString();
   
   try
   {
       con.Open();
       // A timeout of 0 lets the procedure run with no time limit.
       cmd.CommandTimeout = 0;
       cmd.ExecuteNonQuery();  // imnport file function
       // The success message names only the DM file.
       lblImportStatus.Text = "File " +  FileName + " has been imported successfully.";
        
   }
   catch (Exception ex)
   {
       lblImportStatus.Text = ex.Message;
   }
 finally
   {
       // The connection is closed and released whether the procedure succeeded or failed.
       cmd.Dispose();
       con.Close();
       con.Dispose();
   }
    
}
 
    /// <summary>
    /// Runs only when both uploads have content; otherwise the click does nothing and sets no
    /// status text.
    /// </summary>
    protected void BtnImport_Click(object sender, EventArgs e)
    {
            if (DMFile.FileContent.Length > 0 && VERPTFile.FileContent.Length > 0)
             {
                 FilePath = Path.GetFullPath(DMFile.PostedFile.FileName);
                 FileName = Path.GetFileName(DMFile.PostedFile.FileName);
                 
                 FilePath1 = Path.GetFullPath(VERPTFile.PostedFile.FileName);
                 FileName1 = Path.GetFileName(VERPTFile.PostedFile.FileName);

                // Each upload is saved as its name plus "_" plus the GUID, for example "x.txt_"
                // followed by 32 hex digits.
                path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName + "_" + uid);
                DMFile.SaveAs(path);
                DMFile.Dispose();

                path1 = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName1 + "_" + uid);
                VERPTFile.SaveAs(path1);
                VERPTFile.Dispose();
                // Keeps the raw-upload paths, because path and path1 are reassigned below and the
                // cleanup must still delete these files.
                path1_uid = path1;
                path_uid = path;
                try
                {
                using (var sr = new StreamReader(path))
                {
                    // ReadFile fills strBuilder and WriteNewFile writes it to txtNewFilePath under
                    // c:\. That file is copied into SaveCSV and from there into SaveCSVsql, which
                    // becomes the new value of path.
                    ReadFile(path); // file reading for DM file
                    WriteNewFile(FileName, uid); //new file writing from string for DM file
                    UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + newFName);
                    File.Copy(txtNewFilePath, UploadPath, true);
                    path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], newFName);
                    File.Copy(UploadPath, path, true);

                    sr.Close();
                    sr.Dispose();
                }

                using (var sr = new StreamReader(path1))
                {
                    // Same sequence for the VERPT file, ending with path1 pointing at its
                    // rewritten copy in SaveCSVsql.
                    ReadFile_VERPT(path1); // file reading for VERPT file
                    WriteNewFile_VERPT(FileName1, uid); //new file writing from string
                    UploadPath1 = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + newFName1);
                    File.Copy(txtNewFilePath1, UploadPath1, true);
                    path1 = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], newFName1);
                    File.Copy(UploadPath1, path1, true);

                    sr.Close();
                    sr.Dispose();
                         
                }
                    // Runs only after both files were processed; an exception in either block
                    // skips the import and shows its message.
                    ImportFile(txtNewFilePath);
                }
                catch (Exception ex)
                {
                    lblImportStatus.Text = ex.Message;
                }

                 
                    // Cleanup runs whether or not the import succeeded. File.Exists returns false
                    // for a null path, so paths that were never set are skipped, and any delete
                    // error is ignored.
                    try
               {
                   if (File.Exists(UploadPath))
                   {
                       File.Delete(UploadPath);
                   }
                   if (File.Exists(txtNewFilePath))
                   {
                       File.Delete(txtNewFilePath);
                   }
                   if (File.Exists(path))
                   {
                       File.Delete(path);
                   }
                   //-------------VERPT FIle---------------
                   if (File.Exists(UploadPath1))
                   {
                       File.Delete(UploadPath1);
                   }
                   if (File.Exists(txtNewFilePath1))
                   {
                       File.Delete(txtNewFilePath1);
                   }
                   if (File.Exists(path1))
                   {
                       File.Delete(path1);
                   }
                   // These two are the raw uploads saved at the start, kept apart from path and
                   // path1.
                   if (File.Exists(path1_uid))
                   {
                       File.Delete(path1_uid);
                   }
                    if (File.Exists(path_uid))
                   {
                       File.Delete(path_uid);
                   }
               }
               catch
               {
               }
                
            
            
        }
        
    }


    /// <summary>
    /// Two readers are opened on the same file: file only drives the loop, and strReader supplies
    /// the line text. Both advance one line per pass, so each line is handled once.
    /// </summary>
    protected void ReadFile(string txtFilePath)
    {
        int i = 0;
        string dbtype = null;
        strReader = File.OpenText(txtFilePath);
        string segment = null;
        using (StreamReader file = new StreamReader(txtFilePath))
        {
            while (file.ReadLine() != null)
            {
                i = i + 1;
                readline = strReader.ReadLine();
                try
                {
                    // Compares the text between the first and last characters with each
                    // instruction-type title. A line of fewer than two characters makes Substring
                    // throw and is skipped by the catch.
                    if (readline.Substring(1, (readline.Length - 2)) == "Account Transfer Instruct")
                    {
                        dbtype = "Account Transfer Instruct";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Pool To Pool Transfer Ins")
                    {
                        dbtype = "Pool To Pool Transfer Ins";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Inter Depository Transfer")
                    {
                        dbtype = "Inter Depository Transfer";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Pledging Instruction")
                    {
                        dbtype = "Pledging Instruction";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Inter Settlement Transfer")
                    {
                        dbtype = "Inter Settlement Transfer";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Delivery Out Instruction")
                    {
                        dbtype = "Delivery Out Instruction";
                    }
                    // A line counts as a detail row when the 8 characters from index 1 parse as a
                    // decimal, for example "12345678".
                    if (IsNumeric(readline.Substring(1, 8)))
                    {
                        #region DM File ----------------------------------------
                        // Takes slices at 1(35), 37(2), 41(10), 61(9), 70(12) and 82(10), joined
                        // with "~", plus the last type seen. A line shorter than 92 characters
                        // throws and is dropped, and a null type before any header adds nothing
                        // after the last "~".
                        strBuilder.AppendLine(readline.Substring(1, 35) + "~" + readline.Substring(37, 2) + "~" + readline.Substring(41, 10) + "~" + readline.Substring(61, 9) + "~" + readline.Substring(70, 12) + "~" + readline.Substring(82,10) + "~" + dbtype);
                                
                        #endregion ------------------------------------------------
                        
                    }
                }
                catch
                {
                }

            }

        }
        // Only strReader needs closing here; the using block disposes file.
        strReader.Close();

    }



    /// <summary>
    /// Same header and detail-row logic as ReadFile, with VERPT column positions and a shorter
    /// fallback layout; rows go to strBuilder1.
    /// </summary>
    protected void ReadFile_VERPT(string txtFilePath1)
    {
        int i = 0;
             
        strReader1 = File.OpenText(txtFilePath1);
        string dbtype = null;
        using (StreamReader file = new StreamReader(txtFilePath1))
        {
            while (file.ReadLine() != null)
            {
                i = i + 1;
                readline = strReader1.ReadLine();

                try
                {
                    if (readline.Substring(1, (readline.Length - 2)) == "Account Transfer Instruct")
                    {
                        dbtype = "Account Transfer Instruct";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Pool To Pool Transfer Ins")
                    {
                        dbtype = "Pool To Pool Transfer Ins";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Inter Depository Transfer")
                    {
                        dbtype = "Inter Depository Transfer";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Pledging Instruction")
                    {
                        dbtype = "Pledging Instruction";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Inter Settlement Transfer")
                    {
                        dbtype = "Inter Settlement Transfer";
                    }
                    if (readline.Substring(1, (readline.Length - 2)) == "Delivery Out Instruction")
                    {
                        dbtype = "Delivery Out Instruction";
                    }
                    try
                    {
                        // The full layout needs 105 characters, since the last slice is 94 plus
                        // 11.
                        if (IsNumeric(readline.Substring(1, 8)))
                        {
                                    
                            strBuilder1.AppendLine(readline.Substring(1, 44) + "~" + readline.Substring(56, 8) + "~" + readline.Substring(64, 8) + "~" + readline.Substring(72, 9) + "~" + readline.Substring(82, 11)+ "~" + readline.Substring(94, 11)+ "~" + dbtype);

                        }
                    }
                    catch
                    {
                        #region VERPT File -----------------------

                        // Fallback when the full slice throws. It writes two spaces for the last
                        // field and needs only 93 characters, so a numeric line of 93 to 104
                        // characters is kept. A shorter line throws here too and the outer catch
                        // drops it.
                        strBuilder1.AppendLine(readline.Substring(1, 44) + "~" + readline.Substring(56, 8) + "~" + readline.Substring(64, 8) + "~" + readline.Substring(72, 9) + "~" + readline.Substring(82,11)+ "~" + "  " + "~" + dbtype);

                        
                        #endregion -------------------------------
                    }
                }
                catch
                {
                  
                }

            }
        }
        strReader1.Close();
    }


    /// <summary>
    /// Names the output file FName + "_part_" + uid and writes all of strBuilder to it under c:\.
    /// </summary>
    protected void WriteNewFile(string FName, string uid)
    {
        string FinalFile = null;
        
        newFName = FName + "_part_" + uid;  // file name is appened
                     
        
        // Append changes FileParentPath itself, so a second call in the same request would add the
        // name again to the text already there.
        txtNewFilePath = @"c:\" + Convert.ToString(FileParentPath.Append(newFName));

        try
        {
               StreamWriter sw = new StreamWriter(txtNewFilePath);
               
               FinalFile = strBuilder.ToString();
                    
               sw.Write(FinalFile);
               sw.Close();
         }
        catch(Exception excp)
        {
            // Shows the error and rethrows, so BtnImport_Click's catch skips the import and sets
            // the same message.
            lblImportStatus.Text = excp.Message;
            throw;
        }
    }

    // VERPT FILE
    protected void WriteNewFile_VERPT(string FName1, string uid)
    {
        string FinalFile = null;

        newFName1 = FName1 + "_part_" + uid;  // file name is appened


        txtNewFilePath1 = @"c:\" + Convert.ToString(FileParentPath1.Append(newFName1));

        try
        {
            StreamWriter sw = new StreamWriter(txtNewFilePath1);

            FinalFile = strBuilder1.ToString();

            sw.Write(FinalFile);
            sw.Close();
        }
        catch (Exception excp)
        {
            lblImportStatus.Text = excp.Message;
            throw;
        }
    }
    
    
    /// <summary>
    /// True when the trimmed text converts to decimal with the current culture. Empty or whitespace
    /// text throws inside and gives false.
    /// </summary>
    public bool IsNumeric(string Value)
    {
        try
        {
            Convert.ToDecimal(Value.Trim());
            return true;
        }
        catch
        {
            return false;
        }
    }
    /// <summary>
    /// Counts characters that are not whitespace; " a b " gives 2.
    /// </summary>
    private static int CountNonSpaceCher(string Value)
    {
        int count = 0;
        foreach (char c in Value)
        {
            if (!Char.IsWhiteSpace(c))
            {
                count++;
            }
        }
        return count;
    }
}
