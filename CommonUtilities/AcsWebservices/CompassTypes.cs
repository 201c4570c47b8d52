using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CommonUtilities.AcsWebservices
{
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class Visitor
    {
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class CompassPin
    {
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class RevisionStatus
    {
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class VisitorChanges
    {
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class CompassPinChanges
    {
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class CompassController
    {
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class CompassDESChanges
    {
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class CompassDES
    {
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class FloorChanges
    {
    }

    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [GeneratedCode("System.Xml", "4.0.30319.18408")]
    [XmlType(Namespace = "http://tempuri.org/ns1.xsd")]
    public partial class Floor
    {
    }
}
