// Stand-in for the game's backend (LoopBack-style account API) and its kit storage: in-memory
// accounts, tokens, scores, purchases and coins; kits from kits.json, whose revisions come out one
// sync generation at a time; signed upload URLs pointing at itself; each kit's bundle built on
// request as a zip ("json": the kit and its tiles; "back", "front": silent WAV layers).
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class BackendServer
{
    class Account
    {
        public string id, name, email, password, imageUrl;
        public int coins;
        public List<int> purchases = new List<int>();
    }

    static readonly object gate = new object();
    static List<Account> accounts = new List<Account>();
    static Dictionary<string, Account> tokens = new Dictionary<string, Account>();
    static List<(string account, int kit, int score, float hits)> scores = new List<(string, int, int, float)>();
    static Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
    static JsonArray revisions;
    static int generation = 1;
    static int port;

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
        Console.WriteLine("Backend stand-in listening on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int listenPort)
    {
        port = listenPort;
        lock (gate)
        {
            accounts.Clear();
            tokens.Clear();
            scores.Clear();
            uploads.Clear();
            generation = 1;
        }
        revisions = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "kits.json"))).AsArray();
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
                catch (HttpListenerException) { return; }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Serve(HttpListenerContext context)
    {
        var request = context.Request;
        byte[] body;
        using (var memory = new MemoryStream()) { request.InputStream.CopyTo(memory); body = memory.ToArray(); }
        int status = 200;
        object reply;
        string contentType = "application/json";
        lock (gate)
        {
            try { reply = Route(request.HttpMethod, request.Url.AbsolutePath, request.QueryString, body, ref status, ref contentType); }
            catch (Exception e)
            {
                // A request it cannot read (a body that is not JSON, a missing field) is a 400, and the server keeps serving.
                var error = e as HttpError ?? new HttpError(400, "BAD_REQUEST", e.Message);
                status = error.status;
                reply = new { error = new { statusCode = error.status, name = "Error", message = error.Message, code = error.code } };
            }
        }
        var data = reply as byte[] ?? Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
        context.Response.StatusCode = status;
        context.Response.ContentType = contentType;
        context.Response.OutputStream.Write(data, 0, data.Length);
        context.Response.Close();
    }

    class HttpError : Exception
    {
        public int status;
        public string code;
        public HttpError(int status, string code, string message) : base(message) { this.status = status; this.code = code; }
    }

    static object Route(string method, string path, System.Collections.Specialized.NameValueCollection query, byte[] body, ref int status, ref string contentType)
    {
        var form = Form(body);
        var user = tokens.GetValueOrDefault(query["access_token"] ?? string.Empty);
        var segments = path.Trim('/').Split('/');
        switch (method + " " + path)
        {
            case "POST /api/accounts/register":
                if (!System.Text.RegularExpressions.Regex.IsMatch(form.GetValueOrDefault("email") ?? "", @"^[^@\s]+@[^@\s]+\.[^@\s]+$") || string.IsNullOrEmpty(form.GetValueOrDefault("password")))
                    throw new HttpError(422, "VALIDATION_ERROR", "The `user` instance is not valid. Details: `email` or `password` is blank or invalid.");
                if (accounts.Any(a => a.email == form["email"])) throw new HttpError(422, "EMAIL_EXISTS", "The `user` instance is not valid. Details: `email` Email already exists.");
                var account = new Account { id = Guid.NewGuid().ToString("N"), name = form["name"], email = form["email"], password = form["password"] };
                accounts.Add(account);
                return Data(account);
            case "POST /api/accounts/login":
                var login = accounts.FirstOrDefault(a => a.email == form.GetValueOrDefault("email") && a.password == form.GetValueOrDefault("password"));
                if (login == null) throw new HttpError(401, "LOGIN_FAILED", "login failed");
                return Token(login);
            case "GET /auth/facebook-token/callback":
                // The access token goes straight into the account id without asking Facebook,
                // whereas a real Facebook token login checks the token with Facebook first.
                string facebookId = "fb-" + query["access_token"];
                var facebook = accounts.FirstOrDefault(a => a.id == facebookId);
                if (facebook == null) accounts.Add(facebook = new Account { id = facebookId, name = "Facebook user" });
                return Token(facebook);
            case "POST /api/accounts/reset":
                if (!accounts.Any(a => a.email == form.GetValueOrDefault("email"))) throw new HttpError(404, "EMAIL_NOT_FOUND", "Email not found");
                return new { };
            case "GET /api/fetch":
                long since = long.Parse(query["timestamp"] ?? "0");
                var kits = revisions.Where(r => (int)r["since"] > since && (int)r["since"] <= generation)
                    .GroupBy(r => (int)r["kit"]["id"]).Select(g => g.Last()["kit"].DeepClone()).ToList();
                var fetched = new { kits, purchases = user != null ? user.purchases : new List<int>(), timestamp = (long)generation };
                generation++;
                return fetched;
        }
        if (segments[0] == "upload" && method == "PUT")
        {
            // The body is stored whatever the signature value in the query. A real signed storage
            // URL is refused by the storage service when its signature does not match.
            uploads[segments[1]] = body;
            return new { };
        }
        if (segments[0] == "tiles" && segments.Length == 3)
        {
            var kit = revisions.LastOrDefault(r => (int)r["kit"]["id"] == int.Parse(segments[1]))?["kit"];
            if (kit == null) throw new HttpError(404, "NOT_FOUND", "No such kit");
            contentType = "application/octet-stream";
            return Bundle(kit);
        }
        if (user == null) throw new HttpError(401, "AUTHORIZATION_REQUIRED", "Authorization Required");
        if (segments[1] == "kits" && segments.Length >= 4)
        {
            int kitId = int.Parse(segments[2]);
            var ranking = scores.Where(s => s.kit == kitId && (segments.Length == 4 || s.account == user.id))
                .GroupBy(s => s.account).Select(g => g.OrderByDescending(s => s.score).First()).OrderByDescending(s => s.score)
                .Select(s => { var a = accounts.First(x => x.id == s.account); return new { accountId = a.id, a.name, a.imageUrl, s.score, s.hits }; });
            return new { scores = ranking.ToList() };
        }
        switch (method + " " + path)
        {
            case "GET /api/accounts/me":
                return Data(user);
            case "PUT /api/accounts/me/edit":
                user.imageUrl = (string)JsonNode.Parse(body)["imageUrl"];
                return Data(user);
            case "GET /api/accounts/me/coins":
                user.coins = int.Parse(query["coins"]);
                return Data(user);
            case "GET /api/accounts/me/purchases/list":
                return new { result = user.purchases.Select(k => new { kitId = k, id = user.id + "-" + k }).ToList(), timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            case "POST /api/accounts/me/purchases":
                int purchased = int.Parse(form["kitId"]);
                if (!user.purchases.Contains(purchased)) user.purchases.Add(purchased);
                return new { id = user.id + "-" + purchased, kitId = purchased, accountId = user.id };
            case "POST /api/accounts/me/scores":
                scores.Add((user.id, int.Parse(form["kitId"]), int.Parse(form["score"]), float.Parse(form["hits"], System.Globalization.CultureInfo.InvariantCulture)));
                return new { };
            case "POST /api/in-app-purchases/by/google":
                JsonNode.Parse(body);
                return Data(user);
            case "GET /api/storage-credential/user-profile":
                string file = Guid.NewGuid().ToString("N");
                return new { signedUrl = "http://127.0.0.1:" + port + "/upload/" + file + "?signature=" + file.Substring(0, 8), path = "/upload/" + file };
        }
        throw new HttpError(404, "NOT_FOUND", "Shared class \"" + path + "\" has no method handling " + method);
    }

    static Dictionary<string, string> Form(byte[] body)
    {
        string text = Encoding.UTF8.GetString(body);
        if (text.StartsWith("{") || text.Length == 0) return new Dictionary<string, string>();
        return text.Split('&').Select(p => p.Split('=', 2)).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p.Length > 1 ? p[1] : ""));
    }

    static object Data(Account a) { return new { a.id, a.name, a.email, a.imageUrl, a.coins }; }

    static object Token(Account account)
    {
        string token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('/', '_').Replace('+', '-');
        tokens[token] = account;
        return new { id = token, ttl = 1209600, userId = account.id };
    }

    public static bool HasUpload(string path) { lock (gate) return uploads.ContainsKey(path.Split('/').Last()); }
    public static int[] Scores(int kitId) { lock (gate) return scores.Where(s => s.kit == kitId).Select(s => s.score).ToArray(); }

    // The level: after three beats of intro, a tile each beat across the columns, and a second one half a beat later on even beats.
    static byte[] Bundle(JsonNode kit)
    {
        int beats = (int)kit["beats"];
        var tiles = new JsonArray();
        for (int beat = 4; beat < beats + 4; beat++)
        {
            tiles.Add(new JsonObject { ["column"] = (beat - 1) % 4, ["beat"] = beat, ["position"] = 0 });
            if (beat % 2 == 0) tiles.Add(new JsonObject { ["column"] = (beat + 1) % 4, ["beat"] = beat, ["position"] = 4 });
        }
        var json = kit.DeepClone().AsObject();
        json["tiles"] = tiles;
        return Bundle(json.ToJsonString(), (beats + 4) * 60f / (float)kit["bpm"]);
    }

    public static byte[] Bundle(string json, float seconds)
    {
        using (var stream = new MemoryStream())
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                Entry(zip, "json", Encoding.UTF8.GetBytes(json));
                Entry(zip, "back", Wav(seconds));
                Entry(zip, "front", Wav(seconds));
            }
            return stream.ToArray();
        }
    }

    static void Entry(ZipArchive zip, string name, byte[] data)
    {
        using (var stream = zip.CreateEntry(name).Open()) stream.Write(data, 0, data.Length);
    }

    static byte[] Wav(float seconds)
    {
        int rate = 8000, size = (int)(rate * seconds);
        var stream = new MemoryStream();
        var w = new BinaryWriter(stream);
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + size); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate); w.Write((short)1); w.Write((short)8);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(size); w.Write(new byte[size]);
        return stream.ToArray();
    }
}
