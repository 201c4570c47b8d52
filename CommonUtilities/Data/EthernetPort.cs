namespace CommonUtilities.Data
{
    /// <summary>
    /// A network port of a panel.
    /// </summary>
    public class EthernetPort
    {
        /// <summary>
        /// How the panel's web service answered at the port's address.
        /// </summary>
        public enum WebserviceStatus
        {
            SSLSuccess,
            Success,
            PingFailure,
        }
    }
}
