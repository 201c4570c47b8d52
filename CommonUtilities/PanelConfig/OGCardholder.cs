using System.Collections.Generic;

namespace CommonUtilities.PanelConfig
{
    /// <summary>
    /// The text fields of a cardholder built from the panel's configuration. The user-defined
    /// fields hold the panel's user-defined fields in their display order.
    /// </summary>
    public enum OGTextFieldId
    {
        kFirstName,
        kMiddleName,
        kLastName,
        kUserDefined1 = 11,
        kUserDefined2,
        kUserDefined3,
        kUserDefined4,
        kUserDefined5,
        kUserDefined6,
        kUserDefined7,
        kUserDefined8,
        kUserDefined9,
        kUserDefined10,
    }

    /// <summary>
    /// A panel person as the server will hold it.
    /// </summary>
    public class OGCardholder
    {
        private Dictionary<OGTextFieldId, string> _textFields = new Dictionary<OGTextFieldId, string>();

        /// <summary>
        /// The panel's person id.
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// The person's photo, null when the panel has none.
        /// </summary>
        public byte[] picture;

        /// <summary>
        /// The person's cards.
        /// </summary>
        public List<OGBadge> badges = new List<OGBadge>();

        /// <summary>
        /// A field that was never set reads as null.
        /// </summary>
        public string GetTextField(OGTextFieldId id)
        {
            string value;
            return _textFields.TryGetValue(id, out value) ? value : null;
        }

        public void SetTextField(OGTextFieldId id, string value)
        {
            _textFields[id] = value;
        }
    }
}
