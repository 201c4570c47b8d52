/*
 * Checks the panel configuration download and the cardholder tree built from it against one
 * PanelStandIn, which the nested Panel class builds once and xunit shares with every test of the
 * class as a class fixture. Each test makes its own WSPanelConfig through Config and calls
 * GetConfig. It then either reads the downloaded dictionaries or hands the result to
 * OGPanelConfig.BuildOGTree. Around that path the tests cover the binary save and reload, a
 * refused login, an address nobody listens on, and cancelling during the download or the build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml.Linq;
using CommonUtilities.PanelConfig;
using CommonUtilities.WebService;
using OnGuardMigrationWizard.Model;
using PanelWebService;
using Xunit;
using static CommonUtilities.PanelConfig.OGTextFieldId;
using DL = CommonUtilities.PanelConfig.WSDownloadException.DL_Errors;

namespace Tests
{
    /// <summary>
    /// The panel configuration as the login page gets it: WSPanelConfig downloads it from the panel
    /// stand-in through ElrevexClientWrapper, OGPanelConfig builds the cardholders from it.
    /// </summary>
    public class PanelConfigTests : IClassFixture<PanelConfigTests.Panel>
    {
        /// <summary>
        /// The stand-in on a changed copy of stubs/panel-sample.xml: the two enabled user-defined
        /// fields shown in the other order than their ids, and persons 4 to 260 (260 has a photo)
        /// so the persons fill more than one page of 256.
        /// </summary>
        public class Panel : PanelStandIn
        {
            public Panel() : base(data =>
            {
                // Only enabled fields change: id 1 gets display order 2 and any other enabled
                // field gets 1, so ordering by display puts id 1 second.
                foreach (XElement field in data.Descendants("field").Where(x => (int)x.Element("enabled") != 0))
                    field.Element("displayOrder").Value = (int)field.Element("id") == 1 ? "2" : "1";
                // Ids 4 to 260 add 257 persons to the sample's 3, giving the 260 that UserDict and
                // OG_Cardholders must count. Each person gets an empty cards element, so the card
                // count stays at the sample's 3.
                for (int id = 4; id <= 260; id++)
                    data.Root.Element("persons").Add(new XElement("user",
                        new XElement("person", new XElement("id", id), new XElement("firstname", "P" + id), new XElement("lastname", "L"),
                            id == 260 ? new XElement("photo", Convert.ToBase64String(new byte[] { 1, 2, 3 })) : null),
                        new XElement("cards")));
            })
            {
            }
        }

        private Panel _panel;

        public PanelConfigTests(Panel panel)
        {
            _panel = panel;
        }

        // A WSPanelConfig on the stand-in, with the client set up as the login page sets it.
        private WSPanelConfig Config(string address = null, string password = "admin")
        {
            return new WSPanelConfig(new ElrevexClientWrapper { RethrowExceptions = true }, address ?? _panel.IP, "admin", password);
        }

        private WSPanelConfig Download()
        {
            WSPanelConfig ws = Config();
            // Passing true asks for the persons as well, which the cardholder tree needs.
            ws.GetConfig(true);
            return ws;
        }

        [Fact]
        public void DownloadsSavesAndBuildsCardholders_AsTheLoginPage()
        {
            List<int> progress = new List<int>();
            WSPanelConfig ws = Config();
            ws.ProgressHandler = (percent, text) => progress.Add(percent);
            ws.CancelHandler = () => false;
            ws.GetConfig(true);
            // The first two reports must be the opening and login codes and the last one
            // ClearProgress, whatever percents come in between.
            Assert.Equal(new[] { (int)BackgroundProcessable.ProgressCodes.OpeningPanel, (int)BackgroundProcessable.ProgressCodes.LoggingInPanel }, progress.Take(2));
            Assert.Equal((int)BackgroundProcessable.ProgressCodes.ClearProgress, progress.Last());

            // Saved and read back as tp.data is.
            BinaryFormatter formatter = new BinaryFormatter { Binder = new Configuration.ConfigurationBinder() };
            MemoryStream stream = new MemoryStream();
            // The formatter reads with Configuration.ConfigurationBinder, and the deserialized
            // object replaces ws, so every check below runs on what came back from the stream.
            formatter.Serialize(stream, ws);
            stream.Position = 0;
            ws = (WSPanelConfig)formatter.Deserialize(stream);

            Assert.Equal((_panel.IP, "admin", "admin"), (ws.IP, ws.user, ws.pass));
            // The saved file does not hold the password as text.
            stream = new MemoryStream();
            // A config that never downloaded anything, made with another password, is written to a
            // fresh stream whose bytes, read as UTF-8, must not contain that password.
            formatter.Serialize(stream, Config(password: "s3cret"));
            Assert.DoesNotContain("s3cret", Encoding.UTF8.GetString(stream.ToArray()));
            Assert.Equal(("1.60.130", "TP0012345"), (ws.SysInfo.revision, ws.SysInfo.serialNumber));
            Assert.Equal("Warehouse", ws.AccGrpDict[3].name);
            Assert.Equal("Input Board", ws.IOBrdDict[3].device.devName);
            // Three access groups, three IO boards and three user-defined fields (one disabled),
            // 260 users and only the sample's 3 cards, since the added persons have none.
            Assert.Equal((3, 3, 3, 260, 3), (ws.AccGrpDict.Count, ws.IOBrdDict.Count, ws.UDFieldDict.Count, ws.UserDict.Count, ws.CardDict.Count));

            OGPanelConfig og = new OGPanelConfig();
            Assert.True(og.BuildOGTree(ws));
            Assert.Equal(new[] { "All Doors", "Main Entrance", "Warehouse" }, og.OG_AccLevels.Values.Select(x => x.name));
            Assert.Equal(260, og.OG_Cardholders.Count);
            OGCardholder anna = og.OG_Cardholders[1];
            // Text fields are read by id; UserDefined3 stays null because only two user-defined
            // fields are enabled.
            Assert.Equal(new[] { "Anna", "M", "Berg", "1001", "Sales", null },
                new[] { kFirstName, kMiddleName, kLastName, kUserDefined1, kUserDefined2, kUserDefined3 }.Select(anna.GetTextField));
            OGBadge badge = Assert.Single(anna.badges);
            Assert.Equal(("100001", "1234", 1u, false, false, "2015-01-01 00:00:00", "2030-12-31 23:59:59"),
                (badge.cardNumber, badge.pin, badge.issueCode, badge.extendedTimes, badge.apbExempt, badge.activeFrom, badge.activeTo));
            Assert.Equal(new[] { "All Doors", "Main Entrance" }, badge.accessLevels.Select(x => x.name));
            badge = og.OG_Cardholders[2].badges[0];
            // The second cardholder's first badge has both flags on, an empty active-from and a
            // single access level, and that person holds two cards.
            Assert.Equal(("100002", true, true, "", "Warehouse"), (badge.cardNumber, badge.extendedTimes, badge.apbExempt, badge.activeFrom, badge.accessLevels.Single().name));
            Assert.Equal(2, og.OG_Cardholders[2].badges.Count);
            Assert.Empty(og.OG_Cardholders[3].badges);
            // Only person 260 was given photo bytes, and they come back unchanged as the picture.
            Assert.Equal(new byte[] { 1, 2, 3 }, og.OG_Cardholders[260].picture);
            Assert.Null(anna.picture);
        }

        [Fact]
        public void FieldsFollowDisplayOrder_BranchMustBeAVersion_BuildCanBeCancelled()
        {
            OGPanelConfig og = new OGPanelConfig();
            WSPanelConfig ws = Download();
            og.BuildOGTree(ws);
            Func<OGTextFieldId, (string, bool, bool, int)> field = id => (og.GetFieldName(id), og.IsFieldNumeric(id), og.IsFieldUnique(id), og.GetFieldLen(id));
            // UserDefined1 is the field with display order 1, not the one with id 1, because the
            // fixture swapped the two orders.
            Assert.Equal(("Employee Number", true, true, 10), field(kUserDefined1));
            Assert.Equal(("Department", false, false, 32), field(kUserDefined2));
            // The disabled field takes no slot.
            Assert.Equal((null, false, false, 0), field(kUserDefined3));
            Assert.Equal((null, false, false, 0), field(kFirstName));

            Assert.True(og.SetOGBranch("7.2"));
            // A string that is not a version makes SetOGBranch return false, yet OGBranch still
            // holds it afterwards.
            Assert.False(og.SetOGBranch("none"));
            Assert.Equal("none", og.OGBranch);

            og.CancelHandler = () => true;
            // The same downloaded ws is built a second time; with CancelHandler returning true the
            // build ends by throwing BreakEx instead of returning a result.
            Assert.Throws<BreakEx>(() => og.BuildOGTree(ws));
        }

        [Theory]
        [InlineData(false, "wrong", DL.WSLoginIncorrect)]
        [InlineData(true, "admin", DL.WSCantOpenError)]
        public void DownloadFails_WithTheReason(bool noService, string password, DL error)
        {
            WSPanelConfig ws = Config(noService ? "127.0.0.1:" + PanelStandIn.FreePort() : null, password);
            Assert.Equal(error, Assert.Throws<WSDownloadException>(() => ws.GetConfig(true)).error);
        }

        [Fact]
        public void CancelWhileReadingPersons_ThrowsBreakEx_WithoutPersonsNoTree()
        {
            bool cancel = false;
            WSPanelConfig ws = Config();
            // Cancel turns on once a report of 40 percent or more arrives and stays on.
            // CancelHandler then returns it, which is expected to stop the download while persons
            // are read.
            ws.ProgressHandler = (percent, text) => cancel |= percent >= 40;
            ws.CancelHandler = () => cancel;
            Assert.Throws<BreakEx>(() => ws.GetConfig(true));
            Assert.Null(ws.UserDict);

            ws = Config();
            ws.GetConfig(false);
            Assert.Equal(3, ws.AccGrpDict.Count);
            // Without persons, BuildOGTree returns false even though the access groups are there.
            Assert.False(new OGPanelConfig().BuildOGTree(ws));
        }
    }
}
