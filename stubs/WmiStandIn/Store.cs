// Stand-in for the access-control server's WMI namespace (root\OnGuard), not the real
// System.Management: the XML store that the stand-in's types read and write.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    /// <summary>
    /// One XML file, named by the environment variable WMI_STANDIN_STORE:
    /// &lt;store&gt;&lt;class name="..." key="..."&gt;&lt;property name="..." type="CimType"/&gt;...
    /// &lt;instance PROPERTY="value" .../&gt;...&lt;/class&gt;...&lt;/store&gt;.
    /// A class the file does not declare is absent, and so is a property its class does not list.
    /// An instance keeps each value as text under the property's declared name; UInt8 properties
    /// hold byte arrays, written as base64. A class without a key gets no key values. The class's
    /// lastkey attribute holds the highest key given so far, so deleted keys are not given again.
    /// As on the server, deleting a cardholder deletes their badges and picture (PERSONID), and
    /// deleting a badge deletes its access-level assignments (BADGEKEY).
    /// Every change is written back to the file at once.
    /// </summary>
    internal class Store
    {
        // Deleted with an instance of the first class: the second class's instances whose property
        // (the third) holds its key value.
        private static readonly string[][] Dependents =
        {
            new[] { "Lnl_Cardholder", "Lnl_Badge", "PERSONID" },
            new[] { "Lnl_Cardholder", "Lnl_MultimediaObject", "PERSONID" },
            new[] { "Lnl_Badge", "Lnl_AccessLevelAssignment", "BADGEKEY" },
        };

        private string _file;
        private XDocument _document;

        /// <summary>
        /// Reads the store; a missing or unreadable file throws ManagementException.
        /// </summary>
        public static Store Open()
        {
            string file = Environment.GetEnvironmentVariable("WMI_STANDIN_STORE");
            try
            {
                return new Store { _file = file, _document = XDocument.Load(file) };
            }
            catch (Exception e)
            {
                throw new ManagementException("Unable to read the store '" + file + "': " + e.Message);
            }
        }

        /// <summary>
        /// The declaration of a class, or null when the store does not declare it.
        /// </summary>
        public XElement Class(string name)
        {
            return _document.Root.Elements("class").FirstOrDefault(c => Same((string)c.Attribute("name"), name));
        }

        public static bool Same(string name1, string name2)
        {
            return string.Equals(name1, name2, StringComparison.OrdinalIgnoreCase);
        }

        public static string Key(XElement cls)
        {
            return (string)cls.Attribute("key");
        }

        /// <summary>
        /// The class's properties with their values in the instance, or no values when instance is
        /// null.
        /// </summary>
        public static List<PropertyData> Properties(XElement cls, XElement instance)
        {
            return cls.Elements("property").Select(p =>
            {
                string name = (string)p.Attribute("name");
                var type = (CimType)Enum.Parse(typeof(CimType), (string)p.Attribute("type"));
                string text = instance == null ? null : (string)instance.Attribute(name);
                return new PropertyData(name, type, text == null ? null : Parse(type, text));
            }).ToList();
        }

        private static object Parse(CimType type, string text)
        {
            switch (type)
            {
                case CimType.SInt32: return int.Parse(text, CultureInfo.InvariantCulture);
                case CimType.SInt64: return long.Parse(text, CultureInfo.InvariantCulture);
                case CimType.Boolean: return bool.Parse(text);
                case CimType.UInt8: return Convert.FromBase64String(text);
                default: return text;
            }
        }

        private static string Format(object value)
        {
            return value is byte[] ? Convert.ToBase64String((byte[])value) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs "SELECT * FROM Class [WHERE prop=value [AND prop=value]...]"; values are numbers
        /// or quoted text and compare as text, ignoring case.
        /// </summary>
        public List<ManagementObject> Select(ManagementScope scope, string query)
        {
            Match m = Regex.Match(query, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?\s*$", RegexOptions.IgnoreCase);
            XElement cls = m.Success ? Class(m.Groups[1].Value) : null;
            if (cls == null)
                throw new ManagementException("Invalid query");
            var conditions = new List<KeyValuePair<string, string>>();
            if (m.Groups[2].Success)
            {
                foreach (string condition in Regex.Split(m.Groups[2].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    Match c = Regex.Match(condition, @"^\s*(\w+)\s*=\s*(?:""([^""]*)""|'([^']*)'|(\S+))\s*$");
                    PropertyData p = c.Success ? Properties(cls, null).FirstOrDefault(x => Same(x.Name, c.Groups[1].Value)) : null;
                    if (p == null)
                        throw new ManagementException("Invalid query");
                    conditions.Add(new KeyValuePair<string, string>(p.Name, c.Groups[2].Value + c.Groups[3].Value + c.Groups[4].Value));
                }
            }
            return cls.Elements("instance")
                .Where(i => conditions.All(c => Same((string)i.Attribute(c.Key), c.Value)))
                .Select(i => new ManagementObject(scope, cls, i))
                .ToList();
        }

        /// <summary>
        /// Stores the object's values. An object whose key value is already stored updates that
        /// instance, unless createOnly; one without a key value gets the next key. Returns the
        /// instance's path, Class.KEY="value".
        /// </summary>
        public ManagementPath Put(XElement cls, ManagementBaseObject obj, bool createOnly)
        {
            string key = Key(cls);
            string name = (string)cls.Attribute("name");
            XElement instance = null;
            if (key != null && obj[key] != null)
                instance = Find(cls, Format(obj[key]));
            if (instance != null && createOnly)
                throw new ManagementException("Already exists");
            if (instance == null)
            {
                instance = new XElement("instance");
                cls.Add(instance);
                if (key != null && obj[key] == null)
                {
                    int last = cls.Elements("instance").Select(i => (int?)i.Attribute(key) ?? 0)
                        .Concat(new[] { (int?)cls.Attribute("lastkey") ?? 0 }).Max();
                    obj[key] = last + 1;
                    cls.SetAttributeValue("lastkey", last + 1);
                }
            }
            foreach (PropertyData p in obj.Properties)
                instance.SetAttributeValue(p.Name, p.Value == null ? null : Format(p.Value));
            Save();
            return new ManagementPath(key == null ? name : name + "." + key + "=\"" + Format(obj[key]) + "\"");
        }

        /// <summary>
        /// Deletes the instance at the path Class.KEY=value (the value may be quoted), with its
        /// dependents.
        /// </summary>
        public void Delete(ManagementPath path)
        {
            Match m = Regex.Match(path.ToString(), @"([^:\\.]+)\.(\w+)=""?([^""]*)""?$");
            XElement cls = m.Success ? Class(m.Groups[1].Value) : null;
            XElement instance = (cls != null && Same(Key(cls), m.Groups[2].Value)) ? Find(cls, m.Groups[3].Value) : null;
            if (instance == null)
                throw new ManagementException("Not found");
            Remove(cls, instance);
            Save();
        }

        private void Remove(XElement cls, XElement instance)
        {
            foreach (string[] dependent in Dependents.Where(d => Same(d[0], (string)cls.Attribute("name"))))
            {
                XElement dependentClass = Class(dependent[1]);
                if (dependentClass == null)
                    continue;
                string keyValue = (string)instance.Attribute(Key(cls));
                foreach (XElement i in dependentClass.Elements("instance").Where(i => (string)i.Attribute(dependent[2]) == keyValue).ToList())
                    Remove(dependentClass, i);
            }
            instance.Remove();
        }

        private static XElement Find(XElement cls, string keyValue)
        {
            return cls.Elements("instance").FirstOrDefault(i => (string)i.Attribute(Key(cls)) == keyValue);
        }

        public void Save()
        {
            _document.Save(_file);
        }
    }
}
