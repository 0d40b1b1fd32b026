/*
 * Runs a stored procedure on the default connection with parameters packed as pipe-separated
 * strings and returns every result set. It can also render the same call as exec text without
 * running it. Only the name (first field) and value (fourth field) of each packed parameter are
 * read.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;

/// <summary>Calls a stored procedure whose parameters are given as "name|dbtype|size|value|paramtype".
/// The values go as text; the procedure's own parameter types take them.</summary>
public class GenericStoreProcedure
{
    public enum ParamDBType { Int = 3, adVarChar = 200 }
    public enum ParamType { Value = 1, bytString = 2 }

    public DataSet Procedure_DataSet(string[] parameters, string procedure)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(procedure, con))
        {
            cmd.CommandType = CommandType.StoredProcedure;
            // 0 lets the command run with no time limit.
            cmd.CommandTimeout = 0;
            foreach (string parameter in parameters)
            {
                string[] parts = parameter.Split('|');
                // A value holding "|" is cut at that pipe, and an entry with fewer than four
                // fields throws IndexOutOfRangeException; the value goes as a string parameter.
                cmd.Parameters.AddWithValue("@" + parts[0], parts[3]);
            }
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                // Each result set becomes one DataTable, in order.
                da.Fill(ds);
            }
        }
        return ds;
    }

    public string PrepareExecuteSpContent(string[] parameters, string procedure)
    {
        StringBuilder sb = new StringBuilder("exec " + procedure + " ");
        for (int i = 0; i < parameters.Length; i++)
        {
            string[] parts = parameters[i].Split('|');
            // For example, {"id|3|4|7|1"} with procedure "sp" gives exec sp @id='7'; every value
            // is written as a quoted string with its quotes doubled.
            sb.Append(i > 0 ? ", " : "").Append("@" + parts[0] + "='" + parts[3].Replace("'", "''") + "'");
        }
        return sb.ToString();
    }
}
