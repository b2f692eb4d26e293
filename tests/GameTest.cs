using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityStandIn;
using Xunit;

// A job test: a launch as the host makes it (its scene builders and loop, the server stand-in in-process) on a new save folder,
// and what the tests read of it. Boot.Start puts back the statics earlier tests left.
[CollectionDefinition("Game", DisableParallelization = true)]
public class GameCollection { }

[Collection("Game")]
public abstract class GameTest : IDisposable
{
    protected const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    // Game seconds RunUntil runs between two looks at its condition.
    protected static float Step = 0.5f;

    readonly string saves = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest() : this(true) { }

    protected GameTest(bool launch)
    {
        Step = 0.5f;
        if (launch) Launch();
    }

    public void Dispose()
    {
        Boot.Stop();
    }

    // Starts the program on this test's save folder (a second call is the next launch, with a new server stand-in).
    protected void Launch(string scene = null)
    {
        Boot.Start(new Settings { SaveDir = saves, Quiet = true, Scene = scene });
    }

    // The next launch on a new save folder against the same server stand-in: only what the server keeps carries over.
    protected static void Relaunch()
    {
        GameServer.GameServerHost server = Boot.Server;
        Boot.Server = null;
        Boot.Start(new Settings { SaveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")), Quiet = true, ServerUrl = server.BaseUrl });
        Boot.Server = server;
    }

    // Runs game time until the condition holds or `limit` seconds have passed.
    protected static bool RunUntil(Func<bool> done, float limit)
    {
        for (float t = 0; t < limit && !done(); t += Step) Boot.Run(Step);
        return done();
    }

    protected static string Screen()
    {
        return string.Join("\n", Commands.Screen());
    }

    // How many requests to `path` the server stand-in has answered.
    protected static int Count(string path)
    {
        return Boot.Server.Received.Count(r => r.Path.EndsWith("/" + path));
    }

    // A field of an object, or a static one of a type, declared on it or a base.
    protected static FieldInfo Field(object o, string name)
    {
        for (Type t = o as Type ?? o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new MissingFieldException(name);
    }

    protected static object Get(object o, string name) { return Field(o, name).GetValue(o is Type ? null : o); }

    protected static T Get<T>(object o, string name) { return (T)Get(o, name); }

    protected static void Set(object o, string name, object v) { Field(o, name).SetValue(o is Type ? null : o, v); }

    protected static bool Playing() { return EngineLoop.ActiveScene == "GameScene" && (bool)Get(typeof(SingleMgr), "B_PLAY"); }

    // A first launch: accept the terms, tap the guest login, pick server 1 from the list, then wait for GameScene to start play.
    protected static void LogIn()
    {
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/objTerms/txtTermsTitle: "), 10), "no terms");
        Commands.Run("MainMgr.CheckAllTermsInteractive");
        Commands.Run("MainMgr.TermsCheck");
        Boot.Run(2);
        Commands.Run("MainMgr.BtnLoginPress");
        Assert.True(RunUntil(() => Screen().Contains("MainMgr/groupServer_2/txtSvNames_20: "), 30), "no server list");
        Commands.Run("MainMgr.SelectServerToggle 1");
        Commands.Run("MainMgr.ConfirmServer");
        Assert.True(RunUntil(Playing, 60), "play did not start in GameScene");
        Boot.Run(1);
    }
}
