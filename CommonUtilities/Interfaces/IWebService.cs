using CommonUtilities.AcsWebservices;

namespace CommonUtilities.Interfaces
{
    /// <summary>
    /// The panel's web service. Every call but IsWebServiceAvailable carries the panel account's
    /// user name and password. Lists are read a page at a time: count items from offset, and an
    /// empty page ends the list.
    /// </summary>
    public interface IWebService
    {
        /// <summary>
        /// False: a failed call gives an empty result (empty array, 0, null or an empty Result).
        /// True: the error reaches the caller.
        /// </summary>
        bool RethrowExceptions { get; set; }

        /// <summary>
        /// Asks the panel at ip (which may carry ":port") for its firmware version, over https
        /// first when trySSL, then over http. isSSL tells which one answered; later calls use it.
        /// </summary>
        bool IsWebServiceAvailable(string ip, out string firmwareVersion, bool trySSL, out bool isSSL);

        /// <summary>
        /// The logged-in account; empty when the login fails.
        /// </summary>
        User[] Login(string username, string password);

        SystemInfo GetSystemInfo(string username, string password);

        NetworkParameters[] GetNetworkParameters(string username, string password);

        void ModifyNetworkParameters(string username, string password, NetworkParameters parameters);

        AccessGroup[] GetAccessGroups(string username, string password, int count, int offset);

        /// <summary>
        /// The new access group's id.
        /// </summary>
        int AddAccessGroup(string username, string password, AccessGroup accessGroup);

        void DeleteAccessGroup(string username, string password, int id);

        IOBoard[] GetIOBoards(string username, string password, int count, int offset);

        UserDefinedField[] GetUserDefinedFields(string username, string password);

        User[] GetUsers(string username, string password, int count, int offset);

        /// <summary>
        /// The Result holds the new person's id.
        /// </summary>
        Result AddUser(string username, string password, User user);

        /// <summary>
        /// The person's cards go with it.
        /// </summary>
        void DeleteUser(string username, string password, int id);

        Card[] GetCards(string username, string password, int count, int offset);

        /// <summary>
        /// The new card's credential id.
        /// </summary>
        int? AddCard(string username, string password, Card card);

        /// <summary>
        /// The number of digits of a PIN.
        /// </summary>
        int GetMaxPinCount(string username, string password);

        string GetSessionKey(string username, string password);

        /// <summary>
        /// Sends one block of a file; the state says whether it is the first (NEW), a middle
        /// (IN_PROGRESS) or the last (COMPLETED) block.
        /// </summary>
        void WriteMultipartFile(string username, string password, string sessionKey, string fileName, FileTypes fileType,
            ChecksumTypes checksumType, uint fileSize, uint blockSize, byte[] block, UploadState state);

        void ValidateFirmwareCksum(string username, string password, string fileName, int controllerType);
    }
}
