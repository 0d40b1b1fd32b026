/*
 * Builds an xlsx workbook with EPPlus, saves it into the given folder, then streams the saved file
 * to the current HTTP response and ends it. Rows run top-down: head lines, one bold row of column
 * names, the data rows, then footer lines. Column types, sizes and widths are parallel arrays
 * matched to the table's columns by index.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using OfficeOpenXml;

/// <summary>Writes a table to an xlsx file (head lines, column names, rows) and sends it to the browser.</summary>
public class GenericExcelExport
{
    public void ExportToExcel(string[] colTypes, string[] colSizes, string[] colWidths, DataTable table, string folder, string version, string fileName, string[] headLines, string[] footer)
    {
        // The folder is created if missing, and the saved file stays there after it is sent.
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, fileName + ".xlsx");
        using (ExcelPackage package = new ExcelPackage())
        {
            // Excel caps sheet names at 31 characters, so longer names are cut.
            ExcelWorksheet sheet = package.Workbook.Worksheets.Add(fileName.Length > 31 ? fileName.Substring(0, 31) : fileName);
            int r = 1;
            // Each head line takes one row in column A from row 1; r ends on the row for column
            // names.
            foreach (string line in headLines ?? new string[0]) sheet.Cells[r++, 1].Value = line;
            for (int c = 0; c < table.Columns.Count; c++)
            {
                sheet.Cells[r, c + 1].Value = table.Columns[c].ColumnName;
                sheet.Cells[r, c + 1].Style.Font.Bold = true;
                // Widths are parsed with the current culture, and only columns within colWidths
                // get a width.
                if (c < colWidths.Length) sheet.Column(c + 1).Width = double.Parse(colWidths[c]);
            }
            foreach (DataRow row in table.Rows)
            {
                r++;
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    // Null cells are left empty.
                    if (row[c] == DBNull.Value) continue;
                    if (c < colTypes.Length && colTypes[c] == "N")
                    {
                        // A size such as "18,2" gives scale 2 and format "0.00", while "10" gives
                        // "0"; values are stored as numbers, so the format only changes how they
                        // show.
                        string[] size = colSizes[c].Split(',');
                        int scale = size.Length > 1 ? int.Parse(size[1]) : 0;
                        sheet.Cells[r, c + 1].Value = Convert.ToDecimal(row[c]);
                        sheet.Cells[r, c + 1].Style.Numberformat.Format = scale > 0 ? "0." + new string('0', scale) : "0";
                    }
                    else sheet.Cells[r, c + 1].Value = row[c].ToString();
                }
            }
            // The first footer line lands two rows below the last data row and the rest follow
            // directly: with the last data row at 10, footers go on rows 12, 13 and so on.
            foreach (string line in footer ?? new string[0]) sheet.Cells[++r + 1, 1].Value = line;
            package.SaveAs(new FileInfo(file));
        }
        HttpResponse response = HttpContext.Current.Response;
        response.Clear();
        response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        response.AddHeader("Content-Disposition", "attachment; filename=" + fileName + ".xlsx");
        response.WriteFile(file);
        // End stops page processing once the file is sent.
        response.End();
    }
}
