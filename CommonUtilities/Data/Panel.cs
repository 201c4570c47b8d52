using System.Collections.Generic;

namespace CommonUtilities.Data
{
    /// <summary>
    /// A panel: the address it is reached at, its account, and how its web service answered at
    /// each address.
    /// </summary>
    public class Panel
    {
        private Dictionary<string, EthernetPort.WebserviceStatus> _wsStates = new Dictionary<string, EthernetPort.WebserviceStatus>();
        private Dictionary<string, string> _wsStatuses = new Dictionary<string, string>();

        public string SelectedIPAddress { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool IsSSLEnabled { get; set; }

        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Keeps the web service state found at the address ip.
        /// </summary>
        public void UpdateWSState(EthernetPort.WebserviceStatus state, string ip)
        {
            _wsStates[ip] = state;
        }

        /// <summary>
        /// Keeps the web service status text (e.g. HTTPS, HTTP) found at the address ip.
        /// </summary>
        public void UpdateWSStatus(string status, string ip)
        {
            _wsStatuses[ip] = status;
        }
    }
}
