<%-- Plain sign-in stand-in: the larger program's login is not in this code. It stores the session values
     that the pages read (pre-filled from the seed data) and goes on to ReturnUrl. --%>
<%@ Page Language="C#" %>
<script runat="server">
    static readonly string[,] Fields = {
        { "userid", "1" }, { "LastCompany", "COR0000001" }, { "usersegid", "1" }, { "Segmentname", "NSE-CM" },
        { "ExchangeSegmentID", "1" }, { "LastFinYear", "2026-2027" }, { "FinYearStart", "2026-04-01" },
        { "FinYearEnd", "2027-03-31" }, { "LastSettNo", "2026235N" }, { "userbranchHierarchy", "1,2" } };

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) return;
        for (int i = 0; i < Fields.GetLength(0); i++) Session[Fields[i, 0]] = Request.Form[Fields[i, 0]];
        string url = Request.QueryString["ReturnUrl"];
        Response.Redirect(string.IsNullOrEmpty(url) || !url.StartsWith("/") ? "~/SignIn.aspx" : url);
    }
</script>
<html>
<head><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        <h3>Sign in</h3>
        <table>
        <% for (int i = 0; i < Fields.GetLength(0); i++) { %>
            <tr><td><%= Fields[i, 0] %></td>
                <td><input type="text" name="<%= Fields[i, 0] %>" value="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(Session[Fields[i, 0]] ?? Fields[i, 1])) %>" /></td></tr>
        <% } %>
        </table>
        <input type="submit" name="SignIn" value="Sign in" />
    </form>
</body>
</html>
