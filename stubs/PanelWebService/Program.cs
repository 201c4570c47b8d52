// Stand-in for the panel, not a panel: hosts the panel's web service contract (IPanelService)
// with WCF on http://127.0.0.1:PORT/, keeping the panel's data in memory, loaded at start from
// an XML data file (see PanelData.cs and stubs/panel-sample.xml). Nothing is written back.
using System;
using System.Threading;
using CommonUtilities.General;

namespace PanelWebService
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            Arguments arg = new Arguments(args);
            int port;
            if (arg["data"] == null || !int.TryParse(arg["port"], out port))
            {
                Console.WriteLine("Usage: PanelWebService.exe --port PORT --data FILE");
                return;
            }

            PanelHost host = new PanelHost();
            host.Start(port, arg["data"]);
            Console.WriteLine("Panel stand-in on http://127.0.0.1:" + port + "/ (stop with Ctrl+C)");

            // Serves until the process is stopped.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
