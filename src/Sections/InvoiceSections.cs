/*
 * Builds the standard list of invoice sections, one of each, in the order given here. Each call
 * creates new instances and a new list, so a caller may change its copy without affecting others.
 */
namespace Dalnevia.Pdf.Invoice.Sections;

public static class InvoiceSections
{
    public static List<IInvoiceSection> Default()
    {
        return
        [
            new HeaderSection(),
            new PartiesSection(),
            new BuyerElectronicAddressSection(),
            new ReferencesSection(),
            new TradeAgreementSection(),
            new LineItemsSection(),
            new AttachmentsSection(),
            new TaxSummarySection(),
            new AllowanceChargeSection(),
            new TotalsSection(),
            new BankAccountsSection(),
            new PaymentMeansSection(),
            new PaymentTermsSection(),
            new ContactsSection(),
            new NotesSection()
        ];
    }
}
