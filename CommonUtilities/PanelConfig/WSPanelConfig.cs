using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using CommonUtilities.AcsWebservices;
using CommonUtilities.Interfaces;

namespace CommonUtilities.PanelConfig
{
    /// <summary>
    /// The panel's configuration as its web service gives it. It is saved with BinaryFormatter;
    /// the web service is not saved with it.
    /// </summary>
    [Serializable]
    public class WSPanelConfig : BackgroundProcessable
    {
        /// <summary>
        /// The number of items a list read asks for at a time.
        /// </summary>
        private const int PageSize = 256;

        [NonSerialized]
        private IWebService _service;

        public string IP;
        public string user;

        /// <summary>
        /// Not saved as it is: the saved configuration holds it protected for the current user.
        /// </summary>
        [NonSerialized]
        public string pass;

        [OptionalField]
        private byte[] protectedPass;

        public SystemInfo SysInfo;

        /// <summary>
        /// Access groups by id.
        /// </summary>
        public Dictionary<int, AccessGroup> AccGrpDict;

        /// <summary>
        /// IO boards by id.
        /// </summary>
        public Dictionary<int, IOBoard> IOBrdDict;

        /// <summary>
        /// User-defined fields by id.
        /// </summary>
        public Dictionary<int, UserDefinedField> UDFieldDict;

        /// <summary>
        /// Persons by person id; null when they were not read.
        /// </summary>
        public Dictionary<int, User> UserDict;

        /// <summary>
        /// Cards by credential id; null when they were not read.
        /// </summary>
        public Dictionary<int, Card> CardDict;

        public WSPanelConfig(IWebService service, string ip, string user, string pass)
        {
            _service = service;
            this.IP = ip;
            this.user = user;
            this.pass = pass;
        }

        /// <summary>
        /// Opens the web service, logs in and reads the panel's configuration; the persons and
        /// their cards only when withPersons. Throws WSDownloadException when the service does not
        /// open, the login fails or a read fails, and BreakEx when cancelled.
        /// </summary>
        public void GetConfig(bool withPersons)
        {
            ReportProgress((int)ProgressCodes.OpeningPanel, string.Empty);
            bool opened;
            try
            {
                string firmwareVersion;
                bool isSSL;
                opened = _service.IsWebServiceAvailable(IP, out firmwareVersion, true, out isSSL);
            }
            catch (Exception)
            {
                opened = false;
            }

            if (!opened)
            {
                throw new WSDownloadException(WSDownloadException.DL_Errors.WSCantOpenError);
            }

            CheckCancel();
            ReportProgress((int)ProgressCodes.LoggingInPanel, string.Empty);
            User[] users;
            try
            {
                users = _service.Login(user, pass);
            }
            catch (Exception)
            {
                users = null;
            }

            if (users == null || users.Length == 0)
            {
                throw new WSDownloadException(WSDownloadException.DL_Errors.WSLoginIncorrect);
            }

            try
            {
                CheckCancel();
                ReportProgress(0, string.Empty);
                SysInfo = _service.GetSystemInfo(user, pass);
                if (SysInfo == null)
                {
                    throw new WSDownloadException(WSDownloadException.DL_Errors.WSCantLoadError);
                }

                ReportProgress(10, string.Empty);
                AccGrpDict = ReadPages(_service.GetAccessGroups, x => x.id);
                ReportProgress(20, string.Empty);
                IOBrdDict = ReadPages(_service.GetIOBoards, x => x.id);
                ReportProgress(30, string.Empty);
                CheckCancel();
                UDFieldDict = _service.GetUserDefinedFields(user, pass).ToDictionary(x => x.id);
                if (withPersons)
                {
                    ReportProgress(40, string.Empty);
                    UserDict = ReadPages(_service.GetUsers, x => x.person.id);
                    ReportProgress(70, string.Empty);
                    CardDict = ReadPages(_service.GetCards, x => x.credential.id);
                }
            }
            catch (BreakEx)
            {
                throw;
            }
            catch (Exception)
            {
                throw new WSDownloadException(WSDownloadException.DL_Errors.WSCantLoadError);
            }

            ReportProgress((int)ProgressCodes.ClearProgress, string.Empty);
        }

        [OnSerializing]
        private void ProtectPass(StreamingContext context)
        {
            protectedPass = pass == null ? null : ProtectedData.Protect(Encoding.UTF8.GetBytes(pass), null, DataProtectionScope.CurrentUser);
        }

        [OnDeserialized]
        private void UnprotectPass(StreamingContext context)
        {
            pass = protectedPass == null ? null : Encoding.UTF8.GetString(ProtectedData.Unprotect(protectedPass, null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Reads a list page by page until an empty page, looking for a cancel before each one.
        /// </summary>
        private Dictionary<int, T> ReadPages<T>(Func<string, string, int, int, T[]> read, Func<T, int> key)
        {
            Dictionary<int, T> items = new Dictionary<int, T>();
            int offset = 0;
            while (true)
            {
                CheckCancel();
                T[] page = read(user, pass, PageSize, offset);
                if (page.Length == 0)
                {
                    return items;
                }

                foreach (T item in page)
                {
                    items[key(item)] = item;
                }

                offset += page.Length;
            }
        }
    }
}
