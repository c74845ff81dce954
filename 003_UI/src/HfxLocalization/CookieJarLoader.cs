using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace HfxLocalization
{
    /// <summary>
    /// Reads a "cookie jar" text string table. Format: UTF-8 text made of records separated by
    /// lines that hold only <c>%</c>. A record's first line is the string id (a decimal integer);
    /// the lines after it, joined with "\n", are the string, so a string may span lines. Blank
    /// lines before the id line are skipped, and so are blank records. An id that is not an
    /// integer, or appears twice in a file, is a FormatException naming the file and line.
    /// </summary>
    public class CookieJarLoader
    {
        private const string k_Separator = "%";

        private readonly TextReader m_Reader;
        private readonly List<KeyValuePair<int, string>> m_Items;
        private readonly string m_FilePath;

        public CookieJarLoader(TextReader reader, List<KeyValuePair<int, string>> items, string filePath)
        {
            m_Reader = reader;
            m_Items = items;
            m_FilePath = filePath;
        }

        public void Load()
        {
            var seen = new HashSet<int>();
            var lines = new List<string>();
            int idLine = 0;
            int lineNumber = 0;
            int id = 0;
            bool haveId = false;
            string line;
            do
            {
                line = m_Reader.ReadLine();
                ++lineNumber;
                if (line == null || line == k_Separator)
                {
                    if (haveId)
                    {
                        if (!seen.Add(id))
                        {
                            throw new FormatException(string.Format("{0}({1}): duplicate string id {2}", m_FilePath, idLine, id));
                        }
                        m_Items.Add(new KeyValuePair<int, string>(id, string.Join("\n", lines)));
                    }
                    haveId = false;
                    lines.Clear();
                }
                else if (haveId)
                {
                    lines.Add(line);
                }
                else if (line.Trim().Length > 0)
                {
                    if (!int.TryParse(line.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    {
                        throw new FormatException(string.Format("{0}({1}): string id expected, found \"{2}\"", m_FilePath, lineNumber, line));
                    }
                    idLine = lineNumber;
                    haveId = true;
                }
            }
            while (line != null);
        }
    }
}
