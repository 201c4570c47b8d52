using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace OnGuardMigrationWizard.View
{
    /// <summary>
    /// Shows a report in a page's viewer: it is written to a temporary RTF file, as Save writes it,
    /// and read back into the viewer.
    /// </summary>
    internal static class ReportViewer
    {
        public static void Show(FlowDocumentScrollViewer viewer, Action<string> saveReport)
        {
            string path = Path.GetTempFileName();
            try
            {
                saveReport(path);
                FlowDocument document = new FlowDocument();
                using (FileStream stream = File.OpenRead(path))
                {
                    new TextRange(document.ContentStart, document.ContentEnd).Load(stream, DataFormats.Rtf);
                }
                viewer.Document = document;
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
