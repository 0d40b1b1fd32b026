/*
 * Calls a scalar SQL function on the default connection with string arguments, and writes text to
 * a file under the web application.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Web;

public class GenericMethod
{
    /// <summary>The int of select function('a','b') for arguments "a~b".</summary>
    public int CallGeneric_ScalerFunction_Int(string function, string arguments)
    {
        string[] args = arguments.Split('~');
        // Each argument becomes a quoted literal with quotes doubled: "a~O'B" gives 'a','O''B';
        // the function name is inserted as given.
        for (int i = 0; i < args.Length; i++) args[i] = "'" + args[i].Replace("'", "''") + "'";
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand("select " + function + "(" + string.Join(",", args) + ")", con))
        {
            con.Open();
            // When no row comes back Convert.ToInt32 gives 0, and a DBNull result throws
            // InvalidCastException.
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
    }

    /// <summary>Writes text to a file whose path is relative to the requested page.</summary>
    public void WriteFile(string text, string path, bool append)
    {
        // MapPath resolves a relative path against the current request, and "~/" against the
        // application root.
        string file = HttpContext.Current.Server.MapPath(path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // With append false an existing file is overwritten.
        using (StreamWriter sw = new StreamWriter(file, append))
        {
            sw.Write(text);
        }
    }
}
