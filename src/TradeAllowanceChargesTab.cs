/*
 * Builds a full-width table with six columns. The constructor writes the header row, Add appends
 * one row per allowance or charge, and GetTab returns the table for the caller to place. The
 * columns are kind, reason, amount, percentage, base amount and VAT.
 */
using iText.Layout.Element;
using iText.Layout.Properties;
using Dalnevia.Language.Resources;
using En16931.Model;
using System;
using System.Collections.Generic;
using System.Text;

namespace Dalnevia.Pdf.Invoice
{
    /// <summary>
    /// Table with one header line and the allowances and charges
    /// of the invoice.
    /// </summary>
    public class TradeAllowanceChargesTab
    {
        private Table tab;
        private UnitValue full = UnitValue.CreatePercentValue(100f);

        /// <summary>
        /// Create header
        /// </summary>
        public TradeAllowanceChargesTab()
        {
            tab = new Table(6).SetWidth(full);
            // The first header is left blank; it sits above the column showing whether a row is an
            // allowance or a charge.
            tab.AddHeaderCell("");
            tab.AddHeaderCell(Resources.Grund);
            tab.AddHeaderCell(Resources.IstBetrag);
            tab.AddHeaderCell(Resources.Anteil);
            tab.AddHeaderCell(Resources.money);
            tab.AddHeaderCell(Resources.tax);
        }

        /// <summary>
        /// Add lines to the table
        /// </summary>
        /// <param name="charges">List of charges.</param>
        public void Add(IEnumerable<AllowanceCharge> charges)
        {
            foreach (AllowanceCharge item in charges)
            {
                string kind = item.IsCharge ? Resources.Zuschlag : Resources.Abschlag;
                tab.AddCell(new ItemCell(kind));
                tab.AddCell(new ItemCell(item.Reason ?? ""));
                // Amounts get group separators and two decimals under the current culture, e.g.
                // 1234.5 → "1,234.50"; a missing amount prints "--".
                tab.AddCell(new ItemCellRight(Fmt.ToString(item.Amount, "#,0.00") ?? ""));
                // The general format adds no padding, e.g. 2.5 → "2.5%"; a missing percentage
                // leaves the cell empty instead of "--".
                tab.AddCell(new ItemCellRight(Fmt.ToStringWithUnit(item.Percentage, "G", "%")));
                tab.AddCell(new ItemCellRight(Fmt.ToString(item.BaseAmount, "#,0.00") ?? ""));

                StringBuilder sb = new StringBuilder();
                // With rate 19 and category S, the cell reads "19.00% S"; with neither value, the
                // cell stays empty.
                if (item.VatCategoryCode != null || item.VatRate != null)
                    sb.Append($"{Fmt.ToStringWithUnit(item.VatRate, "0.00", "% ")}{item.VatCategoryCode ?? String.Empty}");
                // Added as a plain string, so this cell does not get the 10-point size and padding
                // of the other cells.
                tab.AddCell(sb.ToString());
            }
        }
        public Table GetTab()
        {
            return tab;
        }
    }
}
