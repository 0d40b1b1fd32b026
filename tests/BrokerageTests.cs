/*
 * Runs the brokerage change page through Show, brokerage edits on single rows and Update, and
 * through picking one instrument by callback. It checks the grid cells, alerts, rendered script
 * calls and the stored trade rows.
 */
using Xunit;

public class BrokerageTests
{
    const string Page = "/web/GARROLIN/management/brkgchangeCM.aspx";
    /// <summary>
    /// new(Client) in the tests copies this dictionary, so fields added for one post leave the
    /// shared one unchanged.
    /// </summary>
    static readonly Dictionary<string, string> Client = new() { ["txtClient"] = "Vikram Rao [VR1001]", ["txtClient_hidden"] = "CL0000001" };

    /// <summary>
    /// Skip(1) drops the header row. A cell with an input is read by its value attribute and any
    /// other cell by its trimmed text, so editable and plain columns both come back as strings.
    /// </summary>
    static List<string[]> Rows(Page page) => page.Html.QuerySelectorAll("#grdbrkgchange tr").Skip(1)
        .Select(tr => tr.QuerySelectorAll("td").Select(td => td.QuerySelector("input")?.GetAttribute("value") ?? td.TextContent.Trim()).ToArray()).ToList();

    [Fact]
    public void ShowChangeBrokerageAndUpdate()
    {
        var page = Site.SignIn().Open(Page);
        Assert.Equal("10-12-2026", page.Value("dtFor"));
        // Show with no client posted is refused with an alert.
        Assert.True(page.Send(new(), "btn_show").Alerts("Please Select Client!"));

        page.Send(Client, "btn_show");
        var rows = Rows(page);
        Assert.Equal(new[] { "1", "INFY EQ", "1,200", "1500.25" }, rows[0].Take(4));
        Assert.Equal(new[] { "2", "INFY EQ", "-400", "1510.50" }, rows[1].Take(4));
        Assert.Equal("3400.1275", rows[2][3]);

        // a cleared box is refused, here and on update
        Assert.True(page.Send(new() { ["__EVENTTARGET"] = "grdbrkgchange$ctl02$txtUnitBrokerage", ["grdbrkgchange$ctl02$txtUnitBrokerage"] = "" }).Alerts("Please Enter Valid Brokerage!"));
        Assert.True(page.Send(new(), "btnupdate").Alerts("Please Enter Valid Brokerage!"));
        // Posting only this row's box as __EVENTTARGET recalculates that row's net rate. The first
        // row has a positive quantity, so the brokerage is subtracted: 1500.25 - 2.25 = 1498.00.
        page.Send(new() { ["__EVENTTARGET"] = "grdbrkgchange$ctl02$txtUnitBrokerage", ["grdbrkgchange$ctl02$txtUnitBrokerage"] = "2.25" });
        Assert.Equal("1498.00", page.Value("grdbrkgchange_ctl02_txtNetRatePerUnit"));
        // This row has a negative quantity, so the brokerage is added: 1510.50 + 1.5 = 1512.00.
        page.Send(new() { ["__EVENTTARGET"] = "grdbrkgchange$ctl03$txtUnitBrokerage", ["grdbrkgchange$ctl03$txtUnitBrokerage"] = "1.5" });
        Assert.Equal("1512.00", page.Value("grdbrkgchange_ctl03_txtNetRatePerUnit"));
        page.Send(new() { ["__EVENTTARGET"] = "grdbrkgchange$ctl04$txtUnitBrokerage", ["grdbrkgchange$ctl04$txtUnitBrokerage"] = "4000" });
        Assert.Contains("NORECORD(2);", page.Reply.Text);

        Assert.True(page.Send(new() { ["grdbrkgchange$ctl04$txtUnitBrokerage"] = "0.0000" }, "btnupdate").Alerts("Update Successfully !!"));
        // "order by 1" sorts by the first selected column, unit brokerage, so 2.25 comes first.
        // Total brokerage is unit brokerage times the quantity without its sign: 2.25 x 1200 =
        // 2700 and 1.5 x 400 = 600.
        var stored = Site.Query("select CustomerTrades_UnitBrokerage, CustomerTrades_NetRatePerUnit, CustomerTrades_TotalBrokerage from Trans_CustomerTrades where CustomerTrades_ID in (1, 2) order by 1 desc");
        Assert.Equal(new object[] { 2.25m, 1498m, 2700m }, stored[0]);
        Assert.Equal(new object[] { 1.5m, 1512m, 600m }, stored[1]);
    }

    [Fact]
    public void SelectedInstrumentShowsOnlyItsTradesOnTheSettlementDay()
    {
        var page = Site.SignIn().Open(Page);
        // The pick goes to the page callback, which echoes it back after "0|".
        Assert.Equal("0|Instruments~2;TCS EQ", page.Callback("__Page", "Instruments~2;TCS EQ"));
        Site.SignIn().Open(Page); // another user's page leaves this user's pick alone
        // a date after the settlement's is brought back to it
        page.Send(new(Client) { ["Instrument"] = "rdInstrumentSelected", ["dtFor"] = "20-12-2026" }, "btn_show");
        Assert.Contains("displaydate('Vikram Rao [VR1001]   For :   10 Dec 2026');", page.Reply.Text);
        // rdInstrumentSelected keeps only the picked instrument's rows, here TCS EQ.
        Assert.Equal(new[] { "TCS EQ" }, Rows(page).Select(r => r[1]));
        page.Send(new(Client) { ["txtClient"] = "D'Souza", ["Instrument"] = "rdInstrumentSelected" }, "btn_show");
        Assert.Contains("displaydate('D\\u0027Souza   For :", page.Reply.Text);
    }
}
