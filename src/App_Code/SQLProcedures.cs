/*
 * Runs a stored procedure on the default connection, turning parallel arrays of names, type codes
 * and values into typed parameters, and returns all result sets or only the first.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>Calls a stored procedure with parameters given as parallel arrays of names, types (V varchar, I int, C char) and values.</summary>
public static class SQLProcedures
{
    public static DataTable SelectProcedureArr(string procedure, string[] names, string[] types, string[] values)
    {
        DataSet ds = SelectProcedureArrDS(procedure, names, types, values);
        // With no result set an empty table comes back, not null.
        return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
    }

    public static DataSet SelectProcedureArrDS(string procedure, string[] names, string[] types, string[] values)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(procedure, con))
        {
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 0;
            // The loop stops at the first null or empty name, so the arrays may be padded at the
            // end; types and values need at least as many entries as the names used.
            for (int i = 0; i < names.Length && !string.IsNullOrEmpty(names[i]); i++)
            {
                // Any code other than "I" or "C" gives varchar.
                SqlDbType type = types[i] == "I" ? SqlDbType.Int : types[i] == "C" ? SqlDbType.Char : SqlDbType.VarChar;
                object value = values[i];
                // Int values go through int.Parse: null or empty becomes DBNull, and "12a" throws
                // FormatException.
                if (type == SqlDbType.Int) value = string.IsNullOrEmpty(values[i]) ? (object)System.DBNull.Value : int.Parse(values[i]);
                // Null varchar or char values are sent as DBNull; no size is set, so SqlClient
                // takes it from the value.
                cmd.Parameters.Add("@" + names[i], type).Value = value ?? System.DBNull.Value;
            }
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                da.Fill(ds);
            }
        }
        return ds;
    }
}
