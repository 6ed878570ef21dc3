/*
 * Renders the parties, payment means, payment terms and references of the invoice. Each section
 * reads only context.Core and its extensions and adds elements only for data that is present, so
 * missing data leaves no trace in the document. Parties and payment data go into PartyBox
 * elements, and references go into plain paragraphs. FormatCondition turns a discount or penalty
 * condition into a single grouped text.
 */
using En16931.Model;
using En16931.Model.Extended;
using iText.Layout;
using iText.Layout.Element;
using Dalnevia.Language.Resources;

namespace Dalnevia.Pdf.Invoice.Sections
{
    internal sealed class PartiesSection : IInvoiceSection
    {
        public string Name => "Parties";

        public void Write(Document doc, InvoiceContext context)
        {
            En16931.Model.Invoice invoice = context.Core;
            InvoiceExtensions? extensions = invoice.Extensions;

            // Boxes are added in a fixed order: seller, invoicee, payee, ship-from, ship-to,
            // buyer. Each one is skipped when its party is null.
            if (invoice.Seller != null)
            {
                doc.Add(new PartyBox(Resources.seller ?? "", invoice.Seller));
            }
            if (extensions?.Invoicee != null)
            {
                doc.Add(new PartyBox(Resources.invoicee, extensions.Invoicee));
            }
            if (invoice.Payee != null)
            {
                doc.Add(new PartyBox(Resources.payee, invoice.Payee));
            }
            if (extensions?.ShipFrom != null)
            {
                doc.Add(new PartyBox(Resources.shipFrom, extensions.ShipFrom));
            }
            if (extensions?.ShipTo != null)
            {
                doc.Add(new PartyBox(Resources.shipTo, extensions.ShipTo));
            }
            if (invoice.Buyer != null)
            {
                doc.Add(new PartyBox(Resources.buyer, invoice.Buyer));
            }
        }
    }

    internal sealed class PaymentMeansSection : IInvoiceSection
    {
        public string Name => "Payment means";

        public void Write(Document doc, InvoiceContext context)
        {
            En16931.Model.Invoice invoice = context.Core;
            PaymentInstructions? instructions = invoice.PaymentInstructions;
            // Each present detail becomes one line, and blank or whitespace-only values are
            // skipped.
            System.Text.StringBuilder paymentDetails = new System.Text.StringBuilder();
            if (!string.IsNullOrWhiteSpace(instructions?.PaymentMeansText))
            {
                paymentDetails.AppendLine(instructions.PaymentMeansText);
            }
            PaymentCard? card = instructions?.PaymentCard;
            if (card != null)
            {
                paymentDetails.AppendLine($"{Resources.card}: {card.PrimaryAccountNumber} {card.HolderName}");
            }
            if (!string.IsNullOrWhiteSpace(invoice.Seller?.BankAssignedCreditorIdentifier))
            {
                paymentDetails.AppendLine(invoice.Seller.BankAssignedCreditorIdentifier);
            }
            // Mandate references are collected from every payment term, and terms without one add
            // nothing.
            foreach (PaymentTerm paymentTerm in invoice.Extensions?.PaymentTerms ?? new List<PaymentTerm>())
            {
                if (!string.IsNullOrWhiteSpace(paymentTerm.DirectDebitMandateReference))
                {
                    paymentDetails.AppendLine($"{Resources.sepaMandate}: {paymentTerm.DirectDebitMandateReference}");
                }
            }

            // The box appears only when at least one line was gathered.
            if (paymentDetails.Length > 0)
            {
                doc.Add(new PartyBox(Resources.paymentTerms ?? "", paymentDetails.ToString()));
            }
        }
    }

    internal sealed class PaymentTermsSection : IInvoiceSection
    {
        public string Name => "Payment terms";

