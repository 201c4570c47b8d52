/*
 * Wraps the panel's WCF service behind IWebService. IsWebServiceAvailable probes the panel by
 * asking for its firmware version and keeps the factory that answered in _factory; every other
 * method goes through the instance Call, which opens a fresh channel from that factory for one
 * operation. IsWebServiceAvailable must succeed before any other call can reach the panel. On
 * failure each method either passes the exception on or returns a fixed empty result, depending on
 * RethrowExceptions.
 */
using System;
using System.ServiceModel;
using System.Xml;
using CommonUtilities.AcsWebservices;
using CommonUtilities.Interfaces;

namespace CommonUtilities.WebService
{
    /// <summary>
    /// The panel's web service over WCF. IsWebServiceAvailable finds the address that answers;
    /// every later call goes there.
    /// </summary>
    public class ElrevexClientWrapper : IWebService
    {
        // A page of 256 persons, photos included, fits in one message.
        private const int MaxMessageSize = 64 * 1024 * 1024;

        private ChannelFactory<IPanelService> _factory;

        /// <summary>
        /// False by default, so failures come back as the empty result given to Call and never
        /// reach the caller; true passes the original exception on.
        /// </summary>
        public bool RethrowExceptions { get; set; }

        public bool IsWebServiceAvailable(string ip, out string firmwareVersion, bool trySSL, out bool isSSL)
        {
            firmwareVersion = string.Empty;
            isSSL = false;

            // https is tried first when asked for, then http.
            foreach (bool ssl in trySSL ? new[] { true, false } : new[] { false })
            {
                // Each attempt gets its own factory, and only one that answered is stored.
                ChannelFactory<IPanelService> factory = CreateFactory(ip, ssl);
                try
                {
                    // A successful firmware version call is the only test that the address
                    // answers.
                    firmwareVersion = Call(factory, x => x.GetFirmwareVersion());
                    _factory = factory;
                    isSSL = ssl;
                    return true;
                }
                catch
                {
                    // The failed factory is dropped; _factory keeps whatever an earlier successful
                    // probe stored, so a failed probe does not clear it.
                    factory.Abort();
                }
            }

            // With trySSL false only http is tried; on failure isSSL stays false and
            // firmwareVersion stays empty.
            return false;
        }

        public User[] Login(string username, string password)
        {
            // A failed login gives an empty array, which WSPanelConfig.GetConfig treats as an
            // incorrect login.
            return Call(x => x.Login(username, password), new User[0]);
        }

        public SystemInfo GetSystemInfo(string username, string password)
        {
            // Null on failure; WSPanelConfig.GetConfig turns a null into WSCantLoadError.
            return Call(x => x.GetSystemInfo(username, password), null);
        }

        public NetworkParameters[] GetNetworkParameters(string username, string password)
        {
            return Call(x => x.GetNetworkParameters(username, password), new NetworkParameters[0]);
        }

        public void ModifyNetworkParameters(string username, string password, NetworkParameters parameters)
        {
            // Void operations return true inside the lambda to fit Call<T>; the false empty result
            // is discarded, so a swallowed failure leaves no trace for the caller.
            Call(x => { x.ModifyNetworkParameters(username, password, parameters); return true; }, false);
        }

        public AccessGroup[] GetAccessGroups(string username, string password, int count, int offset)
        {
            // When failures are swallowed, a failed page read returns an empty array, which a
            // paging reader such as WSPanelConfig.ReadPages takes as the end of the list, giving a
            // shortened list without an error.
            return Call(x => x.GetAccessGroups(username, password, count, offset), new AccessGroup[0]);
        }

        public int AddAccessGroup(string username, string password, AccessGroup accessGroup)
        {
            return Call(x => x.AddAccessGroup(username, password, accessGroup), 0);
        }

        public void DeleteAccessGroup(string username, string password, int id)
        {
            Call(x => { x.DeleteAccessGroup(username, password, id); return true; }, false);
        }

        public IOBoard[] GetIOBoards(string username, string password, int count, int offset)
        {
            return Call(x => x.GetIOBoards(username, password, count, offset), new IOBoard[0]);
        }

        public UserDefinedField[] GetUserDefinedFields(string username, string password)
        {
            return Call(x => x.GetUserDefinedFields(username, password), new UserDefinedField[0]);
        }

        public User[] GetUsers(string username, string password, int count, int offset)
        {
            return Call(x => x.GetUsers(username, password, count, offset), new User[0]);
        }

        public Result AddUser(string username, string password, User user)
        {
            return Call(x => x.AddUser(username, password, user), new Result());
        }

        public void DeleteUser(string username, string password, int id)
        {
            Call(x => { x.DeleteUser(username, password, id); return true; }, false);
        }

        public Card[] GetCards(string username, string password, int count, int offset)
        {
            return Call(x => x.GetCards(username, password, count, offset), new Card[0]);
        }

        public int? AddCard(string username, string password, Card card)
        {
            // The type argument is written out so that null can serve as the empty result.
            return Call<int?>(x => x.AddCard(username, password, card), null);
        }

        public int GetMaxPinCount(string username, string password)
        {
            return Call(x => x.GetMaxPinCount(username, password), 0);
        }

        public string GetSessionKey(string username, string password)
        {
            return Call(x => x.GetSessionKey(username, password), null);
        }

        public void WriteMultipartFile(string username, string password, string sessionKey, string fileName, FileTypes fileType,
            ChecksumTypes checksumType, uint fileSize, uint blockSize, byte[] block, UploadState state)
        {
            Call(x => { x.WriteMultipartFile(username, password, sessionKey, fileName, fileType, checksumType, fileSize, blockSize, block, state); return true; }, false);
        }

        public void ValidateFirmwareCksum(string username, string password, string fileName, int controllerType)
        {
            Call(x => { x.ValidateFirmwareCksum(username, password, fileName, controllerType); return true; }, false);
        }

        private static ChannelFactory<IPanelService> CreateFactory(string ip, bool ssl)
        {
            // Transport security is what makes the binding speak https; both modes get the same
            // size limits.
            var binding = new BasicHttpBinding(ssl ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            binding.MaxReceivedMessageSize = MaxMessageSize;
            binding.MaxBufferSize = MaxMessageSize;
            // The maximum quotas lift XML array and string length limits, which the large messages
            // allowed above would otherwise exceed.
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;

            return new ChannelFactory<IPanelService>(binding, new EndpointAddress((ssl ? "https://" : "http://") + ip + "/"));
        }

        // Runs one operation on a channel of its own, so a failed call leaves nothing broken
        // behind.
        private static T Call<T>(ChannelFactory<IPanelService> factory, Func<IPanelService, T> operation)
        {
            IPanelService channel = factory.CreateChannel();
            try
            {
                T result = operation(channel);
                ((ICommunicationObject)channel).Close();
                return result;
            }
            catch
            {
                // Under Mono, aborting a channel also closes its factory; closing it does not.
                try
                {
                    ((ICommunicationObject)channel).Close();
                }
                catch
                {
                }

                // The bare throw keeps the original exception and stack for the instance Call to
                // pass on or swallow.
                throw;
            }
        }

        // A call before IsWebServiceAvailable found the panel fails like any other call.
        private T Call<T>(Func<IPanelService, T> operation, T emptyResult)
        {
            try
            {
                if (_factory == null)
                {
                    throw new InvalidOperationException("The panel's web service is not open.");
                }

                return Call(_factory, operation);
            }
            catch
            {
                // The InvalidOperationException for a missing factory is handled here exactly like
                // a failed service call.
                if (RethrowExceptions)
                {
                    throw;
                }

                return emptyResult;
            }
        }
    }
}
