using Dalnevia.Language.Resources;

namespace Dalnevia.Pdf.Invoice
{
    /// <summary>
    /// Mapping of type codes to text
    /// </summary>
    internal static class TypeCodeMapping
    {
        public const string ResourcePrefix = "type";

        /// <summary>
        /// Map type codes to textual representation
        /// </summary>
        /// <param name="typeCode">Type code</param>
        /// <returns>Textual representation</returns>
        public static string Map(this string? typeCode)
        {
            if (string.IsNullOrWhiteSpace(typeCode))
                return string.Empty;

            // The key is "type" plus the trimmed code. An unknown code gives the empty string, not
            // the code.
            return Resources.ResourceManager.GetString(ResourcePrefix + typeCode.Trim(), Resources.Culture) ?? string.Empty;
        }
    }
}
