// Stands in for the outside servers the game scripts call: starts them all on one loopback port.
using System;
using System.Threading;

namespace Servers
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using var server = new StandInServer(port);
            Console.WriteLine($"Stand-in servers listening on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
