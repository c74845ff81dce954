using System.Globalization;
using System.Text.RegularExpressions;

namespace HfxLocalization.UI
{
    /// <summary>
    /// Expands <c>$[N]</c> placeholders with string N of <see cref="LocalizationSelector.stringTable"/>.
    /// A placeholder whose id is not in the table is left as written; a null template expands to an
    /// empty string.
    /// </summary>
    public static class TextLocalizationHelper
    {
        private static readonly Regex s_Placeholder = new Regex(@"\$\[(\d+)\]");

        public static string ExpandLocPlaceholders(this string template)
        {
            if (string.IsNullOrEmpty(template))
            {
                return string.Empty;
            }
            return s_Placeholder.Replace(template, match =>
            {
                int id;
                string text;
                if (int.TryParse(match.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out id)
                    && LocalizationSelector.stringTable.TryGetString(id, out text))
                {
                    return text;
                }
                return match.Value;
            });
        }
    }
}
