// Stand-in for the game's server and asset host (neither is available here): HTTP on 127.0.0.1, /api/<path> and /cdn/<file>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ZenlaVia;

namespace GameServer
{
    /// <summary>
    /// One request as the server received it.
    /// </summary>
    public class ReceivedRequest
    {
        public string Method;
        public string Path;
        public string Body;

        public override string ToString()
        {
            return Method + " " + Path + " " + Body;
        }
    }

    /// <summary>
    /// An answer the state refuses: sent as the HTTP status with a SvError body.
    /// </summary>
    public class ApiError : Exception
    {
        public int Status;

        public ApiError(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    /// <summary>
    /// The server: started in-process by the host and the tests, or by Program as its own program.
    /// Requests are handled one at a time, in the order they arrive.
    /// </summary>
    public class GameServerHost
    {
        private HttpListener listener;
        private Thread thread;
        private readonly List<ReceivedRequest> received = new List<ReceivedRequest>();
        private ReceivedRequest current;
        private readonly object lockState = new object();
        private readonly string assetsDir;

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }
        public AccountState State { get; private set; }

        /// <summary>
        /// dataFile: the account's data file; null reads GAME_SERVER_DATA or stubs/GameServer/account.json.
        /// </summary>
        public GameServerHost(string dataFile = null)
        {
            State = AccountState.Load(dataFile ?? AccountState.FindDataFile());
            assetsDir = FindAssetsDir();
        }

        /// <summary>
        /// Every request received so far (a copy).
        /// </summary>
        public List<ReceivedRequest> Received
        {
            get { lock (received) return new List<ReceivedRequest>(received); }
        }

        public void Start(int port = 0)
        {
            if (port <= 0)
            {
                TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                port = ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Stop()
        {
            if (listener == null) return;
            HttpListener l = listener;
            listener = null;
            try { l.Stop(); l.Close(); } catch (Exception) { }
            if (thread != null && thread != Thread.CurrentThread) thread.Join(2000);
            thread = null;
        }

        private void Loop()
        {
            HttpListener l = listener;
            while (l != null && l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); }
                catch (Exception) { break; }
                try { Handle(ctx); }
                catch (Exception e) { Console.Error.WriteLine("GameServer: " + e); }
                finally { try { ctx.Response.Close(); } catch (Exception) { } }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string body = "";
            if (ctx.Request.HasEntityBody)
            {
                using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
            }
            current = new ReceivedRequest { Method = ctx.Request.HttpMethod, Path = path, Body = body };

            if (path.StartsWith("/cdn/"))
            {
                ServeFile(ctx, Uri.UnescapeDataString(path.Substring(5)));
                return;
            }
            if (!path.StartsWith("/api/"))
            {
                WriteError(ctx, ResCode.NO_FILE, "no such path: " + path);
                return;
            }

            int iserver = 0;
            int.TryParse(ctx.Request.Headers["Server"], out iserver);
            byte[] answer;
            try
            {
                lock (lockState)
                {
                    object ret = Api.Handle(State, ctx.Request.HttpMethod, path.Substring(5).Trim('/'), body, iserver);
                    answer = AsteriskCode.EncodeJson(ret);
                }
            }
            catch (ApiError e)
            {
                WriteError(ctx, e.Status, e.Message);
                return;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + path + ": " + e);
                WriteError(ctx, ResCode.API_EXCEPTION, e.Message);
                return;
            }
            Write(ctx, 200, "application/json", answer);
        }

        private void ServeFile(HttpListenerContext ctx, string file)
        {
            string full = assetsDir == null ? null : Path.GetFullPath(Path.Combine(assetsDir, file));
            if (full != null && full.StartsWith(assetsDir) && File.Exists(full))
            {
                Write(ctx, 200, file.EndsWith(".xml") ? "application/xml" : "text/plain", File.ReadAllBytes(full));
                return;
            }
            // An event image (event/<path>) is a blank picture.
            if (file.StartsWith("event/"))
            {
                Write(ctx, 200, "image/png", BlankPng);
                return;
            }
            WriteError(ctx, ResCode.NO_FILE, "no such file: " + file);
        }

        private void WriteError(HttpListenerContext ctx, int status, string message)
        {
            Console.Error.WriteLine("GameServer: " + status + " " + ctx.Request.Url.AbsolutePath + ": " + message);
            SvError err = new SvError(eErrorCode.HTTP_ERROR);
            err.status = status;
            err.message = message;
            Write(ctx, status, "application/json", AsteriskCode.EncodeJson(err));
        }

        // Records the request just before its answer goes out: whoever sees it also sees what it changed in State.
        private void Write(HttpListenerContext ctx, int status, string type, byte[] data)
        {
            lock (received) received.Add(current);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// GAME_ASSETS_DIR, else the first folder holding assets/ from the current directory or the
        /// program's folder upwards.
        /// </summary>
        private static string FindAssetsDir()
        {
            string dir = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
            if (!string.IsNullOrEmpty(dir)) return Path.GetFullPath(dir);
            return FindUp("assets", Directory.GetCurrentDirectory()) ?? FindUp("assets", AppContext.BaseDirectory);
        }

        internal static string FindUp(string relative, string start)
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, relative);
                if (Directory.Exists(p) || File.Exists(p)) return p;
            }
            return null;
        }

        // A 1x1 transparent PNG.
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
    }
}
