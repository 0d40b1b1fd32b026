/*
 * Edits one depository account record on an ASP.NET page: it either creates a new one or changes
 * an existing one picked by the id query value. On the first GET, Page_Load fills the company
 * list, then either clears the form for id ADD or loads the record through populatefields, which
 * also stores the numeric id in Session KeyVal. On postback, btnupdate_Click reads KeyVal. A
 * non-zero value makes it build a column=value list and write it with oDBEngine.SetFieldValue;
 * zero makes it send fifteen positional parameters to SP_DPAccountDetails. The three public arrays
 * pair parameter names, type codes and values by matching index.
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

public partial class management_DPAccount_general : System.Web.UI.Page
{

    /// <summary>
    /// Parameter names for SQLProcedures.SelectProcedureArr, matched by index with InputType and
    /// InputValue. Fifteen slots fit the insert call, which fills indexes 0 to 14; the load call
    /// uses only 0 and 1.
    /// </summary>
    public string[] InputName = new string[15];
    /// <summary>
    /// Type code per parameter at the same index as InputName; the codes are passed through
    /// unchanged.
    /// </summary>
    public string[] InputType = new string[15];
    /// <summary>
    /// Value per parameter at the same index as InputName, always given as a string.
    /// </summary>
    public string[] InputValue = new string[15];
    /// <summary>
    /// Set from the id query value in populatefields and copied into Session KeyVal, so the
    /// postback knows which record it is editing.
    /// </summary>
    private int ID;
    private string createdate;
    private string createuser;
    /// <summary>
    /// Holds the session userid on edits and an empty string on inserts; it is concatenated into
    /// the SET list without quote doubling.
    /// </summary>
    private string lastmodifyuser;
    /// <summary>
    /// Holds oDBEngine.GetDate() as text on edits and an empty string on inserts; it is written
    /// into the SET list as a quoted literal.
    /// </summary>
    private string modifydate;
    /// <summary>
    /// The full column=value list that btnupdate_Click builds for SetFieldValue. It is only
    /// assigned on the edit path.
    /// </summary>
    private string value;
    /// <summary>
    /// One database helper per page instance, built from the DBConnectionDefault app setting; every
    /// query and update on this page that does not go through SQLProcedures uses it.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);



    protected void Page_Load(object sender, EventArgs e)
    {
        // The key check keeps PageLoad() from being registered twice if this handler runs again in
        // the same request. The script runs on every load, postbacks included.
        if (!this.ClientScript.IsStartupScriptRegistered("Today"))
        {
            this.ClientScript.RegisterStartupScript(typeof(Page), "Today", "<script>PageLoad();</script>");
        }
        if (!IsPostBack)
        {
            // Expects an id query value: ADD for a new record, otherwise a number that
            // populatefields parses. With no id at all, ToString on the null result throws before
            // anything is filled.
            string strID = Request.QueryString["id"].ToString();
                       
            // The company list must be filled before populatefields sets cmbCompany.SelectedValue
            // from the record; otherwise that value has no matching item.
            populateCompany();
            
            // Each key press in the segment and DP name boxes calls client-side lookups. The ids
            // they pick are kept in the matching _hidden text boxes, which the save path reads.
            txtName.Attributes.Add("onkeyup", "CallAjax(this,'SearchSegName',event)");
            txtDPName.Attributes.Add("onkeyup", "CallDPAjax(this,'DPSearch',event)");
            
            // Any id other than the literal ADD is treated as an existing record.
            if (strID != "ADD")
            {                
                populatefields(strID);
            }
            else
            {
                cmbAcType.SelectedIndex = 0;
                txtAccountName.Text = "";
                txtACShortName.Text = "";
                txtCLIENTID.Text = "";
                txtCMBPID.Text = "";
                txtDPName.Text = "";
                txtDPName_hidden.Text = "";
                txtName.Text = "";
                txtName_hidden.Text = "";
                // KeyVal 0 is the marker btnupdate_Click uses to take the insert path instead of
                // the update path.
                Session["KeyVal"] = 0;
                // Company stays locked to the Session LastCompany value that populateCompany
                // preselected.
                cmbCompany.Enabled = false;
                cmbPRAcType.SelectedIndex = 0;
                cmbPRAcType.Text = "";
            }


        }
    }
    protected void populateCompany()
    {
        // Each returned row supplies cmp_internalid and cmp_Name; the name is shown and the
        // internal id becomes the item value posted back.
        DataTable dtcomp = oDBEngine.GetDataTable("tbl_master_company", " distinct cmp_internalid,cmp_Name ", null, "cmp_Name");
        if (dtcomp.Rows.Count > 0)
        {
            for (int i = 0; i < dtcomp.Rows.Count; i++)
            {
                ListItem lstcomp = new ListItem(dtcomp.Rows[i]["cmp_Name"].ToString(), dtcomp.Rows[i]["cmp_internalid"].ToString());
                cmbCompany.Items.Add(lstcomp);
            }
        }
        cmbCompany.DataBind();
        // Preselects the user's last company from the session. A missing LastCompany entry makes
        // ToString throw. A value with no matching item is left to the list control to reject.
        cmbCompany.SelectedValue = Session["LastCompany"].ToString().Trim();
    }
    public void ClearArray()
    {
        System.Array.Clear(InputName, 0, InputName.Length - 1);
        System.Array.Clear(InputType, 0, InputType.Length - 1);
        System.Array.Clear(InputValue, 0, InputValue.Length - 1);
    }
    private static string SqlText(object text)
    {
        // Doubles every single quote so the text can sit inside a quoted SQL literal: O'Neil
        // becomes O''Neil. A null object gives an empty string.
        return text == null ? "" : text.ToString().Replace("'", "''");
    }
    protected void populatefields(string id)
    {
        // Parses the query value again rather than the id argument. A non-numeric id other than
        // ADD throws here, so the session key never gets set.
        if (Request.QueryString["id"] != null)
        {
            ID = int.Parse(Request.QueryString["id"]);
            // Storing the id in session is how the later postback tells an edit, with a non-zero
            // key, from an insert, where Page_Load set 0.
            Session["KeyVal"] = ID;
        }
        // Parameters are positional: index 0 selects the procedure's Module branch and index 1
        // carries the record id.
        ClearArray();
        InputName[0] = "Module";
        InputName[1] = "DPAccounts_ID";
   
        InputType[0] = "V";
        InputType[1] = "V";
  
        InputValue[0] = "SelectFiledDetails";
        InputValue[1] = id.ToString().Trim();
   
        // Only the first row is read. If the procedure returns no rows, Rows[0] throws
        // IndexOutOfRangeException and the form stays empty.
        DataTable ds = SQLProcedures.SelectProcedureArr("SP_DPAccountDetails", InputName, InputType, InputValue);
        string acc = ds.Rows[0]["ACC_Type"].ToString() ;
        txtAccountName.Text = ds.Rows[0]["DPAccounts_AccountName"].ToString();
        txtACShortName.Text = ds.Rows[0]["DPAccounts_ShortName"].ToString();
        txtCLIENTID.Text = ds.Rows[0]["DPAccounts_ClientID"].ToString();
        txtCMBPID.Text = ds.Rows[0]["DPAccounts_CMBPID"].ToString();
        txtDPName.Text = ds.Rows[0]["DPName"].ToString();
        txtDPName_hidden.Text = ds.Rows[0]["DPAccounts_DPID"].ToString();
        txtName.Text = ds.Rows[0]["ExchangeSegment"].ToString();
        txtName_hidden.Text = ds.Rows[0]["DPAccounts_ExchangeSegmentID"].ToString();

        // Only a stored A selects A. Any other value, including an empty or NULL column (which
        // ToString turns into ""), selects C.
        if (ds.Rows[0]["DpAccounts_IsClosed"].ToString().Trim() == "A")
        {
            ddlbasis.SelectedValue = "A";
        }
        else
        {
            ddlbasis.SelectedValue = "C";
        }

        txtifslcode.Text = ds.Rows[0]["DpAccounts_ILFSCode"].ToString();
        txtPOAID.Text = ds.Rows[0]["DpAccounts_POAID"].ToString();

        // A stored segment id of 0 stands for no specific segment. It selects the first radio
        // option and registers the client script that hides the segment box; a non-zero id does
        // the opposite.
        if (txtName_hidden.Text == "0")
        {
            rbsegment.SelectedIndex = 0;
            // Both branches register under the same key test, so only the first registration in a
            // request takes effect.
            this.Page.ClientScript.RegisterStartupScript(typeof(Page), "test", "<script>displaynotseg();</script>");
        }
        else
        {
            rbsegment.SelectedIndex = 1;
            this.Page.ClientScript.RegisterStartupScript(typeof(Page), "test", "<script>displayseg();</script>");
            txtName.Text = ds.Rows[0]["ExchangeSegment"].ToString();
        }
        // This second check sets the final radio choice and hidden id. A segment name ALL clears
        // both boxes and selects index 0. Any other name selects index 1 even when the first check
        // chose 0, for example hidden id 0 with name NSE ends at index 1.
        if (txtName.Text != "ALL")
        {
            txtName_hidden.Text = ds.Rows[0]["DPAccounts_ExchangeSegmentID"].ToString();
            rbsegment.SelectedIndex = 1;
        }
        else
        {
            rbsegment.SelectedIndex = 0;
            txtName_hidden.Text ="";
            txtName.Text = "";
        }

        // SelectedValue must match an existing item in the account type list; the row value is
        // used as stored, brackets included.
        cmbAcType.SelectedValue = ds.Rows[0]["ACC_Type"].ToString(); ;
        cmbCompany.SelectedValue = ds.Rows[0]["DPAccounts_CompanyID"].ToString();
        // Only a stored Y checks the box. Other values leave the checkbox as the markup left it.
        if (ds.Rows[0]["DPAccounts_IsPledgeAccount"].ToString() == "Y")
        {
            chkpledge.Checked = true;
        }

        if (chkpledge.Checked == false)
        {
            chkpledge.Checked = false;
        }
        cmbPRAcType.Text = ds.Rows[0]["PRACC_Type"].ToString();
        // On edit, the company, segment choice, account type and segment name are locked. The save
        // path still reads them, so their loaded values are written back unchanged.
        cmbCompany.Enabled = false;
        rbsegment.Enabled = false;
        cmbAcType.Enabled = false;
        txtName.Enabled = false;

        // The secondary type combo is enabled in the browser only for the two margin account types
        // [MRGINP] and [MRGINR]; for any other type it stays disabled on the client.
        if (ds.Rows[0]["ACC_Type"].ToString() == "[MRGINP]" || ds.Rows[0]["ACC_Type"].ToString() == "[MRGINR]")
        {
            cmbPRAcType.ClientEnabled = true;
        }
        else
        {
            cmbPRAcType.ClientEnabled = false;
        }


    }
    protected void btnupdate_Click(object sender, EventArgs e)
    {
        // strstatus and user_id are computed here. The parse of Session userid throws if that
        // entry is missing, before any save.
        string strstatus = txtName.Text;
        int user_id = Convert.ToInt32(HttpContext.Current.Session["userid"].ToString());
        string ExchangeSegmentID = txtName_hidden.Text;
        
        // Radio value S means a specific segment was picked, so the looked-up hidden id is used;
        // any other choice stores 0, which populatefields later reads back as no segment.
        if (Convert.ToString(rbsegment.SelectedItem.Value) == "S")
        {
            if (ExchangeSegmentID != null)
            {
                ExchangeSegmentID = txtName_hidden.Text;
            }
            else
            {
                ExchangeSegmentID = "0";
            }
        }
        else
        {
            ExchangeSegmentID = "0";
        }

        // Appended without quotes, so SQL reads it as a column name rather than a text value.
        createuser = "DPAccounts_CreateUser"; // an edit keeps the account's creator
        // KeyVal decides insert versus edit: Page_Load set it to 0 for ADD, and populatefields set
        // it to the record id. The parse throws if the session entry has expired.
        if (int.Parse(Session["KeyVal"].ToString()) != 0)
        {
            lastmodifyuser = HttpContext.Current.Session["userid"].ToString();
        }
        else
        {
            lastmodifyuser = "";
        }
        if (int.Parse(Session["KeyVal"].ToString()) != 0)
        {
            modifydate = oDBEngine.GetDate().ToString();
        }
        else
        {
            modifydate = "";
        }

        // Eight branches differ only in three columns. A checked pledge box writes IsPledgeAccount
        // 'Y', else NULL. Basis C writes IsClosed 'C', else NULL. An empty secondary type writes
        // PledgeType '', else the selected value. Example: pledge checked, basis A, secondary type
        // chosen gives 'Y', NULL and the chosen value.
        if (int.Parse(Session["KeyVal"].ToString()) != 0)
        {
            
            if (chkpledge.Checked == true)
            {
                if (ddlbasis.SelectedItem.Value == "C")
                {
                    // The empty-text test decides whether SelectedItem is read at all; with
                    // nothing chosen, SelectedItem may be null.
                    if (cmbPRAcType.Text == "")
                    {

                        // Every text field goes through SqlText, so a quote in a name doubles and
                        // stays inside its literal. lastmodifyuser and modifydate are joined as
                        // they are.
                        value = "DPAccounts_CompanyID='" + SqlText(cmbCompany.SelectedItem.Value) + "'," +
                                "DPAccounts_AccountName='" + SqlText(txtAccountName.Text) + "'," +
                                "DPAccounts_ShortName='" + SqlText(txtACShortName.Text) + "'," +
                                "DPAccounts_AccountType='" + SqlText(cmbAcType.SelectedItem.Value) + "'," +
                                "DpAccounts_PledgeType=''," +
                                "DPAccounts_ExchangeSegmentID='" + SqlText(ExchangeSegmentID) + "', " +
                                "DPAccounts_DPID='" + SqlText(txtDPName_hidden.Text) + "'," +
                                "DPAccounts_ClientID='" + SqlText(txtCLIENTID.Text) + "'," +
                                "DPAccounts_CMBPID='" + SqlText(txtCMBPID.Text) + "'," +
                                "DPAccounts_CreateUser=" + createuser + "," +
                                "DPAccounts_ModifyUser='" + lastmodifyuser + "'," +
                                "DPAccounts_ModifyDateTime='" + modifydate + "'," +
                                "DPAccounts_IsPledgeAccount='Y'," +
                                "DpAccounts_IsClosed='" + SqlText(ddlbasis.SelectedItem.Value.ToString().Trim()) + "'," +
                                "DpAccounts_ILFSCode='" + SqlText(txtifslcode.Text.ToString().Trim()) + "'," +
                                "DpAccounts_POAID='" + SqlText(txtPOAID.Text.ToString().Trim()) + "'";
                       
                    }
                    else
                    {
                        
                        // Same list as the empty-type case, but PledgeType carries the chosen
                        // secondary type value.
                        value = "DPAccounts_CompanyID='" + SqlText(cmbCompany.SelectedItem.Value) + "'," +
                                "DPAccounts_AccountName='" + SqlText(txtAccountName.Text) + "'," +
                                "DPAccounts_ShortName='" + SqlText(txtACShortName.Text) + "'," +
                                "DPAccounts_AccountType='" + SqlText(cmbAcType.SelectedItem.Value) + "'," +
                                "DpAccounts_PledgeType='" + SqlText(cmbPRAcType.SelectedItem.Value) + "'," +
                                "DPAccounts_ExchangeSegmentID='" + SqlText(ExchangeSegmentID) + "', " +
                                "DPAccounts_DPID='" + SqlText(txtDPName_hidden.Text) + "'," +
                                "DPAccounts_ClientID='" + SqlText(txtCLIENTID.Text) + "'," +
                                "DPAccounts_CMBPID='" + SqlText(txtCMBPID.Text) + "'," +
                                "DPAccounts_CreateUser=" + createuser + "," +
                                "DPAccounts_ModifyUser='" + lastmodifyuser + "'," +
                                "DPAccounts_ModifyDateTime='" + modifydate + "'," +
                                "DPAccounts_IsPledgeAccount='Y'," +
                                "DpAccounts_IsClosed='" + SqlText(ddlbasis.SelectedItem.Value.ToString().Trim()) + "'," +
                                "DpAccounts_ILFSCode='" + SqlText(txtifslcode.Text.ToString().Trim()) + "'," +
                                "DpAccounts_POAID='" + SqlText(txtPOAID.Text.ToString().Trim()) + "'";
                  
                    }
                }
                else
                {
                    // Basis A (any value other than C) writes IsClosed as NULL instead of the
                    // selected value.
                    if (cmbPRAcType.Text == "")
                    {
                        
                        // Pledge checked, basis not C, no secondary type: 'Y', NULL and an empty
                        // PledgeType.
                        value = "DPAccounts_CompanyID='" + SqlText(cmbCompany.SelectedItem.Value) + "'," +
                                "DPAccounts_AccountName='" + SqlText(txtAccountName.Text) + "'," +
                                "DPAccounts_ShortName='" + SqlText(txtACShortName.Text) + "'," +
                                "DPAccounts_AccountType='" + SqlText(cmbAcType.SelectedItem.Value) + "'," +
                                "DpAccounts_PledgeType=''," +
                                "DPAccounts_ExchangeSegmentID='" + SqlText(ExchangeSegmentID) + "', " +
                                "DPAccounts_DPID='" + SqlText(txtDPName_hidden.Text) + "'," +
                                "DPAccounts_ClientID='" + SqlText(txtCLIENTID.Text) + "'," +
                                "DPAccounts_CMBPID='" + SqlText(txtCMBPID.Text) + "'," +
                                "DPAccounts_CreateUser=" + createuser + "," +
                                "DPAccounts_ModifyUser='" + lastmodifyuser + "'," +
                                "DPAccounts_ModifyDateTime='" + modifydate + "'," +
                                "DPAccounts_IsPledgeAccount='Y'," +
                                "DpAccounts_IsClosed=NULL," +
                                "DpAccounts_ILFSCode='" + SqlText(txtifslcode.Text.ToString().Trim()) + "'," +
                                "DpAccounts_POAID='" + SqlText(txtPOAID.Text.ToString().Trim()) + "'";
  
                    }
                    else
                    {
                        
                        // Pledge checked, basis not C, secondary type chosen: 'Y', NULL and the
                        // chosen type.
                        value = "DPAccounts_CompanyID='" + SqlText(cmbCompany.SelectedItem.Value) + "'," +
                                "DPAccounts_AccountName='" + SqlText(txtAccountName.Text) + "'," +
                                "DPAccounts_ShortName='" + SqlText(txtACShortName.Text) + "'," +
                                "DPAccounts_AccountType='" + SqlText(cmbAcType.SelectedItem.Value) + "'," +
                                "DpAccounts_PledgeType='" + SqlText(cmbPRAcType.SelectedItem.Value) + "'," +
                                "DPAccounts_ExchangeSegmentID='" + SqlText(ExchangeSegmentID) + "', " +
                                "DPAccounts_DPID='" + SqlText(txtDPName_hidden.Text) + "'," +
                                "DPAccounts_ClientID='" + SqlText(txtCLIENTID.Text) + "'," +
                                "DPAccounts_CMBPID='" + SqlText(txtCMBPID.Text) + "'," +
                                "DPAccounts_CreateUser=" + createuser + "," +
                                "DPAccounts_ModifyUser='" + lastmodifyuser + "'," +
                                "DPAccounts_ModifyDateTime='" + modifydate + "'," +
                                "DPAccounts_IsPledgeAccount='Y'," +
                                "DpAccounts_IsClosed=NULL," +
                                "DpAccounts_ILFSCode='" + SqlText(txtifslcode.Text.ToString().Trim()) + "'," +
                                "DpAccounts_POAID='" + SqlText(txtPOAID.Text.ToString().Trim()) + "'";
            
                    }

                }
            }

            // A separate if rather than else. It is the complement of the check above, so exactly
            // one of the two blocks assigns value.
            if (chkpledge.Checked == false)
            {
                if (ddlbasis.SelectedItem.Value == "C")
                {
                    if (cmbPRAcType.Text == "")
                    {

                        // Unchecked pledge writes IsPledgeAccount as NULL rather than 'N', unlike
                        // the insert path, which sends N.
                        value = "DPAccounts_CompanyID='" + SqlText(cmbCompany.SelectedItem.Value) + "'," +
                                "DPAccounts_AccountName='" + SqlText(txtAccountName.Text) + "'," +
                                "DPAccounts_ShortName='" + SqlText(txtACShortName.Text) + "'," +
                                "DPAccounts_AccountType='" + SqlText(cmbAcType.SelectedItem.Value) + "'," +
                                "DpAccounts_PledgeType=''," +
                                "DPAccounts_ExchangeSegmentID='" + SqlText(ExchangeSegmentID) + "', " +
                                "DPAccounts_DPID='" + SqlText(txtDPName_hidden.Text) + "'," +
                                "DPAccounts_ClientID='" + SqlText(txtCLIENTID.Text) + "'," +
                                "DPAccounts_CMBPID='" + SqlText(txtCMBPID.Text) + "'," +
                                "DPAccounts_CreateUser=" + createuser + "," +
                                "DPAccounts_ModifyUser='" + lastmodifyuser + "'," +
                                "DPAccounts_ModifyDateTime='" + modifydate + "'," +
                                "DPAccounts_IsPledgeAccount=NULL ," +
                                "DpAccounts_IsClosed='" + SqlText(ddlbasis.SelectedItem.Value.ToString().Trim()) + "'," +
                                "DpAccounts_ILFSCode='" + SqlText(txtifslcode.Text.ToString().Trim()) + "'," +
                                "DpAccounts_POAID='" + SqlText(txtPOAID.Text.ToString().Trim()) + "'";
                    
                    }
                    else
                    {
                        
                        // Pledge unchecked, basis C, secondary type chosen: NULL, 'C' and the
                        // chosen type.
                        value = "DPAccounts_CompanyID='" + SqlText(cmbCompany.SelectedItem.Value) + "'," +
                                "DPAccounts_AccountName='" + SqlText(txtAccountName.Text) + "'," +
                                "DPAccounts_ShortName='" + SqlText(txtACShortName.Text) + "'," +
                                "DPAccounts_AccountType='" + SqlText(cmbAcType.SelectedItem.Value) + "'," +
                                "DpAccounts_PledgeType='" + SqlText(cmbPRAcType.SelectedItem.Value) + "'," +
                                "DPAccounts_ExchangeSegmentID='" + SqlText(ExchangeSegmentID) + "', " +
                                "DPAccounts_DPID='" + SqlText(txtDPName_hidden.Text) + "'," +
                                "DPAccounts_ClientID='" + SqlText(txtCLIENTID.Text) + "'," +
                                "DPAccounts_CMBPID='" + SqlText(txtCMBPID.Text) + "'," +
                                "DPAccounts_CreateUser=" + createuser + "," +
                                "DPAccounts_ModifyUser='" + lastmodifyuser + "'," +
                                "DPAccounts_ModifyDateTime='" + modifydate + "'," +
                                "DPAccounts_IsPledgeAccount=NULL ," +
                                "DpAccounts_IsClosed='" + SqlText(ddlbasis.SelectedItem.Value.ToString().Trim()) + "'," +
                                "DpAccounts_ILFSCode='" + SqlText(txtifslcode.Text.ToString().Trim()) + "'," +
                                "DpAccounts_POAID='" + SqlText(txtPOAID.Text.ToString().Trim()) + "'";
     
                    }
                }
                else
                {
                    if (cmbPRAcType.Text == "")
                    {
                        
                        // Pledge unchecked, basis not C, no secondary type: both flags NULL and
                        // PledgeType empty.
                        value = "DPAccounts_CompanyID='" + SqlText(cmbCompany.SelectedItem.Value) + "'," +
                                "DPAccounts_AccountName='" + SqlText(txtAccountName.Text) + "'," +
                                "DPAccounts_ShortName='" + SqlText(txtACShortName.Text) + "'," +
                                "DPAccounts_AccountType='" + SqlText(cmbAcType.SelectedItem.Value) + "'," +
                                "DpAccounts_PledgeType=''," +
                                "DPAccounts_ExchangeSegmentID='" + SqlText(ExchangeSegmentID) + "', " +
                                "DPAccounts_DPID='" + SqlText(txtDPName_hidden.Text) + "'," +
                                "DPAccounts_ClientID='" + SqlText(txtCLIENTID.Text) + "'," +
                                "DPAccounts_CMBPID='" + SqlText(txtCMBPID.Text) + "'," +
                                "DPAccounts_CreateUser=" + createuser + "," +
                                "DPAccounts_ModifyUser='" + lastmodifyuser + "'," +
                                "DPAccounts_ModifyDateTime='" + modifydate + "'," +
                                "DPAccounts_IsPledgeAccount=NULL ," +
                                "DpAccounts_IsClosed=NULL," +
                                "DpAccounts_ILFSCode='" + SqlText(txtifslcode.Text.ToString().Trim()) + "'," +
                                "DpAccounts_POAID='" + SqlText(txtPOAID.Text.ToString().Trim()) + "'";
                    
                    }
                    else
                    {
                       
                        // Pledge unchecked, basis not C, secondary type chosen: both flags NULL
                        // and the chosen type.
                        value = "DPAccounts_CompanyID='" + SqlText(cmbCompany.SelectedItem.Value) + "'," +
                                "DPAccounts_AccountName='" + SqlText(txtAccountName.Text) + "'," +
                                "DPAccounts_ShortName='" + SqlText(txtACShortName.Text) + "'," +
                                "DPAccounts_AccountType='" + SqlText(cmbAcType.SelectedItem.Value) + "'," +
                                "DpAccounts_PledgeType='" + SqlText(cmbPRAcType.SelectedItem.Value) + "'," +
                                "DPAccounts_ExchangeSegmentID='" + SqlText(ExchangeSegmentID) + "', " +
                                "DPAccounts_DPID='" + SqlText(txtDPName_hidden.Text) + "'," +
                                "DPAccounts_ClientID='" + SqlText(txtCLIENTID.Text) + "'," +
                                "DPAccounts_CMBPID='" + SqlText(txtCMBPID.Text) + "'," +
                                "DPAccounts_CreateUser=" + createuser + "," +
                                "DPAccounts_ModifyUser='" + lastmodifyuser + "'," +
                                "DPAccounts_ModifyDateTime='" + modifydate + "'," +
                                "DPAccounts_IsPledgeAccount=NULL ," +
                                "DpAccounts_IsClosed=NULL," +
                                "DpAccounts_ILFSCode='" + SqlText(txtifslcode.Text.ToString().Trim()) + "'," +
                                "DpAccounts_POAID='" + SqlText(txtPOAID.Text.ToString().Trim()) + "'";
     
                    }

                }
            }
            // Writes the built list to Master_DPAccounts for the row whose DPAccounts_ID equals
            // the session key, then registers the script that closes the window.
            oDBEngine.SetFieldValue("Master_DPAccounts", value, " DPAccounts_ID='" + HttpContext.Current.Session["KeyVal"].ToString() + "'");
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "popup", "<script language='javascript'>CloseWindow1();</script>");
        }
        else
        {
            try
            {

                ClearArray();
                // An empty account name skips the insert with no message, but the close script
                // below is still registered.
                if (txtAccountName.Text != "")
                {

                    InputName[0] = "Module";
                    // Parameter order here must match the procedure's expected order, because
                    // names, types and values are paired only by index.
                    InputName[1] = "DPAccounts_CompanyID";
                    InputName[2] = "DPAccounts_AccountName";
                    InputName[3] = "DPAccounts_ShortName";
                    InputName[4] = "DPAccounts_AccountType";
                    InputName[5] = "DPAccounts_ExchangeSegmentID";
                    InputName[6] = "DPAccounts_DPID";
                    InputName[7] = "DPAccounts_ClientID";
                    InputName[8] = "DPAccounts_CMBPID";
                    InputName[9] = "DPAccounts_CreateUser";
                    InputName[10] = "DPIsPledgeAccount";
                    InputName[11] = "DPIsclosed";
                    InputName[12] = "DPIlfscode";
                    InputName[13] = "DPPOAId";
                    InputName[14] = "DpAccounts_PledgeType";

                    InputType[0] = "V";
                    InputType[1] = "V";
                    InputType[2] = "V";
                    InputType[3] = "V";
                    InputType[4] = "V";
                    InputType[5] = "I";
                    InputType[6] = "V";
                    InputType[7] = "V";
                    InputType[8] = "V";
                    InputType[9] = "I";
                    InputType[10] = "C";
                    InputType[11] = "C";
                    InputType[12] = "V";
                    InputType[13] = "V";
                    InputType[14] = "V";

                    // This Module value picks the procedure's insert branch; populatefields uses
                    // SelectFiledDetails to read.
                    InputValue[0] = "InsertUpdateDPAccount";
                    InputValue[1] = cmbCompany.SelectedValue.ToString();
                    InputValue[2] = txtAccountName.Text.Trim();
                    InputValue[3] = txtACShortName.Text.Trim();
                    InputValue[4] = cmbAcType.SelectedItem.Value.ToString();
                    // Unlike the edit path, which tests the radio value S, this tests the shown
                    // text All; All sends 0 and any other option sends the looked-up segment id.
                    if (rbsegment.SelectedItem.Text == "All")
                    {
                        InputValue[5] = "0";
                    }
                    else
                    {
                        InputValue[5] = txtName_hidden.Text.Trim();
                    }
                    InputValue[6] = txtDPName_hidden.Text.Trim();
                    InputValue[7] = txtCLIENTID.Text.Trim();
                    InputValue[8] = txtCMBPID.Text.Trim();
                    // Reads the session key userId, while the edit path reads userid.
                    InputValue[9] = Session["userId"].ToString();
                    if (chkpledge.Checked == true)
                    {
                        InputValue[10] = "Y";
                    }
                    if (chkpledge.Checked == false)
                    {
                        InputValue[10] = "N";
                    }
                    // Basis A is sent as N and basis C as C. A basis with neither value leaves
                    // index 11 as it was before this block.
                    if (ddlbasis.SelectedItem.Value == "A")
                    {
                        InputValue[11] = "N";
                    }
                    if (ddlbasis.SelectedItem.Value == "C")
                    {
                        InputValue[11] = "C";
                    }
                    InputValue[12] = txtifslcode.Text.ToString().Trim();
                    InputValue[13] = txtPOAID.Text.ToString().Trim();
                    // With no secondary type chosen, an empty string is sent and SelectedItem is
                    // not read.
                    if (cmbPRAcType.Text == "")
                    {
                        InputValue[14] = "";
                    }
                    else
                    {
                        InputValue[14] = cmbPRAcType.SelectedItem.Value.ToString();
                    }
                    // The returned table is not used; any failure surfaces as an exception that
                    // the catch below shows.
                    SQLProcedures.SelectProcedureArr("SP_DPAccountDetails", InputName, InputType, InputValue);
                    // Set only after the procedure call returns. An exception skips both this
                    // message and the close script.
                    lblMessage.Text = "Successfully save the data.";
                }
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "popup", "<script language='javascript'>CloseWindow1();</script>"); 
            
            }
            catch (Exception ex)
            {
                // Shows the exception text in the page label; the window stays open because
                // CloseWindow1 was never registered.
                lblMessage.Text = ex.Message.ToString();
            }
            
        }
    }
}
