namespace Dalnevia.Pdf.Invoice
{
    /// <summary>
    /// Formatting helpers for optional amounts; each treats a missing value in its own way.
    /// </summary>
    internal class Fmt
    {
        /// <summary>
        /// Returns "--" if x is null else x.ToString(fmtString)
        /// </summary>
        /// <param name="x">A decimal or null</param>
        /// <param name="fmtString">Formatting string</param>
        public static string? ToString(decimal? x, string fmtString)
        {
            // A missing value prints "--" so the cell is not left blank.
            return x.HasValue ? x.Value.ToString(fmtString) : "--";
        }
        public static string ToStringWithUnit(decimal? x, string fmtString, string unit)
        {
            // A missing value drops the unit as well and prints nothing.
            return x.HasValue ? x.Value.ToString(fmtString) + unit : string.Empty;
        }
        public static string ToStringWithName(string name , decimal? x, string fmtString)
        {
            return x.HasValue ? name + " " + x.Value.ToString(fmtString) : string.Empty;
        }
    }
}
