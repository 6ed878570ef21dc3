/*
 * Writes the buyer's electronic address as one paragraph: the scheme's code-list name from
 * CodeText, then the address value. Nothing appears when the buyer or the address is missing.
 */
using iText.Layout;
using iText.Layout.Element;
using Dalnevia.Language.Resources;
using En16931.Codes;

namespace Dalnevia.Pdf.Invoice.Sections;

internal sealed class BuyerElectronicAddressSection : IInvoiceSection
{
    public string Name => "Electronic address of the buyer";

    public void Write(Document doc, InvoiceContext context)
    {
        var address = context.Core.Buyer?.ElectronicAddress;

        if (address != null)
        {
            doc.Add(new Paragraph($"{Resources.buyerElectronicAddress}: {CodeText.Name(CodeLists.ElectronicAddressScheme, address.SchemeId)} {address.Value}"));
        }
    }
}
