/*
 * Uploads an obligation CSV for a chosen bank on the fund files page. It checks the bank list, the
 * stored cash-bank voucher and its lines, how the BRS flag depends on the settlement date, and the
 * message for a malformed amount.
 */
using System.Text;
using Xunit;

public class FundFilesTests
{
    const string Page = "/REPORT_ASPX/management/frmFundFilesIINX.aspx";

    /// <summary>
    /// The file has one pay-in line of payIn and one pay-out line of 82000, both on date; the bank
    /// goes in both the drop-down and its hidden field.
    /// </summary>
    static Reply Import(string date, string payIn = "150000.50")
    {
        var page = Site.SignIn().Open(Page);
        var file = "SettlementDate,SettlementNo,Description,PayIn,PayOut\n" + date + ",2026235,Funds pay-in," + payIn + ",0\n" + date + ",2026236,Funds pay-out,0,82000\n";
        return page.Send(new() { ["ddlBank"] = "BANK000002", ["txtBank_hidden"] = "BANK000002" }, "BtnSave",
            new() { ["ObligationFile"] = ("Obligation.csv", Encoding.ASCII.GetBytes(file)) });
    }

    [Fact]
    public void BankListHoldsTheCompanysClearingBanksOfTheSegment()
    {
        var options = Site.SignIn().Open(Page).Html.QuerySelectorAll("#ddlBank option").Select(o => o.GetAttribute("value"));
        Assert.Equal(new[] { "BANK000001", "BANK000002" }, options);
    }

    [Fact]
    public void ImportStoresOneVoucherOnTheBankWithBrsByFinancialYear()
    {
        Assert.True(Import("2026-12-10").Alerts("Import Successfully!"));
        var voucher = Site.Query("select CashBank_ID, CashBank_CashBankAccount, CashBank_TransactionDate, CashBank_BRS from Trans_CashBankVouchers order by 1 desc")[0];
        // Skip(1) drops the voucher id, leaving bank, date and BRS; the December date gives BRS 0.
        Assert.Equal(new object[] { "BANK000002", new DateOnly(2026, 12, 10), 0 }, voucher.Skip(1));
        var lines = Site.Query("select CashBankDetail_SettlementNumber, CashBankDetail_PaymentAmount, CashBankDetail_ReceiptAmount from Trans_CashBankDetail where CashBankDetail_VoucherID=" + voucher[0] + " order by 1");
        // The PayIn figure lands in PaymentAmount, and the pay-out line's 82000 in ReceiptAmount.
        Assert.Equal(new object[] { "2026235", 150000.5m, 0m }, lines[0]);
        Assert.Equal(new object[] { "2026236", 0m, 82000m }, lines[1]);

        Import("2026-03-20");
        // The March date gives BRS 1 where the December date gave 0.
        Assert.Equal(1, Site.Query("select CashBank_BRS from Trans_CashBankVouchers order by CashBank_ID desc")[0][0]);
    }

    [Fact]
    public void BlankDateImportsWithBrsTwoAndABadFileIsReported()
    {
        Assert.True(Import("").Alerts("Import Successfully!"));
        // A blank date stores a null transaction date and BRS 2.
        Assert.Equal(new object[] { DBNull.Value, 2 }, Site.Query("select CashBank_TransactionDate, CashBank_BRS from Trans_CashBankVouchers order by CashBank_ID desc")[0]);
        // "15O00" has a letter O, so the amount cannot be read and the whole file is refused.
        Assert.True(Import("2026-12-10", "15O00").Alerts("File Not Imported. May Be Some Problem With File Format. Please Check Once and ReTry!!!"));
    }
}
