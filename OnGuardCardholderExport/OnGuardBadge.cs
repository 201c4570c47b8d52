/*
 * Holds one badge of a cardholder and converts it to and from XML by hand through
 * IXmlSerializable. WriteXml writes the fields as child elements in a fixed order, followed by an
 * AccessLevels list. ReadXml must consume them in that same order, because each ReadElementString
 * call requires the current element to have the given name. The Cardholder back-reference is
 * neither written nor read; the owning cardholder's ReadXml sets it. Equals lets a badge that was
 * read back be compared with the downloaded one.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace OnGuardCardholderExport
{
    public class OnGuardBadge : IXmlSerializable
    {
        /// <summary>
        /// Not written to XML and not compared in Equals, so a badge and its cardholder never
        /// recurse into each other.
        /// </summary>
        public OnGuardCardholder Cardholder { get; set; }

        public int ID { get; set; }

        public string BadgeType { get; set; }

        public long CredentialID { get; set; }

        public int IssueCode { get; set; }

        public string PIN { get; set; }

        public int Embossed { get; set; }

        public bool UseExtendedTimes { get; set; }

        public bool APBExempt { get; set; }

        public DateTime ActiveFrom { get; set; }
        
        public DateTime ActiveTo { get; set; }

        public int UseLimit { get; set; }

        /// <summary>
        /// Maps an access level key to its value text. Each entry is written as one AccessLevel
        /// element with ID and Value attributes.
        /// </summary>
        public Dictionary<int, string> AccessLevels { get; set; }

        
        public OnGuardBadge()
        {
            AccessLevels = new Dictionary<int, string>();
        }

        /// <summary>
        /// Compares every serialized field, then the access levels by key lookup, so entry order
        /// does not matter: {1:"A", 2:"B"} equals {2:"B", 1:"A"}. Checking the counts first is what
        /// makes a one-way lookup pass enough.
        /// </summary>
        public bool Equals(OnGuardBadge obj)
        {
            if (!ID.Equals(obj.ID) || !BadgeType.Equals(obj.BadgeType) 
                || CredentialID != obj.CredentialID
                || IssueCode != obj.IssueCode || !PIN.Equals(obj.PIN) 
                || Embossed != obj.Embossed || UseExtendedTimes != obj.UseExtendedTimes 
                || APBExempt != obj.APBExempt || ActiveFrom != obj.ActiveFrom 
                || ActiveTo != obj.ActiveTo 
                || UseLimit != obj.UseLimit)
            {
                return false;
            }

            if (AccessLevels.Count != obj.AccessLevels.Count)
            {
                return false;
            }

            foreach (KeyValuePair<int, string> acl in AccessLevels)
            {
                string accessLevel;
                if (!obj.AccessLevels.TryGetValue(acl.Key, out accessLevel) || !accessLevel.Equals(acl.Value))
                {
                    return false;
                }
            }

            return true;
        }

        public XmlSchema GetSchema()
        {
            throw new NotImplementedException();
        }

        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            // Must be read before ReadStartElement moves past the start tag. A self-closing
            // wrapper has no children and no end tag to consume.
            var isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmptyElement)
            {
                ID = int.Parse(reader.ReadElementString("ID"));
                BadgeType = reader.ReadElementString("BadgeType");
                CredentialID = long.Parse(reader.ReadElementString("CredentialID"));
                IssueCode = int.Parse(reader.ReadElementString("IssueCode"));
                PIN = reader.ReadElementString("PIN");
                Embossed = int.Parse(reader.ReadElementString("Embossed"));
                UseExtendedTimes = bool.Parse(reader.ReadElementString("UseExtendedTimes"));
                APBExempt = bool.Parse(reader.ReadElementString("APBExempt"));
                var date = reader.ReadElementString("ActiveFrom");
                // An empty element stands for default(DateTime), matching WriteXml. Any other text
                // must match the pattern exactly, so whole seconds are the finest precision that
                // survives a round trip.
                this.ActiveFrom = date == "" ? default(DateTime) : DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", null);
                date = reader.ReadElementString("ActiveTo");
                this.ActiveTo = date == "" ? default(DateTime) : DateTime.ParseExact(date, "yyyy-MM-dd HH:mm:ss", null);
                UseLimit = int.Parse(reader.ReadElementString("UseLimit"));

                // WriteXml writes an AccessLevels element with no children as a self-closing tag.
                // ReadStartElement consumes such a tag whole and leaves the reader on the badge's
                // end tag, so the loop below is skipped.
                reader.ReadStartElement("AccessLevels");
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    // Both attributes are read while the reader is on the AccessLevel start tag. A
                    // repeated ID makes Add throw.
                    AccessLevels.Add(int.Parse(reader.GetAttribute("ID")), reader.GetAttribute("Value"));
                    // Consumes the AccessLevel element. The elements written by WriteXml have no
                    // content and are self-closing, so no end tag follows.
                    reader.ReadStartElement("AccessLevel");
                }
                // Only a non-empty list leaves a separate AccessLevels end tag to consume, as the
                // self-closing case above shows.
                if (AccessLevels.Count > 0)
                {
                    reader.ReadEndElement();
                }

                // Closes the badge's own wrapper element, which the caller's XmlSerializer wrote.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes only the content, because the enclosing element comes from the caller's
        /// XmlSerializer. Bool values come out as True or False, which bool.Parse accepts on
        /// reading.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("BadgeType", BadgeType);
            writer.WriteElementString("CredentialID", CredentialID.ToString());
            writer.WriteElementString("IssueCode", IssueCode.ToString());
            writer.WriteElementString("PIN", PIN);
            writer.WriteElementString("Embossed", Embossed.ToString());
            writer.WriteElementString("UseExtendedTimes", UseExtendedTimes.ToString());
            writer.WriteElementString("APBExempt", APBExempt.ToString());
            writer.WriteElementString("ActiveFrom", ActiveFrom == default(DateTime) ? "" : ActiveFrom.ToString("yyyy-MM-dd HH:mm:ss"));
            writer.WriteElementString("ActiveTo", ActiveTo == default(DateTime) ? "" : ActiveTo.ToString("yyyy-MM-dd HH:mm:ss"));
            writer.WriteElementString("UseLimit", UseLimit.ToString());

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
    }
}
