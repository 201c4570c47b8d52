// Stand-in for the panel, not a panel: part of the panel web service stand-in (see Program.cs).
using System;
using System.IO;
using System.ServiceModel;
using System.Xml.Serialization;
using CommonUtilities.AcsWebservices;

namespace PanelWebService
{
    /// <summary>
    /// Hosts the panel stand-in in the calling process, so tests can start and stop it.
    /// </summary>
    public class PanelHost
    {
        private ServiceHost _host;

        /// <summary>
        /// Loads the data file and serves it on http://127.0.0.1:port/.
        /// </summary>
        public void Start(int port, string dataFile)
        {
            PanelData data;
            using (var reader = new StreamReader(dataFile))
            {
                data = (PanelData)new XmlSerializer(typeof(PanelData)).Deserialize(reader);
            }

            _host = new ServiceHost(new PanelService(data), new Uri("http://127.0.0.1:" + port + "/"));
            _host.AddServiceEndpoint(typeof(IPanelService), new BasicHttpBinding(), "");
            _host.Open();
        }

        public void Stop()
        {
            _host.Close();
        }
    }
}
