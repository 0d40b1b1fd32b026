/*
 * Imports SLBM rate and INEX closing rate files. It checks the stored counts, the missing-products
 * grid, the SQL debug file written while GS_DEBUGSTATE is on, and that a re-import overwrites a
 * rate. It also checks that a malformed number is reported without leaving files behind.
 */
using System.Text;
using Xunit;

public class RatesTests
{
    static Page Import(string page, string file)
    {
        var p = Site.SignIn().Open(page);
        p.Send(new(), "BtnSave", new() { ["OFDSelectFile"] = ("rates.csv", Encoding.ASCII.GetBytes(file)) });
        return p;
    }

    [Fact]
    public void SlbmImportStoresKnownRatesAndListsMissingProducts()
    {
        const string page = "/REPORT_ASPX/management/NseSLBMRates.aspx";
        // Debugging is switched off again in finally, so a failed assertion does not leave it on
        // for other tests.
        Site.Execute("update Config_GlobalSettings set GlobalSettings_Value='1' where GlobalSettings_Name='GS_DEBUGSTATE'");
        try
        {
            // NOSUCH is no known product, so two of the three rows are imported and NOSUCH is
            // listed as missing.
            var p = Import(page, "Date,Symbol,Series,Rate\n2026-12-09,INFY,EQ,1.25\n2026-12-09,TCS,EQ,2.5\n2026-12-09,NOSUCH,EQ,9\n");
            Assert.True(p.Reply.Alerts("2 record(s) imported"));
            Assert.Contains("HideShowGrid('1')", p.Reply.Text);
            Assert.Contains("NOSUCH", p.Html.GetElementById("GvMissingProducts").TextContent);
            // The newest file in ServerDebugging by write time holds the SQL of this import.
            var debug = Directory.GetFiles(Site.RepoPath("src/REPORT_ASPX/ExportFiles/ServerDebugging")).OrderBy(File.GetLastWriteTime).Last();
            Assert.StartsWith("exec Import_BerkeleyTrades @Module='SLBM_BhavCopy'", File.ReadAllText(debug));
        }
        finally { Site.Execute("update Config_GlobalSettings set GlobalSettings_Value='0' where GlobalSettings_Name='GS_DEBUGSTATE'"); }

        // Re-importing INFY at 1.75 replaces 1.25, while TCS keeps 2.5.
        Import(page, "Date,Symbol,Series,Rate\n2026-12-09,INFY,EQ,1.75\n");
        var rates = Site.Query("select SLBMRates_Rate from Trans_SLBMRates where SLBMRates_Date='2026-12-09' order by SLBMRates_ProductSeriesID");
        Assert.Equal(new[] { 1.75m, 2.5m }, rates.Select(r => (decimal)r[0]));
    }

    [Fact]
    public void InexImportStoresKnownRatesAndListsMissingProducts()
    {
        // GOLD1G with the 2027 expiry is listed as missing, shown as 1/31/2027, while the 2026
        // expiry is stored, so a product is matched on symbol and expiry together.
        var p = Import("/web/ClosingRates/frm_INEXClosingRates.aspx",
            "Date,Symbol,ExpiryDate,ClosePrice\n2026-12-09,GOLD1G,2026-12-31,7420.5\n2026-12-09,SILVER1KG,2026-12-31,91000\n2026-12-09,GOLD1G,2027-01-31,7500\n");
        Assert.True(p.Reply.Alerts("2 record(s) imported"));
        Assert.Contains("1/31/2027", p.Html.GetElementById("GvMissingProducts").TextContent);
        Assert.Equal(2L, Site.Query("select count(*) from Trans_INEXClosingRates where INEXClosingRates_Date='2026-12-09'")[0][0]);
    }

    /// <summary>
    /// Each file holds a number that cannot be read: "1.2.5" and "742O.5" with a letter O.
    /// </summary>
    [Theory]
    [InlineData("/REPORT_ASPX/management/NseSLBMRates.aspx", "Date,Symbol,Series,Rate\n2026-12-09,INFY,EQ,1.2.5\n")]
    [InlineData("/web/ClosingRates/frm_INEXClosingRates.aspx", "Date,Symbol,ExpiryDate,ClosePrice\n2026-12-09,GOLD1G,2026-12-31,742O.5\n")]
    public void BadFileIsReportedAndLeavesNoFile(string page, string file)
    {
        var upload = Site.RepoPath("src/ExportFiles/Upload");
        var files = Directory.GetFiles(upload).Length;
        Assert.True(Import(page, file).Reply.Alerts("File Not Imported. May Be Some Problem With File Format. Please Check Once and ReTry!!!"));
        // The upload folder keeps its file count and no copy reaches the SQL folder.
        Assert.Equal(files, Directory.GetFiles(upload).Length);
        Assert.False(File.Exists("/tmp/backoffice-sql/rates.csv"));
    }
}
