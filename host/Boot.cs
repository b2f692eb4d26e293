// The host's settings and start: server address, save folder and account token, then the start scene (what the engine does on launch).
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using ZenlaVia;

namespace GameHost
{
    public sealed class Settings
    {
        public string ServerUrl;        // --server URL or GAME_SERVER_URL; empty: the server stand-in in-process
        public string SaveDir;          // --saves DIR or GAME_SAVE_DIR; empty: ./saves
        public string Token = "host-player";    // --token T or GAME_TOKEN: PlayerPrefs "editortoken", the account
        public bool Quiet;              // --quiet or GAME_QUIET=1: no Debug.Log lines

        public static Settings FromArgs(string[] args)
        {
            Settings s = new Settings
            {
                ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL"),
                SaveDir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR"),
                Quiet = Environment.GetEnvironmentVariable("GAME_QUIET") == "1",
            };
            string token = Environment.GetEnvironmentVariable("GAME_TOKEN");
            if (!string.IsNullOrEmpty(token)) s.Token = token;
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--server": s.ServerUrl = next; i++; break;
                    case "--saves": s.SaveDir = next; i++; break;
                    case "--token": s.Token = next; i++; break;
                    case "--quiet": s.Quiet = true; break;
                    default: throw new ArgumentException("unknown argument " + args[i] + " (use --server URL, --saves DIR, --token T, --quiet)");
                }
            }
            return s;
        }
    }

    public static class Boot
    {
        public const string StartScene = "Main";
        public const float Step = 1f / 30f;
        public static GameServerHost Server;

        // Applies the settings, starts the server stand-in when no address is given, registers the scenes and loads the start scene.
        public static void Start(Settings s)
        {
            Stop();
            EngineLoop.Reset();
            EngineLoop.Quiet = s.Quiet;
            if (!string.IsNullOrEmpty(s.SaveDir)) SaveFolder.Path = s.SaveDir;
            string url = s.ServerUrl;
            if (string.IsNullOrEmpty(url))
            {
                Server = new GameServerHost();
                Server.Start(0);
                url = Server.BaseUrl;
            }
            if (!url.EndsWith("/")) url += "/";
            UrlApi.PreUrl = url + "api/";
            UrlApi.AsPreUrl = url + "cdn/";
            PlayerPrefs.SetString("editortoken", s.Token);
            PlayerPrefs.Save();
            Net.Install();

            EngineLoop.RegisterScene(StartScene, Scenes.BuildStart);
            EngineLoop.RegisterScene("GameScene", Scenes.BuildGame);
            SceneManager.LoadScene(StartScene);
        }

        public static void Stop()
        {
            if (Server != null) Server.Stop();
            Server = null;
        }

        // Runs `seconds` of game time at the fixed step, letting each server answer arrive before the next frame.
        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds / Step - 1e-4));
            for (int i = 0; i < n && !EngineLoop.QuitRequested; i++)
            {
                EngineLoop.Frame(Step);
                Net.WaitIdle(10000);
            }
        }
    }

    // Counts the game's requests in flight (SvConnectManager's HttpClient is swapped for one with this handler) so game time can wait for answers.
    public static class Net
    {
        static int s_Pending;

        sealed class Counter : DelegatingHandler
        {
            public Counter() : base(new HttpClientHandler()) { }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
            {
                Interlocked.Increment(ref s_Pending);
                try
                {
                    HttpResponseMessage res = await base.SendAsync(request, token);
                    if (res.Content != null) await res.Content.LoadIntoBufferAsync();
                    return res;
                }
                finally { Interlocked.Decrement(ref s_Pending); }
            }
        }

        public static int Pending { get { return Volatile.Read(ref s_Pending); } }

        public static void Install()
        {
            FieldInfo f = typeof(SvConnectManager).GetField("client", BindingFlags.Static | BindingFlags.NonPublic);
            if (f.GetValue(null) == null) f.SetValue(null, new HttpClient(new Counter()) { Timeout = TimeSpan.FromSeconds(30) });
        }

        // Waits (real time, up to timeoutMs) until no request is in flight; the answers' callbacks run in the next frame's Update.
        // A request starts on the thread pool, so queued pool work counts as a request about to start.
        public static void WaitIdle(int timeoutMs)
        {
            if (Pending == 0 && ThreadPool.PendingWorkItemCount == 0) return;
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while ((Pending > 0 || ThreadPool.PendingWorkItemCount > 0) && DateTime.UtcNow < end) Thread.Sleep(1);
            Thread.Sleep(2);    // the request's own continuation queues the callback just after
        }
    }
}
