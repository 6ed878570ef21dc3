/*
 * Renders the invoice lines as an eight-column table and adds it to the document after a bold
 * currency note. Write adds the eight header cells first, then adds eight cells for each line in
 * context.Core.Lines in the same column order. BuildDescription merges item details, references,
 * accounting data, adjustments and taxes into one multi-line string for the description cell.
 * BuildPriceBasis merges the net and gross base quantities into one cell, while NotesOf and
 * AsReference feed notes and supporting documents into BuildDescription. All helpers are static
 * and share no state between calls.
 */
using System.Text;
using En16931.Codes;
using En16931.Model;
using En16931.Model.Extended;
using iText.Layout;
using iText.Layout.Element;
using Dalnevia.Language.Resources;

namespace Dalnevia.Pdf.Invoice.Sections
{
    /// <summary>
    /// A table with one row per invoice line: position, description, tax,
    /// quantity, net and gross unit price, price basis and line net total.
    /// </summary>
    internal sealed class LineItemsSection : IInvoiceSection
    {
        public string Name => "Line items";

        /// <summary>
        /// iText fills a table cell by cell, row by row, so each pass of the loop must add exactly
        /// eight cells; adding or dropping one would shift every later cell into the wrong column.
        /// </summary>
        public void Write(Document doc, InvoiceContext context)
        {
            Table table = new Table(8).SetWidth(context.FullWidth);

            // Missing resource strings fall back to an empty header instead of null.
            table.AddHeaderCell(new ItemCell(Resources.pos ?? ""));
            table.AddHeaderCell(new ItemCell(Resources.description ?? ""));
            table.AddHeaderCell(new ItemCell(Resources.tax ?? ""));
            table.AddHeaderCell(new ItemCell(Resources.amount ?? ""));
            table.AddHeaderCell(new ItemCell(Resources.netUnitPrice ?? ""));
            table.AddHeaderCell(new ItemCell(Resources.grossUnitPrice ?? ""));
            table.AddHeaderCell(new ItemCell(Resources.basis ?? ""));
            table.AddHeaderCell(new ItemCell(Resources.sum ?? ""));

            // The counter is raised before use, so the first line is position 1. It is shown only
            // when a line has no Id; for example, a third line without an Id shows "(3)".
            int position = 0;
            foreach (InvoiceLine line in context.Core.Lines)
            {
                // Null when the line has no extensions or an empty tax list. Tax itself must be
                // non-null whenever Extensions is set.
                TaxDetail? lineTax = line.Extensions?.Tax.FirstOrDefault();
                position = position+1;

                // A line Id takes precedence over the running position.
                table.AddCell(new ItemCell(line.Id ?? $"({position})"));
                table.AddCell(new ItemCell(BuildDescription(line)));

                // A missing rate or tax type leaves an empty gap, e.g. "19.00% VAT S" or "  S"
                // with both absent; only the first extended tax detail is used here.
                table.AddCell(new ItemCell(Fmt.ToStringWithUnit(line.Vat.Rate, "0.00", "% ") + (lineTax?.TypeCode.ToTaxTypeName()) + " " + line.Vat.CategoryCode.ToTaxCategoryName()));

                // Quantity and unit are joined by a space. With a null InvoicedQuantity the unit
                // part drops out, and the cell holds whatever FormatQuantity returns for null,
                // followed by the space.
                table.AddCell(new ItemCellRight($"{CoreText.FormatQuantity(line.InvoicedQuantity)} "
                    + line.InvoicedQuantity?.UnitCode.ToUnit()));
                // The format "#,0.00" asks for two decimals with thousands grouping, and a null
                // result becomes an empty cell; the gross price below follows the same rule.
                table.AddCell(new ItemCellRight(Fmt.ToString(line.Price.NetPrice, "#,0.00") ?? ""));
                table.AddCell(new ItemCellRight(Fmt.ToString(line.Price.GrossPrice, "#,0.00") ?? ""));
                // Base quantities of the net and gross price in one cell.
                table.AddCell(new ItemCellRight(BuildPriceBasis(line.Price)));

                // Net total of the line
                table.AddCell(new ItemCellRight(Fmt.ToString(line.NetAmount, "#,0.00") ?? ""));
            }

            // The currency note goes in before the table so that it appears above it. The table is
            // added even when there are no lines, which leaves only the header row.
            doc.Add(new Paragraph($"{Resources.currencyNote} {context.Core.CurrencyCode}").SetFont(context.Bold));
            doc.Add(table);
        }

