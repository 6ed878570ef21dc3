/*
 * Writes the top of the invoice in a fixed order: a small bordered, centred notice naming the
 * source file, an optional bold title, then the invoice type heading. After these come the
 * right-aligned issue date, invoice number and purchase order reference. Each optional line is
 * added only when its value is present and not blank.
 */
using iText.Kernel.Colors;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using Dalnevia.Language.Resources;

namespace Dalnevia.Pdf.Invoice.Sections;

internal sealed class HeaderSection : IInvoiceSection
{
    public string Name => "Header";

    public void Write(Document doc, InvoiceContext context)
    {
        var invoice = context.Core;
        var header = new Paragraph()
            .SetTextAlignment(TextAlignment.CENTER)
            .SetFontSize(10)
            .SetBorder(new SolidBorder(0.5f))
            .Add(string.Format(Resources.infoText1, context.SourceFile));
        doc.Add(header);

        var title = invoice.Extensions?.Title;
        if (!string.IsNullOrWhiteSpace(title))
        {
            doc.Add(new Paragraph(title ?? "")
            .SetTextAlignment(TextAlignment.CENTER)
            .SetFont(context.Bold)
            .SetFontSize(14)
            .SetMarginTop(10));
        }

        // The type heading is always written; when Map yields null the paragraph is empty but
        // still takes its margin.
        doc.Add(new Paragraph(invoice.InvoiceTypeCode.Map() ?? "")
        .SetTextAlignment(TextAlignment.CENTER)
        .SetFont(context.Bold)
        .SetFontSize(12)
        .SetMarginTop(10));

        if (invoice.IssueDate is not null)
        {
                // The date uses the current culture's short date pattern.
                var issueDate = invoice.IssueDate.Value.ToString("d");
                var paragraph = new Paragraph(Resources.docDate + ": " + issueDate)
                    .SetTextAlignment(TextAlignment.RIGHT)
                    .SetFontSize(12);
                doc.Add(paragraph);      
        }

        if (!string.IsNullOrWhiteSpace(invoice.InvoiceNumber))
        {
            var paragraph = new Paragraph(Resources.invoiceNo + ": " + invoice.InvoiceNumber)
                .SetTextAlignment(TextAlignment.RIGHT)
                .SetFontSize(12);
            doc.Add(paragraph);
        }

        if (!string.IsNullOrWhiteSpace(invoice.PurchaseOrderReference))
        {
            doc.Add(new Paragraph(Resources.orderNo + ": " + invoice.PurchaseOrderReference)
                .SetTextAlignment(TextAlignment.RIGHT)
                .SetFontSize(12));
        }
    }
}
