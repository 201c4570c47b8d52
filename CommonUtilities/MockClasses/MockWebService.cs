/*
 * Implements IWebService with fixed answers and no network traffic: every query returns an empty
 * array, null or zero, and every command returns at once without doing anything. Because
 * IsWebServiceAvailable reports success, callers go on to their later calls and get these empty
 * results, so any code that uses it must cope with empty pages, null objects and zero ids.
 */
using CommonUtilities.AcsWebservices;
using CommonUtilities.Interfaces;

namespace CommonUtilities.MockClasses
{
    /// <summary>
    /// An empty panel, for the designer: it answers, and holds nothing.
    /// </summary>
    public class MockWebService : IWebService
    {
        /// <summary>
        /// Only satisfies the interface; no method here throws, so its value changes nothing.
        /// </summary>
        public bool RethrowExceptions { get; set; }

        public bool IsWebServiceAvailable(string ip, out string firmwareVersion, bool trySSL, out bool isSSL)
        {
            firmwareVersion = string.Empty;
            isSSL = false;
            // Reports the panel as reachable over http, with an empty firmware version.
            return true;
        }

        public User[] Login(string username, string password)
        {
            // An empty array is how a failed login reads, so callers go on as if the login was
            // refused.
            return new User[0];
        }

        public SystemInfo GetSystemInfo(string username, string password)
        {
            // Callers get null here, not an object with empty fields.
            return null;
        }

        public NetworkParameters[] GetNetworkParameters(string username, string password)
        {
            return new NetworkParameters[0];
        }

        public void ModifyNetworkParameters(string username, string password, NetworkParameters parameters)
        {
        }

        public AccessGroup[] GetAccessGroups(string username, string password, int count, int offset)
        {
            return new AccessGroup[0];
        }

        public int AddAccessGroup(string username, string password, AccessGroup accessGroup)
        {
            return 0;
        }

        public void DeleteAccessGroup(string username, string password, int id)
        {
        }

        public IOBoard[] GetIOBoards(string username, string password, int count, int offset)
        {
            return new IOBoard[0];
        }

        public UserDefinedField[] GetUserDefinedFields(string username, string password)
        {
            return new UserDefinedField[0];
        }

        public User[] GetUsers(string username, string password, int count, int offset)
        {
            // An empty page ends a paged read at once, so any list built from this service stays
            // empty.
            return new User[0];
        }

        public Result AddUser(string username, string password, User user)
        {
            return new Result();
        }

        public void DeleteUser(string username, string password, int id)
        {
        }

        public Card[] GetCards(string username, string password, int count, int offset)
        {
            return new Card[0];
        }

        public int? AddCard(string username, string password, Card card)
        {
            // No credential id is produced; the int? return lets this differ from 0.
            return null;
        }

        public int GetMaxPinCount(string username, string password)
        {
            return 0;
        }

        public string GetSessionKey(string username, string password)
        {
            return null;
        }

        public void WriteMultipartFile(string username, string password, string sessionKey, string fileName, FileTypes fileType,
            ChecksumTypes checksumType, uint fileSize, uint blockSize, byte[] block, UploadState state)
        {
        }

        public void ValidateFirmwareCksum(string username, string password, string fileName, int controllerType)
        {
        }
    }
}
