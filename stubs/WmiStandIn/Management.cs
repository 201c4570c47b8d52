// Stand-in for the access-control server's WMI namespace (root\OnGuard), not the real
// System.Management: only the types and members that DataConduITAPI uses, working on the XML
// store named by the environment variable WMI_STANDIN_STORE (see Store.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace System.Management
{
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The CIM types the store declares its properties with.
    /// </summary>
    public enum CimType
    {
        SInt32 = 3,
        String = 8,
        Boolean = 11,
        Object = 13,
        UInt8 = 17,
        SInt64 = 20,
        DateTime = 101,
    }

    public class ObjectGetOptions
    {
    }

    public enum PutType
    {
        CreateOnly = 2,
        UpdateOrCreate = 3,
    }

    public class PutOptions
    {
        public PutType Type { get; set; } = PutType.UpdateOrCreate;
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; set; }
    }

    /// <summary>
    /// A path such as \\.\root\OnGuard, Lnl_Title or Lnl_Title.ID="12".
    /// </summary>
    public class ManagementPath
    {
        private string _path;

        public ManagementPath(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The part after any namespace and before the key.
        /// </summary>
        public string ClassName
        {
            get { return _path.Substring(_path.LastIndexOf(':') + 1).Split('.')[0]; }
        }

        public override string ToString()
        {
            return _path;
        }
    }

    /// <summary>
    /// Connect reads the store; a missing or unreadable store makes it throw.
    /// </summary>
    public class ManagementScope
    {
        public ManagementScope(string path)
        {
        }

        internal Store Store { get; private set; }

        public bool IsConnected
        {
            get { return Store != null; }
        }

        public void Connect()
        {
            Store = Store.Open();
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, CimType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; private set; }

        public CimType Type { get; private set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Finds properties by name, ignoring case; an unknown name gives null.
    /// </summary>
    public class PropertyDataCollection : IEnumerable
    {
        private List<PropertyData> _properties;

        internal PropertyDataCollection(List<PropertyData> properties)
        {
            _properties = properties;
        }

        public PropertyData this[string propertyName]
        {
            get { return _properties.FirstOrDefault(p => Store.Same(p.Name, propertyName)); }
        }

        public IEnumerator GetEnumerator()
        {
            return _properties.GetEnumerator();
        }
    }

    /// <summary>
    /// The methods of Lnl_Badge: the class method AddBadge (BadgeIn: the badge to store, BadgeOut:
    /// the stored badge) and the instance method AssignAccessLevel (LevelIn: access level IDs).
    /// </summary>
    public class MethodData
    {
        internal static readonly MethodData[] All = {
            new MethodData("Lnl_Badge", "AddBadge", "BadgeIn", CimType.Object, "BadgeOut", CimType.Object),
            new MethodData("Lnl_Badge", "AssignAccessLevel", "LevelIn", CimType.SInt32, null, CimType.Object),
        };

        private string _in, _out;
        private CimType _inType, _outType;

        private MethodData(string className, string name, string inName, CimType inType, string outName, CimType outType)
        {
            ClassName = className;
            Name = name;
            _in = inName;
            _inType = inType;
            _out = outName;
            _outType = outType;
        }

        internal string ClassName { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// A new parameter object on every call.
        /// </summary>
        public ManagementBaseObject InParameters
        {
            get { return new ManagementBaseObject(new List<PropertyData> { new PropertyData(_in, _inType, null) }); }
        }

        public ManagementBaseObject OutParameters
        {
            get { return _out == null ? null : new ManagementBaseObject(new List<PropertyData> { new PropertyData(_out, _outType, null) }); }
        }
    }

    /// <summary>
    /// Properties and their values; reading or setting a property the object does not have throws
    /// ManagementException, as WMI does.
    /// </summary>
    public class ManagementBaseObject
    {
        internal List<PropertyData> _properties;

        internal ManagementBaseObject(List<PropertyData> properties)
        {
            _properties = properties;
        }

        internal virtual List<PropertyData> PropertyList
        {
            get { return _properties; }
        }

        public PropertyDataCollection Properties
        {
            get { return new PropertyDataCollection(PropertyList); }
        }

        public object this[string propertyName]
        {
            get { return Property(propertyName).Value; }
            set { Property(propertyName).Value = value; }
        }

        private PropertyData Property(string name)
        {
            PropertyData p = Properties[name];
            if (p == null)
                throw new ManagementException("Not found");
            return p;
        }
    }

    /// <summary>
    /// An instance of a store class; its class is bound on first use.
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        private ManagementScope _scope;
        private string _className;
        private XElement _class;

        internal ManagementObject(ManagementScope scope, string className) : base(null)
        {
            _scope = scope;
            _className = className;
        }

        internal ManagementObject(ManagementScope scope, XElement cls, XElement instance) : base(Store.Properties(cls, instance))
        {
            _scope = scope;
            _class = cls;
            _className = (string)cls.Attribute("name");
            string key = Store.Key(cls);
            if (instance != null && key != null)
                Path = new ManagementPath(_className + "." + key + "=\"" + instance.Attribute(key)?.Value + "\"");
        }

        public ManagementPath Path { get; set; }

        public ManagementScope Scope
        {
            get { return _scope; }
        }

        public ManagementPath ClassPath
        {
            get { return new ManagementPath((string)Class.Attribute("name")); }
        }

        internal XElement Class
        {
            get
            {
                if (_class == null)
                    _class = _scope.Store.Class(_className);
                if (_class == null)
                    throw new ManagementException("Not found");
                return _class;
            }
        }

        internal override List<PropertyData> PropertyList
        {
            get { return _properties ?? (_properties = Store.Properties(Class, null)); }
        }

        public ManagementPath Put()
        {
            return Put(new PutOptions());
        }

        public ManagementPath Put(PutOptions options)
        {
            return Path = _scope.Store.Put(Class, this, options.Type == PutType.CreateOnly);
        }

        public void Delete()
        {
            _scope.Store.Delete(Path);
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return Method(methodName).InParameters;
        }

        private MethodData Method(string name)
        {
            MethodData method = MethodData.All.FirstOrDefault(m => Store.Same(m.ClassName, (string)Class.Attribute("name")) && Store.Same(m.Name, name));
            if (method == null)
                throw new ManagementException("Method not found");
            return method;
        }

        /// <summary>
        /// AddBadge stores a copy of BadgeIn under a new BADGEKEY and returns it as BadgeOut;
        /// AssignAccessLevel stores one Lnl_AccessLevelAssignment row (BADGEKEY, ACCESSLEVELID) per
        /// ID in LevelIn for this badge.
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            MethodData method = Method(methodName);
            ManagementBaseObject output = method.OutParameters;
            if (Store.Same(method.Name, "AddBadge"))
            {
                var badgeIn = (ManagementBaseObject)inParameters["BadgeIn"];
                var badge = new ManagementObject(_scope, Class, null);
                foreach (PropertyData p in badgeIn.Properties)
                    badge[p.Name] = p.Value;
                badge[Store.Key(Class)] = null;
                badge.Put();
                output["BadgeOut"] = badge;
            }
            else
            {
                var assignments = new ManagementClass(_scope, new ManagementPath("Lnl_AccessLevelAssignment"), null);
                foreach (int id in (int[])inParameters["LevelIn"])
                {
                    ManagementObject assignment = assignments.CreateInstance();
                    assignment["BADGEKEY"] = this["BADGEKEY"];
                    assignment["ACCESSLEVELID"] = id;
                    assignment.Put();
                }
            }
            return output;
        }
    }

    /// <summary>
    /// A class of the store. It binds on first use: reading ClassPath of a class the store does not
    /// declare throws ManagementException.
    /// </summary>
    public class ManagementClass : ManagementObject
    {
        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options) : base(scope, path.ClassName)
        {
            Path = path;
        }

        public IEnumerable<MethodData> Methods
        {
            get { return MethodData.All.Where(m => Store.Same(m.ClassName, (string)Class.Attribute("name"))); }
        }

        public ManagementObject CreateInstance()
        {
            return new ManagementObject(Scope, Class, null);
        }

        /// <summary>
        /// The stand-in caches nothing, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObjectSearcher
    {
        private ManagementScope _scope;
        private ObjectQuery _query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            _scope = scope;
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            return new ManagementObjectCollection(_scope.Store.Select(_scope, _query.QueryString));
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    /// <summary>
    /// DMTF date and time text, yyyyMMddHHmmss.ffffff followed by the UTC offset in minutes
    /// (+060); read back as local time.
    /// </summary>
    public static class ManagementDateTimeConverter
    {
        public static string ToDmtfDateTime(DateTime date)
        {
            int offset = (int)TimeZoneInfo.Local.GetUtcOffset(date).TotalMinutes;
            return date.ToString("yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture) + (offset < 0 ? "-" : "+") + Math.Abs(offset).ToString("000");
        }

        public static DateTime ToDateTime(string dmtfDate)
        {
            DateTime date = DateTime.ParseExact(dmtfDate.Substring(0, 21), "yyyyMMddHHmmss.ffffff", CultureInfo.InvariantCulture);
            return new DateTimeOffset(date, TimeSpan.FromMinutes(int.Parse(dmtfDate.Substring(21), CultureInfo.InvariantCulture))).LocalDateTime;
        }
    }
}
