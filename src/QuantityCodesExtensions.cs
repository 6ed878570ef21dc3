using En16931.Codes;

namespace Dalnevia.Pdf.Invoice
{
    using Language.Resources;

    /// <summary>
    /// The unit of a quantity, written in the reader's language.
    /// </summary>
    /// <remarks>
    /// An invoice may carry any UN/ECE Recommendation 20 unit code, but the
    /// printed unit is a word the reader is supposed to understand. The
    /// words are the language data's, where a translator can reach them;
    /// a unit without a word there is named from the code list.
    /// </remarks>
    internal static class QuantityCodesExtensions
    {
        public const string ResourcePrefix = "unit";

        /// <summary>
        /// Translate unit codes to text
        /// </summary>
        /// <param name="code">Code to translate</param>
        /// <returns>Corresponding text</returns>
        public static string ToUnit(this string code)
        {
            // A blank code gives an empty unit.
            string normalised = (code ?? string.Empty).Trim();
            if (normalised.Length == 0)
                return string.Empty;

            // "XPK" always takes the packaging word, whatever the resources hold for its key.
            if (normalised == "XPK")
                return Resources.packaging;

            // The key is "unit" followed by the code, looked up in Resources.Culture so the word
            // matches the printed language.
            string key = ResourcePrefix + normalised;
            string? word = Resources.ResourceManager.GetString(key, Resources.Culture);
            if (string.IsNullOrWhiteSpace(word) == false)
                return word;

            // A unit we have no word for: named from the code list, or the
            // code itself.
            return CodeText.Name(CodeLists.UnitOfMeasure, normalised);
        }
    }
}
