// Stand-in for the tenant's web server, which can't be had here: a small working server on
// 127.0.0.1 that serves one tenant's settings, sign-in, menu, pages, their css/js/png and images
// from tenant.json beside it. It checks passwords and the session cookie for real, and logs
// each request it answers. Routes are the ones the app's MetadataService, LoginService and
// pages call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Tenant
{
    /// <summary>
    /// Start opens the listener and a background thread that accepts each request and hands it to a
    /// pool thread, where Answer logs it and routes it, turning any exception into a 500 with its
    /// message. Settings and the POST to login need no session. Files under /lib/ and /images/ come
    /// from the www folder. Every other path must be a page in the tenant's data, and it needs the
    /// cookie that SignIn's AuthenticationToken names, or it is redirected to /Account/Timeout.
    /// </summary>
    public class TenantServer : IDisposable
    {
        public const int DefaultPort = 5111;
        public const string SessionCookie = ".ASPXAUTH";

        readonly HttpListener _listener = new HttpListener();
        readonly JObject _tenant;
        readonly Dictionary<string, JObject> _sessions = new Dictionary<string, JObject>();
        public readonly List<string> RequestLog = new List<string>();
        public TextWriter Log = Console.Out;
        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}";

        public TenantServer(int port = DefaultPort, string tenant = "drawer", string dataFile = null)
        {
            Port = port;
            dataFile = dataFile ?? Path.Combine(AppContext.BaseDirectory, "tenant.json");
            _tenant = (JObject)JObject.Parse(File.ReadAllText(dataFile))["tenants"][tenant]
                ?? throw new ArgumentException("no tenant " + tenant);
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        // The server forgets every session, as when they time out.
        public void ExpireSessions()
        {
            lock (_sessions) _sessions.Clear();
        }

        public TenantServer Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            return this;
        }

        public void Dispose()
        {
            try { _listener.Close(); } catch (Exception) { }
        }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var line = $"{req.HttpMethod} {req.Url.PathAndQuery}";
            lock (RequestLog) RequestLog.Add(line);
            lock (Log) Log.WriteLine("tenant: " + line);
            try
            {
                Route(ctx, req.Url.AbsolutePath);
            }
            catch (Exception ex)
            {
                Send(ctx, 500, "text/plain", ex.Message);
            }
        }

        void Route(HttpListenerContext ctx, string path)
        {
            if (path == "/api/mobile/settings")
            {
                Send(ctx, 200, "application/json", _tenant["settings"].ToString());
                return;
            }
            if (path == "/api/mobile/login" && ctx.Request.HttpMethod == "POST")
            {
                SignIn(ctx);
                return;
            }
            var user = SessionUser(ctx.Request);
            var file = Path.Combine(AppContext.BaseDirectory, "www", path.TrimStart('/'));
            if (path.StartsWith("/lib/") || path.StartsWith("/images/"))
            {
                if (File.Exists(file))
                    Send(ctx, 200, Mime(path), File.ReadAllBytes(file));
                else
                    Send(ctx, 404, "text/plain", "not found");
                return;
            }
            var page = _tenant["pages"][path] as JObject;
            if (page == null)
            {
                Send(ctx, 404, "text/html", Html("Not found", "<p>No such page.</p>"));
                return;
            }
            if (user == null && path != "/Account/Timeout")
            {
                ctx.Response.Redirect(BaseUrl + "/Account/Timeout");
                Send(ctx, 302, "text/plain", "");
                return;
            }
            Send(ctx, 200, "text/html", Html((string)page["title"], (string)page["body"]));
        }

        void SignIn(HttpListenerContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream))
                body = reader.ReadToEnd();
            var form = body.Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
            form.TryGetValue("username", out var name);
            form.TryGetValue("password", out var password);
            var user = _tenant["users"].Cast<JObject>()
                .FirstOrDefault(u => string.Equals((string)u["username"], name, StringComparison.OrdinalIgnoreCase));
            var answer = new JObject();
            if (user == null || (string)user["password"] != password)
            {
                answer["ErrorMessage"] = "Invalid Username or Password";
                Send(ctx, 200, "application/json", answer.ToString());
                return;
            }
            var token = Guid.NewGuid().ToString("N");
            lock (_sessions) _sessions[token] = user;
            ctx.Response.AppendHeader("Set-Cookie", $"XSRF-TOKEN={Guid.NewGuid():N}; Path=/");
            answer["TenantName"] = _tenant["name"];
            answer["AuthenticationToken"] = $"{SessionCookie}={token}";
            answer["UserInfo"] = new JObject
            {
                ["FullName"] = user["fullName"], ["FirstName"] = user["firstName"], ["LastName"] = user["lastName"],
                ["Email"] = user["email"], ["Phone"] = user["phone"]
            }.ToString();
            answer["SerializedMenu"] = _tenant["menu"].ToString();
            answer["InterstitialPage"] = user["interstitialPage"];
            Send(ctx, 200, "application/json", answer.ToString());
        }

        JObject SessionUser(HttpListenerRequest req)
        {
            var cookie = req.Cookies[SessionCookie];
            if (cookie == null)
                return null;
            lock (_sessions)
                return _sessions.TryGetValue(cookie.Value, out var user) ? user : null;
        }

        static string Html(string title, string body) =>
            $"<html><head><title>{title}</title><link rel=\"stylesheet\" href=\"/lib/site.css\">" +
            "<link rel=\"stylesheet\" href=\"/lib/shared.css\">" +
            $"<script src=\"/lib/site.js\"></script></head><body><h1>{title}</h1>{body}</body></html>";

        static string Mime(string path) =>
            path.EndsWith(".css") ? "text/css" : path.EndsWith(".js") ? "application/javascript" :
            path.EndsWith(".png") ? "image/png" : "application/octet-stream";

        static void Send(HttpListenerContext ctx, int status, string mime, string text) =>
            Send(ctx, status, mime, Encoding.UTF8.GetBytes(text));

        static void Send(HttpListenerContext ctx, int status, string mime, byte[] data)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = mime;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            var tenant = args.Length > 1 ? args[1] : "drawer";
            using (var server = new TenantServer(port, tenant).Start())
            {
                Console.WriteLine($"tenant stand-in '{tenant}' on {server.BaseUrl}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
