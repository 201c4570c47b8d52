/*
 * Runs the cardholder export program's Main through ConsoleRun and checks both its printed summary
 * and the XML file it writes. The export runs inside a WmiStore scope that ends before the file is
 * read back. The file is then deserialized as a list of OnGuardCardholder to check looked-up names
 * and nested badges. A second test checks that help, or no arguments, prints usage before any
 * connection message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using OnGuardCardholderExport;
using Xunit;

namespace Tests
{
    /// <summary>
    /// OnGuardCardholderExport run through its Main on a copy of the seed store.
    /// </summary>
    [Collection("wmi")]
    public class CardholderExportTests
    {
        /// <summary>
        /// The entry point is found through the assembly that defines OnGuardCardholder, and the
        /// result is all the text Main printed.
        /// </summary>
        private static string Run(params string[] args)
        {
            return ConsoleRun.Main(typeof(OnGuardCardholder).Assembly, args);
        }

        [Fact]
        public void Export_WritesEveryCardholderWithBadgesAndChecksTheFile()
        {
            string file = Path.GetTempFileName();
            using (new WmiStore())
            {
                string output = Run("--out", file);
                Assert.Contains("Cardholders: 3", output);
                Assert.DoesNotContain("invalid", output);
                Assert.DoesNotContain("Failed", output);
            }

            List<OnGuardCardholder> cardholders;
            using (var reader = new StreamReader(file))
                cardholders = (List<OnGuardCardholder>)new XmlSerializer(typeof(List<OnGuardCardholder>)).Deserialize(reader);
            File.Delete(file);

            // Lookup IDs come out as names; badges hang under their cardholder.
            Assert.Equal(4, cardholders.Sum(c => c.Badges.Count));
            OnGuardCardholder berg = cardholders.Single(c => c.LastName == "Berg");
            Assert.Equal("Engineer", berg.Title);
            OnGuardBadge badge = berg.Badges.Single(b => b.ID == 1);
            Assert.Equal("Employee", badge.BadgeType);
            // Sorting makes the check independent of the order in which the AccessLevels
            // dictionary enumerates its values.
            Assert.Equal(new[] { "All Doors", "Main Entrance" }, badge.AccessLevels.Values.OrderBy(x => x));
        }

        [Theory]
        [InlineData("--help --out x.xml")]
        [InlineData("")]
        public void Usage_OnHelpOrWithoutOut(string args)
        {
            // RemoveEmptyEntries turns the empty case into a zero-length argument array instead of
            // one empty argument.
            string output = Run(args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.StartsWith("Usage:", output);
            Assert.DoesNotContain("Connecting", output);
        }
    }
}
