namespace PrivoDex.Support {
    /// <summary>
    /// A line reader class that understands the string lifecycle,
    /// and takes care of advancing the line without substring allocations.
    /// <para>Because source text is not supposed to change, it is desirable
    /// that we shouldn't be making substrings when completing the job,
    /// especially not when dealing with long lived applications.
    /// That way the user can control what (nasty) deallocation happens, and when.
    /// Besides that, it also improves efficiency, eliminating unnecessary
    /// and superfluous allocations.</para>
    /// <para>It recognizes the \n, \r and \r\n line separator conventions.</para>
    /// </summary>
    internal class TextLineReader {
        #region Private Sub-classes
        /// <summary>
        /// Position of one line: its absolute start, its length without separators, and its 1-based
        /// source line number.
        /// </summary>
        private struct LineInfo {
            public int m_sourceLineNumber;
            public int m_startIndex;
            public int m_length;
        }
        #endregion

        #region Public Instance Constructor
        /// <summary>
        /// Initializes a new instance of the TextLineReader.
        /// </summary>
        /// <param name="contents">Source text.</param>
        /// <param name="skipBlankLines">Whether to omit blank lines in the read order,
        /// or to include them (and increase the line number accordingly).</param>
        /// <param name="trimLines">Whether to remove horizontal whitespace
        /// from the start of each line (a.k.a Indentation).
        /// This is meant to maintain identical behavior regardless of source text
        /// indentation methods.</param>
        public TextLineReader(string contents, bool skipBlankLines, bool trimLines) {
            // contents must not be null, because its Length is read below.
            m_contents = contents;
            m_skipBlankLines = skipBlankLines;
            m_trimLines = trimLines;
            m_contentLength = contents.Length;
            m_currentLine.m_sourceLineNumber = 0;
            m_currentLine.m_startIndex = 0;
            m_currentLine.m_length = 0;
            // The next line's start is precomputed; the current line stays empty until
            // ReadNextLine is called.
            m_nextLine.m_sourceLineNumber = 1;
            m_nextLine.m_startIndex = GetNextStartIndex(0);
        }
        #endregion

        #region Public Instance Methods
        /// <summary>
        /// Counts the number of lines that another -TextLineReader- instance
        /// initialized with the same parameters would yield.
        /// </summary>
        /// <returns>Number of lines</returns>
        public int ComputeNumLines() {
            // m_nextLine is saved and restored, so counting does not move the reader, and
            // m_currentLine is never touched. Without skipping or trimming, "a\n\nb" counts 3
            // lines. "a\n" counts 1, because a trailing separator opens no line, and an empty
            // string counts 0.
            var oldNextLine = m_nextLine;
            m_nextLine.m_sourceLineNumber = 1;
            m_nextLine.m_startIndex = GetNextStartIndex(0);

            var linePastLast = new LineInfo();
            linePastLast.m_sourceLineNumber = 0;
            linePastLast.m_startIndex = 0;
            linePastLast.m_length = 0;

            var lineCount = 0;
            // GetNextStartIndex never returns past m_contentLength, so this test ends the loop
            // exactly at the end of the text.
            while (m_nextLine.m_startIndex != m_contentLength) {
                linePastLast.m_startIndex = m_nextLine.m_startIndex;
                linePastLast.m_sourceLineNumber = m_nextLine.m_sourceLineNumber;
                linePastLast.m_length = m_contents.ContraSpanLength(k_lineSeparatorCharString, linePastLast.m_startIndex);
                m_nextLine.m_startIndex = GetNextStartIndex(linePastLast.m_startIndex + linePastLast.m_length);

                lineCount++;
            }

            m_nextLine = oldNextLine;
            return lineCount;
        }

        /// <summary>
        /// Advances the reader to the next line.
        /// </summary>
        public void ReadNextLine() {
            // Called past the last line, this yields empty lines at the end of the text. Callers
            // bound their calls with ComputeNumLines.
            m_currentLine.m_startIndex = m_nextLine.m_startIndex;
            m_currentLine.m_sourceLineNumber = m_nextLine.m_sourceLineNumber;
            // A line ends at the first '\r' or '\n'.
            m_currentLine.m_length = m_contents.ContraSpanLength(k_lineSeparatorCharString, m_currentLine.m_startIndex);
            m_nextLine.m_startIndex = GetNextStartIndex(m_currentLine.m_startIndex + m_currentLine.m_length);
        }

