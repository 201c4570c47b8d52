/*
 * Declares the panel's web service as a WCF contract whose messages go through XmlSerializer, so
 * the request and reply types from the same namespace are written according to their XmlType and
 * XmlElement attributes. The contract namespace matches those types' namespace. With this format
 * the parameter names become element names in the messages, so renaming a parameter or changing
 * the namespace changes what is sent over the wire.
 */
using System.ServiceModel;

namespace CommonUtilities.AcsWebservices
{
    /// <summary>
    /// The panel's web service operations, shared by the client and the panel stand-in. Every
    /// operation but GetFirmwareVersion checks UserName and Password, and fails when they are
    /// wrong.
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/ns1.xsd")]
    [XmlSerializerFormat]
    public interface IPanelService
    {
        [OperationContract]
        string GetFirmwareVersion();

        /// <summary>
        /// Takes the account as its arguments and answers with an array of users rather than a
        /// success flag.
        /// </summary>
        [OperationContract]
        User[] Login(string UserName, string Password);

        [OperationContract]
        SystemInfo GetSystemInfo(string UserName, string Password);

        [OperationContract]
        NetworkParameters[] GetNetworkParameters(string UserName, string Password);

        [OperationContract]
        void ModifyNetworkParameters(string UserName, string Password, NetworkParameters networkParameters);

        /// <summary>
        /// count and offset pick one page of results; GetIOBoards, GetUsers and GetCards take the
        /// same pair in the same order.
        /// </summary>
        [OperationContract]
        AccessGroup[] GetAccessGroups(string UserName, string Password, int count, int offset);

        [OperationContract]
        int AddAccessGroup(string UserName, string Password, AccessGroup accessGroup);

        [OperationContract]
        void DeleteAccessGroup(string UserName, string Password, int id);

        [OperationContract]
        IOBoard[] GetIOBoards(string UserName, string Password, int count, int offset);

        [OperationContract]
        UserDefinedField[] GetUserDefinedFields(string UserName, string Password);

        [OperationContract]
        User[] GetUsers(string UserName, string Password, int count, int offset);

        /// <summary>
        /// Returns the new id wrapped in a Result, while AddAccessGroup and AddCard return a bare
        /// int.
        /// </summary>
        [OperationContract]
        Result AddUser(string UserName, string Password, User user);

        [OperationContract]
        void DeleteUser(string UserName, string Password, int id);

        [OperationContract]
        Card[] GetCards(string UserName, string Password, int count, int offset);

        /// <summary>
        /// A bare int here, while IWebService.AddCard declares int? for the same value.
        /// </summary>
        [OperationContract]
        int AddCard(string UserName, string Password, Card card);

        [OperationContract]
        int GetMaxPinCount(string UserName, string Password);

        [OperationContract]
        string GetSessionKey(string UserName, string Password);

        [OperationContract]
        void WriteMultipartFile(string UserName, string Password, string sessionKey, string fileName, FileTypes fileType,
            ChecksumTypes checksumType, uint fileSize, uint blockSize, byte[] block, UploadState state);

        [OperationContract]
        void ValidateFirmwareCksum(string UserName, string Password, string fileName, int controllerType);
    }
}
