// The host's entry point: settings, boot, then the player loop at a fixed step with standard-input commands run between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityStandIn;

namespace GameHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Settings settings;
            try { settings = Settings.FromArgs(args); }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            Boot.Start(settings);

            // Lines are read on a background thread; null marks the end of input.
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.Add(null);
            }) { IsBackground = true };
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double due = 0;
            try
            {
                while (!EngineLoop.QuitRequested)
                {
                    bool more = true;
                    while (more && !EngineLoop.QuitRequested && lines.TryTake(out string line))
                    {
                        if (line == null || !Commands.Run(line, Console.Out)) more = false;
                        due = clock.Elapsed.TotalSeconds;   // a `wait` ran frames of its own: pace from now
                    }
                    if (!more) break;
                    Boot.Run(Boot.Step);
                    due += Boot.Step;
                    double ahead = due - clock.Elapsed.TotalSeconds;
                    if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
                    else if (ahead < -1) due = clock.Elapsed.TotalSeconds;
                }
            }
            finally
            {
                Boot.Stop();
            }
            return 0;
        }
    }
}
