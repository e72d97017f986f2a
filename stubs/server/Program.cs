// Stand-in for the online backup service that the tray backup program talks to. It does the real
// work, with no canned answers: accounts, scratch cards and uploaded files are kept on disk, logins
// are checked against them and "do you have it" is answered from the bytes really stored.
//
// Start (stubs/server.sh start does all of this):
//   dotnet server.dll [--data DIR] [--segsize N] --urls "https://localhost:443;http://localhost:80"
//     --Kestrel:Certificates:Default:Path=server.crt --Kestrel:Certificates:Default:KeyPath=server.key
//
// With the program's DevelServer setting "localhost/" its host names become the first path segment:
//   POST /ws.cloudstore.example                    a=hv, a=up    uploads
//   POST /apps.cloudstore.example/l/l.php          a=cl, a=sccc  login check, scratch-card check
//   POST /apps.cloudstore.example/l/a_s.php        a=sccl        register or log in with a card
//   POST /apps.cloudstore.example/b/get-trial.php  a=gen         new trial card (pasttrials=N kept)
//   POST /apps.cloudstore.example/b/               a=gen         new unpaid card for the purchase page
//   POST /apps.cloudstore.example?checknewversion  a=ver         newest build
//   GET  /apps.cloudstore.example/checkconn.html                 200 (over plain HTTP too)
//   POST /apps.cloudstore.example/l/l1.php         u, p          token for the web pages
//   GET or POST any other /apps.cloudstore.example/...           a small HTML page of what was asked
//   POST /_test/account (un, pw, paid, expired)  /_test/card (code, paid)  /_test/version (build,
//        url, action): for tests only, the program never calls them; nothing else makes anything paid.
//
// Posts are form-urlencoded (the program sends them chunked). Replies to the program are text/plain
// lines "key=value\n":
//   a=cl    resp=1 trialaccountmode=1|0  or  resp=2 error_type=account_not_existant|password_not_valid|account_expired
//   a=sccc  resp=1 trialaccountmode=1|0  or  resp=0 reason=alreadyassociated|unknown
//   a=sccl  resp=1 un= pw= trialaccountmode=  or  resp=0 reason=unknown|alreadyassociated|alreadyinuse
//   a=gen   resp=0 scratchcode=CODE
//   a=ver   resp=BUILD url=URL [action=ACTION]
//   a=hv    resp=1 (held with that MD5) or resp=0, then segsize=S delay=0
//   a=up    resp=0 (more wanted) or resp=1 (stored), then segsize=S delay=0;
//           or resp=2 err=ErrNetUploadReject_FileNoAuthorUploadError|ErrNetUploadRejectFileChanged|
//           ErrNetUploadRejectUploadServerException reason=...
//   l1.php  token=TOKEN  or  resp=2 error_type=...
// Uploads: a=up&path=P&id=MD5HEX&size=N&off=O&data=B64 (URL-safe Base64 without padding). Segments
// come in order (off = bytes received so far for that account and path; off=0 starts over). When
// all N bytes are there and their MD5 equals id, they replace the account's older version of P.
//
// On disk under DIR (default stubs/server/data):
//   accounts.json                   user -> { Password, Paid, Expired, Trial (= not Paid), Card }
//   cards.json                      code -> { Paid, Kind (trial|purchase|test), UsedBy, PastTrials }
//   version.json                    { Build, Url, Action }
//   accounts/<user>/files/<path>    the stored file, byte for byte
//   accounts/<user>/partial/<path>  an upload still coming in
// where in <user> and <path> each character that is not [A-Za-z0-9._-] is percent-encoded (its
// UTF-8 bytes, upper-case hex), so "/home/a b.txt" is stored as "%2Fhome%2Fa%20b.txt".
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.WebUtilities;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
var app = builder.Build();
var service = new Service(
    Path.GetFullPath(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "../../../data")),
    int.Parse(builder.Configuration["segsize"] ?? "65536"));
app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine("stand-in service on " + string.Join(" ", app.Urls) + ", data in " + service.Dir));

