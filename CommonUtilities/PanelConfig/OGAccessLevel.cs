namespace CommonUtilities.PanelConfig
{
    /// <summary>
    /// A panel access group as the server will hold it as an access level.
    /// </summary>
    public class OGAccessLevel
    {
        /// <summary>
        /// The panel's access group id.
        /// </summary>
        public int? ID { get; set; }

        public string name;
    }
}
