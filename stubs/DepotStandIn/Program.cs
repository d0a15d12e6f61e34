// Stand-in for the electronic key cabinet, a device that is not rebuilt here. It serves the
// cabinet protocol on 127.0.0.1:10001 for one client at a time, keeps its state in memory
// (Cabinet.cs) and prints every frame it receives.
using System;
using System.Threading;

namespace DepotStandIn
{
    static class Program
    {
        static void Main()
        {
            var server = new CabinetServer(new Cabinet());
            server.Start();
            Console.WriteLine("Cabinet stand-in listening on 127.0.0.1:" + CabinetServer.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
