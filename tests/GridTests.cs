/*
 * Exercises the grid on two pages: the NSDL clients grid's filter row and callbacks, and the DP
 * charge heads export in the format chosen by a drop-down value.
 */
using System.Text;
using Xunit;

public class GridTests
{
    [Fact]
    public void NsdlClientsFilterRowKeepsMatchesAndAllShowsEveryClient()
    {
        var page = Site.SignIn().Open("/SPOn/management/master/frmNsdlClients_Main.aspx");
        // One tr is the header, leaving three clients.
        Assert.Equal(3, page.Html.QuerySelectorAll("#ClientGrid tr").Length - 1);

        // Callback "s" returns grid HTML that includes the filter row's input for column 1.
        var shown = page.Callback("ClientGrid", "s");
        Assert.Contains("name=\"ClientGrid$filter$1\"", shown);

        // The filterrow marker plus the column's text filter the rows; lower-case "sunita" still
        // matches "Sunita Sharma".
        page.Send(new() { ["ClientGrid$filterrow"] = "1", ["ClientGrid$filter$1"] = "sunita" });
        // Empty cells are dropped because the filter row's cells hold only inputs.
        var names = page.Html.QuerySelectorAll("#ClientGrid tr td:nth-child(2)").Select(td => td.TextContent).Where(t => t != "").ToList();
        Assert.Equal(new[] { "Sunita Sharma" }, names);

        // "All" returns every client even while the same filter text is posted.
        var all = page.Callback("ClientGrid", "All", new() { ["ClientGrid$filterrow"] = "1", ["ClientGrid$filter$1"] = "sunita" });
        Assert.Contains("Ramesh Kumar", all);
        Assert.Contains("Anil Mehta", all);
    }

    [Fact]
    public void DpChargeHeadsExportInEachFormat()
    {
        // Each export opens a fresh page and posts cmbExport as the event target.
        Reply Export(string format) => Site.SignIn().Open("/management/DISPORDER/DpChargeHeads.aspx").Send(new() { ["cmbExport"] = format, ["__EVENTTARGET"] = "cmbExport" });

        var csv = Export("4");
        Assert.Equal("DpChargeHeadsGrid.csv", csv.FileName);
        Assert.Equal("Code,Name,Service Tax\nSTD,Standard Scheme,Y\nPRM,Premium Scheme,Y\nSTF,Staff Scheme,N\n", csv.Text.Replace("\r\n", "\n"));
        var rtf = Export("3");
        Assert.StartsWith("{\\rtf1", rtf.Text);
        Assert.Contains("\\intbl Premium Scheme\\cell", rtf.Text);
        var xls = Export("2");
        Assert.Equal("DpChargeHeadsGrid.xls", xls.FileName);
        // D0 CF 11 E0 starts the compound file format that .xls uses.
        Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, xls.Body.Take(4));
        // Both decodings are searched because .xls text can be stored as UTF-16 or one byte per
        // character.
        Assert.Contains("Staff Scheme", Encoding.Unicode.GetString(xls.Body) + Encoding.Latin1.GetString(xls.Body));
        var pdf = Export("1");
        Assert.Equal("application/pdf", pdf.ContentType);
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf.Body, 0, 4));
    }
}