        /// <summary>
        /// The base quantity of the price: only the net basis, only the
        /// gross basis, or both on two lines when they differ.
        /// </summary>
        private static string BuildPriceBasis(PriceDetails price)
        {
            // With no price extensions, both bases are formatted from null.
            PriceExtensions? priceExtensions = price.Extensions;
            string netBasis = CoreText.FormatQuantityWithUnit(priceExtensions?.NetBaseQuantity);
            string grossBasis = CoreText.FormatQuantityWithUnit(priceExtensions?.GrossBaseQuantity);
            // An empty net basis returns the gross basis, which may itself be empty, so a price
            // with neither basis gives an empty cell.
            if (netBasis.Length == 0)
            {
                return grossBasis;
            }
            // Equal texts are shown once: net "1 kg" and gross "1 kg" give "1 kg", while "1 kg"
            // and "10 kg" give both. The comparison is ordinal, so a difference in case counts as
            // different.
            if (grossBasis.Length == 0 || string.Equals(netBasis, grossBasis, StringComparison.Ordinal))
            {
                return netBasis;
            }
            return netBasis + "\n" + grossBasis;
        }

        /// <summary>
        /// Fills the Description column. Everything the model carries around
        /// the line text is rendered below the item name.
        /// </summary>
        private static string BuildDescription(InvoiceLine line)
        {
            LineItem item = line.Item;
            InvoiceLineExtensions? extensions = line.Extensions;
            LineItemExtensions? itemExtensions = item.Extensions;

            // Most parts are added with AppendLine, one row each. The tax texts near the end use
            // Append, so how they are separated depends on what FormatTax returns.
            StringBuilder sb = new StringBuilder();
            // The item name is always the first row; a null name gives an empty first row.
            sb.AppendLine(item.Name);
            if (!string.IsNullOrEmpty(item.Description))
            {
                sb.AppendLine(item.Description);
            }
            // Dates use the "d" short date pattern of the current culture.
            if (extensions?.ActualDeliveryDate != null)
            {
                sb.AppendLine($"{Resources.deliveryDate}: {extensions.ActualDeliveryDate.Value.ToString("d")}");
            }
            if (!string.IsNullOrWhiteSpace(item.SellerIdentifier))
            {
                sb.AppendLine($"{Resources.sellerAssignedId}: {item.SellerIdentifier}");
            }
            if (item.CountryOfOrigin != null)
            {
                sb.AppendLine($"{Resources.countryOfOrigin}: {item.CountryOfOrigin}");
            }
            // An identifier equal to its type's default is skipped; otherwise the scheme's name is
            // written before the value.
            if (item.StandardIdentifier != default)
            {
                sb.AppendLine($"{CodeText.Name(CodeLists.IdentifierScheme, item.StandardIdentifier.SchemeId)} {item.StandardIdentifier.Value}");
            }
            // A period is shown only when both dates are set, so a period with only one date is
            // left out.
            if (line.Period?.StartDate != null && line.Period?.EndDate != null)
            {
                sb.AppendLine($"{Resources.billingPeriod}: {line.Period.StartDate.Value.ToString("d")} - {line.Period.EndDate.Value.ToString("d")}");
            }
            if (!string.IsNullOrWhiteSpace(line.InvoicedQuantity?.UnitCode))
            {
                sb.AppendLine($"{Resources.unitQuantity}: {line.InvoicedQuantity.UnitCode.ToUnit()}");
            }
            foreach (ItemAttribute attribute in item.Attributes)
            {
                sb.AppendLine($"{attribute.Name}: {attribute.Value}");
            }
            // Classification names are matched to identifiers by index. An identifier past the end
            // of the names list, or any identifier when the item has no extensions, gets a null
            // scheme. For example, three identifiers and two names leave the third unnamed.
            for (int i = 0; i < item.ClassificationIdentifiers.Count; i++)
            {
                string? scheme = itemExtensions != null && i < itemExtensions.ClassificationNames.Count
                    ? itemExtensions.ClassificationNames[i]
                    : null;
                string group = CoreText.FormatGroup(scheme, item.ClassificationIdentifiers[i].Value);
                // An empty group adds no blank row.
                if (group.Length > 0)
                {
                    sb.AppendLine(group);
                }
            }
            // Serial and batch ids of one instance share a row. Missing instance lists count as
            // empty, as do the other optional lists below.
            foreach (ProductInstance instance in itemExtensions?.Instances ?? new List<ProductInstance>())
            {
                string group = CoreText.FormatGroup(instance.SerialId, instance.BatchId);
                if (group.Length > 0)
                {
                    sb.AppendLine($"{Resources.Seriennummer}: {group}");
                }
            }
            foreach (IncludedProduct included in itemExtensions?.IncludedProducts ?? new List<IncludedProduct>())
            {
                // All global identifiers are joined by spaces into a single value before being
                // grouped with the other fields.
                string group = CoreText.FormatGroup(
                    included.Name,
                    included.Description,
                    included.SellerIdentifier,
                    included.BuyerIdentifier,
                    included.IndustryIdentifier,
                    string.Join(" ", included.GlobalIdentifiers.Select(id => id.Value)),
                    CoreText.FormatQuantityWithUnit(included.UnitQuantity));
                if (group.Length > 0)
                {
                    sb.AppendLine($"{Resources.EnthaltenesProdukt}: {group}");
                }
            }
            // Each note row is the described subject code, the content code and the text,
            // separated by spaces, so empty parts leave double spaces.
            foreach (InvoiceNote note in NotesOf(line))
            {
                sb.AppendLine($"{CodeText.Describe(CodeLists.NoteSubject, note.SubjectCode)} {note.Extensions?.ContentCode} {note.Text}");
            }

            // The invoice line's references.
            CoreText.AppendReference(sb, Resources.refOrderDocument, extensions?.PurchaseOrder);
            CoreText.AppendReference(sb, Resources.refContractdocument, extensions?.Contract);
            CoreText.AppendReference(sb, Resources.refDeliveryNote, extensions?.DeliveryNote);
            CoreText.AppendReference(sb, Resources.Angebot, extensions?.Quotation);
            if (extensions?.ShipTo != null)
            {
                sb.AppendLine($"{Resources.shipTo}: {CoreText.FormatParty(extensions.ShipTo)}");
            }
            // Each supporting document goes through AsReference, so it shares the formatting of
            // the line's other references.
            foreach (SupportingDocument document in extensions?.Documents ?? new List<SupportingDocument>())
            {
                CoreText.AppendReference(sb, Resources.ZusaetzlichesDokument, AsReference(document));
            }

            // What the line is booked on.
            if (!string.IsNullOrWhiteSpace(item.BuyerIdentifier))
            {
                sb.AppendLine($"{Resources.buyerAssignedId}: {item.BuyerIdentifier}");
            }
            // Either the buyer reference or the account type code brings up the row; if only one
            // is set, the other prints as empty.
            if (line.BuyerAccountingReference != null || extensions?.AccountingAccountTypeCode != null)
            {
                sb.AppendLine($"{Resources.account}: {line.BuyerAccountingReference} {extensions?.AccountingAccountTypeCode}");
            }
            // Allowances are listed before charges.
            foreach (AllowanceCharge adjustment in line.Allowances.Concat(line.Charges))
            {
                CoreText.AppendAllowanceCharge(sb, adjustment);
            }
            // Every extended tax detail is listed here, unlike the Tax column, which shows only
            // the first one.
            foreach (TaxDetail tax in extensions?.Tax ?? new List<TaxDetail>())
            {
                sb.Append(CoreText.FormatTax(tax));
            }
            // Gross price allowances come last, after the line's allowances, charges and taxes.
            foreach (AllowanceCharge adjustment in line.Price.Extensions?.GrossPriceAllowances ?? new List<AllowanceCharge>())
            {
                CoreText.AppendAllowanceCharge(sb, adjustment);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The line notes: the typed ones, or else the single plain line note.
        /// </summary>
        private static IEnumerable<InvoiceNote> NotesOf(InvoiceLine line)
        {
            // Typed notes win only when the list has at least one entry; an empty list falls back
            // to the plain note.
            List<InvoiceNote>? notes = line.Extensions?.Notes;
            if (notes != null && notes.Count > 0)
            {
                return line.Extensions!.Notes;
            }
            // A plain note becomes one InvoiceNote with only Text set, so its subject and
            // extension parts reach BuildDescription unset.
            return line.Note == null ? Array.Empty<InvoiceNote>() : [new InvoiceNote { Text = line.Note }];
        }

        /// <summary>
        /// Converts a supporting document of the line into a referenced
        /// document, so it is rendered like the other references.
        /// </summary>
        private static ReferencedDocument AsReference(SupportingDocument document) => new ReferencedDocument()
        {
            Reference = document.Reference,
            Name = document.Description,
            Uri = document.ExternalLocation,
            IssueDate = document.Extensions?.IssueDate,
            LineId = document.Extensions?.LineId,
            ReferenceTypeCode = document.Extensions?.ReferenceTypeCode,
        };
    }
}
