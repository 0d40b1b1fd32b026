// Part of the DevExpress stand-in: the grid, written from the pages' calls. It is a GridView with a filter row,
// a filter expression in DataView RowFilter syntax, and a CustomCallback raised by <ClientInstanceName>.PerformCallback(arg).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxGridView
{
    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters; }
        public string Parameters { get; private set; }
    }

    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    public class ASPxGridViewSettings
    {
        private readonly StateBag state;
        internal ASPxGridViewSettings(StateBag state) { this.state = state; }
        public bool ShowFilterRow
        {
            get { return (bool)(state["ShowFilterRow"] ?? false); }
            set { state["ShowFilterRow"] = value; }
        }
    }

    public class ASPxGridView : GridView
    {
        private bool filterCleared;

        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;

        public ASPxGridViewSettings Settings { get { return new ASPxGridViewSettings(ViewState); } }

        public string ClientInstanceName
        {
            get { return (string)ViewState["ClientInstanceName"] ?? ClientID; }
            set { ViewState["ClientInstanceName"] = value; }
        }

        /// <summary>Applied when bound; setting it also clears the filter row.</summary>
        public string FilterExpression
        {
            get { return (string)ViewState["FilterExpression"] ?? ""; }
            set { ViewState["FilterExpression"] = value; filterCleared = true; }
        }

        /// <summary>The rows as last bound, for the exporter.</summary>
        internal DataView BoundView { get; private set; }

        public void ClearSort()
        {
            Sort("", SortDirection.Ascending);
        }

        private string FilterText(int column)
        {
            return filterCleared || !Page.IsPostBack ? "" : Page.Request.Form[UniqueID + "$filter$" + column] ?? "";
        }

        private bool FilterRowShown
        {
            get { return Settings.ShowFilterRow || (!filterCleared && Page.IsPostBack && Page.Request.Form[UniqueID + "$filterrow"] != null); }
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            DataView view = data as DataView;
            if (view != null)
            {
                List<string> filters = new List<string>();
                if (FilterExpression != "") filters.Add("(" + FilterExpression + ")");
                for (int i = 0; i < view.Table.Columns.Count; i++)
                {
                    string text = FilterText(i);
                    if (text != "")
                        filters.Add("Convert([" + view.Table.Columns[i].ColumnName + "], 'System.String') LIKE '%" + text.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("*", "[*]") + "%'");
                }
                view.RowFilter = string.Join(" AND ", filters.ToArray());
                BoundView = view;
            }
            base.PerformDataBinding(data);
        }

        private string FilterRowHtml()
        {
            StringBuilder sb = new StringBuilder("<tr>");
            int cells = Columns.Count > 0 ? Columns.Count : BoundView.Table.Columns.Count;
            for (int i = 0; i < cells; i++)
            {
                int column = Columns.Count > 0 ? BoundView.Table.Columns.IndexOf(((BoundField)Columns[i]).DataField) : i;
                sb.Append("<td>");
                if (i == 0) sb.Append("<input type=\"hidden\" name=\"" + UniqueID + "$filterrow\" value=\"1\" />");
                sb.Append("<input type=\"text\" name=\"" + UniqueID + "$filter$" + column + "\" value=\""
                    + HttpUtility.HtmlAttributeEncode(FilterText(column)) + "\" onchange=\"this.form.submit()\" /></td>");
            }
            return sb.Append("</tr>").ToString();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (FilterRowShown && Page.IsPostBack) RequiresDataBinding = true; // the filter row's texts filter the rows anew
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string callback = Page.ClientScript.GetCallbackEventReference(this, "arg",
                "function(html){ var d = document.getElementById('" + ClientID + "_wrap'); d.outerHTML = html; }", "null", true);
            Page.ClientScript.RegisterStartupScript(typeof(ASPxGridView), ClientID,
                "window['" + ClientInstanceName + "'] = { PerformCallback: function(arg) { " + callback + "; } };", true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            StringWriter sw = new StringWriter();
            base.Render(new HtmlTextWriter(sw));
            string html = sw.ToString();
            if (FilterRowShown && BoundView != null)
            {
                int headerEnd = html.IndexOf("</tr>");
                html = headerEnd < 0 ? html + "<table>" + FilterRowHtml() + "</table>" : html.Insert(headerEnd + 5, FilterRowHtml());
            }
            writer.Write("<div id=\"" + ClientID + "_wrap\">" + html + "</div>");
        }

        protected override void RaiseCallbackEvent(string eventArgument)
        {
            if (CustomCallback != null) CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(eventArgument));
        }

        protected override string GetCallbackResult()
        {
            DataBind();
            StringWriter sw = new StringWriter();
            RenderControl(new HtmlTextWriter(sw));
            return sw.ToString();
        }
    }
}
