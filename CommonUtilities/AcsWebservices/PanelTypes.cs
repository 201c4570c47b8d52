using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonUtilities.AcsWebservices
{
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class User
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public Person person;
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class Person
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int id;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string firstname;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string middlename;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string lastname;

        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public CustomField[] customFields;

        [XmlElement(Form = XmlSchemaForm.Unqualified, DataType = "base64Binary", IsNullable = true)]
        public byte[] photo;
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class CustomField
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int userDefinedFieldId;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string data;
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class UserDefinedField
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int id;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string name;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int enabled;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int displayOrder;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int numeric;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int unique;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int length;
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class Card
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string cardNumber;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string pin;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public uint cardIssueLevel;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int extendAccess;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public Credential credential;
    }

    /// <summary>
    /// activeFrom and activeTo are text in the form yyyy-MM-dd HH:mm:ss, or empty when not set.
    /// </summary>
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class Credential
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int id;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int personId;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int apbExempt;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string activeFrom;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string activeTo;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int accessGroup1;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int accessGroup2;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int accessGroup3;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int accessGroup4;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int accessGroup5;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int accessGroup6;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int accessGroup7;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int accessGroup8;
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class AccessGroup
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int id;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string name;
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class Result
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int id;
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class NetworkParameters
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int usingDHCP;
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class SystemInfo
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string revision;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string serialNumber;
    }

    /// <summary>
    /// An IO board of the panel, known by its id.
    /// </summary>
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class IOBoard
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int id;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public Device device;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int serialNumber;
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class Device
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int devType;

        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string devName;
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public enum FileTypes
    {
        SIGNEDUPDATE,
        LFF,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public enum ChecksumTypes
    {
        MD5,
    }

    [Serializable]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public enum UploadState
    {
        NEW,
        IN_PROGRESS,
        COMPLETED,
    }
}
