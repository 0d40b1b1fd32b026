/*
 * Imports Marex margin CSVs, checks that a re-import replaces the stored rows, and compares an
 * uploaded file with the stored rows. The comparison comes back as an xlsx, read here as
 * "cell=value" strings. It also checks a save with no file and a save after the session ended.
 */
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

public class MarexMarginTests
{
    const string Page = "/EVDALOR/import_MarexMargin.aspx";
    const string Head = "Account,Currency,CashBalance,InitialMargin,MaintenanceMargin,VariationMargin,NetEquity\n";
    /// <summary>
    /// Three accounts; MX003 has negative balances.
    /// </summary>
    const string File1 = Head + "MX001,USD,1000.50,200,150,10.25,1210.75\nMX002,USD,500,100,80,0,600\nMX003,GBP,-20,5,4,1,-14\n";

    /// <summary>
    /// Action "M" imports and "C" compares; show picks whether the comparison lists all rows or
    /// only differences.
    /// </summary>
    static Reply Save(string action, string file, string show = "rdball") =>
        Site.SignIn().Open(Page).Send(new() { ["ddlImport_Compare"] = action, ["CompareType"] = show }, "BtnSave",
            new() { ["OFDSelectFile"] = ("margin.csv", Encoding.ASCII.GetBytes(file)) });

    /// <summary>
    /// The xlsx is a zip: sharedStrings.xml holds the texts, and in sheet1.xml a cell marked t="s"
    /// holds an index into them. Cells without a &lt;v&gt; are skipped, so list positions count
    /// only cells that have a value.
    /// </summary>
    static List<string> SheetText(byte[] xlsx)
    {
        using var zip = new ZipArchive(new MemoryStream(xlsx));
        string Read(string name) => new StreamReader(zip.GetEntry(name).Open()).ReadToEnd();
        var shared = Regex.Matches(Read("xl/sharedStrings.xml"), "<t[^>]*>([^<]*)</t>").Select(m => m.Groups[1].Value).ToList();
        return Regex.Matches(Read("xl/worksheets/sheet1.xml"), "<c r=\"([A-Z]+\\d+)\"([^>]*)><v>([^<]*)</v>")
            .Select(m => m.Groups[1].Value + "=" + (m.Groups[2].Value.Contains("t=\"s\"") ? shared[int.Parse(m.Groups[3].Value)] : m.Groups[3].Value)).ToList();
    }

    [Fact]
    public void ImportThenCompareDifferencesAndAll()
    {
        Assert.True(Save("M", File1).Alerts("Import Successfully"));
        Assert.Equal(3L, Site.Query("select count(*) from Trans_MarexMargin where MarexMargin_CompanyID='COR0000001'")[0][0]);

        // Only MX002's cash balance changes, from 500 to 555.
        var diff = Save("C", File1.Replace("MX002,USD,500", "MX002,USD,555"), "rdbDifference");
        Assert.EndsWith(".xlsx", diff.FileName);
        var cells = SheetText(diff.Body);
        Assert.Equal("A2=Ashoka Securities Ltd - NSE-CM", cells[1]);
        Assert.Equal("A3=Cash Balance", cells[2]);
        Assert.Contains("A5=MX002", cells);
        // Column C holds the uploaded value and column D the stored one.
        Assert.Contains("C5=555", cells);
        Assert.Contains("D5=500", cells);
        // No row 6, because only one account differs.
        Assert.DoesNotContain(cells, c => c.StartsWith("A6="));

        var all = SheetText(Save("C", File1, "rdball").Body);
        // With all rows shown, the three accounts take rows 5 to 7.
        Assert.Contains("A7=MX003", all);
    }

    [Fact]
    public void ImportReplacesTheStoredRows()
    {
        Save("M", File1);
        Assert.True(Save("M", Head + "MX009,EUR,1,2,3,4,5\n").Alerts("Import Successfully"));
        var rows = Site.Query("select MarexMargin_Account from Trans_MarexMargin where MarexMargin_CompanyID='COR0000001'");
        Assert.Equal("MX009", Assert.Single(rows)[0]);
    }

    [Fact]
    public void SaveWithoutFileAsksForOne()
    {
        var page = Site.SignIn().Open(Page);
        // The first open calls PageLoad.
        Assert.Contains("<script>PageLoad();</script>", page.Reply.Text);
        Assert.True(page.Send(new(), "BtnSave").Alerts("Please Choose File First!!!"));
    }

    [Fact]
    public void SaveAfterTheSessionEndedStoresNoFile()
    {
        var signedIn = Site.SignIn().Open(Page);
        var upload = Site.RepoPath("src/ExportFiles/Upload");
        var files = Directory.GetFiles(upload).Length;
        // A fresh Site without sign-in replays the form; the reply signs off and the upload folder
        // keeps its file count.
        var reply = new Page(new Site(), Page, signedIn.Reply).Send(new(), "BtnSave", new() { ["OFDSelectFile"] = ("margin.csv", Encoding.ASCII.GetBytes(File1)) });
        Assert.Contains("SignOff();", reply.Text);
        Assert.Equal(files, Directory.GetFiles(upload).Length);
        Assert.False(File.Exists("/tmp/backoffice-sql/margin.csv"));
    }
}
