// The host's settings and start: server address, save folder and account token, then the start scene (what the engine does on launch).
using System;
using System.Reflection;
using System.Threading;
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
        public string Scene;            // --scene NAME: a demo scene (DemoScenes) in place of the start scene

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
                    case "--scene": s.Scene = next; i++; break;
                    default: throw new ArgumentException("unknown argument " + args[i] + " (use --server URL, --saves DIR, --token T, --quiet, --scene NAME)");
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
            FreshStatics();
            EngineLoop.Reset();
            DG.Tweening.DOTween.KillAll();      // a sequence left playing by the last run would go on driving the game's statics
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

            EngineLoop.RegisterScene(StartScene, Scenes.BuildStart);
            EngineLoop.RegisterScene("GameScene", Scenes.BuildGame);
            DemoScenes.Register();
            SceneManager.LoadScene(string.IsNullOrEmpty(s.Scene) ? StartScene : s.Scene);
        }

        // A start in a process that already ran the game (the tests) puts back the game's statics a new process has:
        // no cover hold, no save in flight, the SDK not yet started, logged out.
        static void FreshStatics()
        {
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Static;
            SingleMgr.Instance.ResetAll();
            SingleMgr.Instance.FinalizeSDK();
            typeof(SingleMgr).GetField("B_DataSaving", any).SetValue(null, false);
            typeof(CoverCamera).GetField("CoverCnt", any).SetValue(null, 0);
            SvConnectManager.DataSavingCount = 0;
            typeof(BattleMgr).GetProperty("doNotInterupt").SetValue(null, false);     // a stage sequence cut short leaves the battle locked
            CreatureBase.SetBattlePause(false);
            BuffMgr.Instance = null;        // BuffMgr.Init keeps an instance it finds, with the last run's costume and hot-time values
            typeof(DataHandler).GetProperty("PvpRankRefreshTime").SetValue(null, default(DateTime));     // the PvP ranking is asked again on a new start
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

    // Lets each server answer arrive before the next frame, so game time can run faster than real time.
    public static class Net
    {
        // Waits (real time, up to timeoutMs) until every request sent has its answer queued; the callbacks run in the next frame's Update.
        public static void WaitIdle(int timeoutMs)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (Volatile.Read(ref SvConnectManager.InFlight) > 0 && DateTime.UtcNow < end) Thread.Sleep(1);
        }
    }
}
