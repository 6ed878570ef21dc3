/*
 * Shows the seller's contact and then the buyer's, each in its own captioned box whose text is
 * built by CoreText.AppendContact.
 */
using iText.Layout;
using Dalnevia.Language.Resources;

namespace Dalnevia.Pdf.Invoice.Sections;

internal sealed class ContactsSection : IInvoiceSection
{
    public string Name => "Contacts";

    public void Write(Document doc, InvoiceContext context)
    {
        WriteContact(doc, context.Core.Seller, Resources.contactSeller);
        WriteContact(doc, context.Core.Buyer, Resources.contactBuyer);
    }

    private static void WriteContact(
        Document doc,
        En16931.Model.Party party,
        string caption)
    {
        var contact = party?.Contact;

        if (contact is null)
        {
            return;
        }

        var sb = new System.Text.StringBuilder();

        CoreText.AppendContact(sb, contact);

        // A contact whose fields are all blank produces no text, so no empty box is added.
        if (sb.Length > 0)
        {
            doc.Add(new PartyBox(caption ?? "", sb.ToString()));
        }
    }
}
