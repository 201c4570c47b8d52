/*
 * Holds one access-control credential of a person, converting between the web service's Card type
 * and XML. A badge is built from a Card and the list of available access groups. It is written to
 * XML and read back through IXmlSerializable, compared field by field with Equals, and turned back
 * into a Card. Dates travel as text in one fixed format in both forms, with an empty string
 * standing for an unset DateTime. Access levels are kept as a map from group id to name, matching
 * the Card's eight access group slots.
 */
namespace TruPortalPersonExport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    using CommonUtilities.AcsWebservices;

    public class TruPortalBadge : IXmlSerializable
    {
        /// <summary>
        /// This format has no fraction of a second, so a date with milliseconds comes back
        /// different after a round trip and then fails Equals.
        /// </summary>
        private static readonly string _dateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// XmlSerializer calls this before ReadXml, which adds to the empty dictionary created
        /// here.
        /// </summary>
        public TruPortalBadge()
        {
            AccessLevels = new Dictionary<int, string>();
        }

        /// <summary>
        /// A card number that does not parse as a 64-bit integer makes Convert.ToInt64 throw.
        /// </summary>
        public TruPortalBadge(TruPortalPerson person, Card card, List<AccessGroup> availableAccessLevels)
        {
            Person = person;
            ID = card.credential.id;
            CredentialID = Convert.ToInt64(card.cardNumber);
            PIN = card.pin;
            IssueCode = (int)card.cardIssueLevel;
            UseExtendedTimes = card.extendAccess > 0;
            APBExempt = card.credential.apbExempt > 0;
            // An empty string becomes the default DateTime, which WriteXml and ToWebServiceCard
            // turn back into an empty string; any other text is parsed with the current culture.
            ActiveFrom = card.credential.activeFrom.Length > 0 ? DateTime.Parse(card.credential.activeFrom) : new DateTime();
            ActiveTo = card.credential.activeTo.Length > 0 ? DateTime.Parse(card.credential.activeTo) : new DateTime();

            AccessLevels = new Dictionary<int, string>();
            // An id of zero or less marks an unused slot and is skipped.
            int[] ids =
                {
                    card.credential.accessGroup1, 
                    card.credential.accessGroup2,
                    card.credential.accessGroup3,
                    card.credential.accessGroup4,
                    card.credential.accessGroup5,
                    card.credential.accessGroup6,
                    card.credential.accessGroup7,
                    card.credential.accessGroup8
                };
            foreach (var id in ids.Where(x => x > 0))
            {
                // An id missing from the available groups is dropped, so the badge can list fewer
                // levels than the card has; an id found in two slots makes Add throw on the
                // second.
                var accessLevel = availableAccessLevels.Find(x => x.id == id);
                if (accessLevel != null)
                {
                    AccessLevels.Add(accessLevel.id, accessLevel.name);
                }
            }
        }

        /// <summary>
        /// Compares every field except Person; AccessLevels must hold the same ids with the same
        /// names, in any order. A null obj or a null PIN on this badge throws.
        /// </summary>
        public bool Equals(TruPortalBadge obj)
        {
            if (!(ID.Equals(obj.ID) && CredentialID == obj.CredentialID && PIN.Equals(obj.PIN) &&
                  IssueCode == obj.IssueCode && UseExtendedTimes == obj.UseExtendedTimes &&
                  APBExempt == obj.APBExempt && ActiveFrom == obj.ActiveFrom && ActiveTo == obj.ActiveTo))
            {
                return false;
            }

            if (AccessLevels.Count != obj.AccessLevels.Count)
            {
                return false;
            }

            foreach (var pair in AccessLevels)
            {
                string value;
                if (!(obj.AccessLevels.TryGetValue(pair.Key, out value) && value.Equals(pair.Value)))
                {
                    return false;
                }
            }

            return true;
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The child elements must come in the order WriteXml writes them, since ReadElementString
        /// throws on any other name; an empty badge element leaves all fields at their defaults.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            bool isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();

            if (!isEmptyElement)
            {
                ID = int.Parse(reader.ReadElementString("ID"));
                CredentialID = long.Parse(reader.ReadElementString("CredentialID"));
                PIN = reader.ReadElementString("PIN");
                IssueCode = int.Parse(reader.ReadElementString("IssueCode"));
                UseExtendedTimes = bool.Parse(reader.ReadElementString("UseExtendedTimes"));
                APBExempt = bool.Parse(reader.ReadElementString("APBExempt"));
                var date = reader.ReadElementString("ActiveFrom");
                // ParseExact needs text in exactly _dateFormat and uses the current culture
                // because the provider is null.
                ActiveFrom = date.Length > 0 ? DateTime.ParseExact(date, _dateFormat, null) : new DateTime();
                date = reader.ReadElementString("ActiveTo");
                ActiveTo = date.Length > 0 ? DateTime.ParseExact(date, _dateFormat, null) : new DateTime();

                isEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement("AccessLevels");
                if (!isEmptyElement)
                {
                    // Each entry comes from the attributes of a self-closing AccessLevel element,
                    // as WriteXml produces; ReadStartElement then steps past it to the next entry
                    // or the closing tag.
                    while (reader.NodeType != XmlNodeType.EndElement)
                    {
                        AccessLevels.Add(int.Parse(reader.GetAttribute("ID")), reader.GetAttribute("Value"));
                        reader.ReadStartElement("AccessLevel");
                    }

                    reader.ReadEndElement();
                }

                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes only the inner elements, because the calling XmlSerializer writes the enclosing
        /// element. An unset date becomes an empty string so that ReadXml restores the default
        /// value.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("CredentialID", CredentialID.ToString());
            writer.WriteElementString("PIN", PIN);
            writer.WriteElementString("IssueCode", IssueCode.ToString());
            writer.WriteElementString("UseExtendedTimes", UseExtendedTimes.ToString());
            writer.WriteElementString("APBExempt", APBExempt.ToString());
            writer.WriteElementString("ActiveFrom", ActiveFrom != new DateTime() ? ActiveFrom.ToString(_dateFormat) : "");
            writer.WriteElementString("ActiveTo", ActiveTo != new DateTime() ? ActiveTo.ToString(_dateFormat) : "");
            writer.WriteStartElement("AccessLevels");

            foreach (var pair in AccessLevels)
            {
                writer.WriteStartElement("AccessLevel");
                writer.WriteAttributeString("ID", pair.Key.ToString());
                writer.WriteAttributeString("Value", pair.Value);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Person is not part of the XML. TruPortalPerson.ReadXml sets it on each badge it reads,
        /// and ToWebServiceCard needs it.
        /// </summary>
        public TruPortalPerson Person { get; set; }

        public int ID { get; set; }

        public long CredentialID { get; set; }

        public string PIN { get; set; }

        public int IssueCode { get; set; }

        public bool UseExtendedTimes { get; set; }

        public bool APBExempt { get; set; }

        public DateTime ActiveFrom { get; set; }

        public DateTime ActiveTo { get; set; }

        public Dictionary<int, string> AccessLevels { get; set; }

        /// <summary>
        /// Person must be set, because its ID becomes the credential's person id; Card fields with
        /// no counterpart here keep their Card defaults.
        /// </summary>
        public Card ToWebServiceCard()
        {
            Card card = new Card();
            card.cardNumber = CredentialID.ToString();
            card.pin = PIN;
            card.cardIssueLevel = (uint)this.IssueCode;
            card.extendAccess = this.UseExtendedTimes ? 1 : 0;
            card.credential = new Credential();
            card.credential.personId = Person.ID;
            card.credential.apbExempt = this.APBExempt ? 1 : 0;
            card.credential.activeFrom = this.ActiveFrom != default(DateTime) ? this.ActiveFrom.ToString(_dateFormat) : "";
            card.credential.activeTo = this.ActiveTo != default(DateTime) ? this.ActiveTo.ToString(_dateFormat) : "";
            // Ids fill the slots in the dictionary's enumeration order, and any past the eighth
            // are not sent. With three levels, accessGroup1 to accessGroup3 are set and the rest
            // keep their defaults.
            int[] levelIds = AccessLevels.Select(x => x.Key).ToArray();
            if (levelIds.Length > 0)
            {
                card.credential.accessGroup1 = levelIds[0];
            }

            if (levelIds.Length > 1)
            {
                card.credential.accessGroup2 = levelIds[1];
            }

            if (levelIds.Length > 2)
            {
                card.credential.accessGroup3 = levelIds[2];
            }

            if (levelIds.Length > 3)
            {
                card.credential.accessGroup4 = levelIds[3];
            }

            if (levelIds.Length > 4)
            {
                card.credential.accessGroup5 = levelIds[4];
            }

            if (levelIds.Length > 5)
            {
                card.credential.accessGroup6 = levelIds[5];
            }

            if (levelIds.Length > 6)
            {
                card.credential.accessGroup7 = levelIds[6];
            }

            if (levelIds.Length > 7)
            {
                card.credential.accessGroup8 = levelIds[7];
            }

            return card;
        }
    }
}
