using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using CommonUtilities.WebService;
using PanelWebService;

namespace Tests
{
    /// <summary>
    /// The panel stand-in (stubs/PanelWebService) in this process, serving a copy of
    /// stubs/panel-sample.xml, optionally changed first, on a free port of 127.0.0.1 until disposed.
    /// </summary>
    public class PanelStandIn : IDisposable
    {
        public const string User = "admin";
        public const string Pass = "admin";

        private PanelHost _host = new PanelHost();

        public PanelStandIn(Action<XDocument> change = null)
        {
            XDocument data = WmiStore.LoadStubFile("panel-sample.xml", change);
            string file = Path.GetTempFileName();
            data.Save(file);

            int port = FreePort();
            _host.Start(port, file);
            File.Delete(file);
            IP = "127.0.0.1:" + port;
        }

        /// <summary>
        /// A port of 127.0.0.1 that nothing listens on.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The address as the programs take it: 127.0.0.1:port.
        /// </summary>
        public string IP { get; private set; }

        /// <summary>
        /// A client that has found the stand-in over http.
        /// </summary>
        public ElrevexClientWrapper Client()
        {
            var client = new ElrevexClientWrapper();
            string firmwareVersion;
            bool isSSL;
            client.IsWebServiceAvailable(IP, out firmwareVersion, false, out isSSL);
            return client;
        }

        public void Dispose()
        {
            _host.Stop();
        }
    }
}
