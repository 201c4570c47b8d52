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
    [MessageContract(WrapperName = "GetCompassPins", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class GetCompassPinsRequest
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

        public GetCompassPinsRequest()
        {
        }

        public GetCompassPinsRequest(string UserName, string Password, int count, int offset, int revision)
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
    [MessageContract(WrapperName = "GetCompassPinsResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class GetCompassPinsResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public CompassPinChanges[] result;

        public GetCompassPinsResponse()
        {
        }

        public GetCompassPinsResponse(CompassPinChanges[] result)
        {
            this.result = result;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "AddCompassPin", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class AddCompassPinRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string UserName;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string Password;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public CompassPin compassPin;

        public AddCompassPinRequest()
        {
        }

        public AddCompassPinRequest(string UserName, string Password, CompassPin compassPin)
        {
            this.UserName = UserName;
            this.Password = Password;
            this.compassPin = compassPin;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "AddCompassPinResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class AddCompassPinResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public RevisionStatus[] result;

        public AddCompassPinResponse()
        {
        }

        public AddCompassPinResponse(RevisionStatus[] result)
        {
            this.result = result;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "ModifyCompassPin", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class ModifyCompassPinRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string UserName;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string Password;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public CompassPin compassPin;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 3)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int revision;

        public ModifyCompassPinRequest()
        {
        }

        public ModifyCompassPinRequest(string UserName, string Password, CompassPin compassPin, int revision)
        {
            this.UserName = UserName;
            this.Password = Password;
            this.compassPin = compassPin;
            this.revision = revision;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "ModifyCompassPinResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class ModifyCompassPinResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public RevisionStatus[] result;

        public ModifyCompassPinResponse()
        {
        }

        public ModifyCompassPinResponse(RevisionStatus[] result)
        {
            this.result = result;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "DeleteCompassPin", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class DeleteCompassPinRequest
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

        public DeleteCompassPinRequest()
        {
        }

        public DeleteCompassPinRequest(string UserName, string Password, int id)
        {
            this.UserName = UserName;
            this.Password = Password;
            this.id = id;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "DeleteCompassPinResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class DeleteCompassPinResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public RevisionStatus[] result;

        public DeleteCompassPinResponse()
        {
        }

        public DeleteCompassPinResponse(RevisionStatus[] result)
        {
            this.result = result;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "GetCompassController", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class GetCompassControllerRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string UserName;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string Password;

        public GetCompassControllerRequest()
        {
        }

        public GetCompassControllerRequest(string UserName, string Password)
        {
            this.UserName = UserName;
            this.Password = Password;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "GetCompassControllerResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class GetCompassControllerResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public CompassController[] result;

        public GetCompassControllerResponse()
        {
        }

        public GetCompassControllerResponse(CompassController[] result)
        {
            this.result = result;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "GetCompassDESs", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class GetCompassDESsRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string UserName;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string Password;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public uint count;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 3)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public uint offset;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 4)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public uint revision;

        public GetCompassDESsRequest()
        {
        }

        public GetCompassDESsRequest(string UserName, string Password, uint count, uint offset, uint revision)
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
    [MessageContract(WrapperName = "GetCompassDESsResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class GetCompassDESsResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public CompassDESChanges[] result;

        public GetCompassDESsResponse()
        {
        }

        public GetCompassDESsResponse(CompassDESChanges[] result)
        {
            this.result = result;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "AddCompassDES", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class AddCompassDESRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string UserName;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string Password;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public CompassDES des;

        public AddCompassDESRequest()
        {
        }

        public AddCompassDESRequest(string UserName, string Password, CompassDES des)
        {
            this.UserName = UserName;
            this.Password = Password;
            this.des = des;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "AddCompassDESResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class AddCompassDESResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public RevisionStatus[] result;

        public AddCompassDESResponse()
        {
        }

        public AddCompassDESResponse(RevisionStatus[] result)
        {
            this.result = result;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "ModifyCompassDES", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class ModifyCompassDESRequest
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string UserName;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 1)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string Password;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 2)]
        [XmlElement(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public CompassDES des;

        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 3)]
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int revision;

        public ModifyCompassDESRequest()
        {
        }

        public ModifyCompassDESRequest(string UserName, string Password, CompassDES des, int revision)
        {
            this.UserName = UserName;
            this.Password = Password;
            this.des = des;
            this.revision = revision;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [MessageContract(WrapperName = "ModifyCompassDESResponse", WrapperNamespace = "http://tempuri.org/ns1.xsd", IsWrapped = true)]
    public class ModifyCompassDESResponse
    {
        [MessageBodyMember(Namespace = "http://tempuri.org/ns1.xsd", Order = 0)]
        [XmlArray(Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public RevisionStatus[] result;

        public ModifyCompassDESResponse()
        {
        }

        public ModifyCompassDESResponse(RevisionStatus[] result)
        {
            this.result = result;
        }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCompassDES", WrapperNamespace="http://tempuri.org/ns1.xsd", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class DeleteCompassDESRequest {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=0)]
        public string UserName;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=1)]
        public string Password;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=2)]
        public int devID;
        
        public DeleteCompassDESRequest() {
        }
        
        public DeleteCompassDESRequest(string UserName, string Password, int devID) {
            this.UserName = UserName;
            this.Password = Password;
            this.devID = devID;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteCompassDESResponse", WrapperNamespace="http://tempuri.org/ns1.xsd", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class DeleteCompassDESResponse {
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=0)]
        public RevisionStatus[] result;
        
        public DeleteCompassDESResponse() {
        }
        
        public DeleteCompassDESResponse(RevisionStatus[] result) {
            this.result = result;
        }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetFloors", WrapperNamespace="http://tempuri.org/ns1.xsd", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetFloorsRequest {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=0)]
        public string UserName;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=1)]
        public string Password;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=2)]
        public int count;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=3)]
        public int offset;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=4)]
        public int revision;
        
        public GetFloorsRequest() {
        }
        
        public GetFloorsRequest(string UserName, string Password, int count, int offset, int revision) {
            this.UserName = UserName;
            this.Password = Password;
            this.count = count;
            this.offset = offset;
            this.revision = revision;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetFloorsResponse", WrapperNamespace="http://tempuri.org/ns1.xsd", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class GetFloorsResponse {
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=0)]
        public FloorChanges[] result;
        
        public GetFloorsResponse() {
        }
        
        public GetFloorsResponse(FloorChanges[] result) {
            this.result = result;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddFloor", WrapperNamespace="http://tempuri.org/ns1.xsd", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class AddFloorRequest {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=0)]
        public string UserName;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=1)]
        public string Password;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=2)]
        public Floor floor;
        
        public AddFloorRequest() {
        }
        
        public AddFloorRequest(string UserName, string Password, Floor floor) {
            this.UserName = UserName;
            this.Password = Password;
            this.floor = floor;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddFloorResponse", WrapperNamespace="http://tempuri.org/ns1.xsd", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class AddFloorResponse {
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=0)]
        public RevisionStatus[] result;
        
        public AddFloorResponse() {
        }
        
        public AddFloorResponse(RevisionStatus[] result) {
            this.result = result;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteFloor", WrapperNamespace="http://tempuri.org/ns1.xsd", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class DeleteFloorRequest {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=0)]
        public string UserName;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=1)]
        public string Password;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=2)]
        public int floorID;
        
        public DeleteFloorRequest() {
        }
        
        public DeleteFloorRequest(string UserName, string Password, int floorID) {
            this.UserName = UserName;
            this.Password = Password;
            this.floorID = floorID;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="DeleteFloorResponse", WrapperNamespace="http://tempuri.org/ns1.xsd", IsWrapped=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public partial class DeleteFloorResponse {
        
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute("item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/ns1.xsd", Order=0)]
        public RevisionStatus[] result;
        
        public DeleteFloorResponse() {
        }
        
        public DeleteFloorResponse(RevisionStatus[] result) {
            this.result = result;
        }
    }
}
