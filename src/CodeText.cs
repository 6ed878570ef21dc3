using En16931.Codes;

namespace Dalnevia.Pdf.Invoice
{
    /// <summary>
    /// Renders coded values for the print layout.
    /// 
    /// A code is printed by its name in the language of the surrounding
    /// text where the code list knows it, and as the bare code where it
    /// does not.
    /// </summary>
    internal static class CodeText
    {
        /// <summary>
        /// The language the code names are taken from. The interface of the
        /// program is the reference: a code in an invoice that is otherwise
        /// in English is shown by the English name of the code, and one in
        /// an invoice otherwise in German by its German name. The culture of
        /// the operating system is the fallback, for the same reason the
        /// printed words are.
        /// </summary>
        public static CodeLanguage Language =>
            (Dalnevia.Language.Resources.Resources.Culture
                ?? System.Globalization.CultureInfo.CurrentUICulture)
                .TwoLetterISOLanguageName == "de"
                    ? CodeLanguage.German
                    : CodeLanguage.English;

        /// <summary>
        /// Resolves the name of a code in a code list, in the reference language,
        /// and falls back to the code itself when the code is unknown.
        /// </summary>
        public static string Name(CodeList list, string code)
        {
            // A null or blank code gives the empty string, so an absent code prints nothing and
            // the list is never asked.
            string value = (code ?? string.Empty).Trim();
            if (value.Length == 0)
                return string.Empty;

            // Language is read on every call, so a change to Resources.Culture shows in the very
            // next name looked up.
            string? name = list.GetName(value, Language);
            // A blank name from the list counts as unknown, and the trimmed code is printed
            // instead.
            return string.IsNullOrWhiteSpace(name) ? value : name;
        }

        /// <summary>
        /// The code, and where one is known the name against it in the
        /// language that is being printed. <para/>
        /// A code the list does not define is passed through unchanged.
        /// </summary>
        public static string Describe(CodeList list, string code)
        {
            string value = (code ?? string.Empty).Trim();
            if (value.Length == 0)
                return string.Empty;

            string? name = list.GetName(value, Language);
            // A code C with name N prints "C (N)"; without a name, just "C".
            return string.IsNullOrWhiteSpace(name) ? value : $"{value} ({name})";
        }
    }
}
