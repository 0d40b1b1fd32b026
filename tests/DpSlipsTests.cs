/*
 * Builds fixed-width DM and VERPT report texts and uploads both to the DP slips import page. It
 * checks that each data row is stored with its report name and the section heading above it. It
 * also checks that no suffixed copy of the upload stays in the upload, SQL or work folders,
 * including when the session ended before the import.
 */
using System.Text;
using Xunit;

public class DpSlipsTests
{
    // a fixed-width line with text placed at the given columns
    static string Line(int width, params (int at, string text)[] parts)
    {
        // The line starts as width spaces; each part then overwrites as many characters as it has
        // at its column. For example, Line(8, (2, "ab")) gives "  ab    ". A part running past
        // width makes Remove throw.
        var line = new StringBuilder(new string(' ', width));
        foreach (var (at, text) in parts) { line.Remove(at, text.Length); line.Insert(at, text); }
        return line.ToString();
    }

    /// <summary>
    /// A 93-character DM row with the slip text at 1, "DR" at 37, the date at 41, the quantity at
    /// 61, the ISIN at 70 and a last field at 82.
    /// </summary>
    static string Dm(string slip, string isin) => Line(93, (1, slip), (37, "DR"), (41, "10/12/2026"), (61, "100.000"), (70, isin), (82, "1201090001"));
    /// <summary>
    /// A 106-character VERPT row ending with its status at column 94.
    /// </summary>
    static string Verpt(string slip, string status) => Line(106, (1, slip), (56, "IN300214"), (64, "10000001"), (72, "25.000"), (82, "INE009A0102"), (94, status));

    [Fact]
    public void ImportStoresBothReportsRowsWithTheirSections()
    {
        // Pipe-wrapped lines are section headings; the title line and "End" are not stored, so 4 +
        // 4 rows are expected.
        var dm = string.Join("\r\n", "DM report", "|Account Transfer Instruct|", Dm("10000001 to pool", "INE009A01021"), Dm("10000002 to pool", "INE467B01029"),
            "|Inter Depository Transfer|", Dm("10000003 idt", "INE062A01020"), Dm("10000004 idt", "INE009A01021"), "End");
        var verpt = string.Join("\r\n", "VERPT report", "|Pool To Pool Transfer Ins|", Verpt("20000001 pool", "VERIFIED"), Verpt("20000002 pool", "VERIFIED"),
            "|Delivery Out Instruction|", Verpt("20000003 out", "PENDING"), Verpt("20000004 out", "VERIFIED"));
        Site.Execute("delete from Trans_DPSlips");
        var page = Site.SignIn().Open("/EVDALOR/import_dpslips.aspx");
        page.Send(new(), "BtnImport", new() { ["DMFile"] = ("DM1210.txt", Encoding.ASCII.GetBytes(dm)), ["VERPTFile"] = ("VERPT1210.txt", Encoding.ASCII.GetBytes(verpt)) });

        // The status message names only the DM file.
        Assert.Equal("File DM1210.txt has been imported successfully.", page.Value("lblImportStatus"));
        var rows = Site.Query("select DPSlips_Report, DPSlips_Field1, DPSlips_Field5, DPSlips_Field6, DPSlips_InstructionType from Trans_DPSlips order by DPSlips_ID");
        Assert.Equal(8, rows.Count);
        Assert.Equal(new object[] { "DM", "10000001 to pool", "INE009A01021", "1201090001", "Account Transfer Instruct" }, rows[0]);
        Assert.Equal("Inter Depository Transfer", rows[3][4]);
        // Row 6 is the first Delivery Out row; it keeps its PENDING status and the 11-character
        // ISIN as placed.
        Assert.Equal(new object[] { "VERPT", "20000003 out", "INE009A0102", "PENDING", "Delivery Out Instruction" }, rows[6]);
        // "*1210.txt_*" matches any suffixed copy of either upload.
        Assert.Empty(Directory.GetFiles(Site.RepoPath("src/ExportFiles/Upload"), "*1210.txt_*"));
        Assert.Empty(Directory.GetFiles("/tmp/backoffice-sql", "*1210.txt_*"));
        Assert.Empty(Directory.GetFiles(Site.RepoPath(".run/work"), "c:*"));
    }

    [Fact]
    public void ImportAfterTheSessionEndedIsReportedAndLeavesNoFile()
    {
        var signedIn = Site.SignIn().Open("/EVDALOR/import_dpslips.aspx");
        // A fresh Site with no sign-in posts the signed-in page's reply, so the import arrives
        // without a session.
        var page = new Page(new Site(), signedIn.Path, signedIn.Reply);
        page.Send(new(), "BtnImport", new() { ["DMFile"] = ("DM1211.txt", Encoding.ASCII.GetBytes(Dm("10000001 to pool", "INE009A01021"))),
            ["VERPTFile"] = ("VERPT1211.txt", Encoding.ASCII.GetBytes(Verpt("20000001 pool", "VERIFIED"))) });

        // Only some status text is required, not a particular message.
        Assert.NotEmpty(page.Value("lblImportStatus"));
        Assert.Empty(Directory.GetFiles(Site.RepoPath("src/ExportFiles/Upload"), "*1211.txt_*"));
        Assert.Empty(Directory.GetFiles("/tmp/backoffice-sql", "*1211.txt_*"));
        Assert.Empty(Directory.GetFiles(Site.RepoPath(".run/work"), "c:*"));
    }
}