app.Run(async ctx =>
{
    var p = new Dictionary<string, string>();
    foreach (var q in ctx.Request.Query) p[q.Key] = q.Value.ToString();
    if (HttpMethods.IsPost(ctx.Request.Method))
    {
        string body = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
        foreach (var f in QueryHelpers.ParseQuery(body)) p[f.Key] = f.Value.ToString();
    }
    Reply reply = service.Handle(ctx.Request.Method, ctx.Request.Path.Value ?? "/", p);
    Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} :{ctx.Connection.RemotePort} {ctx.Request.Method} {ctx.Request.Path} a={Service.Get(p, "a")} " +
        $"un={Service.Get(p, "un", Service.Get(p, "u"))} -> {reply.Status} {reply.Body.Split('\n')[0]}");
    ctx.Response.StatusCode = reply.Status;
    ctx.Response.ContentType = reply.Type;
    await ctx.Response.WriteAsync(reply.Body);
});
app.Run();

record Reply(int Status, string Type, string Body);

class Account
{
    public string Password { get; set; } = "";
    public bool Paid { get; set; }
    public bool Expired { get; set; }
    public bool Trial => !Paid;
    public string Card { get; set; }
}

class Card
{
    public bool Paid { get; set; }
    public string Kind { get; set; } = "test";
    public string UsedBy { get; set; }
    public string PastTrials { get; set; }
}

class Latest
{
    public int Build { get; set; }
    public string Url { get; set; } = "";
    public string Action { get; set; } = "";
}

class Service
{
    const string Apps = "/apps.cloudstore.example", Ws = "/ws.cloudstore.example";
    const string Alnum = "abcdefghijkmnopqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789";
    public readonly string Dir;
    readonly int segsize;
    readonly Dictionary<string, Account> accounts;
    readonly Dictionary<string, Card> cards;
    Latest latest;
    readonly Dictionary<string, string> tokens = new();

    public Service(string dir, int segsize)
    {
        Dir = dir;
        this.segsize = segsize;
        Directory.CreateDirectory(dir);
        accounts = Load<Dictionary<string, Account>>("accounts.json") ?? new();
        cards = new(Load<Dictionary<string, Card>>("cards.json") ?? new(), StringComparer.OrdinalIgnoreCase);
        latest = Load<Latest>("version.json") ?? new();
    }

    public static string Get(Dictionary<string, string> p, string key, string otherwise = "") =>
        p.TryGetValue(key, out var v) ? v : otherwise;

    public Reply Handle(string method, string rawPath, Dictionary<string, string> p)
    {
        string path = rawPath.ToLowerInvariant().TrimEnd('/'), a = Get(p, "a");
        bool post = method == "POST";
        lock (this)
        {
            try
            {
                if (path == Ws && post) return Upload(a, p);
                if (path == Apps + "/l/l.php" && post && a == "cl") return CheckLogin(p);
                if (path == Apps + "/l/l.php" && post && a == "sccc") return CheckCard(p);
                if (path == Apps + "/l/a_s.php" && post && a == "sccl") return CardLogin(p);
                if (path == Apps + "/b/get-trial.php" && post && a == "gen") return Lines("resp", "0", "scratchcode", NewCard("trial", false, Get(p, "pasttrials")));
                if (path == Apps + "/b/get-trial.php" || path == Apps + "/l/l.php" || path == Apps + "/l/a_s.php")
                    return new Reply(400, "text/plain", "resp=2\nreason=unknown action\n");
                if (path == Apps + "/b" && post && a == "gen") return Lines("resp", "0", "scratchcode", NewCard("purchase", false, null));
                if (path == Apps && post && a == "ver") return Lines("resp", latest.Build.ToString(), "url", latest.Url,
                    "action", latest.Action == "" ? null : latest.Action);
                if (path == Apps + "/checkconn.html") return new Reply(200, "text/html", "<html><body>OK</body></html>\n");
                if (path == Apps + "/l/l1.php" && post) return Token(p);
                if (path == "/_test/account" && post) return TestAccount(p);
                if (path == "/_test/card" && post) return Lines("resp", "1", "scratchcode", NewCard("test", Flag(Get(p, "paid")), null, Get(p, "code")));
                if (path == "/_test/version" && post) return TestVersion(p);
                if (path == Apps || path.StartsWith(Apps + "/")) return Page(method, rawPath, p);
                return new Reply(404, "text/plain", "not found\n");
            }
            catch (Exception e)
            {
                // Refused as a server fault; on the upload path with 200, so the program reads it.
                return new Reply(path == Ws ? 200 : 500, "text/plain",
                    "resp=2\nerr=ErrNetUploadRejectUploadServerException\nreason=" + e.Message.Replace('\n', ' ') + "\n");
            }
        }
    }

