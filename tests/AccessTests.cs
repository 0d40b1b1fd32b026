using Xunit;

public class AccessTests
{
    [Fact]
    public void PageAccessRowDecidesWhoReachesThePage()
    {
        const string page = "/REPORT_ASPX/management/NseSLBMRates.aspx";
        // Default user "1" reaches the page, so the path stays the one requested.
        Assert.EndsWith("/SignIn.aspx", new Site().Open(page).Reply.Path);       // nobody signed in
        Assert.EndsWith("/SignIn.aspx", Site.SignIn("2").Open(page).Reply.Path); // a user without an access row
        Assert.Equal(page, Site.SignIn().Open(page).Reply.Path);
    }
}
