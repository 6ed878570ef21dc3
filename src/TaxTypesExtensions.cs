using En16931.Codes;

namespace Dalnevia.Pdf.Invoice
{
    using Language.Resources;

    internal static class TaxTypesExtensions
    {
        /// <summary>
        /// The name of a tax type; the code itself when it is not one of the
        /// known ones.
        /// </summary>
        /// <remarks>
        /// "VAT" is a tax type code of UNTDID 5153 and is printed by the
        /// word from the language data. Any other type is named from the
        /// standard code list.  <see cref="CodeText"/>
        /// </remarks>
        public static string ToTaxTypeName(this string? taxType)
        {
            string type = (taxType ?? string.Empty).Trim();
            if (type.Length == 0)
                return string.Empty;

            // An exact, case-sensitive match after trimming; "vat" is looked up in the list
            // instead.
            if (type == "VAT")
                return Resources.MwSt;

            return CodeText.Name(CodeLists.TaxType, type);
        }
    }
}
