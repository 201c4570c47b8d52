// Stand-in for the panel, not a panel: part of the panel web service stand-in (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using CommonUtilities.AcsWebservices;

namespace PanelWebService
{
    /// <summary>
    /// The panel's operations on the data loaded from the data file. One instance serves every
    /// call, one call at a time.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class PanelService : IPanelService
    {
        private PanelData _data;

        // Uploaded files by session key and file name.
        private Dictionary<string, Dictionary<string, Upload>> _uploads = new Dictionary<string, Dictionary<string, Upload>>();

        public PanelService(PanelData data)
        {
            _data = data;
        }

        public string GetFirmwareVersion()
        {
            return _data.firmwareVersion;
        }

        public User[] Login(string UserName, string Password)
        {
            CheckAccount(UserName, Password);
            return new[] { new User { person = _data.account.person } };
        }

        public SystemInfo GetSystemInfo(string UserName, string Password)
        {
            CheckAccount(UserName, Password);
            return _data.systemInfo;
        }

        public NetworkParameters[] GetNetworkParameters(string UserName, string Password)
        {
            CheckAccount(UserName, Password);
            return _data.networkParameters;
        }

        /// <summary>
        /// The panel has one set of network parameters; the given one replaces it.
        /// </summary>
        public void ModifyNetworkParameters(string UserName, string Password, NetworkParameters networkParameters)
        {
            CheckAccount(UserName, Password);
            _data.networkParameters = new[] { networkParameters };
        }

        public AccessGroup[] GetAccessGroups(string UserName, string Password, int count, int offset)
        {
            CheckAccount(UserName, Password);
            return Page(_data.accessGroups, count, offset);
        }

        public int AddAccessGroup(string UserName, string Password, AccessGroup accessGroup)
        {
            CheckAccount(UserName, Password);
            accessGroup.id = NewID(_data.accessGroups.Select(x => x.id));
            _data.accessGroups.Add(accessGroup);
            return accessGroup.id;
        }

        public void DeleteAccessGroup(string UserName, string Password, int id)
        {
            CheckAccount(UserName, Password);
            _data.accessGroups.RemoveAll(x => x.id == id);
        }

        public IOBoard[] GetIOBoards(string UserName, string Password, int count, int offset)
        {
            CheckAccount(UserName, Password);
            return Page(_data.ioBoards, count, offset);
        }

        public UserDefinedField[] GetUserDefinedFields(string UserName, string Password)
        {
            CheckAccount(UserName, Password);
            return _data.userDefinedFields;
        }

        public User[] GetUsers(string UserName, string Password, int count, int offset)
        {
            CheckAccount(UserName, Password);
            return Page(_data.persons.Select(x => new User { person = x.person }), count, offset);
        }

        public Result AddUser(string UserName, string Password, User user)
        {
            CheckAccount(UserName, Password);
            user.person.id = NewID(_data.persons.Select(x => x.person.id));
            _data.persons.Add(new PanelUser { person = user.person, cards = new List<Card>() });
            return new Result { id = user.person.id };
        }

        /// <summary>
        /// The person's cards go with it.
        /// </summary>
        public void DeleteUser(string UserName, string Password, int id)
        {
            CheckAccount(UserName, Password);
            _data.persons.RemoveAll(x => x.person.id == id);
        }

        /// <summary>
        /// The cards of all persons, person after person.
        /// </summary>
        public Card[] GetCards(string UserName, string Password, int count, int offset)
        {
            CheckAccount(UserName, Password);
            return Page(_data.persons.SelectMany(x => x.cards), count, offset);
        }

        /// <summary>
        /// The card goes to the person its credential names, with a new credential id.
        /// </summary>
        public int AddCard(string UserName, string Password, Card card)
        {
            CheckAccount(UserName, Password);
            PanelUser user = _data.persons.Find(x => x.person.id == card.credential.personId);
            if (user == null)
            {
                throw new FaultException("No person " + card.credential.personId);
            }

            card.credential.id = NewID(_data.persons.SelectMany(x => x.cards).Select(x => x.credential.id));
            user.cards.Add(card);
            return card.credential.id;
        }

        public int GetMaxPinCount(string UserName, string Password)
        {
            CheckAccount(UserName, Password);
            return _data.maxPinCount;
        }

        public string GetSessionKey(string UserName, string Password)
        {
            CheckAccount(UserName, Password);
            string key = Guid.NewGuid().ToString("N");
            _uploads[key] = new Dictionary<string, Upload>();
            return key;
        }

        /// <summary>
        /// A NEW block starts the file over; the others are appended to it.
        /// </summary>
        public void WriteMultipartFile(string UserName, string Password, string sessionKey, string fileName, FileTypes fileType,
            ChecksumTypes checksumType, uint fileSize, uint blockSize, byte[] block, UploadState state)
        {
            CheckAccount(UserName, Password);
            Dictionary<string, Upload> files;
            if (sessionKey == null || !_uploads.TryGetValue(sessionKey, out files))
            {
                throw new FaultException("Unknown session");
            }

            if (state == UploadState.NEW || !files.ContainsKey(fileName))
            {
                files[fileName] = new Upload { Size = fileSize };
            }

            Upload upload = files[fileName];
            upload.Data.Write(block ?? new byte[0], 0, (int)blockSize);
            upload.Completed = state == UploadState.COMPLETED;
        }

        /// <summary>
        /// Fails unless a file of that name was uploaded whole.
        /// </summary>
        public void ValidateFirmwareCksum(string UserName, string Password, string fileName, int controllerType)
        {
            CheckAccount(UserName, Password);
            Upload upload;
            if (!_uploads.Values.Any(x => x.TryGetValue(fileName, out upload) && upload.Completed && upload.Data.Length == upload.Size))
            {
                throw new FaultException("File " + fileName + " was not uploaded whole");
            }
        }

        private void CheckAccount(string userName, string password)
        {
            if (userName != _data.account.userName || password != _data.account.password)
            {
                throw new FaultException("Login failed");
            }
        }

        private static T[] Page<T>(IEnumerable<T> items, int count, int offset)
        {
            return items.Skip(offset).Take(count).ToArray();
        }

        private static int NewID(IEnumerable<int> ids)
        {
            return ids.DefaultIfEmpty(0).Max() + 1;
        }

        private class Upload
        {
            public MemoryStream Data = new MemoryStream();

            public uint Size;

            public bool Completed;
        }
    }
}
