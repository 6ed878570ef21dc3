/*
 * Renders three bordered boxes one after another: agreement references in gray, settlement details
 * in green and delivery details in blue. Each writer builds its box, counts what it puts in
 * through a local helper, and adds the box to the document only when that count is above zero, so
 * no empty box is drawn. Settlement text is collected in a StringBuilder and written as one
 * paragraph, while the other boxes hold a paragraph per item. The order of the three calls in
 * Write fixes the order of the boxes in the output.
 */
using Dalnevia.Language.Resources;
using En16931.Model;
using En16931.Model.Extended;
using iText.Kernel.Colors;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using System.Text;

namespace Dalnevia.Pdf.Invoice.Sections;

internal sealed class TradeAgreementSection : IInvoiceSection
{
    public string Name => "Trade Agreement";

    public void Write(Document doc, InvoiceContext context)
    {
        // Calling order here is the order the boxes appear on the page.
        WriteAgreement(doc, context.Core);
        WriteSettlement(doc, context.Core);
        WriteDelivery(doc, context.Core);
    }

    /// <summary>
    /// Each delivery fact becomes its own right-aligned paragraph inside the blue box.
    /// </summary>
    private void WriteDelivery(Document doc, En16931.Model.Invoice invoice)
    {
        var ext = invoice.Extensions;
        var group = new Div()
            .SetBorder(new SolidBorder(ColorConstants.BLUE, 0.5f))
            .SetPadding(5)
            .SetMarginTop(10);

        // The Div is always built; count decides whether it is added at the end.
        int count = 0;

        // Closes over group and count, so every added line both renders and counts.
        void AddItem(string text)
        {
            group.Add(
                new Paragraph(text)
                    .SetTextAlignment(TextAlignment.RIGHT)
                    .SetFontSize(12)
            );
            count++;
        }

        if (ext?.DeliveryNote is { } dn)
        {
            // A null issue date interpolates to an empty string.
            AddItem($"{Resources.Lieferschein}: {CoreText.FormatGroup(dn.Reference, dn.Name, dn.Uri, $"{dn.IssueDate}")}");
        }

        if (invoice.Delivery?.ActualDeliveryDate is not null)
        {
            AddItem($"{Resources.Lieferdatum}: {invoice.Delivery.ActualDeliveryDate}");
        }

        // One line per transport mode code, with the code turned into its name from the transport
        // mode code list.
        foreach (var mode in ext?.TransportModeCodes ?? [])
        {
            AddItem($"{Resources.Transportart}: {CodeText.Name(En16931.Codes.CodeLists.TransportMode, mode)}");
        }

        if (ext?.ShipFrom is { } sf)
        {
            AddItem($"{Resources.LieferungAb}: {sf.Name}");
        }

        if (ext?.DespatchAdvice is { } da)
        {
            AddItem($"{Resources.Versandhinweis}: {CoreText.FormatGroup(da.Reference, da.Name, da.Uri, $"{da.IssueDate}")}");
        }

        if (count > 0)
        {
            doc.Add(group);
        }
    }

    /// <summary>
    /// Collects contract, order, quotation, project, additional document and tax representative
    /// references into the gray box.
    /// </summary>
    private void WriteAgreement(Document doc, En16931.Model.Invoice invoice)
    {
        var ext = invoice.Extensions;
        var agreementGroup = new Div()
            .SetBorder(new SolidBorder(ColorConstants.LIGHT_GRAY, 0.5f))
            .SetPadding(5)
            .SetMarginTop(10);

        int count = 0;

        void AddReference(string text)
        {
            agreementGroup.Add(
                new Paragraph(text)
                    .SetFontSize(12)
            );
            count++;
        }

        // The heading line counts as one item and each document table counts again, so two
        // documents raise count to three.
        var docs = ext?.AdditionalDocuments ?? [];
        if (docs.Count > 0)
        {
            AddReference($"{Resources.Dokumente}:");
            foreach (var document in docs)
            {
                // Each document is a borderless six-cell table: marker, reference, name, date,
                // link and position.
                var group = new Table(6);
                group.SetBorder(Border.NO_BORDER);
                group.AddCell(new Cell().Add(new Paragraph("*")).SetBorder(Border.NO_BORDER));
                group.AddCell(new Cell().Add(new Paragraph(document.Reference ?? "")).SetBorder(Border.NO_BORDER));
                group.AddCell(new Cell().Add(new Paragraph(document.Name ?? "")).SetBorder(Border.NO_BORDER));
                group.AddCell(new Cell().Add(new Paragraph($"{document.IssueDate}")).SetBorder(Border.NO_BORDER));
                group.AddCell(new Cell().Add(new Paragraph(document.Uri ?? "")).SetBorder(Border.NO_BORDER));
                // A null line id leaves just the position label followed by a space.
                group.AddCell(new Cell().Add(new Paragraph($"{Resources.pos} {document.LineId}")).SetBorder(Border.NO_BORDER));

                agreementGroup.Add(group);
                count++;
            }
        }

        if (invoice.ContractReference is not null)
        {
            AddReference($"{Resources.Vertragsnummer}: {invoice.ContractReference}");
        }

        if (invoice.BuyerReference is not null)
        {
            AddReference($"{Resources.Bestellnummer}: {invoice.BuyerReference}");
        }

        if (ext?.Quotation is not null)
        {
            AddReference($"{Resources.Angebotsnummer}: {ext.Quotation.Reference}");
        }

        if (invoice.SalesOrderReference is not null)
        {
            AddReference($"{Resources.Auftragsnummer}: {invoice.SalesOrderReference}");
        }

        // The line is shown when either value is non-blank; both are printed space-separated, so a
        // missing one leaves a stray space.
        if (!string.IsNullOrWhiteSpace(ext?.ProjectName) || !string.IsNullOrWhiteSpace(invoice.ProjectReference))
        {
            AddReference($"{Resources.Projekt}: {ext?.ProjectName} {invoice.ProjectReference}");
        }

        // The whole tax representative block is one paragraph with newline-separated lines and
        // counts as a single item.
        if (invoice.SellerTaxRepresentative is { } tr)
        {
            var p = new Paragraph($"{Resources.Steuervertreter}:\n");

            if (tr.AdditionalLegalInformation is not null)
                p.Add(tr.AdditionalLegalInformation + "\n");

            if (!string.IsNullOrWhiteSpace(tr.Name))
                p.Add(tr.Name + "\n");

            if (tr.PostalAddress is not null)
                p.Add(CoreText.FormatAddress(tr.PostalAddress) + "\n");

            foreach (var contact in tr.Extensions?.Contacts ?? [])
                p.Add(CoreText.FormatContact(contact) + "\n");

            // The single contact is only used when there are no extensions; once extensions exist,
            // their contacts list is used even if it is empty.
            if (tr.Extensions is null && tr.Contact is not null)
                p.Add(CoreText.FormatContact(tr.Contact) + "\n");

            foreach (var reg in tr.Extensions?.TaxRegistrations ?? [])
                p.Add($"{Resources.SteuerId}: {reg.Value}\n");

            var orgInfo = CoreText.FormatLegalOrganization(tr);
            // An empty organization text is skipped so no blank line is added.
            if (orgInfo.Length > 0)
                p.Add(orgInfo + "\n");

            if (tr.ElectronicAddress is not null)
            {
                p.Add(tr.ElectronicAddress.Value + "\n");
                // The electronic address number is only printed beneath an existing electronic
                // address.
                if (tr.Extensions?.ElectronicAddressNumber is not null)
                    p.Add(tr.Extensions.ElectronicAddressNumber + "\n");
            }

            agreementGroup.Add(p);
            count++;
        }

        if (count > 0)
        {
            doc.Add(agreementGroup);
        }
    }

