// Part of the DevExpress stand-in: the grid exporter, written from the pages' calls. It sends the grid's columns
// and rows as an attachment: CSV, an RTF table, .xls through NPOI, and PDF through iTextSharp.LGPLv2.Core.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxGridView.Export
{
    public class ASPxGridViewExporter : Control
    {
        public string GridViewID { get; set; }

        private List<string[]> Rows()
        {
            ASPxGridView grid = (ASPxGridView)NamingContainer.FindControl(GridViewID);
            if (grid.BoundView == null) grid.DataBind();
            DataView view = grid.BoundView;
            List<string> fields = new List<string>(), heads = new List<string>();
            foreach (DataControlField field in grid.Columns)
            {
                BoundField bound = field as BoundField;
                if (bound != null && bound.Visible) { fields.Add(bound.DataField); heads.Add(bound.HeaderText != "" ? bound.HeaderText : bound.DataField); }
            }
            if (fields.Count == 0)
                foreach (DataColumn c in view.Table.Columns) { fields.Add(c.ColumnName); heads.Add(c.ColumnName); }
            List<string[]> rows = new List<string[]> { heads.ToArray() };
            foreach (DataRowView r in view)
                rows.Add(fields.ConvertAll(f => Convert.ToString(r[f])).ToArray());
            return rows;
        }

        private void Send(byte[] content, string contentType, string extension)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", "attachment; filename=" + GridViewID + "." + extension);
            response.BinaryWrite(content);
            response.End();
        }

        public void WriteCsvToResponse()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string[] row in Rows())
                sb.AppendLine(string.Join(",", Array.ConvertAll(row, v => v.IndexOfAny(new[] { ',', '"', '\n' }) >= 0 ? "\"" + v.Replace("\"", "\"\"") + "\"" : v)));
            Send(Encoding.UTF8.GetBytes(sb.ToString()), "text/csv", "csv");
        }

        public void WriteRtfToResponse()
        {
            StringBuilder sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}\\fs20\n");
            foreach (string[] row in Rows())
            {
                sb.Append("\\trowd");
                for (int i = 1; i <= row.Length; i++) sb.Append("\\clbrdrt\\brdrs\\clbrdrl\\brdrs\\clbrdrb\\brdrs\\clbrdrr\\brdrs\\cellx" + i * 2400);
                foreach (string v in row) sb.Append("\\intbl " + RtfText(v) + "\\cell");
                sb.Append("\\row\n");
            }
            Send(Encoding.ASCII.GetBytes(sb.Append("}").ToString()), "application/rtf", "rtf");
        }

        private static string RtfText(string v)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in v)
                if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                else if (c > 127) sb.Append("\\u" + (int)c + "?");
                else sb.Append(c);
            return sb.ToString();
        }

        public void WriteXlsToResponse()
        {
            NPOI.HSSF.UserModel.HSSFWorkbook book = new NPOI.HSSF.UserModel.HSSFWorkbook();
            NPOI.SS.UserModel.ISheet sheet = book.CreateSheet(GridViewID);
            List<string[]> rows = Rows();
            for (int r = 0; r < rows.Count; r++)
            {
                NPOI.SS.UserModel.IRow row = sheet.CreateRow(r);
                // This stub writes every cell, numbers included, as a string, while the DevExpress
                // exporter writes typed cell values.
                for (int c = 0; c < rows[r].Length; c++) row.CreateCell(c).SetCellValue(rows[r][c]);
            }
            MemoryStream ms = new MemoryStream();
            book.Write(ms);
            Send(ms.ToArray(), "application/vnd.ms-excel", "xls");
        }

        public void WritePdfToResponse()
        {
            List<string[]> rows = Rows();
            MemoryStream ms = new MemoryStream();
            iTextSharp.text.Document doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4.Rotate());
            iTextSharp.text.pdf.PdfWriter.GetInstance(doc, ms);
            doc.Open();
            iTextSharp.text.pdf.PdfPTable table = new iTextSharp.text.pdf.PdfPTable(rows[0].Length) { WidthPercentage = 100 };
            foreach (string[] row in rows)
                foreach (string v in row) table.AddCell(new iTextSharp.text.Phrase(v));
            doc.Add(table);
            doc.Close();
            Send(ms.ToArray(), "application/pdf", "pdf");
        }
    }
}
