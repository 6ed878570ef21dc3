using iText.Layout;

namespace Dalnevia.Pdf.Invoice.Sections
{
    /// <summary>
    /// A section of an invoice that writes itself into a PDF layout document.
    /// </summary>
    public interface IInvoiceSection
    {
        /// <summary>
        /// The name of the section.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Writes this section's content into the given layout document, using the shared invoice
        /// context.
        /// </summary>
        void Write(Document doc, InvoiceContext context);
    }
}
