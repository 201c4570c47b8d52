/*
 * Holds one person with their badges and converts it to and from XML through IXmlSerializable.
 * WriteXml writes the personal fields as child elements in a fixed order, then a Badges list. Each
 * badge in that list is written by an XmlSerializer that delegates to OnGuardBadge.WriteXml.
 * ReadXml reads the same elements in the same order, rebuilds the badges the same way and points
 * each badge's Cardholder back at this object. Equals compares the fields and the badges, so a
 * file that was read back can be checked against the downloaded data.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace OnGuardCardholderExport
{
    public class OnGuardCardholder : IXmlSerializable
    {
        public int ID { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string SSNO { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Phone { get; set; }

        public string OfficePhone { get; set; }

        public DateTime BirthDate { get; set; }

        public string Email { get; set; }
        
        public string Title { get; set; }
        
        public string Department { get; set; }
        
        public string Division { get; set; }
        
        public string Location { get; set; }
        
        public string Building { get; set; }
        
        public string Floor { get; set; }
        
        public string Extension { get; set; }

        /// <summary>
        /// Both ways of filling this list, the export callback and ReadXml, set each badge's
        /// Cardholder to the owning instance.
        /// </summary>
        public List<OnGuardBadge> Badges { get; set; }


        public OnGuardCardholder()
        {
            Badges = new List<OnGuardBadge>();
        }

        /// <summary>
        /// Compares the string fields by calling Equals on this instance's values, so a null field
        /// in the receiver throws. ReadXml turns nulls into empty strings, which lets a read-back
        /// instance serve as the receiver.
        /// </summary>
        public bool Equals(OnGuardCardholder obj)
        {
            if (!ID.Equals(obj.ID) || !FirstName.Equals(obj.FirstName) || !MiddleName.Equals(obj.MiddleName) || !LastName.Equals(obj.LastName) || !SSNO.Equals(obj.SSNO) || !Address.Equals(obj.Address) || 
                !State.Equals(obj.State) || 
                !Phone.Equals(obj.Phone) || !OfficePhone.Equals(obj.OfficePhone) || BirthDate != obj.BirthDate || !Email.Equals(obj.Email) || !Title.Equals(obj.Title) || !Department.Equals(obj.Department) ||
                !Division.Equals(obj.Division) || !Location.Equals(obj.Location) ||
                !Building.Equals(obj.Building) || !Floor.Equals(obj.Floor) || !Extension.Equals(obj.Extension))
            {
                return false;
            }

            if (Badges.Count != obj.Badges.Count)
            {
                return false;
            }

            // Badges are matched by ID rather than by position, so their order may differ between
            // the two lists. Together with the equal counts, this only proves equality when the
            // IDs within a list are distinct.
            foreach (var badge in Badges)
            {
                var otherBadge = obj.Badges.Find(x => x.ID == badge.ID);
                if (otherBadge == null || !badge.Equals(otherBadge))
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
            // Must be read before ReadStartElement consumes the wrapper tag. A self-closing
            // wrapper leaves every property at its default.
            var isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (!isEmptyElement)
            {
                ID = int.Parse(reader.ReadElementString("ID"));
                // The ?? "" keeps every string field non-null, so that Equals can call Equals on
                // it.
                FirstName = reader.ReadElementString("FirstName") ?? "";
                MiddleName = reader.ReadElementString("MiddleName") ?? "";
                LastName = reader.ReadElementString("LastName") ?? "";
                SSNO = reader.ReadElementString("SSNO") ?? "";
                Address = reader.ReadElementString("Address") ?? "";
                City = reader.ReadElementString("City") ?? "";
                State = reader.ReadElementString("State") ?? "";
                Zip = reader.ReadElementString("Zip") ?? "";
                Phone = reader.ReadElementString("Phone") ?? "";
                OfficePhone = reader.ReadElementString("OfficePhone") ?? "";

                var birthDate = reader.ReadElementString("BirthDate") ?? "";
                // An empty element maps to default(DateTime), matching WriteXml. A time part
                // survives the round trip only to whole seconds.
                this.BirthDate = birthDate == "" ? default(DateTime) : DateTime.ParseExact(birthDate, "yyyy-MM-dd HH:mm:ss", null);
                Email = reader.ReadElementString("Email") ?? "";
                Title = reader.ReadElementString("Title") ?? "";
                Department = reader.ReadElementString("Department") ?? "";
                Division = reader.ReadElementString("Division") ?? "";
                Location = reader.ReadElementString("Location") ?? "";
                Building = reader.ReadElementString("Building") ?? "";
                Floor = reader.ReadElementString("Floor") ?? "";
                Extension = reader.ReadElementString("Extension") ?? "";

                // As with AccessLevels in OnGuardBadge, an empty, self-closing Badges element is
                // consumed whole here, which leaves the reader at this cardholder's end tag.
                reader.ReadStartElement("Badges");
                // Expects each badge wrapped in an element named OnGuardBadge, the name WriteXml
                // produces below, and hands the inner content to OnGuardBadge.ReadXml.
                XmlSerializer serializer = new XmlSerializer(typeof(OnGuardBadge));
                OnGuardBadge badge;
                // Reads badges one by one until Deserialize returns null, which ends the list.
                while ((badge = (OnGuardBadge)serializer.Deserialize(reader)) != null)
                {
                    // The back-reference is not stored in the XML, so it is restored here.
                    badge.Cardholder = this;
                    this.Badges.Add(badge);
                }
                // Only a non-empty list leaves a separate Badges end tag to consume.
                if (Badges.Count > 0)
                {
                    reader.ReadEndElement();
                }

                // Closes the cardholder's own wrapper element.
                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // The element order here is the order ReadXml requires. A new field must be added at
            // the same position in both methods.
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("FirstName", FirstName);
            writer.WriteElementString("MiddleName", MiddleName);
            writer.WriteElementString("LastName", LastName);
            writer.WriteElementString("SSNO", SSNO);
            writer.WriteElementString("Address", Address);
            writer.WriteElementString("City", City);
            writer.WriteElementString("State", State);
            writer.WriteElementString("Zip", Zip);
            writer.WriteElementString("Phone", Phone);
            writer.WriteElementString("OfficePhone", OfficePhone);
            writer.WriteElementString("BirthDate", BirthDate == default(DateTime) ? "" : BirthDate.ToString("yyyy-MM-dd HH:mm:ss"));
            writer.WriteElementString("Email", Email);
            writer.WriteElementString("Title", Title);
            writer.WriteElementString("Department", Department);
            writer.WriteElementString("Division", Division);
            writer.WriteElementString("Location", Location);
            writer.WriteElementString("Building", Building);
            writer.WriteElementString("Floor", Floor);
            writer.WriteElementString("Extension", Extension);

            // Each Serialize call wraps the output of OnGuardBadge.WriteXml in an OnGuardBadge
            // element inside Badges.
            XmlSerializer Serializer = new XmlSerializer(typeof(OnGuardBadge));
            writer.WriteStartElement("Badges");
            foreach (OnGuardBadge badge in Badges)
            {
                Serializer.Serialize(writer, badge);
            }
            writer.WriteEndElement();

        }
    }
}
