using System;
using System.IO;
using GameHost;

// A launch as the host makes it, on a new save folder (Boot.Start puts back the statics earlier tests left).
public static class Fresh
{
    public static string Saves() { return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N")); }

    public static void Start(string saves) { Boot.Start(new Settings { SaveDir = saves, Quiet = true }); }
}
