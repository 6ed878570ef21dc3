using System;
using System.Linq;
using System.Text;

namespace Dalnevia.Pdf.Invoice
{
    internal static class DecimalExtensions
    {
        /// <summary>
        /// Unit price and net line total need more precision than 2 decimals,
        /// but a whole quantity is shown without fake cents. The cap keeps
        /// the format string compact when unit price has many natural digits.
        /// </summary>
        public static string? PrecFmt(this decimal value)
        {
            StringBuilder fraction = new();
            decimal x = value;

            // Finds the fewest decimals that show the value exactly, at most six: 7 gives "#,0",
            // and 12.345 gives "#,0.000".
            for (decimal exponent = 1; exponent < 1_000_000; exponent *= 10)
            {
                if (x == Math.Floor(x))
                {
                    if (fraction.Length == 0)
                        return "#,0";
                    return "#,0." + fraction.ToString();
                }
                else
                {
                    fraction.Append("0");
                    x *= 10;
                }
            }
            // Past six decimals the rest is rounded: 0.1234567 gives six zeros.
            return "#,0." + fraction.ToString();
        }
    }
}
