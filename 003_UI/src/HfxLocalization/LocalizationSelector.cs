namespace HfxLocalization
{
    /// <summary>
    /// Holds the string table of the current localization, which the loader fills and the text
    /// helpers read.
    /// </summary>
    public static class LocalizationSelector
    {
        private static readonly StringTable s_StringTable = new StringTable();

        public static StringTable stringTable { get { return s_StringTable; } }
    }
}
