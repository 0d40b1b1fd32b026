/*
 * Drives a running WebForms site over HTTP for integration tests, and reads or changes its
 * PostgreSQL database directly. Site holds one HttpClient, so every Page opened from it shares the
 * sign-in session. A Page keeps the last reply and its parsed HTML. Send and Callback rebuild the
 * first form's fields from that HTML, so they use the page state from Open or the previous Send.
 */
using System.Net;
using System.Text;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Npgsql;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A browser's part for the tests: signs in through SignIn.aspx, opens a page and sends its form back
/// (hidden fields, the fields a browser would send, chosen values and files), and reads what comes back.</summary>
public class Site
{
    public const string Root = "http://127.0.0.1:8080";
    /// <summary>
    /// The cookie container carries the session cookie from SignIn to every later request on this
    /// client. BaseAddress lets callers pass site-relative paths.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Root) };

    public static Site SignIn(string userid = "1")
    {
        var site = new Site();
        var page = site.Open("/SignIn.aspx");
        // Only userid is overridden; every other field keeps the value the sign-in page gave it,
        // and the reply is not checked.
        page.Send(new() { ["userid"] = userid });
        return site;
    }

    public Page Open(string path) => new Page(this, path, Fetch(new HttpRequestMessage(HttpMethod.Get, path)));

    /// <summary>
    /// Blocks on the synchronous Send and on .Result. Path comes from the response's request
    /// message, so after a followed redirect it is the final page's path. ContentType and FileName
    /// are null when those headers are absent.
    /// </summary>
    internal Reply Fetch(HttpRequestMessage request)
    {
        var response = http.Send(request);
        return new Reply(response.RequestMessage.RequestUri.AbsolutePath, response.Content.Headers.ContentType?.MediaType,
            response.Content.Headers.ContentDisposition?.FileName, response.Content.ReadAsByteArrayAsync().Result);
    }

    public static string RepoPath(string relative)
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(System.IO.Path.Combine(dir.FullName, "src"))) dir = dir.Parent;
        return System.IO.Path.Combine(dir.FullName, relative);
    }

    public static NpgsqlConnection Db()
    {
        // Each call opens a new connection, which the caller owns and must dispose.
        var con = new NpgsqlConnection("Host=127.0.0.1;Port=5433;Database=backoffice;Username=crm;Password=crm");
        con.Open();
        return con;
    }

    public static List<object[]> Query(string sql)
    {
        using var con = Db();
        using var reader = new NpgsqlCommand(sql, con).ExecuteReader();
        var rows = new List<object[]>();
        // Each row becomes a fresh array of column values in column order; database NULLs arrive
        // as DBNull.Value.
        while (reader.Read()) { var row = new object[reader.FieldCount]; reader.GetValues(row); rows.Add(row); }
        return rows;
    }

    public static void Execute(string sql)
    {
        using var con = Db();
        new NpgsqlCommand(sql, con).ExecuteNonQuery();
    }
}

public record Reply(string Path, string ContentType, string FileName, byte[] Body)
{
    public string Text => Encoding.UTF8.GetString(Body);
    /// <summary>
    /// Matches the exact script text, so Alerts("Saved") looks for alert('Saved') in the raw body.
    /// </summary>
    public bool Alerts(string message) => Text.Contains("alert('" + message + "')");
}

public class Page
{
    readonly Site site;
    public string Path { get; }
    public Reply Reply { get; private set; }
    public IHtmlDocument Html { get; private set; }

    public Page(Site site, string path, Reply reply) { this.site = site; Path = path; Show(reply); }

    void Show(Reply reply)
    {
        Reply = reply;
        // Html is null for non-HTML replies such as file downloads, and Value, Send and Callback
        // need it.
        Html = reply.ContentType == "text/html" ? new HtmlParser().ParseDocument(reply.Text) : null;
    }

    /// <summary>
    /// Inputs give their current value and other elements their text; an unknown id gives null.
    /// </summary>
    public string Value(string id) => (Html.GetElementById(id) as IHtmlInputElement)?.Value ?? Html.GetElementById(id)?.TextContent;

    /// <summary>The form's fields as a browser would send them, with values set by name (null leaves a field out).</summary>
    List<(string, string)> Fields(Dictionary<string, string> values)
    {
        var fields = new List<(string, string)>();
        foreach (var el in Html.Forms[0].Elements)
        {
            // As a browser does, disabled and unnamed elements are not sent.
            if (el.HasAttribute("disabled") || el.GetAttribute("name") is not string name) continue;
            if (el is IHtmlInputElement input)
            {
                // Buttons go only through Send's button argument and files through its files
                // argument. A checked checkbox is sent as "on" whatever its value attribute says.
                if (input.Type is "submit" or "file" || (input.Type is "checkbox" or "radio" && !input.IsChecked)) continue;
                fields.Add((name, input.Type == "checkbox" ? "on" : input.Value));
            }
            else if (el is IHtmlSelectElement select && select.SelectedIndex >= 0) fields.Add((name, select.Value));
            else if (el is IHtmlTextAreaElement area) fields.Add((name, area.Value));
        }
        foreach (var (name, value) in values ?? new())
        {
            // An override first drops every field of that name, so {"userid": "1"} leaves exactly
            // one ("userid", "1") at the end of the list, and a null value leaves none.
            fields.RemoveAll(f => f.Item1 == name);
            if (value != null) fields.Add((name, value));
        }
        return fields;
    }

    /// <summary>Sends the form with values and files set by name; button, if given, is the one clicked.</summary>
    public Reply Send(Dictionary<string, string> values, string button = null, Dictionary<string, (string name, byte[] content)> files = null)
    {
        var form = new MultipartFormDataContent();
        foreach (var (name, value) in Fields(values)) form.Add(new StringContent(value), name);
        // The clicked button is sent by name with the fixed value "x".
        if (button != null) form.Add(new StringContent("x"), button);
        foreach (var (field, file) in files ?? new())
            form.Add(new ByteArrayContent(file.content), field, file.name);
        var reply = site.Fetch(new HttpRequestMessage(HttpMethod.Post, Path) { Content = form });
        // From here on the page reflects the response, so the next Send posts that page's form to
        // the same Path.
        Show(reply);
        return reply;
    }

    /// <summary>An ASP.NET client callback to control id with argument, as WebForm_DoCallback sends it.</summary>
    public string Callback(string id, string argument, Dictionary<string, string> values = null)
    {
        // Posted url-encoded rather than multipart. Reply and Html stay unchanged, and only the
        // response text is returned.
        var fields = Fields(values).Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)).ToList();
        fields.Add(new("__CALLBACKID", id));
        fields.Add(new("__CALLBACKPARAM", argument));
        return site.Fetch(new HttpRequestMessage(HttpMethod.Post, Path) { Content = new FormUrlEncodedContent(fields) }).Text;
    }
}
