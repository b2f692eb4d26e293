// Stand-in for the game's server run as its own program: `dotnet run --project stubs/GameServer [port]`.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        /// <summary>
        /// Port from the first argument, else GAME_SERVER_PORT, else a free one. Runs until Ctrl+C
        /// or the end of standard input.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 0;
            string sport = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!string.IsNullOrEmpty(sport)) int.TryParse(sport, out port);

            GameServerHost host = new GameServerHost();
            host.Start(port);
            Console.WriteLine(host.BaseUrl);
            Console.Out.Flush();

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
            stop.WaitOne();
            host.Stop();
            return 0;
        }
    }
}
