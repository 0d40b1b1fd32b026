// Part of the DevExpress stand-in: the date edit and the combo box, written from the pages' calls.
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    /// <summary>A text box holding a date in EditFormatString; Value is the DateTime (or null), kept within MinDate and MaxDate.</summary>
    public class ASPxDateEdit : TextBox
    {
        public string EditFormatString
        {
            get { return (string)ViewState["EditFormatString"] ?? ""; }
            set { ViewState["EditFormatString"] = value; }
        }

        public DateTime MinDate
        {
            get { return (DateTime)(ViewState["MinDate"] ?? DateTime.MinValue); }
            set { ViewState["MinDate"] = value; }
        }

        public DateTime MaxDate
        {
            get { return (DateTime)(ViewState["MaxDate"] ?? DateTime.MaxValue); }
            set { ViewState["MaxDate"] = value; }
        }

        public object Value
        {
            get
            {
                DateTime date;
                bool ok = EditFormatString == ""
                    ? DateTime.TryParse(Text, out date)
                    : DateTime.TryParseExact(Text, EditFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
                if (!ok) return null;
                if (date < MinDate) return MinDate;
                if (date > MaxDate) return MaxDate;
                return date;
            }
            set
            {
                Text = value == null ? "" : EditFormatString == "" ? ((DateTime)value).ToShortDateString()
                    : ((DateTime)value).ToString(EditFormatString, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>A drop-down whose Text is the selected item's text; ClientEnabled false renders it disabled.</summary>
    public class ASPxComboBox : DropDownList
    {
        public override string Text
        {
            get { return SelectedItem == null ? "" : SelectedItem.Text; }
            set
            {
                ListItem item = Items.FindByText(value ?? "");
                if (item != null) SelectedIndex = Items.IndexOf(item);
            }
        }

        public bool ClientEnabled
        {
            get { return (bool)(ViewState["ClientEnabled"] ?? true); }
            set { ViewState["ClientEnabled"] = value; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!ClientEnabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            base.AddAttributesToRender(writer);
        }
    }
}
