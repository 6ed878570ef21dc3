/*
 * Adds the invoice's allowances and charges as a titled table, followed by one paragraph per
 * logistics service charge. Allowances come before charges because the two lists are concatenated
 * in that order. When both lists are empty, nothing is written, not even the heading. Each service
 * paragraph groups its description, its amount and the text built by FormatServiceTax.
 */
using En16931.Model;
using En16931.Model.Extended;
using iText.Layout;
using iText.Layout.Element;
using Dalnevia.Language.Resources;
using System.Collections.Generic;
using System.Linq;

namespace Dalnevia.Pdf.Invoice.Sections
{
    /// <summary>
    /// The allowances and charges of the invoice, followed by its logistics
    /// service charges.
    /// </summary>
    internal sealed class AllowanceChargeSection : IInvoiceSection
    {
        public string Name => "Allowances and charges";

        public void Write(Document doc, InvoiceContext context)
        {
            En16931.Model.Invoice core = context.Core;
            List<AllowanceCharge> allowancesAndCharges = core.Allowances.Concat(core.Charges).ToList();
            IReadOnlyList<LogisticsServiceCharge> services =
                core.Extensions?.LogisticsServiceCharges ?? new List<LogisticsServiceCharge>();
            if (allowancesAndCharges.Count == 0 && services.Count == 0)
                return;

            doc.Add(new Paragraph(Resources.RabatteUndZuschlaege).SetMarginTop(20f));

            // The table is added only when there are allowances or charges; with service charges
            // alone, their paragraphs follow the heading directly.
            if (allowancesAndCharges.Count > 0)
            {
                TradeAllowanceChargesTab tab = new TradeAllowanceChargesTab();
                tab.Add(allowancesAndCharges);
                doc.Add(tab.GetTab());
            }

            foreach (LogisticsServiceCharge service in services)
            {
                doc.Add(new Paragraph(CoreText.FormatGroup(new string?[]
                {
                    service.Description,
                    CoreText.FormatAmount(service.Amount),
                    FormatServiceTax(service),
                })).SetFontSize(11f));
            }
        }

        /// <summary>
        /// Rate, tax type and category of each tax of a service charge.
        /// </summary>
        private static string FormatServiceTax(LogisticsServiceCharge service)
        {
            List<string> parts = new List<string>();
            foreach (TaxDetail tax in service.Tax)
            {
                string part = CoreText.FormatGroup(new string?[]
                {
                    tax.RatePercent.HasValue ? tax.RatePercent.Value.ToString("0.00") + "%" : null,
                    tax.TypeCode.ToTaxTypeName(),
                    tax.CategoryCode.ToTaxCategoryName(),
                });
                // Taxes whose group comes out empty are dropped, so the join below does not
                // produce doubled spaces.
                if (part.Length > 0)
                    parts.Add(part);
            }
            // Several taxes on one service are separated by single spaces; a service with no taxes
            // yields an empty string.
            return string.Join(" ", parts);
        }
    }
}
