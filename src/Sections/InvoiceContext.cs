/*
 * Carries per-render state shared by every section: the invoice, the source file name, a bold
 * Helvetica font created once per context, a full-width unit value, and the attachment list that
 * sections append to.
 */
using iText.Kernel.Font;
using iText.Layout.Properties;
using Dalnevia.Language.Resources;
using Dalnevia.Pdf.ERechnung;

namespace Dalnevia.Pdf.Invoice.Sections;

public sealed class InvoiceContext
{
    private readonly List<AttachmentDescriptor> _attachments = [];

    public InvoiceContext(
        En16931.Model.Invoice invoice,
        string sourceFile)
    {
        Core = invoice;
        SourceFile = sourceFile;
    }

    public En16931.Model.Invoice Core { get; }

    public string SourceFile { get; }

    public PdfFont Bold { get; } = PdfFontFactory.CreateFont("Helvetica-Bold");

    public UnitValue FullWidth { get; } = UnitValue.CreatePercentValue(100);

    /// <summary>
    /// A read-only view of the same list, so it reflects attachments added after it was obtained.
    /// </summary>
    public IReadOnlyList<AttachmentDescriptor> Attachments => _attachments;

    public void AddAttachment(AttachmentDescriptor attachment)
    {
        _attachments.Add(attachment);
    }
}
