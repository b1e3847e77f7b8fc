// Stand-in for the chess academy game server: the start (socket port for the app's messages, HTTP port for its HTTP calls)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: Server PORT [HTTP_PORT [SEED_FILE]]");
                return 1;
            }
            int port = int.Parse(args[0]);
            int httpPort = args.Length > 1 ? int.Parse(args[1]) : port + 1;
            string seedFile = args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "seed.json");

            State state = State.Load(seedFile);
            GameServer server = new GameServer(state);
            new HttpServer(state, httpPort).Start();

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("game server on 127.0.0.1:" + port + ", HTTP on 127.0.0.1:" + httpPort + ", seed " + seedFile);
            while (true)
            {
                server.Accept(listener.AcceptTcpClient());
            }
        }
    }
}
