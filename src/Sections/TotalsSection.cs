/*
 * Renders the totals overview as a borderless two-column table of caption and right-aligned
 * amount. Advance payments come first with one row each, then fixed rows from the document totals
 * through AddRow, with AddTaxRows putting in one or two tax lines at the right position. A row is
 * written even when its amount is null, and its amount cell is then blank.
 */
using Dalnevia.Language.Resources;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;

namespace Dalnevia.Pdf.Invoice.Sections;

internal sealed class TotalsSection : IInvoiceSection
{
    public string Name => "Totals";

    public void Write(Document doc, InvoiceContext context)
    {
        doc.Add(new Paragraph($"{Resources.sumOverview}:").SetMarginTop(20));

        var table = new Table(2)
            .SetFontSize(12)
            .SetWidth(context.FullWidth)
            .SetBorder(Border.NO_BORDER);

        // Missing extensions or a missing list both fall back to an empty list, which adds no
        // rows.
        var advancePayments = context.Core.Extensions?.AdvancePayments ?? [];
        foreach (var prepayment in advancePayments)
        {
            table.AddCell(new ItemCell(Resources.prepaid));
            // The "#,0.00" pattern groups thousands and keeps two decimals, so 1234.5 shows as
            // "1,234.50" in an English culture.
            table.AddCell(new ItemCellRight(Fmt.ToString(prepayment.PaidAmount?.Value, "#,0.00") ?? ""));
        }

        var totals = context.Core.Totals;
        // Row order follows the calculation from line total through allowances, charges and tax to
        // the total, then the paid amount and rounding to the amount due.
        AddRow(table, Resources.Positionssumme, totals.LineTotalAmount);
        AddRow(table, Resources.allowance,      totals.AllowanceTotalAmount);
        AddRow(table, Resources.charge,         totals.ChargeTotalAmount);
        AddRow(table, Resources.taxBasis,       totals.TaxExclusiveAmount);
        AddTaxRows(table, totals);
        AddRow(table, Resources.totalSum,       totals.TaxInclusiveAmount);
        AddRow(table, Resources.prepaid,        totals.PaidAmount);
        AddRow(table, Resources.roundingAmount, totals.RoundingAmount);
        AddRow(table, Resources.payableAmount,  totals.DuePayableAmount);

        doc.Add(table);
    }

    /// <summary>
    /// Adds exactly two cells per call, caption then amount, which keeps the two-column table in
    /// step; a null amount leaves the right cell empty.
    /// </summary>
    private static void AddRow(Table table, string caption, decimal? amount)
    {
        table.AddCell(new ItemCell(caption));
        table.AddCell(new ItemCellRight(Fmt.ToString(amount, "#,0.00") ?? ""));
    }

    /// <summary>
    /// Gathers the tax total and the tax total in accounting currency, skipping nulls, and writes
    /// one row per amount found.
    /// </summary>
    private static void AddTaxRows(Table table, En16931.Model.DocumentTotals totals)
    {
        var taxAmounts = new List<En16931.Model.Amount>();
        if (totals.TaxAmount is not null)
        {
            taxAmounts.Add(totals.TaxAmount);
        }
        if (totals.TaxAmountInAccountingCurrency is not null)
        {
            taxAmounts.Add(totals.TaxAmountInAccountingCurrency);
        }

        // With neither amount present, a single tax row with a blank amount still appears so the
        // layout of the overview stays the same.
        if (taxAmounts.Count == 0)
        {
            AddRow(table, Resources.taxAmount, null);
            return;
        }

        foreach (var amount in taxAmounts)
        {
            // The currency code is only appended when both amounts are shown and the code is not
            // blank, e.g. "Tax (EUR)" and "Tax (USD)"; a single amount keeps the plain caption.
            var caption = taxAmounts.Count > 1 && !string.IsNullOrWhiteSpace(amount.CurrencyCode)
                ? $"{Resources.taxAmount} ({amount.CurrencyCode})"
                : Resources.taxAmount;
            AddRow(table, caption, amount.Value);
        }
    }
}
