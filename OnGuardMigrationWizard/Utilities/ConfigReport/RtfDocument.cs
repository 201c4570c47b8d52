using System.Globalization;
using System.IO;
using System.Text;

namespace OnGuardMigrationWizard.Utilities.ConfigReport
{
    /// <summary>
    /// Builds the plain RTF text of a report: a title, headings, paragraphs and indented list lines.
    /// </summary>
    internal class RtfDocument
    {
        /// <summary>
        /// The body written so far, without the document's opening and closing.
        /// </summary>
        private StringBuilder _body = new StringBuilder();

        /// <summary>
        /// Adds the report's title, large and bold.
        /// </summary>
        public void Title(string text)
        {
            _body.Append(@"{\pard\sa200\b\fs32 ").Append(Escape(text)).Append(@"\par}").Append("\n");
        }

        /// <summary>
        /// Adds a bold heading that opens a section.
        /// </summary>
        public void Heading(string text)
        {
            _body.Append(@"{\pard\sb200\sa100\b\fs24 ").Append(Escape(text)).Append(@"\par}").Append("\n");
        }

        /// <summary>
        /// Adds a paragraph of plain text.
        /// </summary>
        public void Paragraph(string text)
        {
            _body.Append(@"{\pard\sa100 ").Append(Escape(text)).Append(@"\par}").Append("\n");
        }

        /// <summary>
        /// Adds a line of a list, indented under its heading.
        /// </summary>
        public void Item(string text)
        {
            _body.Append(@"{\pard\li400\sa40 ").Append(Escape(text)).Append(@"\par}").Append("\n");
        }

        /// <summary>
        /// The whole document: the header with its one font, then the body.
        /// </summary>
        public override string ToString()
        {
            return @"{\rtf1\ansi\deff0{\fonttbl{\f0\fswiss Arial;}}" + "\n" + @"\f0\fs20" + "\n" + _body + "}\n";
        }

        /// <summary>
        /// Writes the document to an .rtf file; the text is plain ASCII, as Escape makes it.
        /// </summary>
        public void Save(string path)
        {
            File.WriteAllText(path, ToString(), Encoding.ASCII);
        }

        /// <summary>
        /// Escapes text for RTF: backslash and braces get a backslash, a line break becomes \line,
        /// and every character past ASCII is written as \uN? (N the signed 16-bit code), so the
        /// document stays plain ASCII. A null text writes nothing.
        /// </summary>
        public static string Escape(string text)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in text ?? string.Empty)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    escaped.Append('\\').Append(c);
                }
                else if (c == '\n')
                {
                    escaped.Append(@"\line ");
                }
                else if (c == '\r')
                {
                    // "\r\n" gives one line break, on its '\n'.
                }
                else if (c > 127)
                {
                    escaped.Append(@"\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                }
                else
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }
    }
}
