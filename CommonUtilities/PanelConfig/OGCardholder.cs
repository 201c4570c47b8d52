using System.Collections.Generic;

namespace CommonUtilities.PanelConfig
{
    /// <summary>
    /// The text fields of a cardholder built from the panel's configuration.
    /// </summary>
    public enum OGTextFieldId
    {
        kFirstName,
        kMiddleName,
        kLastName,
    }

    /// <summary>
    /// A panel person as the server will hold it.
    /// </summary>
    public class OGCardholder
    {
        private Dictionary<OGTextFieldId, string> _textFields = new Dictionary<OGTextFieldId, string>();

        /// <summary>
        /// A field that was never set reads as null.
        /// </summary>
        public string GetTextField(OGTextFieldId id)
        {
            string value;
            return _textFields.TryGetValue(id, out value) ? value : null;
        }
    }
}
