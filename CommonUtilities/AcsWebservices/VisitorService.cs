using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonUtilities.AcsWebservices
{
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "ModifyVisitor", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class ModifyVisitorRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string UserName;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string Password;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public Visitor visitor;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 3)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public CompassPin compassPin;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 4)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int revision;

        public ModifyVisitorRequest()
        {
        }

        public ModifyVisitorRequest(string UserName, string Password, Visitor visitor, CompassPin compassPin, int revision)
        {
            this.UserName = UserName;
            this.Password = Password;
            this.visitor = visitor;
            this.compassPin = compassPin;
            this.revision = revision;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "ModifyVisitorResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class ModifyVisitorResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public RevisionStatus[] result;

        public ModifyVisitorResponse()
        {
        }

        public ModifyVisitorResponse(RevisionStatus[] result)
        {
            this.result = result;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "DeleteVisitor", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class DeleteVisitorRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string UserName;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string Password;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int id;

        public DeleteVisitorRequest()
        {
        }

        public DeleteVisitorRequest(string UserName, string Password, int id)
        {
            this.UserName = UserName;
            this.Password = Password;
            this.id = id;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "DeleteVisitorResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class DeleteVisitorResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public RevisionStatus[] result;

        public DeleteVisitorResponse()
        {
        }

        public DeleteVisitorResponse(RevisionStatus[] result)
        {
            this.result = result;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "GetVisitors", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class GetVisitorsRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string UserName;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string Password;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int count;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 3)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int offset;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 4)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int revision;

        public GetVisitorsRequest()
        {
        }

        public GetVisitorsRequest(string UserName, string Password, int count, int offset, int revision)
        {
            this.UserName = UserName;
            this.Password = Password;
            this.count = count;
            this.offset = offset;
            this.revision = revision;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "GetVisitorsResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class GetVisitorsResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public VisitorChanges[] result;

        public GetVisitorsResponse()
        {
        }

        public GetVisitorsResponse(VisitorChanges[] result)
        {
            this.result = result;
        }
    }
}