        /// <summary>
        /// Retrieves the current line as a lightweight substring.
        /// </summary>
        /// <returns>The current substring.</returns>
        public Substring GetLineAsSubstring() {
            return new Substring(m_contents, m_currentLine.m_startIndex, m_currentLine.m_length);
        }

        /// <summary>
        /// A convenience method for advancing to the next line (see ReadNextLine) and then
        /// retrieving the contents of that line as a Substring (see GetLineAsSubstring).
        /// </summary>
        /// <returns>The substring representing the next line.</returns>
        public Substring GetNextLineAsSubstring() {
            ReadNextLine();
            return GetLineAsSubstring();
        }
        #endregion

        #region Impl
        private static bool IsHorizontalWhiteSpace(char ch) {
            return ch == ' ' || ch == '\t';
        }

        // Advance straight to the real start of a line!
        // (after filtering out multiple \n's as blank lines, depending on preferences!).
        private int GetNextStartIndex(int startIndex) {
            // Repeats only when both trimming and blank-line skipping are on and trimming lands on
            // a separator. A line of only spaces and tabs is then skipped as blank.
            do {
                startIndex = GetNextLineStartIndex(startIndex);

                if (m_trimLines) {
                    while (startIndex < m_contentLength && IsHorizontalWhiteSpace(m_contents[startIndex])) {
                        startIndex++;
                    }
                }
            }
            while (m_trimLines && m_skipBlankLines && startIndex < m_contentLength &&
                   (m_contents[startIndex] == '\n' || m_contents[startIndex] == '\r'));

            return startIndex;
        }

        /// <summary>
        /// Walks from the end of a line's text to the start of the next line, counting source lines
        /// in m_nextLine as a side effect. Returns at the first character that is not a separator,
        /// or at m_contentLength.
        /// </summary>
        private int GetNextLineStartIndex(int startIndex) {
            int sequentialLB = 0;

            for (; startIndex < m_contentLength; startIndex++) {
                var ch = m_contents[startIndex];
                if (ch == '\n') {
                    // Only the '\r' right before this '\n' pairs with it; earlier ones are lone
                    // breaks. Kept blank lines back up to them below, as a run of lone '\r's does.
                    if (sequentialLB > 1 && !m_skipBlankLines) {
                        break;
                    }
                    sequentialLB = System.Math.Max(0, sequentialLB - 1);
                    ++m_nextLine.m_sourceLineNumber;
                    // When skipping blank lines, every '\n' and '\r' is consumed, so a run of
                    // separators collapses into one break.
                    if (m_skipBlankLines) {
                        // Consume the \n
                        continue;
                    }

                    // Without skipping, stop after one '\n' so a following separator starts an
                    // empty line.
                    startIndex++;
                    break;
                }
                else if (ch == '\r') {
                    sequentialLB++;
                }
                else {
                    break;
                }
            }

            // Lone '\r's each end a line. With several in a row and blank lines kept, the index
            // backs up to the last '\r' so that it starts an empty line. Example: "a\r\rb" reads
            // as "a", "", "b".
            if (sequentialLB > 1 && !m_skipBlankLines) {
                ++m_nextLine.m_sourceLineNumber;
                startIndex = startIndex - (sequentialLB - 1);
            }
            else if (sequentialLB > 0) {
                // Otherwise each '\r' passed counts as one source line.
                m_nextLine.m_sourceLineNumber += sequentialLB;
            }

            return startIndex;
        }
        #endregion

        #region Instance Data
        // The immutable parameters for this instance
        private string m_contents;
        private int m_contentLength;

        private LineInfo m_currentLine;
        private LineInfo m_nextLine;

        private bool m_skipBlankLines;
        private bool m_trimLines;
        #endregion

        #region Private Static Data
        // We only need to specify \r\n, because the effects of \r alone and \n alone
        //  are dealt with in GetNextLineStartIndex
        private const string k_lineSeparatorCharString = "\r\n";
        #endregion
    }
}
