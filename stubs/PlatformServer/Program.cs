// Stand-in for the teaching platform's web API: starts the server on 127.0.0.1 at the port given
// as the first argument (default 18080) and serves until Enter is pressed.
using System;

namespace PlatformServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            Server.Start(port);
            Console.WriteLine("Platform web API stand-in on http://127.0.0.1:{0}/ ; Enter stops it.", port);
            Console.ReadLine();
            Server.Stop();
        }
    }
}
