/*
 * Lists DP charge heads from Master_DPCharge in a DevExpress grid and lets the user export them as
 * PDF, XLS, RTF or CSV. Page_Load sets the select command and rebinds on every request, including
 * postbacks. The export combo's value, 1 to 4, picks the exporter method. Grid callbacks can turn
 * on the filter row or clear the filter, and each callback then drops any sorting and rebinds.
 */
using System;
using System.Linq;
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

public partial class management_DpChargeHeads : System.Web.UI.Page
{

    #region Class Variables
    DBEngine oDBEngine = new DBEngine(string.Empty);

    #endregion

    #region Page Prevent
    /// <summary>
    /// Checks access for the current URL only on the first request.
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
            // SignOff is registered without stopping the load, so the query and bind below still
            // run.
            if (HttpContext.Current.Session["userid"] == null)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            }
           
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
            // The command is set before DataBind on every load, so each postback queries the table
            // again.
            DpChargeHeadsGridDataSource.SelectCommand = @"select DPCharge_ID,DPCharge_Code,DPCharge_Name,DPCharge_StaxApplicable from Master_DPCharge";

            DpChargeHeadsGrid.DataBind();
    }

#endregion

    #region Export
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // int.Parse throws when the value is not a number, and values outside 1 to 4 match no case
        // and export nothing.
        int value = int.Parse(cmbExport.SelectedItem.Value.ToString());

        switch (value)
        {
            case 1:
                exporter.WritePdfToResponse();
                break;

            case 2:
                exporter.WriteXlsToResponse();
                break;

            case 3:
                exporter.WriteRtfToResponse();
                break;

            case 4:
                exporter.WriteCsvToResponse();
                break;
        }
    }
    #endregion

    #region Custom Callback
    protected void DpChargeHeadsGrid_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        //Filter By Searchbox
        if (e.Parameters == "s")
        {
            DpChargeHeadsGrid.Settings.ShowFilterRow = true;
        }

        if (e.Parameters == "All")
        {
            DpChargeHeadsGrid.FilterExpression = string.Empty;
        }

        // Sorting is cleared on every callback, whatever the parameter, before the grid is bound
        // again.
        DpChargeHeadsGrid.ClearSort();

        //Bind the Grid After All Operations
        DpChargeHeadsGrid.DataBind();
    }
    #endregion
}
