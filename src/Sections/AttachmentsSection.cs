/*
 * Renders one captioned paragraph per supporting document and registers each as an
 * AttachmentDescriptor on the shared InvoiceContext. Invoice-level documents come first, then
 * those on each line in line order. The descriptors collect in context.Attachments for later use.
 */
using iText.Layout;
using iText.Layout.Element;
using Dalnevia.Language.Resources;
using Dalnevia.Pdf.ERechnung;

namespace Dalnevia.Pdf.Invoice.Sections;

internal sealed class AttachmentsSection : IInvoiceSection
{
    public string Name => "Attachments";

    public void Write(Document doc, InvoiceContext context)
    {
        foreach (var document in context.Core.SupportingDocuments)
        {
            AddAttachment(doc, context, document);
        }

        foreach (var line in context.Core.Lines)
        {
            // A null Extensions or Documents yields an empty sequence, so such lines are skipped
            // without error.
            foreach (var document in line.Extensions?.Documents ?? [])
            {
                AddAttachment(doc, context, document);
            }
        }
    }

    private static void AddAttachment(
        Document doc,
        InvoiceContext context,
        En16931.Model.SupportingDocument document)
    {
        var attachment = document.Attachment;
        doc.Add(new Paragraph($"{Resources.attachment}: {document.Description} {attachment?.FileName}"));

        // With no attachment, FileName becomes an empty string while Data and MimeType stay null,
        // leaving only description, reference and external location.
        context.AddAttachment(new AttachmentDescriptor
        {
            FileName = attachment?.FileName ?? string.Empty,
            Name = document.Description,
            ReferenceId = document.Reference,
            Uri = document.ExternalLocation,
            Data = attachment?.Content,
            MimeType = attachment?.MimeCode
        });
    }
}
