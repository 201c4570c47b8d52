/*
 * Holds a person's names, custom field values and badges, converting between the web service's
 * User type and XML. The static UserDefinedFields table maps custom values in both directions, so
 * it must be filled before a person is built from a User or turned back into one. XML reading and
 * writing use one fixed element order. Badges are nested through XmlSerializer, so each goes
 * through TruPortalBadge's own XML methods and is linked back to its person on reading.
 */
namespace TruPortalPersonExport
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    using CommonUtilities.AcsWebservices;

    public class TruPortalPerson : IXmlSerializable
    {
        /// <summary>
        /// Shared by all instances; each enabled field's displayOrder must lie between 1 and the
        /// array length, since it picks a slot.
        /// </summary>
        public static UserDefinedField[] UserDefinedFields;

        /// <summary>
        /// XmlSerializer uses this constructor; ReadXml appends to the lists created here.
        /// </summary>
        public TruPortalPerson()
        {
            Custom = new List<string>();
            Badges = new List<TruPortalBadge>();
        }

        public TruPortalPerson(User user)
        {
            ID = user.person.id;
            FirstName = user.person.firstname;
            MiddleName = user.person.middlename;
            LastName = user.person.lastname;
            Custom = new List<string>();
            // Values are placed by displayOrder and then compacted. For example, fields 1 enabled,
            // 2 disabled and 3 enabled give the slots [a, null, c], and Custom becomes [a, c]; an
            // enabled field the user has no value for is dropped the same way.
            if (UserDefinedFields.Length > 0)
            {
                var customFields = new string[UserDefinedFields.Length];
                foreach (var custom in user.person.customFields)
                {
                    // Each custom field's id is expected to match a defined field.
                    var userDefinedField = Array.Find(UserDefinedFields, x => x.id == custom.userDefinedFieldId);
                    if (userDefinedField.enabled != 0)
                    {
                        int ordinal = userDefinedField.displayOrder - 1;
                        customFields[ordinal] = custom.data ?? "";
                    }
                }

                for (int i = 0; i < customFields.Length; i++)
                {
                    if (customFields[i] != null)
                    {
                        Custom.Add(customFields[i]);
                    }
                }
            }

            Badges = new List<TruPortalBadge>();
        }

        /// <summary>
        /// Names must match and must not be null; custom values are compared position by position.
        /// Badges are paired by ID rather than by position, and if obj has duplicate IDs, Find
        /// returns the first.
        /// </summary>
        public bool Equals(TruPortalPerson obj)
        {
            if (!(ID.Equals(obj.ID) && FirstName.Equals(obj.FirstName) && MiddleName.Equals(obj.MiddleName) &&
                  LastName.Equals(obj.LastName)))
            {
                return false;
            }

            if (Custom.Count != obj.Custom.Count)
            {
                return false;
            }

            for (int i = 0; i < Custom.Count; i++)
            {
                if (!obj.Custom[i].Equals(Custom[i]))
                {
                    return false;
                }
            }

            if (Badges.Count != obj.Badges.Count)
            {
                return false;
            }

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

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            bool isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();
            
            if (!isEmptyElement)
            {
                ID = int.Parse(reader.ReadElementString("ID"));
                FirstName = reader.ReadElementString("FirstName") ?? "";
                MiddleName = reader.ReadElementString("MiddleName") ?? "";
                LastName = reader.ReadElementString("LastName") ?? "";

                isEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement("CustomFields");
                if (!isEmptyElement)
                {
                    while (reader.NodeType != XmlNodeType.EndElement)
                    {
                        Custom.Add(reader.ReadElementString("Field") ?? "");
                    }

                    reader.ReadEndElement();
                }

                isEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement("Badges");
                if (!isEmptyElement)
                {
                    // XmlSerializer calls TruPortalBadge.ReadXml on each badge element; the badge
                    // XML carries no person, so the link is set here.
                    var ser = new XmlSerializer(typeof(TruPortalBadge));
                    TruPortalBadge badge;
                    while ((badge = (TruPortalBadge)ser.Deserialize(reader)) != null)
                    {
                        badge.Person = this;
                        Badges.Add(badge);
                    }

                    reader.ReadEndElement();
                }

                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// The names must not be null, since ToString is called on them.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("FirstName", FirstName.ToString());
            writer.WriteElementString("MiddleName", MiddleName.ToString());
            writer.WriteElementString("LastName", LastName.ToString());

            writer.WriteStartElement("CustomFields");
            foreach (var custom in Custom)
            {
                writer.WriteElementString("Field", custom);
            }

            writer.WriteEndElement();

            {
                // Each badge is wrapped in an element named after its type, which is the element
                // ReadXml deserializes.
                var ser = new XmlSerializer(typeof(TruPortalBadge));
                writer.WriteStartElement("Badges");
                foreach (var badge in Badges)
                {
                    ser.Serialize(writer, badge);
                }

                writer.WriteEndElement();
            }
        }
        #endregion

        public int ID { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public List<string> Custom { get; set; }

        public List<TruPortalBadge> Badges { get; set; }

        /// <summary>
        /// Field slots follow the order of UserDefinedFields, while Custom holds the enabled
        /// fields' values in display order, as the User constructor fills it. An enabled field
        /// takes the Custom entry of its place among them, which must exist, or the lookup throws.
        /// Disabled fields are sent with no data.
        /// </summary>
        public User ToWebServiceUser()
        {
            var user = new User();
            user.person = new Person();
            user.person.id = ID;
            user.person.firstname = FirstName;
            user.person.middlename = MiddleName;
            user.person.lastname = LastName;
            user.person.customFields = new CustomField[UserDefinedFields.Length];
            for (int i = 0; i < UserDefinedFields.Length; i++)
            {
                var field = UserDefinedFields[i];
                user.person.customFields[i] = new CustomField();
                user.person.customFields[i].userDefinedFieldId = field.id;
                if (field.enabled > 0)
                {
                    // The index is the number of enabled fields shown earlier. For an enabled
                    // field 3, with field 1 enabled and field 2 disabled, the count is 1, so the
                    // value is Custom[1].
                    user.person.customFields[i].data = Custom[UserDefinedFields.Count(x => x.enabled > 0 && x.displayOrder < field.displayOrder)];
                }
            }

            return user;
        }
    }
}
