using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

// Drives the site at 127.0.0.1:8080 as a browser does: one cookie jar, and postbacks that send the
// form's hidden and text fields back with the control that was clicked.
class Browser
{
    readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
    {
        BaseAddress = new Uri("http://127.0.0.1:8080/"),
        Timeout = TimeSpan.FromMinutes(3)
    };

    public string Html { get; private set; }
    public Uri Url { get; private set; }

    public void Get(string path)
    {
        Send(new HttpRequestMessage(HttpMethod.Get, path));
    }

    // Posts the current form with the given fields changed or added.
    public void Post(params (string name, string value)[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
        {
            string type = AttributeOf(input.Value, "type"), name = AttributeOf(input.Value, "name");
            if (name != null && (type == "hidden" || type == "text"))
                form[name] = WebUtility.HtmlDecode(AttributeOf(input.Value, "value") ?? "");
        }
        foreach ((string name, string value) in fields)
            form[name] = value;
        string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        Send(new HttpRequestMessage(HttpMethod.Post, new Uri(Url, action)) { Content = new FormUrlEncodedContent(form) });
    }

    public void SignIn(string hospitalId)
    {
        Get("AccountDeptUserid.aspx");
        Post(("TextBox1", hospitalId), ("Button1", "Sign in"));
    }

    public void Search(string name)
    {
        ClickImage("ImageButton1", ("TextBox3", name));
    }

    // A link button posts back through __doPostBack with its name as the event target.
    public void ClickLink(string id)
    {
        Post(("__EVENTTARGET", Regex.Match(Html, "__doPostBack\\(&#39;([^&]*" + id + ")&#39;").Groups[1].Value), ("__EVENTARGUMENT", ""));
    }

    // An image button posts the point clicked as NAME.x and NAME.y, with any fields given.
    public void ClickImage(string id, params (string name, string value)[] fields)
    {
        string name = Name(id);
        Post(fields.Append((name + ".x", "5")).Append((name + ".y", "5")).ToArray());
    }

    // The full name of the first field whose name ends with this ID.
    public string Name(string id)
    {
        return Regex.Match(Html, "name=\"([^\"]*" + id + ")\"").Groups[1].Value;
    }

    // The text of the first item's label with this ID, or null where it is not shown.
    public string Label(string id)
    {
        Match m = Regex.Match(Html, "<span id=\"[^\"]*_" + id + "_0\"[^>]*>([^<]*)</span>");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    public bool Shows(string id)
    {
        return Regex.IsMatch(Html, "id=\"([^\"]*_)?" + id + "(_0)?\"");
    }

    static string AttributeOf(string tag, string name)
    {
        Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? m.Groups[1].Value : null;
    }

    void Send(HttpRequestMessage request)
    {
        HttpResponseMessage response = client.Send(request);
        Html = response.Content.ReadAsStringAsync().Result;
        Url = response.RequestMessage.RequestUri;
        Assert.True(response.IsSuccessStatusCode, Html);
    }

    // Runs a query on the test database with the sqlite3 command; one line a row, columns split by '|'.
    public static string Query(string sql)
    {
        ProcessStartInfo start = new ProcessStartInfo("sqlite3", new[] { Environment.GetEnvironmentVariable("DB"), sql }) { RedirectStandardOutput = true };
        using Process process = Process.Start(start);
        string output = process.StandardOutput.ReadToEnd().Trim();
        process.WaitForExit();
        return output;
    }
}
