/*
 * Renders the invoice-level notes as a three-column table of subject code, content code and text,
 * under a bold heading with a top margin; nothing is added when the invoice has no notes.
 */
using En16931.Model;
using iText.Layout;
using iText.Layout.Element;
using Dalnevia.Language.Resources;

namespace Dalnevia.Pdf.Invoice.Sections
{
    internal sealed class NotesSection : IInvoiceSection
    {
        public string Name => "Notes";

        public void Write(Document doc, InvoiceContext context)
        {
            En16931.Model.Invoice invoice = context.Core;
            Table notes = new Table(3);
            int notesCount = 0;
            foreach (InvoiceNote note in invoice.Notes)
            {
                // Null parts become empty cells, so each note fills exactly three cells and rows
                // stay aligned.
                notes.AddCell(new ItemCell(note.SubjectCode ?? string.Empty));
                notes.AddCell(new ItemCell(note.Extensions?.ContentCode ?? string.Empty));
                notes.AddCell(new ItemCell(note.Text ?? string.Empty));
                notesCount = notesCount + 1;
            }

            if (notesCount > 0)
            {
                doc.Add(new Paragraph(Resources.WeitereUnterlagen).SetFont(context.Bold).SetMarginTop(25f));
                doc.Add(notes);
            }
        }
    }
}