    static Reply Lines(params string[] kv)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < kv.Length; i += 2)
            if (kv[i + 1] != null) sb.Append(kv[i]).Append('=').Append(kv[i + 1]).Append('\n');
        return new Reply(200, "text/plain; charset=utf-8", sb.ToString());
    }

    static bool Flag(string v) => v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);

    static string Mode(Account acc) => acc.Paid ? "0" : "1";

    /// <summary>Null when un/pw name a usable account, else the program's error_type.</summary>
    string AuthError(string un, string pw, out Account acc)
    {
        if (!accounts.TryGetValue(un, out acc)) return "account_not_existant";
        if (acc.Password != pw) return "password_not_valid";
        if (acc.Expired) return "account_expired";
        return null;
    }

    Reply CheckLogin(Dictionary<string, string> p)
    {
        string error = AuthError(Get(p, "un"), Get(p, "pw"), out var acc);
        return error == null ? Lines("resp", "1", "trialaccountmode", Mode(acc)) : Lines("resp", "2", "error_type", error);
    }

    Reply CheckCard(Dictionary<string, string> p)
    {
        if (!cards.TryGetValue(Get(p, "scc").Trim(), out var card)) return Lines("resp", "0", "reason", "unknown");
        if (card.UsedBy != null) return Lines("resp", "0", "reason", "alreadyassociated");
        return Lines("resp", "1", "trialaccountmode", card.Paid ? "0" : "1");
    }

    Reply CardLogin(Dictionary<string, string> p)
    {
        string code = Get(p, "scc").Trim(), un = Get(p, "un"), pw = Get(p, "pw");
        if (!cards.TryGetValue(code, out var card)) return Lines("resp", "0", "reason", "unknown");
        if (card.UsedBy != null) return Lines("resp", "0", "reason", "alreadyassociated");
        if (un != "" && accounts.ContainsKey(un)) return Lines("resp", "0", "reason", "alreadyinuse");
        while (un == "" || accounts.ContainsKey(un)) un = "user" + RandomNumberGenerator.GetInt32(100000, 1000000);
        if (pw == "") pw = RandomNumberGenerator.GetString(Alnum, 12);
        var acc = accounts[un] = new Account { Password = pw, Paid = card.Paid, Card = code };
        card.UsedBy = un;
        Save();
        return Lines("resp", "1", "un", un, "pw", pw, "trialaccountmode", Mode(acc));
    }

    /// <summary>Makes (or remakes, unused) a card and returns its code; one is made up when code is empty.</summary>
    string NewCard(string kind, bool paid, string pastTrials, string code = "")
    {
        if (code == "")
            do code = string.Join("-", Enumerable.Range(0, 4).Select(_ => RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 4)));
            while (cards.ContainsKey(code));
        cards.Remove(code);
        cards[code] = new Card { Kind = kind, Paid = paid, PastTrials = pastTrials };
        Save();
        return code;
    }

    Reply Token(Dictionary<string, string> p)
    {
        string un = Get(p, "u"), error = AuthError(un, Get(p, "p"), out _);
        if (error != null) return Lines("resp", "2", "error_type", error);
        string token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
        tokens[token] = un;
        return Lines("token", token);
    }

    Reply TestAccount(Dictionary<string, string> p)
    {
        string un = Get(p, "un");
        if (un == "") return new Reply(400, "text/plain", "resp=2\nreason=un missing\n");
        if (!accounts.TryGetValue(un, out var acc)) accounts[un] = acc = new Account();
        if (p.ContainsKey("pw")) acc.Password = p["pw"];
        if (p.ContainsKey("paid")) acc.Paid = Flag(p["paid"]);
        if (p.ContainsKey("expired")) acc.Expired = Flag(p["expired"]);
        Save();
        return Lines("resp", "1", "un", un, "trialaccountmode", Mode(acc));
    }

    Reply TestVersion(Dictionary<string, string> p)
    {
        latest = new Latest { Build = int.Parse(Get(p, "build", "0")), Url = Get(p, "url"), Action = Get(p, "action") };
        Save();
        return Lines("resp", "1");
    }

    Reply Upload(string a, Dictionary<string, string> p)
    {
        Reply Refuse(string err, string reason) => Lines("resp", "2", "err", err, "reason", reason);
        if (a != "hv" && a != "up") return Refuse("ErrNetUploadRejectUploadServerException", "unknown action '" + a + "'");
        string un = Get(p, "un"), path = Get(p, "path"), id = Get(p, "id").ToLowerInvariant();
        string error = AuthError(un, Get(p, "pw"), out _);
        if (error != null) return Refuse("ErrNetUploadReject_FileNoAuthorUploadError", error);
        if (path == "") return Refuse("ErrNetUploadRejectUploadServerException", "path missing");
        string user = Path.Combine(Dir, "accounts", Encode(un));
        string stored = Path.Combine(user, "files", Encode(path)), partial = Path.Combine(user, "partial", Encode(path));
        string[] more = { "segsize", segsize.ToString(), "delay", "0" };
        if (a == "hv") return Lines(["resp", File.Exists(stored) && Md5(stored) == id ? "1" : "0", .. more]);

        long size = long.Parse(Get(p, "size")), off = long.Parse(Get(p, "off"));
        string b64 = Get(p, "data").Replace('-', '+').Replace('_', '/').TrimEnd('=');
        byte[] data = Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='));
        long have = off == 0 || !File.Exists(partial) ? 0 : new FileInfo(partial).Length;
        if (off != have) return Refuse("ErrNetUploadRejectFileChanged", $"segment out of order (expected {have})");
        if (have + data.Length > size) return Refuse("ErrNetUploadRejectFileChanged", $"more bytes than size {size}");
        Directory.CreateDirectory(Path.GetDirectoryName(partial));
        using (var f = new FileStream(partial, off == 0 ? FileMode.Create : FileMode.Append)) f.Write(data);
        if (have + data.Length < size) return Lines(["resp", "0", .. more]);
        if (Md5(partial) != id)
        {
            File.Delete(partial);
            return Refuse("ErrNetUploadRejectFileChanged", "checksum");
        }
        Directory.CreateDirectory(Path.GetDirectoryName(stored));
        File.Move(partial, stored, true);
        return Lines(["resp", "1", .. more]);
    }

    Reply Page(string method, string rawPath, Dictionary<string, string> p)
    {
        var sb = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>Stand-in service</title></head><body>\n");
        sb.Append("<h1>Stand-in service page</h1>\n<p>").Append(WebUtility.HtmlEncode(method + " " + rawPath)).Append("</p>\n");
        if (tokens.TryGetValue(Get(p, "a"), out var user)) sb.Append("<p>Signed in by token as ").Append(WebUtility.HtmlEncode(user)).Append("</p>\n");
        sb.Append("<table border=\"1\">\n");
        foreach (var kv in p)
        {
            bool secret = kv.Key is "pw" or "p" or "password";
            sb.Append("<tr><td>").Append(WebUtility.HtmlEncode(kv.Key)).Append("</td><td>")
              .Append(secret ? "(not shown)" : WebUtility.HtmlEncode(kv.Value)).Append("</td></tr>\n");
        }
        return new Reply(200, "text/html; charset=utf-8", sb.Append("</table>\n</body></html>\n").ToString());
    }

    static string Md5(string file)
    {
        using var f = File.OpenRead(file);
        return Convert.ToHexStringLower(MD5.HashData(f));
    }

    /// <summary>Each character that is not [A-Za-z0-9._-] becomes %XX of its UTF-8 bytes.</summary>
    static string Encode(string s)
    {
        var sb = new StringBuilder();
        foreach (byte b in Encoding.UTF8.GetBytes(s))
            if (char.IsAsciiLetterOrDigit((char)b) || b == '.' || b == '_' || b == '-') sb.Append((char)b);
            else sb.Append('%').Append(b.ToString("X2"));
        string name = sb.ToString();
        return name == "." || name == ".." ? name.Replace(".", "%2E") : name;
    }

    T Load<T>(string name) where T : class
    {
        string file = Path.Combine(Dir, name);
        return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file)) : null;
    }

    void Save()
    {
        foreach (var (name, value) in new (string, object)[] { ("accounts.json", accounts), ("cards.json", cards), ("version.json", latest) })
        {
            string file = Path.Combine(Dir, name);
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(value, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(file + ".tmp", file, true);
        }
    }
}
