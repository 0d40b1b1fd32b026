/*
 * Formats decimals and date text for display and serializes a DataTable into one XML string; the
 * methods share no state, so each call stands alone.
 */
using System;
using System.Data;
using System.Globalization;
using System.Security;
using System.Text;

/// <summary>Formats dates and numbers, and turns tables into the XML that the xml… procedures read.</summary>
public class Converter
{
    public string GetDateFormat(string kind)
    {
        // Only the kind "Date" maps to a pattern; any other kind comes back unchanged.
        return kind == "Date" ? "dd-MM-yyyy" : kind;
    }

    /// <summary>&lt;NewDataSet&gt;&lt;Table&gt;&lt;Column&gt;value&lt;/Column&gt;…&lt;/Table&gt;…&lt;/NewDataSet&gt;, null cells left out.</summary>
    public string ConvertDataTableToXML(DataTable dt)
    {
        StringBuilder sb = new StringBuilder("<NewDataSet>");
        foreach (DataRow row in dt.Rows)
        {
            sb.Append("<Table>");
            foreach (DataColumn col in dt.Columns)
            {
                object v = row[col];
                if (v == DBNull.Value) continue;
                // Values other than dates use the invariant culture, so 1.5 stays "1.5" under any
                // thread culture.
                string text = v is DateTime ? ((DateTime)v).ToString("yyyy-MM-ddTHH:mm:ss") : Convert.ToString(v, CultureInfo.InvariantCulture);
                sb.Append("<" + col.ColumnName + ">" + SecurityElement.Escape(text) + "</" + col.ColumnName + ">");
            }
            sb.Append("</Table>");
        }
        return sb.Append("</NewDataSet>").ToString();
    }

    public string getFormattedvalueWithounDecimalPlaceOriginalSign(decimal value)
    {
        // Rounds to a whole number with the current culture's group separator and keeps the sign:
        // -1234.5 gives "-1,235" under en-US.
        return value.ToString("#,##0");
    }

    public string getFormattedvaluecheckorginaldecimaltwoorfour(decimal value)
    {
        // Two places when the value has at most two decimals, else four: 12.5 times 100 is 1250, a
        // whole number, so "12.50"; 12.345 times 100 is 1234.5, so "12.3450".
        return value.ToString(value * 100 == decimal.Truncate(value * 100) ? "0.00" : "0.0000");
    }

    public string ArrangeDate2(string date)
    {
        // The text is parsed with the current culture, and text that cannot be parsed throws
        // FormatException.
        return Convert.ToDateTime(date).ToString("dd MMM yyyy");
    }
}
