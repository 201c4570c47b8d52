using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonUtilities.PanelConfig;
using OnGuardMigrationWizard.Utilities.ConfigReport;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The wizard's two reports, built as its report pages build them from the stand-in panel's
    /// configuration (downloaded and built as the login page does), and saved as RTF.
    /// </summary>
    public class WizardReportTests
    {
        private static string Saved(Action<string> save)
        {
            string path = Path.GetTempFileName();
            save(path);
            string text = File.ReadAllText(path);
            File.Delete(path);
            return text;
        }

        [Fact]
        public void Reports_WriteWhatTheyWereBuiltFromAsRtf()
        {
            // Names that need RTF escapes: a non-ASCII letter, braces and a backslash. The last
            // person, who has no card, is dropped, so the panel holds 2 persons with 3 cards.
            using (var panel = new PanelStandIn(data =>
            {
                data.Descendants("user").Last().Remove();
                data.Descendants("group").First().Element("name").Value = "S\u00e4le {East}";
                data.Descendants("field").First().Element("name").Value = @"Dept\Team";
            }))
            {
                var ws = new WSPanelConfig(panel.Client(), panel.IP, PanelStandIn.User, PanelStandIn.Pass);
                ws.GetConfig(true);
                var og = new OGPanelConfig();
                Assert.True(og.BuildOGTree(ws));

                string pre = Saved(new PreConfReport(og, "Segment A", "Employee").SaveConfigReport);
                Assert.StartsWith(@"{\rtf1", pre);
                Assert.EndsWith("}\n", pre);
                Assert.Contains("Segment: Segment A", pre);
                Assert.Contains("Badge type: Employee", pre);
                Assert.Contains(@"S\u228?le \{East\} (panel ID 1)", pre);
                Assert.Contains("Warehouse (panel ID 3)", pre);
                Assert.Contains(@"Dept\\Team", pre);
                Assert.Contains("Employee Number", pre);
                Assert.DoesNotContain("Vehicle", pre);
                Assert.Contains("Cardholders: 2", pre);
                Assert.Contains("Badges: 3", pre);

                // Group 2 and 3 are left unmapped; a null mapping lists no rule.
                var mapping = new Dictionary<int, string> { { 1, "Server Level" } };
                string conf = Saved(new PanelConfReport(ws, og, "", mapping).SaveConfigReport);
                Assert.StartsWith(@"{\rtf1", conf);
                Assert.Contains("Serial number: TP0012345", conf);
                Assert.Contains("Firmware revision: 1.60.130", conf);
                Assert.Contains("IP address: " + panel.IP, conf);
                Assert.Contains("Segment: none", conf);
                Assert.Contains("Door Module 2: device type 73, serial number 500102", conf);
                Assert.Contains("Input Board: device type 12, serial number 600201", conf);
                Assert.Contains(@"S\u228?le \{East\} (panel ID 1) maps to Server Level", conf);
                Assert.DoesNotContain("panel ID 2", conf);
                Assert.DoesNotContain("maps to", Saved(new PanelConfReport(ws, og, "Segment A", null).SaveConfigReport));
            }
        }
    }
}
