// Stand-in for the game's web services: console entry. Starts the server on GAME_SERVER_PORT
// (default 5080), prints its base URL and runs until Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main()
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int p) ? p : 5080;
            using (Server server = Server.Start(port))
            {
                Console.WriteLine(server.BaseUrl);
                ManualResetEventSlim stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
            return 0;
        }
    }
}