        public void Write(Document doc, InvoiceContext context)
        {
            // Each payment term gets its own box, titled with the due-date resource.
            foreach (PaymentTerm terms in context.Core.Extensions?.PaymentTerms ?? new List<PaymentTerm>())
            {
                System.Text.StringBuilder paymentTerm = new System.Text.StringBuilder();
                if (!string.IsNullOrWhiteSpace(terms.Description))
                {
                    paymentTerm.Append(terms.Description);
                }
                // The due date and the discount each start with a newline, so a term without a
                // description begins with a line break.
                if (terms.DueDate != null)
                {
                    paymentTerm.Append($"\n{Resources.dueDate}: {terms.DueDate.Value.ToString("d")}");
                }
                string discount = FormatCondition(terms.Discount);
                if (discount.Length > 0)
                {
                    paymentTerm.Append($"\n{Resources.Skonto}: {discount}");
                }
                // A term with no description, due date or discount produces no box.
                if (paymentTerm.Length > 0)
                {
                    doc.Add(new PartyBox(Resources.dueDate ?? "", paymentTerm.ToString()));
                }
            }
        }

        /// <summary>
        /// Rate, amount, basis, period and basis date of a discount or
        /// penalty condition.
        /// </summary>
        internal static string FormatCondition(PaymentTermCondition? condition)
        {
            if (condition == null)
            {
                return string.Empty;
            }
            // Each absent field is passed to FormatGroup as null. For example, a Percentage of 2
            // gives "2.00%", and a BasisPeriodDays of 14 gives "14" followed by the days resource.
            return CoreText.FormatGroup(
                condition.Percentage == null ? null : condition.Percentage.Value.ToString("0.00") + "%",
                CoreText.FormatAmount(condition.Amount),
                condition.BasisAmount == null ? null : Resources.basis + ": " + CoreText.FormatAmount(condition.BasisAmount),
                condition.BasisPeriodDays == null ? null : $"{condition.BasisPeriodDays} {Resources.days}",
                condition.BasisDate?.ToString("d"));
        }
    }

    internal sealed class ReferencesSection : IInvoiceSection
    {
        public string Name => "References";

        public void Write(Document doc, InvoiceContext context)
        {
            En16931.Model.Invoice invoice = context.Core;

            if (!string.IsNullOrWhiteSpace(invoice.BuyerReference))
            {
                doc.Add(new Paragraph($"{Resources.refOrder}: {invoice.BuyerReference}"));
            }

            // Only the first buyer identifier with a non-blank value is used as the customer
            // number.
            Identifier? customer = invoice.Buyer?.Identifiers.FirstOrDefault(entry => !string.IsNullOrWhiteSpace(entry?.Value));
            if (customer != default)
            {
                System.Text.StringBuilder customerId = new System.Text.StringBuilder();
                customerId.Append($"{Resources.customerNo}: ");
                // The label ends with a space and the value starts with one, so two spaces come
                // before the number.
                customerId.Append($" {customer.Value}");
                if (!string.IsNullOrWhiteSpace(customer.SchemeId))
                {
                    customerId.Append($" ({CodeText.Name(En16931.Codes.CodeLists.IdentifierScheme, customer.SchemeId)})");
                }
                doc.Add(new Paragraph(customerId.ToString()));
            }
            if (invoice.Extensions?.PurchaseOrderDate != null)
            {
                doc.Add(new Paragraph($"{Resources.orderDate}: {invoice.Extensions.PurchaseOrderDate.Value.ToString("d")}"));
            }
            string? projectName = invoice.Extensions?.ProjectName;
            // Either the name or the reference brings up the paragraph, and both are printed,
            // separated by a space.
            if (!string.IsNullOrWhiteSpace(projectName) || !string.IsNullOrWhiteSpace(invoice.ProjectReference))
            {
                doc.Add(new Paragraph($"{Resources.projectNo}: {projectName} {invoice.ProjectReference}"));
            }
            if (invoice.SalesOrderReference != null || invoice.Extensions?.SalesOrderName != null)
            {
                // The extended sales order name is preferred over the sales order reference.
                doc.Add(new Paragraph($"{Resources.UnsereBestellnummer}: {invoice.Extensions?.SalesOrderName ?? invoice.SalesOrderReference ?? "--"}"));
            }
        }
    }
}
