using System.Collections.Generic;
using System.Linq;
using CommonUtilities.PanelConfig;

namespace OnGuardMigrationWizard.Utilities.ConfigReport
{
    /// <summary>
    /// The configuration report: what to set up in the server for the panel. It is written once,
    /// when built, from the panel's downloaded and built configurations, the segment and the
    /// access level mapping.
    /// </summary>
    public class PanelConfReport
    {
        /// <summary>
        /// The report's text.
        /// </summary>
        private RtfDocument _document = new RtfDocument();

        /// <summary>
        /// Builds the report: the panel's serial number, revision and address, its IO boards, the
        /// segment, and each mapped panel access level with the server access level it becomes.
        /// </summary>
        /// <param name="wsConfig">The panel's configuration as downloaded.</param>
        /// <param name="ogConfig">The panel's configuration as the server will hold it.</param>
        /// <param name="segment">The segment's name; empty when there is none.</param>
        /// <param name="mapping">Server access level name by panel access group ID; null when the
        /// mapping could not be built.</param>
        public PanelConfReport(WSPanelConfig wsConfig, OGPanelConfig ogConfig, string segment, Dictionary<int, string> mapping)
        {
            _document.Title("System configuration report");
            _document.Paragraph("Set up the panel in the server with the following settings.");

            _document.Heading("Panel");
            _document.Item("Serial number: " + wsConfig.SysInfo.serialNumber);
            _document.Item("Firmware revision: " + wsConfig.SysInfo.revision);
            _document.Item("IP address: " + wsConfig.IP);
            _document.Item("Segment: " + (string.IsNullOrEmpty(segment) ? "none" : segment));

            _document.Heading("IO boards (" + wsConfig.IOBrdDict.Count + ")");
            foreach (var ioBoard in wsConfig.IOBrdDict.OrderBy(it => it.Key))
            {
                _document.Item(ioBoard.Value.device.devName + ": device type " + ioBoard.Value.device.devType +
                               ", serial number " + ioBoard.Value.serialNumber);
            }

            // Panel access levels left unmapped are not in the mapping and are not listed.
            _document.Heading("Access level mapping");
            foreach (var rule in (mapping ?? new Dictionary<int, string>()).OrderBy(it => it.Key))
            {
                OGAccessLevel accessLevel;
                string panelName = ogConfig.OG_AccLevels.TryGetValue(rule.Key, out accessLevel) ? accessLevel.name : string.Empty;
                _document.Item(panelName + " (panel ID " + rule.Key + ") maps to " + rule.Value);
            }
        }

        /// <summary>
        /// Saves the report as an RTF file.
        /// </summary>
        /// <param name="path">File path to save to.</param>
        public void SaveConfigReport(string path)
        {
            _document.Save(path);
        }
    }
}
