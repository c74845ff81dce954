using System.Runtime.CompilerServices;

// The tests and the text example reach the internal layout types (Substring, WordBreaker, RawFontInfoReader).
[assembly: InternalsVisibleTo("Game.Tests")]
[assembly: InternalsVisibleTo("PrivoDexText")]
