/*
 * Adds a bank-details box for each credit transfer and for each proprietary account identifier,
 * all under the same caption. When a debited account is set, it adds one more box for the direct
 * debit. Nothing is written when the invoice has no payment instructions.
 */
using iText.Layout;
using Dalnevia.Language.Resources;
using System.Text;

namespace Dalnevia.Pdf.Invoice.Sections;

internal sealed class BankAccountsSection : IInvoiceSection
{
    public string Name => "Bank accounts";

    public void Write(Document doc, InvoiceContext context)
    {
        var instructions = context.Core.PaymentInstructions;

        if (instructions is null)
        {
            return;
        }

        foreach (var transfer in instructions.CreditTransfers)
        {
            // Holder, IBAN and BIC each go on their own line, and a missing value leaves its
            // caption with an empty value.
            var sb = new StringBuilder();

            sb.Append($"{Resources.accountHolder}: {transfer.AccountName}");
            sb.Append($"\nIBAN: {transfer.AccountIdentifier}");
            sb.Append($"\nBIC: {transfer.ServiceProviderIdentifier}");

            doc.Add(new PartyBox(Resources.bankverbindung, sb.ToString()));
        }

        foreach (var account in instructions.Extensions?.ProprietaryAccountIdentifiers ?? [])
        {
            doc.Add(new PartyBox(Resources.bankverbindung, account));
        }

        var debit = instructions.DirectDebit;

        if (debit?.DebitedAccountIdentifier != null)
        {
            // Name and provider come from extensions; when those are absent their lines are empty,
            // but the identifier line still appears.
            doc.Add(new PartyBox(Resources.bankverbindung, $"{instructions.Extensions?.DebitedAccountName}\n{debit.DebitedAccountIdentifier}\n{instructions.Extensions?.DebitedServiceProviderIdentifier}"));
        }
    }
}
