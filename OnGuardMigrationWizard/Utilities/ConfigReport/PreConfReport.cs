using System.Linq;
using CommonUtilities.PanelConfig;

namespace OnGuardMigrationWizard.Utilities.ConfigReport
{
    /// <summary>
    /// The pre-configuration report: what the server must hold before the import. It is written
    /// once, when built, from the panel's configuration, the segment and the badge type.
    /// </summary>
    public class PreConfReport
    {
        /// <summary>
        /// The report's text.
        /// </summary>
        private RtfDocument _document = new RtfDocument();

        /// <summary>
        /// Builds the report: the segment and badge type to use, the panel's access levels and
        /// user-defined fields, and the number of cardholders and badges the import brings.
        /// </summary>
        /// <param name="config">The panel's configuration as the server will hold it.</param>
        /// <param name="segment">The segment's name; empty when there is none.</param>
        /// <param name="badgeType">The badge type's name; empty when none is chosen.</param>
        public PreConfReport(OGPanelConfig config, string segment, string badgeType)
        {
            _document.Title("Initial server settings");
            _document.Paragraph("Before the import, the server must hold the following settings.");

            _document.Heading("Import settings");
            _document.Item("Segment: " + (string.IsNullOrEmpty(segment) ? "none" : segment));
            _document.Item("Badge type: " + (string.IsNullOrEmpty(badgeType) ? "none" : badgeType));

            // The panel's access levels, by their panel ID.
            _document.Heading("Access levels of the panel (" + config.OG_AccLevels.Count + ")");
            foreach (var accessLevel in config.OG_AccLevels.OrderBy(it => it.Key))
            {
                _document.Item(accessLevel.Value.name + " (panel ID " + accessLevel.Key + ")");
            }

            // Only the named slots hold a user-defined field of the panel.
            _document.Heading("User-defined fields of the panel");
            for (OGTextFieldId field = OGTextFieldId.kUserDefined1; field <= OGTextFieldId.kUserDefined10; field++)
            {
                string name = config.GetFieldName(field);
                if (!string.IsNullOrEmpty(name))
                {
                    _document.Item(name);
                }
            }

            _document.Heading("Data to import");
            _document.Item("Cardholders: " + config.OG_Cardholders.Count);
            _document.Item("Badges: " + config.OG_Cardholders.Values.Sum(it => it.badges.Count));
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
