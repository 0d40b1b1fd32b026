/*
 * Builds SQL text from caller-supplied fragments and runs it on a connection string chosen once in
 * the constructor. It returns tables, 2-D string arrays, affected-row counts or the database
 * clock. The page-access check reuses GetDataTable to look up the signed-in user's row for the
 * current path and redirects to the sign-in page when none is found. Each call opens and closes
 * its own connection.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Web;

/// <summary>Plain SQL against the site's database, and the page-access check.</summary>
public class DBEngine
{
    private readonly string connectionString;

    public DBEngine(string connection)
    {
        // A null or empty argument falls back to the DBConnectionDefault app setting, which is
        // used as the connection string itself.
        connectionString = string.IsNullOrEmpty(connection) ? ConfigurationManager.AppSettings["DBConnectionDefault"] : connection;
    }

    public DataTable GetDataTable(string table, string fields, string where)
    {
        return GetDataTable(table, fields, where, null);
    }

    public DataTable GetDataTable(string table, string fields, string where, string orderBy)
    {
        // Fragments are joined as given, so callers pass valid SQL and quote their own values;
        // where and order by are added only when non-empty.
        string sql = "select " + fields + " from " + table;
        if (!string.IsNullOrEmpty(where)) sql += " where " + where;
        if (!string.IsNullOrEmpty(orderBy)) sql += " order by " + orderBy;
        DataTable dt = new DataTable();
        using (SqlDataAdapter da = new SqlDataAdapter(sql, connectionString))
        {
            // Fill opens and closes the adapter's connection by itself.
            da.Fill(dt);
        }
        return dt;
    }

    public string[,] GetFieldValue(string table, string fields, string where, int count)
    {
        DataTable dt = GetDataTable(table, fields, where);
        // An empty result is marked by a 1×1 array holding "n" instead of a zero-row array, so a
        // real single value "n" looks the same.
        if (dt.Rows.Count == 0) return new string[,] { { "n" } };
        // Columns are read by position up to count; a count above the number of selected fields
        // throws IndexOutOfRangeException, and null cells become "".
        string[,] values = new string[dt.Rows.Count, count];
        for (int i = 0; i < dt.Rows.Count; i++)
            for (int j = 0; j < count; j++)
                values[i, j] = dt.Rows[i][j].ToString();
        return values;
    }

    public int SetFieldValue(string table, string values, string where)
    {
        using (SqlConnection con = new SqlConnection(connectionString))
        using (SqlCommand cmd = new SqlCommand("update " + table + " set " + values + " where " + where, con))
        {
            con.Open();
            // Returns the number of rows the update touched.
            return cmd.ExecuteNonQuery();
        }
    }

    public DateTime GetDate()
    {
        using (SqlConnection con = new SqlConnection(connectionString))
        using (SqlCommand cmd = new SqlCommand("select getdate()", con))
        {
            con.Open();
            // This is the clock of the database server, not of the web server.
            return Convert.ToDateTime(cmd.ExecuteScalar());
        }
    }

    /// <summary>The server's time as text; 113 is SQL Server's "dd MMM yyyy HH:mm:ss:fff".</summary>
    public string GetDate(int style)
    {
        // Invariant culture keeps month names in English whatever the thread's culture.
        return GetDate().ToString("dd MMM yyyy HH:mm:ss:fff", CultureInfo.InvariantCulture);
    }

    /// <summary>Sends a user who has no access row for the page's path to the sign-in.</summary>
    public void Call_CheckPageaccessebility(string url)
    {
        HttpContext context = HttpContext.Current;
        // The page is the path relative to the application root: with application path "/site" and
        // a URL path "/site/Admin/List.aspx" it is "Admin/List.aspx"; for the root application "/"
        // trims to "" and only the leading slash is cut.
        string page = new Uri(url).AbsolutePath.Substring(context.Request.ApplicationPath.TrimEnd('/').Length + 1);
        object user = context.Session["userid"];
        int userId;
        // Access needs a session userid that parses as an int and a matching row; both sides are
        // lowered, so the match ignores case, and quotes in the path are doubled.
        if (user != null && int.TryParse(user.ToString(), out userId)
            && GetDataTable("tbl_master_PageAccess", "PageAccess_Url", "PageAccess_UserID=" + userId + " and lower(PageAccess_Url)='" + page.ToLowerInvariant().Replace("'", "''") + "'").Rows.Count > 0)
            return;
        // ReturnUrl carries the raw requested URL, encoded; Redirect(string) ends the response.
        context.Response.Redirect("~/SignIn.aspx?ReturnUrl=" + HttpUtility.UrlEncode(context.Request.RawUrl));
    }
}
