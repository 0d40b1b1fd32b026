/*
 * Shows the client grid page. On the first request it checks page access for the current URL, and
 * on every load it registers the client height() script. A grid callback with parameter "s" turns
 * on the filter row, and one with "All" clears any filter expression.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;
using DevExpress.Data.PLinq;
using DevExpress.Data.PLinq.Helpers;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;
using DevExpress.PivotGrid;
using DevExpress.PivotGrid.WebForms;
using DevExpress.Web.ASPxPopupControl;

public partial class management_frmNsdlClients_Main : System.Web.UI.Page
{

    #region Class Variables
    DBEngine oDBEngine = new DBEngine(string.Empty);

    #endregion

    #region Prevent Refresh Page

    /// <summary>
    /// The access check runs only on the first request, not on postbacks.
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

    #region Page Load

    protected void Page_Load(object sender, EventArgs e)
    {
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "CallHeight", "<script language='JavaScript'>height();</script>");
    }

    #endregion

    #region Custom Callback Grid

    protected void ClientGrid_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameters other than "s" and "All" leave the grid as it was.
        if (e.Parameters == "s")
        {
            ClientGrid.Settings.ShowFilterRow = true;
        }

        if (e.Parameters == "All")
        {
            ClientGrid.FilterExpression = string.Empty;
        }
    }

    #endregion
}
