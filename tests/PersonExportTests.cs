/*
 * Runs the export program's Main with command-line arguments against a PanelStandIn made for each
 * test. It then checks the printed text and, through a client, what the panel holds afterwards.
 * Run puts the program's static counts back to their defaults by reflection before every run. One
 * test swaps the program's static web service for a RealProxy that rejects one added person and
 * restores it in a finally block. The last three tests exercise the person and badge classes
 * alone: their XML round trip, Equals, and the conversions to and from the web service's User and
 * Card.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml.Linq;
using System.Xml.Serialization;
using CommonUtilities.AcsWebservices;
using CommonUtilities.Interfaces;
using CommonUtilities.WebService;
using TruPortalPersonExport;
using Xunit;

namespace Tests
{
    /// <summary>
    /// TruPortalPersonExport run through its Main against the panel stand-in, and its person
    /// and badge classes. Its Program keeps static state, so these tests share one collection.
    /// </summary>
    [Collection("TruPortalPersonExport")]
    public class PersonExportTests
    {
        private static string Run(params string[] args)
        {
            // Counts not given on the command line keep the last run's values: start from the
            // defaults.
            Type program = typeof(TruPortalPerson).Assembly.GetType("TruPortalPersonExport.Program");
            // The four badge and access level bounds return to 1 and the person count to 0 through
            // their private static fields. A field renamed in the program would make GetField
            // return null and SetValue throw.
            foreach (string name in new[] { "_badgesPerPersonMin", "_badgesPerPersonMax", "_accessLevelsPerBadgeMin", "_accessLevelsPerBadgeMax" })
                program.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
            program.GetField("_numOfPersons", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);

            return ConsoleRun.Main(program.Assembly, args);
        }

        private static string[] Args(PanelStandIn panel, string pass, params string[] more)
        {
            // Every run names the panel address, user admin, the given password and prefix T; the
            // options in more follow these.
            return new[] { "--ip", panel.IP, "--user", PanelStandIn.User, "--pass", pass, "--prefix", "T" }.Concat(more).ToArray();
        }

        [Fact]
        public void Persons_AddsAccessLevelsAndPersonsWithCardsAndExportsThem()
        {
            string file = Path.GetTempFileName();
            using (var panel = new PanelStandIn())
            {
                // The sample panel has 3 persons, 3 access levels and 4-digit PINs.
                string output = Run(Args(panel, PanelStandIn.Pass, "--persons", "6", "--bmin", "2", "--bmax", "2", "--almin", "2", "--almax", "4", "--out", file));
                Assert.DoesNotContain("invalid", output);
                Assert.DoesNotContain("failed", output);

                var client = panel.Client();
                // One access group is added to the sample's 3, and the panel ends with the 6
                // persons asked for.
                Assert.Equal(4, client.GetAccessGroups(PanelStandIn.User, PanelStandIn.Pass, 256, 0).Length);
                Assert.Equal(6, client.GetUsers(PanelStandIn.User, PanelStandIn.Pass, 256, 0).Length);

                List<TruPortalPerson> persons;
                using (var reader = new StreamReader(file))
                    persons = (List<TruPortalPerson>)new XmlSerializer(typeof(List<TruPortalPerson>)).Deserialize(reader);
                File.Delete(file);

                Assert.Equal(6, persons.Count);
                // The export lists the sample persons first, with 1, 2 and 0 badges, then the 3
                // added ones.
                Assert.Equal(new[] { 1, 2, 0 }, persons.Take(3).Select(p => p.Badges.Count));
                List<TruPortalPerson> added = persons.Skip(3).ToList();
                // Added persons get a last name starting with the prefix and two custom values
                // each.
                Assert.All(added, p => Assert.StartsWith("T", p.LastName));
                Assert.All(added, p => Assert.Equal(2, p.Custom.Count));
                // The card pool holds enough cards for every badge the new persons may get.
                Assert.All(added, p => Assert.Equal(2, p.Badges.Count));
                Assert.All(added, p => Assert.InRange(p.Badges[0].AccessLevels.Count, 2, 4));
                Assert.All(added, p => Assert.Matches("^[0-9]{4}$", p.Badges[0].PIN));
                // The sample's 3 cards plus 3 new persons times 2 badges gives 9 cards.
                Assert.Equal(9, client.GetCards(PanelStandIn.User, PanelStandIn.Pass, 256, 0).Length);
            }
        }

        /// <summary>
        /// The panel stand-in's client, except that the panel rejects the second person added.
        /// </summary>
        private class RejectingPanel : RealProxy
        {
            private readonly IWebService _client = new ElrevexClientWrapper();
            private int _added;

            public RejectingPanel() : base(typeof(IWebService)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // The second AddUser call returns a freshly made Result without reaching the
                // panel, and the program must treat it as a failure. The first AddUser call and
                // any later ones are passed on to the real client.
                if (call.MethodName == "AddUser" && ++_added == 2)
                    return new ReturnMessage(new Result(), null, 0, call.LogicalCallContext, call);
                object[] args = call.Args;
                // The same args array goes to the real method and back as out arguments, so values
                // it writes into by-ref parameters reach the caller.
                return new ReturnMessage(call.MethodBase.Invoke(_client, args), args, args.Length, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void RejectedPerson_FailsTheRunWithoutExport()
        {
            string file = Path.GetTempFileName();
            // The file is removed up front so the final File.Exists check shows that no export was
            // written.
            File.Delete(file);
            FieldInfo service = typeof(TruPortalPerson).Assembly.GetType("TruPortalPersonExport.Program").GetField("_service", BindingFlags.NonPublic | BindingFlags.Static);
            object client = service.GetValue(null);
            using (var panel = new PanelStandIn())
            {
                // Run resets only the counts, not _service, so the program uses this proxy for the
                // whole run.
                service.SetValue(null, new RejectingPanel().GetTransparentProxy());
                string output;
                try
                {
                    output = Run(Args(panel, PanelStandIn.Pass, "--persons", "5", "--out", file));
                }
                finally
                {
                    // Restoring in finally keeps the proxy out of later tests of the collection
                    // even when Run throws.
                    service.SetValue(null, client);
                }
                // --persons 5 with the sample's 3 adds two persons, so the second AddUser is the
                // rejected one and the run reports failure.
                Assert.Contains("Adding person(s) failed.", output);
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void Delete_RemovesPersonsWithTheirCardsAndAccessLevelsNamedWithThePrefix()
        {
            using (var panel = new PanelStandIn(data =>
            {
                XElement persons = data.Root.Element("persons");
                // The last sample person's last name and the first group's name are made to start
                // with T, so --delete finds one of each.
                persons.Elements("user").Last().Element("person").Element("lastname").Value = "Tanner";
                // The extra card has personId 3 and is put among the renamed person's cards, so
                // deleting that person must remove it too.
                persons.Elements("user").Last().Element("cards").Add(new XElement("card", new XElement("cardNumber", "100004"), new XElement("pin", "1111"),
                    new XElement("credential", new XElement("id", 4), new XElement("personId", 3), new XElement("activeFrom"), new XElement("activeTo"))));
                data.Root.Element("accessGroups").Elements("group").First().Element("name").Value = "Tower";
            }))
            {
                string output = Run(Args(panel, PanelStandIn.Pass, "--delete"));
                Assert.Contains("Deleting person: 1/1", output);
                Assert.Contains("Deleting access level: 1/1", output);

                var client = panel.Client();
                Assert.Equal(new[] { "Berg", "Dahl" }, client.GetUsers(PanelStandIn.User, PanelStandIn.Pass, 256, 0).Select(u => u.person.lastname));
                // The sample's 3 cards plus the added one make 4. The renamed person held only the
                // added card, so 3 remain.
                Assert.Equal(3, client.GetCards(PanelStandIn.User, PanelStandIn.Pass, 256, 0).Length);
                // The renamed first group is gone, leaving ids 2 and 3.
                Assert.Equal(new[] { 2, 3 }, client.GetAccessGroups(PanelStandIn.User, PanelStandIn.Pass, 256, 0).Select(g => g.id));
            }
        }

        /// <summary>
        /// Arguments are split on single spaces. Without --prefix, or with --help, the usage text
        /// comes first. A badge minimum above its maximum, or an access level count of 0 or 9,
        /// gives its own message. None of these runs gets as far as opening the web services.
        /// </summary>
        [Theory]
        [InlineData("--ip 127.0.0.1 --user a --pass b", "Usage:")]
        [InlineData("--help --ip 127.0.0.1 --user a --pass b --prefix T", "Usage:")]
        [InlineData("--ip 127.0.0.1 --user a --pass b --prefix T --bmin 3 --bmax 2", "Invalid number of badges per person.")]
        [InlineData("--ip 127.0.0.1 --user a --pass b --prefix T --almin 0", "Invalid number of access levels per badge.")]
        [InlineData("--ip 127.0.0.1 --user a --pass b --prefix T --almax 9", "Invalid number of access levels per badge.")]
        public void BadArguments_PrintUsageOrTheirMessage(string args, string expected)
        {
            string output = Run(args.Split(' '));
            Assert.StartsWith(expected, output);
            Assert.DoesNotContain("Opening web services", output);
        }

        [Fact]
        public void WrongPassword_CannotLogIn()
        {
            using (var panel = new PanelStandIn())
            {
                // The wrong password stops the run at login, so the panel, read with the right
                // password, still holds its 3 persons.
                string output = Run(Args(panel, "wrong", "--persons", "5"));
                Assert.Contains("Unable to login as admin", output);
                Assert.Equal(3, panel.Client().GetUsers(PanelStandIn.User, PanelStandIn.Pass, 256, 0).Length);
            }
        }

        /// <summary>
        /// Builds a person with ID 7, two custom values, and badges 3 and 4. Each badge holds level
        /// 1 plus a level of its own id and points back to this person.
        /// </summary>
        private static TruPortalPerson SamplePerson()
        {
            var person = new TruPortalPerson { ID = 7, FirstName = "Anna", MiddleName = "", LastName = "Berg" };
            person.Custom.AddRange(new[] { "Sales", "" });
            foreach (int id in new[] { 3, 4 })
            {
                // CredentialID is 5000000000 plus the badge id, above the int range, and ActiveTo
                // is left unset.
                var badge = new TruPortalBadge
                {
                    Person = person, ID = id, CredentialID = 5000000000 + id, PIN = "0042", IssueCode = 2, UseExtendedTimes = true,
                    ActiveFrom = new DateTime(2020, 1, 2, 3, 4, 5)
                };
                badge.AccessLevels.Add(1, "All Doors");
                badge.AccessLevels.Add(id, "Level " + id);
                person.Badges.Add(badge);
            }
            return person;
        }

        [Fact]
        public void PersonXml_RoundTripsAndEqualsComparesEveryField()
        {
            // The second person has empty names and no badges, so an empty person must survive the
            // round trip as well.
            var persons = new List<TruPortalPerson> { SamplePerson(), new TruPortalPerson { ID = 8, FirstName = "", MiddleName = "", LastName = "" } };
            var serializer = new XmlSerializer(typeof(List<TruPortalPerson>));
            var text = new StringWriter();
            serializer.Serialize(text, persons);
            var read = (List<TruPortalPerson>)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Equal(2, read.Count);
            Assert.True(read[0].Equals(persons[0]));
            Assert.True(read[1].Equals(persons[1]));
            // After reading, each badge's Person is the same object as the list entry that holds
            // it.
            Assert.Same(read[0], read[0].Badges[1].Person);
            // ActiveTo was never set and reads back as the default DateTime.
            Assert.Equal(new DateTime(), read[0].Badges[0].ActiveTo);

            // Badge order does not count; badge fields, access levels and custom values do.
            TruPortalPerson other = SamplePerson();
            other.Badges.Reverse();
            Assert.True(other.Equals(persons[0]));
            other.Badges[0].PIN = "0043";
            Assert.False(other.Equals(persons[0]));
            other = SamplePerson();
            other.Badges[0].AccessLevels[1] = "Main Entrance";
            Assert.False(other.Equals(persons[0]));
            other = SamplePerson();
            other.Custom.Reverse();
            // Custom values are compared in order, so reversing them breaks equality.
            Assert.False(other.Equals(persons[0]));
        }

        [Fact]
        public void WebServiceUserAndCard_CarryTheFieldsBackAndForth()
        {
            // UserDefinedFields is static, so this set stays in place for later tests of the
            // collection: id 9 disabled, id 6 shown first and id 5 second.
            TruPortalPerson.UserDefinedFields = new[]
            {
                new UserDefinedField { id = 9, enabled = 0 },
                new UserDefinedField { id = 5, enabled = 1, displayOrder = 2 },
                new UserDefinedField { id = 6, enabled = 1, displayOrder = 1 },
            };
            TruPortalPerson person = SamplePerson();
            person.Custom[1] = "1001";

            // Custom values, in display order, go to their fields; a disabled field goes without data.
            User user = person.ToWebServiceUser();
            // Disabled id 9 gets null, id 6, shown first, takes Custom[0] Sales, and id 5 takes
            // Custom[1] 1001; the fields keep the array's order.
            Assert.Equal(new[] { 9, 5, 6 }, user.person.customFields.Select(f => f.userDefinedFieldId));
            Assert.Equal(new[] { null, "1001", "Sales" }, user.person.customFields.Select(f => f.data));

            // Read back, values are placed by display order and disabled fields are left out.
            var back = new TruPortalPerson(user);
            // The person built from the User gets Custom back in the same order, without a value
            // for id 9.
            Assert.Equal(person.Custom, back.Custom);
            Assert.Equal("Berg", back.LastName);

            TruPortalBadge badge = person.Badges[0];
            Card card = badge.ToWebServiceCard();
            // The card number is the badge's CredentialID as text: 5000000000 plus 3.
            Assert.Equal("5000000003", card.cardNumber);
            Assert.Equal(7, card.credential.personId);
            // Dates go out as yyyy-MM-dd HH:mm:ss text, and the unset ActiveTo as an empty string.
            Assert.Equal("2020-01-02 03:04:05", card.credential.activeFrom);
            Assert.Equal("", card.credential.activeTo);
            // Levels 1 and 3 fill the first two group slots and the unused third is 0.
            Assert.Equal(new[] { 1, 3, 0 }, new[] { card.credential.accessGroup1, card.credential.accessGroup2, card.credential.accessGroup3 });
            // UseExtendedTimes true becomes 1; apbExempt, never set on the badge, stays 0.
            Assert.Equal(1, card.extendAccess);
            Assert.Equal(0, card.credential.apbExempt);

            // A level the panel list does not know is dropped.
            card.credential.id = badge.ID;
            var levels = new List<AccessGroup> { new AccessGroup { id = 1, name = "All Doors" }, new AccessGroup { id = 3, name = "Level 3" } };
            // The credential id was set to the badge's ID just above, and both levels are in the
            // list, so the rebuilt badge equals the original.
            Assert.True(new TruPortalBadge(person, card, levels).Equals(badge));
            levels.RemoveAt(1);
            Assert.Equal(new[] { 1 }, new TruPortalBadge(person, card, levels).AccessLevels.Keys);
        }
    }
}
