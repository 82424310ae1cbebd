using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Site.Tests;

/// <summary>A page as a visitor gets it: the status, the Set-Cookie headers and the text that
/// follows the licence notice (the whole text where a page writes none).</summary>
public sealed record Page(int Status, string Raw, string Body, string[] Cookies)
{
    /// <summary>The body less its HTML comments: what a browser shows of the template's blocks.</summary>
    public string Shown => System.Text.RegularExpressions.Regex.Replace(Body, "<!--.*?-->", "", System.Text.RegularExpressions.RegexOptions.Singleline);

    /// <summary>The part of the body from the first <paramref name="start"/> to the next <paramref name="end"/>.</summary>
    public string Part(string start, string end = "</ul>")
    {
        // A missing start fails the test with its text. The search for end begins after start, so
        // start itself is never taken as the end.
        int from = Body.IndexOf(start, StringComparison.Ordinal);
        Assert.True(from >= 0, start + " is not in the page");
        return Body[from..Body.IndexOf(end, from + start.Length, StringComparison.Ordinal)];
    }

    /// <summary>The test rows' titles ("Product 01", "News 11") linked in that part, in order.</summary>
    public string[] Titles(string start) =>
        System.Text.RegularExpressions.Regex.Matches(Part(start), @"> ?((?:Product|News) \d\d)</a>").Select(m => m.Groups[1].Value).ToArray();
}

/// <summary>Runs ./run.sh on a port of its own over a copy of the web root whose database is
/// db/schema.sql plus rows.sql, and stops it after the tests.</summary>
public sealed class SiteFixture : IDisposable
{
    /// <summary>
    /// Raw text starting with this notice is cut after its first &lt;/script&gt; to give Body.
    /// </summary>
    const string Notice = "<!DOCTYPE html PUBLIC";
    static readonly Encoding Gb2312;
    readonly string work;
    readonly Process server;
    /// <summary>
    /// Without redirects the tests see the site's own status and Set-Cookie headers. With
    /// UseCookies off, cookies are sent only by hand through the Cookie header.
    /// </summary>
    readonly HttpClient http = new(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

    static SiteFixture()
    {
        // .NET does not know GB2312 until the code-pages provider is registered.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Gb2312 = Encoding.GetEncoding("gb2312");
    }

    public SiteFixture()
    {
        string repo = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "Site.slnx"))) repo = Path.GetDirectoryName(repo)!;
        // A new GUID for each fixture keeps runs from sharing a folder.
        work = Path.Combine(Path.GetTempPath(), "member-sites-tests-" + Guid.NewGuid().ToString("N"));
        Root = Path.Combine(work, "site");
        Copy(Path.Combine(repo, "site"), Root);
        // App_Data must exist before the first Sql call, since sqlite3 creates site.db inside it.
        Directory.CreateDirectory(Path.Combine(Root, "App_Data"));
        // Port 0 lets the system pick a free port. The listener is stopped so the server can bind
        // that port.
        Port = FreePort();
        // Every {port} in rows.sql becomes this port, so seeded URLs such as picture links point
        // at this server.
        Sql(File.ReadAllText(Path.Combine(repo, "db", "schema.sql"))
            + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "rows.sql")).Replace("{port}", Port.ToString()));
        var start = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var a in new[] { Path.Combine(repo, "run.sh"), Port.ToString(), Root }) start.ArgumentList.Add(a);
        // Temp files of the server land in the work folder, which Dispose deletes.
        start.Environment["TMPDIR"] = work;
        server = Process.Start(start)!;
        // The output is read and thrown away so the redirected pipes never fill up and stall the
        // server.
        server.OutputDataReceived += (_, _) => { };
        server.ErrorDataReceived += (_, _) => { };
        server.BeginOutputReadLine();
        server.BeginErrorReadLine();
        // Tries every 500 ms. A refused connection throws HttpRequestException and just retries;
        // after 120 s, or once the process has exited, start-up fails.
        for (var until = DateTime.Now.AddSeconds(120); ; Thread.Sleep(500))
        {
            try { if (Get("tea.localhost", "/about.aspx").Status == 200) break; }
            catch (HttpRequestException) { }
            if (DateTime.Now > until || server.HasExited) throw new InvalidOperationException("the site did not start");
        }
    }

    public int Port { get; }

    public string Root { get; }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from))
            if (!file.EndsWith(".db")) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (var dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    /// <summary>Runs SQL on the site's database with the sqlite3 shell; returns what it prints.</summary>
    public string Sql(string sql)
    {
        var start = new ProcessStartInfo("sqlite3", Path.Combine(Root, "App_Data", "site.db"))
        { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        using var p = Process.Start(start)!;
        p.StandardInput.Write(sql);
        // Closing stdin ends the shell once the piped SQL has run.
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        string error = p.StandardError.ReadToEnd();
        p.WaitForExit();
        if (p.ExitCode != 0) throw new InvalidOperationException(error);
        // Trimming drops sqlite3's trailing newline, so single values compare equal to plain
        // strings.
        return output.Trim();
    }

    public Page Get(string host, string path) => Send(HttpMethod.Get, host, path, null, null, null);

    public Page Post(string host, string path, Dictionary<string, string> form, string? referer = null, string? cookie = null) =>
        Send(HttpMethod.Post, host, path, new FormUrlEncodedContent(form), referer, cookie);

    Page Send(HttpMethod method, string host, string path, HttpContent? content, string? referer, string? cookie)
    {
        var request = new HttpRequestMessage(method, $"http://127.0.0.1:{Port}{path}") { Content = content };
        // The URL always targets 127.0.0.1. The Host header alone chooses the member.
        request.Headers.Host = host;
        if (referer != null) request.Headers.Referrer = new Uri(referer);
        if (cookie != null) request.Headers.Add("Cookie", cookie);
        using var response = http.Send(request);
        string raw = Gb2312.GetString(response.Content.ReadAsByteArrayAsync().Result);
        // On the main domain nothing follows the script, so Body is "" there.
        string body = raw.StartsWith(Notice) ? raw[(raw.IndexOf("</script>") + "</script>".Length)..] : raw;
        // Without Set-Cookie headers cookies stays null, and the Page gets an empty array.
        response.Headers.TryGetValues("Set-Cookie", out var cookies);
        return new Page((int)response.StatusCode, raw, body, cookies?.ToArray() ?? []);
    }

    public void Dispose()
    {
        // bash starts the server as a child, so the whole process tree is killed.
        server.Kill(entireProcessTree: true);
        server.WaitForExit();
        http.Dispose();
        Directory.Delete(work, true);
    }
}

/// <summary>
/// Under xUnit every class marked [Collection("site")] shares this one fixture, and those classes
/// do not run in parallel with one another.
/// </summary>
[CollectionDefinition("site")]
public sealed class SiteCollection : ICollectionFixture<SiteFixture> { }
