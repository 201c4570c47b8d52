using System.Collections.Generic;

namespace CommonUtilities.PanelConfig
{
    /// <summary>
    /// A panel card as the server will hold it as a badge. The values are the panel's own; the
    /// dates are text, empty when the card has none.
    /// </summary>
    public class OGBadge
    {
        public string cardNumber;

        public string pin;

        public uint issueCode;

        public bool extendedTimes;

        public bool apbExempt;

        public string activeFrom;

        public string activeTo;

        /// <summary>
        /// The access levels of the card's access groups.
        /// </summary>
        public List<OGAccessLevel> accessLevels = new List<OGAccessLevel>();
    }
}
