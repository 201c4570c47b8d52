/*
 * Runs ElrevexClientWrapper against a PanelStandIn, which supplies an address, credentials and a
 * ready client. One test checks that the web service is found and that it is no longer found once
 * the panel is disposed. The other checks that wrong-password calls return empty, zero or null,
 * and throw only after RethrowExceptions is set.
 */
using System;
using CommonUtilities.WebService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ElrevexClientWrapper against the panel stand-in.
    /// </summary>
    public class PanelClientTests
    {
        [Fact]
        public void IsWebServiceAvailable_FallsBackFromHttpsToHttpAndUsesIt()
        {
            using (var panel = new PanelStandIn())
            {
                var client = new ElrevexClientWrapper();
                string firmwareVersion;
                bool isSSL;
                Assert.True(client.IsWebServiceAvailable(panel.IP, out firmwareVersion, true, out isSSL));
                // isSSL comes back false, so the service was reached over plain HTTP, and the same
                // client then succeeds with GetSystemInfo.
                Assert.False(isSSL);
                Assert.Equal("4.3.1", firmwareVersion);
                Assert.Equal("1.60.130", client.GetSystemInfo(PanelStandIn.User, PanelStandIn.Pass).revision);

                // Nothing listens on the port once the stand-in is gone.
                panel.Dispose();
                // After the early dispose, firmwareVersion is set to empty instead of keeping the
                // earlier 4.3.1.
                Assert.False(client.IsWebServiceAvailable(panel.IP, out firmwareVersion, true, out isSSL));
                Assert.Equal("", firmwareVersion);
            }
        }

        [Fact]
        public void FailedCalls_GiveEmptyResultsUnlessRethrowExceptions()
        {
            using (var panel = new PanelStandIn())
            {
                ElrevexClientWrapper client = panel.Client();
                Assert.Empty(client.Login(PanelStandIn.User, "wrong"));
                Assert.Empty(client.GetUsers(PanelStandIn.User, "wrong", 256, 0));
                Assert.Equal(0, client.AddUser(PanelStandIn.User, "wrong", new CommonUtilities.AcsWebservices.User()).id);
                Assert.Null(client.AddCard(PanelStandIn.User, "wrong", new CommonUtilities.AcsWebservices.Card()));
                Assert.Null(client.GetSystemInfo(PanelStandIn.User, "wrong"));
                Assert.Equal(0, client.GetMaxPinCount(PanelStandIn.User, "wrong"));

                // With the flag set, the same wrong-password call throws, while a correct login
                // still returns exactly one entry.
                client.RethrowExceptions = true;
                Assert.ThrowsAny<Exception>(() => client.GetUsers(PanelStandIn.User, "wrong", 256, 0));
                Assert.Single(client.Login(PanelStandIn.User, PanelStandIn.Pass));
            }
        }
    }
}