    /// <summary>
    /// Collects billing period, payment and accounting references, preceding invoices, advance
    /// payments and penalty terms as lines of one paragraph in the green box.
    /// </summary>
    private void WriteSettlement(Document doc, En16931.Model.Invoice invoice)
    {
        var ext = invoice.Extensions;
        var group = new Div()
            .SetBorder(new SolidBorder(ColorConstants.GREEN, 0.5f))
            .SetPadding(5)
            .SetMarginTop(10);

        var txt = new StringBuilder();
        int count = 0;

        void AddItem(string text)
        {
            // AppendLine ends each item with a newline, so the final text also ends with one.
            txt.AppendLine(text);
            count++;
        }

        if (invoice.InvoicingPeriod is { } per)
        {
            // Either end of the period may be missing and then prints empty, e.g. " - 31.12." for
            // an open start.
            AddItem($"{Resources.billingPeriod}: {per.StartDate?.ToString("d") ?? ""} - {per.EndDate?.ToString("d") ?? ""}");
        }

        if (invoice.PaymentInstructions?.RemittanceInformation is not null)
        {
            AddItem($"{Resources.Zahlungsreferenz}: {invoice.PaymentInstructions.RemittanceInformation}");
        }

        if (invoice.BuyerAccountingReference is not null || ext?.AccountingAccountTypeCode is not null)
        {
            AddItem($"{Resources.Buchungsreferenz}: {invoice.BuyerAccountingReference} {ext?.AccountingAccountTypeCode ?? string.Empty}");
        }

        // Expects the collection itself to be non-null; an empty one adds nothing, including no
        // heading.
        if (invoice.PrecedingInvoiceReferences.Count > 0)
        {
            AddItem($"{Resources.Rechnungsreferenzen}:");
            foreach (var preceding in invoice.PrecedingInvoiceReferences)
            {
                // Maps each preceding invoice onto a ReferencedDocument so the shared reference
                // formatter can print it.
                AddItem(CoreText.FormatReferencedDocument(new ReferencedDocument
                {
                    Reference = preceding.InvoiceNumber,
                    Name = preceding.Extensions?.Name,
                    IssueDate = preceding.IssueDate,
                    Uri = preceding.Extensions?.Uri,
                    ReferenceTypeCode = preceding.Extensions?.ReferenceTypeCode,
                    LineId = preceding.Extensions?.LineId
                }, false));
            }
        }

        foreach (var ap in ext?.AdvancePayments ?? [])
        {
            AddItem(CoreText.FormatAdvancePayment(ap));
        }

        // Only the penalty part of each payment term is shown here, and terms whose penalty
        // formats to empty text are skipped.
        foreach (var term in ext?.PaymentTerms ?? [])
        {
            var penaltyText = PaymentTermsSection.FormatCondition(term.Penalty);
            if (penaltyText.Length > 0)
            {
                AddItem($"{Resources.Verzugszinsen}: {penaltyText}");
            }
        }

        if (count > 0)
        {
            var para = new Paragraph(txt.ToString()).SetFontSize(12);
            group.Add(para);
            doc.Add(group);
        }
    }
}
