/*
 * Generates demat charges for November and checks the charge rows, the single journal voucher and
 * its lines. It then shows that deleting October is refused while later charges exist, and that
 * deleting November removes both the charges and the voucher.
 */
using Xunit;

public class DematChargesTests
{
    const string Page = "/REPORT_ASPX/management/GenerateDematCharges.aspx";

    static Page Run(string action, string from, string to, string bill)
    {
        var page = Site.SignIn().Open(Page);
        // Action "0" presses btnshow to generate; any other action presses btndel to delete.
        page.Send(new() { ["ddlaction"] = action, ["DTFROM"] = from, ["DTTO"] = to, ["DTBill"] = bill }, action == "0" ? "btnshow" : "btndel");
        return page;
    }

    [Fact]
    public void GenerateThenRefusedDeleteThenDelete()
    {
        // Both tables are emptied first, so the counts below see only this test's data.
        Site.Execute("delete from Trans_DematCharges; delete from Trans_JournalVoucher");
        Assert.True(Run("0", "01-11-2026", "30-11-2026", "30-11-2026").Reply.Alerts("Generated Successfully !!"));
        // Running the same period a second time still leaves two charge rows, as the next
        // assertions show.
        Assert.True(Run("0", "01-11-2026", "30-11-2026", "30-11-2026").Reply.Alerts("Generated Successfully !!"));
        var charges = Site.Query("select DematCharges_BenAccountID, DematCharges_Amount, DematCharges_BillDate, DematCharges_JournalVoucherID from Trans_DematCharges order by 1");
        Assert.Equal(2, charges.Count);
        Assert.Equal(45m, charges[0][1]);   // 3 transactions x 15
        Assert.Equal(17m, charges[1][1]);   // 2 transactions x 8.5
        Assert.Equal(new DateOnly(2026, 11, 30), charges[0][2]);
        var voucher = Site.Query("select JournalVoucher_ID, JournalVoucher_TransactionDate from Trans_JournalVoucher");
        // The one voucher is the one the first charge row points to.
        Assert.Equal(charges[0][3], Assert.Single(voucher)[0]);
        Assert.Equal(new DateOnly(2026, 11, 30), voucher[0][1]);
        var lines = Site.Query("select JournalVoucherDetail_MainAccountID, JournalVoucherDetail_DebitAmount, JournalVoucherDetail_CreditAmount from Trans_JournalVoucherDetail order by 3, 2");
        Assert.Equal(3, lines.Count);
        // Lines are ordered by credit, so the last line is the credit of 62, which is 45 + 17.
        Assert.Equal(new object[] { "SYSTM00042", 0m, 62m }, lines[2]);

        // October lies before the stored November data, so the delete is refused and nothing is
        // removed.
        var refused = Run("1", "01-10-2026", "31-10-2026", "31-10-2026");
        Assert.Contains("Please Delete Already Generated Data Beyond the Selected Date(s), To Proceed", refused.Value("lblmsg"));
        Assert.False(refused.Reply.Alerts("Delete Successfully !!"));
        Assert.Equal(2L, Site.Query("select count(*) from Trans_DematCharges")[0][0]);

        Assert.True(Run("1", "01-11-2026", "30-11-2026", "30-11-2026").Reply.Alerts("Delete Successfully !!"));
        Assert.Equal(0L, Site.Query("select count(*) from Trans_DematCharges")[0][0]);
        Assert.Equal(0L, Site.Query("select count(*) from Trans_JournalVoucher")[0][0]);
    }
}
