using En16931.Codes;

namespace Dalnevia.Pdf.Invoice
{
    internal static class TaxCategoryCodesExtensions
    {
        /// <summary>
        /// Returns the tax-category name for category, or the empty string.
        /// </summary>
        /// <remarks>
        /// The standard category code "S" (standard rate) is the normal rate
        /// that most invoices use, so it gets no label. Every other category
        /// is named from the standard code list, or shown as the code itself
        /// when the list does not know it. See <see cref="CodeText.Name"/>.
        /// </remarks>
        public static string ToTaxCategoryName(this string? category)
        {
            string key = (category ?? string.Empty).Trim();
            // Blank and "S" both give empty text, so the standard category adds nothing beside the
            // rate. The match is case-sensitive, so "s" goes to the list.
            if (key.Length == 0 || key == "S")
                return string.Empty;

            return CodeText.Name(CodeLists.TaxCategory, key);
        }
    }
}
