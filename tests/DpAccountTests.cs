/*
 * Adds a DP account through the general page and reopens it to check that each field comes back.
 * It then saves a renamed account whose creator is another user, and finally checks that an add
 * without an account name stores nothing.
 */
using Xunit;

public class DpAccountTests
{
    const string Page = "/management/DPAccount/general.aspx";

    [Fact]
    public void AddOpenEdit()
    {
        var site = Site.SignIn();
        var add = site.Open(Page + "?id=ADD");
        // A new account opens with company COR0000001 preselected.
        Assert.Equal("COR0000001", add.Html.QuerySelector("#cmbCompany option[selected]").GetAttribute("value"));
        // Each lookup box posts both a visible text and a _hidden id. The stored segment and DP id
        // come from the hidden values, as checked below.
        add.Send(new()
        {
            ["cmbAcType"] = "[MRGINP]", ["rbsegment"] = "S", ["txtName"] = "NSE-CM", ["txtName_hidden"] = "1",
            ["txtAccountName"] = "Ashoka Margin Pledge", ["txtACShortName"] = "AMP", ["txtDPName"] = "Ashoka Securities DP [IN300214]",
            ["txtDPName_hidden"] = "IN300214", ["txtCLIENTID"] = "10001234", ["chkpledge"] = "on", ["ddlbasis"] = "A",
            ["cmbPRAcType"] = "Margin Pledge"
        }, "btnupdate");
        Assert.Equal("Successfully save the data.", add.Value("lblMessage"));
        var id = Site.Query("select DPAccounts_ID from Master_DPAccounts where DPAccounts_AccountName='Ashoka Margin Pledge'").Single()[0];

        var edit = site.Open(Page + "?id=" + id);
        Assert.Equal("NSE-CM", edit.Value("txtName"));
        // The DP box shows the name without the bracketed id that was posted on add.
        Assert.Equal("Ashoka Securities DP", edit.Value("txtDPName"));
        Assert.NotNull(edit.Html.QuerySelector("#chkpledge[checked]"));
        Assert.Equal("A", edit.Html.QuerySelector("#ddlbasis option[selected]").GetAttribute("value"));
        Assert.Equal("Margin Pledge", edit.Html.QuerySelector("#cmbPRAcType option[selected]").GetAttribute("value"));
        Site.Execute("update Master_DPAccounts set DPAccounts_CreateUser=7 where DPAccounts_ID=" + id); // created by another user
        edit.Send(new() { ["txtAccountName"] = "Ashoka Margin Pledge A/c" }, "btnupdate");
        var row = Site.Query("select DPAccounts_AccountName, DPAccounts_ExchangeSegmentID, DPAccounts_AccountType, DPAccounts_DPID, DPAccounts_CreateUser, DPAccounts_ModifyUser from Master_DPAccounts where DPAccounts_ID=" + id).Single();
        // CreateUser stays 7 and ModifyUser becomes 1. Segment, type and DP keep the values from
        // the add.
        Assert.Equal(new object[] { "Ashoka Margin Pledge A/c", 1, "[MRGINP]", "IN300214", 7, 1 }, row);
    }

    [Fact]
    public void AddWithoutAccountNameStoresNothing()
    {
        // The count is taken before the post, so the test holds whatever rows other tests left.
        var before = Site.Query("select count(*) from Master_DPAccounts")[0][0];
        Site.SignIn().Open(Page + "?id=ADD").Send(new() { ["txtCLIENTID"] = "99999999" }, "btnupdate");
        Assert.Equal(before, Site.Query("select count(*) from Master_DPAccounts")[0][0]);
    }
}
