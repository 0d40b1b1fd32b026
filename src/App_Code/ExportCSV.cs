namespace ExportCSV.Classes
{
    /// <summary>Created by the Marex margin page; none of its members is called.</summary>
    public class ClsSQLCSV
    {
    }

    /// <summary>Created by the Marex margin page; none of its members is called.</summary>
    public class ExcelFile
    {
    }
}
