/*
 * Renders the tax summary as a heading, then a six-column table with one row per VAT breakdown
 * entry of the core invoice, and then, when present, a line with the tax currency exchange rate.
 * Each row always gets six cells, and missing values turn into empty text, so the columns stay
 * aligned.
 */
using Dalnevia.Language.Resources;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;

namespace Dalnevia.Pdf.Invoice.Sections;

internal sealed class TaxSummarySection : IInvoiceSection
{
    public string Name => "Tax summary";

    public void Write(Document doc, InvoiceContext context)
    {
        doc.Add(new Paragraph($"{Resources.taxSums}:").SetMarginTop(20));

        // Keep-together asks the layout to place the whole table in one area when it fits, so rows
        // are not split away from the header.
        var table = new Table(6)
            .SetFontSize(12)
            .SetWidth(context.FullWidth)
            .SetKeepTogether(true);

        table.AddHeaderCell(Resources.tax ?? "");
        table.AddHeaderCell(Resources.taxCategory ?? "");
        table.AddHeaderCell(Resources.taxBasis ?? "");
        table.AddHeaderCell(Resources.taxAmount ?? "");
        table.AddHeaderCell(Resources.exception ?? "");
        table.AddHeaderCell(Resources.allowanceChargeBasis ?? "");

        foreach (var item in context.Core.VatBreakdown)
        {
            var detail = item.Detail;
            // A rate of 19 prints as "19.00" with the current culture's separator; a null rate
            // gives an empty cell.
            table.AddCell(new ItemCellRight(item.CategoryRate?.ToString("0.00") ?? ""));
            // With no detail, the type part is null and the concatenation yields a leading space
            // before the category name.
            table.AddCell(new ItemCellRight(detail?.TypeCode.ToTaxTypeName() + " " + item.CategoryCode.ToTaxCategoryName()));
            // The positions basis is only passed when it exists; otherwise a null is given, and
            // the formatter receives just the taxable amount.
            table.AddCell(new ItemCellRight(CoreText.FormatGroup(
            [
                $"{item.TaxableAmount}",
                detail?.LineTotalBasisAmount is null ? null : $"({Resources.Positionen}: {detail.LineTotalBasisAmount.Value})"
            ])));
            table.AddCell(new ItemCellRight($"{item.TaxAmount}"));
            table.AddCell(new ItemCellRight(item.ExemptionReasonText + " " + CodeText.Name(En16931.Codes.CodeLists.TaxExemptionReason, item.ExemptionReasonCode)));
            // Interpolating a null amount produces an empty string, so the cell is blank rather
            // than missing.
            table.AddCell(new ItemCellRight($"{detail?.AllowanceChargeBasisAmount?.Value}"));
        }

        doc.Add(table);

        // Rate prints with at most five decimals, so 1.234567 becomes "1.23457", and the date uses
        // the culture's short date pattern.
        var exchange = context.Core.Extensions?.TaxCurrencyExchange;
        if (exchange is not null)
        {
            doc.Add(new Paragraph(CoreText.FormatGroup(
            [
                $"{Resources.Umrechnungskurs}:",
                exchange.Rate?.ToString("0.#####"),
                CoreText.FormatGroup([exchange.SourceCurrencyCode, "->", exchange.TargetCurrencyCode]),
                exchange.RateDate?.ToString("d")
            ])).SetFontSize(12));
        }
    }
}
