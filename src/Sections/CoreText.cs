/*
 * Turns invoice model objects into plain display text for the PDF sections. Most methods build
 * newline-separated lines and skip null or blank fields, while FormatGroup joins optional
 * fragments on one line with single spaces. Higher-level formatters reuse lower ones: FormatParty
 * calls FormatAddress, FormatLegalOrganization and FormatContact, and FormatTax and
 * FormatAdvancePayment both rely on FormatAmount and FormatGroup.
 */
using System.Text;
using En16931.Codes;
using En16931.Model;
using En16931.Model.Extended;
using Dalnevia.Language.Resources;

namespace Dalnevia.Pdf.Invoice.Sections;

internal static class CoreText
{
    /// <summary>
    /// Skips null and empty values and puts a space only between kept ones, e.g. ("12.00", null,
    /// "EUR") gives "12.00 EUR"; all empty gives an empty string, and whitespace-only values are
    /// kept.
    /// </summary>
    public static string FormatGroup(params string[] values)
    {
        var separator = string.Empty;
        var sb = new StringBuilder();

        foreach (var value in values)
        {
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append(separator);
                sb.Append(value);
                // The separator becomes a space only after the first kept value, so the result
                // never starts with a space.
                separator = " ";
            }
        }

        return sb.ToString();
    }

    public static string FormatAmount(Amount? amount)
    {
        // Number with thousands grouping and two decimals in the current culture, followed by the
        // currency code if any; a null amount gives an empty string.
        return amount is null
            ? string.Empty
            : FormatGroup(amount.Value.ToString("#,0.00"), amount.CurrencyCode);
    }

    public static string FormatQuantity(Quantity? quantity)
    {
        // The precision format comes from PrecFmt called on the value itself.
        return quantity is null ? string.Empty : quantity.Value.ToString(quantity.Value.PrecFmt());
    }

    public static string FormatQuantityWithUnit(Quantity? quantity)
    {
        // FormatGroup drops the unit whenever ToUnit yields an empty string, leaving just the
        // number.
        return quantity is null
            ? string.Empty
            : FormatGroup(
                FormatQuantity(quantity),
                quantity.UnitCode.ToUnit());
    }
    /// <summary>
    /// Appends each non-blank field as its own line in the order name, department, email, phone,
    /// fax, with phone and fax captioned; an all-blank contact appends nothing.
    /// </summary>
    public static void AppendContact(StringBuilder sb, Contact contact)
    {
        if (!string.IsNullOrWhiteSpace(contact.Name))
        {
            sb.AppendLine(contact.Name);
        }

        if (!string.IsNullOrWhiteSpace(contact.Extensions?.DepartmentName))
        {
            sb.AppendLine(contact.Extensions.DepartmentName);
        }

        if (!string.IsNullOrWhiteSpace(contact.Email))
        {
            sb.AppendLine(contact.Email);
        }

        if (!string.IsNullOrWhiteSpace(contact.Telephone))
        {
            sb.AppendLine($"{Resources.phone}: {contact.Telephone}");
        }

        if (!string.IsNullOrWhiteSpace(contact.Extensions?.Fax))
        {
            sb.AppendLine($"{Resources.fax}: {contact.Extensions.Fax}");
        }
    }

    public static string FormatContact(Contact contact)
    {
        var sb = new StringBuilder();

        AppendContact(sb, contact);

        return sb.ToString();
    }

    public static void AppendReference(
        StringBuilder sb,
        string caption,
        ReferencedDocument? document)
    {
        // A missing reference appends nothing, so callers can pass optional references directly.
        if (document is null)
        {
            return;
        }

        // A line id becomes " (id)"; without one the text ends with a space after the reference.
        var lineId = document.LineId == null ? string.Empty : " (" + document.LineId + ")";
        var text = $"{caption}: {document.Reference} {lineId}";

        if (document.IssueDate.HasValue)
        {
            text += $" {document.IssueDate.Value:d}";
        }

        sb.AppendLine(text);
    }

    /// <summary>
    /// IsCharge picks the charge or allowance caption; percentage, amount, base and reason then
    /// follow on the same line.
    /// </summary>
    public static void AppendAllowanceCharge(StringBuilder sb, AllowanceCharge charge)
    {
        var kind = charge.IsCharge ? Resources.Zuschlag : Resources.Abschlag;
        sb.AppendLine($"{kind}: {Fmt.ToStringWithUnit(charge.Percentage, "0.0", "%")} {Fmt.ToString(charge.Amount, "#,#0.00")} {Fmt.ToStringWithName(Resources.basis + ":", charge.BaseAmount, "#,#0.00")} {charge.Reason}");
    }

    public static string FormatTax(TaxDetail? tax)
    {
        // Rate part, e.g. "19.00%" followed by the tax type and category names, with empty pieces
        // dropped.
        var rate = FormatGroup(
            tax.RatePercent.HasValue ? tax.RatePercent.Value.ToString("0.00") + "%" : null,
            tax.TypeCode.ToTaxTypeName(),
            tax.CategoryCode.ToTaxCategoryName());

        // Each amount is captioned only when present, so missing amounts leave no bare captions;
        // exemption reason and code form one nested group.
        var basis = FormatGroup(
            tax.CalculatedAmount is null ? null : Resources.money + ": " + FormatAmount(tax.CalculatedAmount),
            tax.BasisAmount is null ? null : Resources.basis + ": " + FormatAmount(tax.BasisAmount),
            tax.LineTotalBasisAmount is null ? null : Resources.BasisDerPositionen + ": " + FormatAmount(tax.LineTotalBasisAmount),
            tax.AllowanceChargeBasisAmount is null ? null : Resources.BasisDerZuschlaegeUndAbschlaege + ": " + FormatAmount(tax.AllowanceChargeBasisAmount),
            FormatGroup(tax.ExemptionReason, tax.ExemptionReasonCode),
            tax.TaxPointDate?.ToString("d"));

        var text = FormatGroup(rate, basis);

        // Empty when every part is empty, otherwise one captioned line ending in a newline.
        return text.Length == 0 ? string.Empty : Resources.tax + ": " + text + Environment.NewLine;
    }

    public static string FormatParty(Party party)
    {
        var sb = new StringBuilder();

        // Adds a non-blank fragment as one line with trailing whitespace removed, so multi-line
        // blocks such as an address leave no blank line behind them.
        void add(string? text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                sb.AppendLine(text.TrimEnd());
            }
        }

        add(party.Name);
        add(party.AdditionalLegalInformation);

        foreach (var identifier in party.Identifiers)
        {
            add(identifier.Value);
        }

        foreach (var identifier in party.Extensions?.GlobalIdentifiers ?? [])
        {
            add(FormatGroup(CodeText.Name(CodeLists.IdentifierScheme, identifier.SchemeId), identifier.Value));
        }

        if (party.PostalAddress is not null)
        {
            add(FormatAddress(party.PostalAddress));
        }

        foreach (var registration in party.Extensions?.TaxRegistrations ?? [])
        {
            add(registration.SchemeId + ": " + registration.Value);
        }

        // Yields an empty string when there is no trading name, legal address or registration id,
        // and add then skips it.
        add(FormatLegalOrganization(party));

        foreach (var contact in party.Extensions?.Contacts ?? [])
        {
            add(FormatContact(contact));
        }

        // Party.Contact is shown only when there are no extensions; with extensions, only the
        // Extensions.Contacts list is used.
        if (party.Extensions is null && party.Contact is not null)
        {
            add(FormatContact(party.Contact));
        }

        if (party.ElectronicAddress != null)
        {
            add(FormatGroup(party.ElectronicAddress.Value, party.Extensions?.ElectronicAddressNumber));
        }

        // Trims the final newline so the text ends on its last line.
        return sb.ToString().TrimEnd();
    }

    public static string FormatLegalOrganization(Party party)
    {
        var sb = new StringBuilder();

        if (!string.IsNullOrWhiteSpace(party.TradingName))
        {
            sb.AppendLine(party.TradingName);
        }

        if (party.Extensions?.LegalOrganizationAddress is not null)
        {
            sb.AppendLine(FormatAddress(party.Extensions.LegalOrganizationAddress));
        }

        if (party.LegalRegistrationIdentifier != null)
        {
            sb.AppendLine(party.LegalRegistrationIdentifier.Value);
        }

        return sb.ToString();
    }

    public static string FormatReferencedDocument(
        ReferencedDocument document,
        bool hasAttachment)
    {
        var sb = new StringBuilder();

        // The reference and attachment yes/no lines are always written; the remaining lines appear
        // only when their value is set.
        sb.AppendLine($"{Resources.Referenz}: {document.Reference}");
        sb.AppendLine($"{Resources.attachment}: {(hasAttachment ? Resources.Ja : Resources.Nein)}");

        if (document.Name != null)
        {
            sb.AppendLine($"{document.Name}");
        }

        if (document.IssueDate.HasValue)
        {
            sb.AppendLine($"{Resources.docDate}: {document.IssueDate.Value:d}");
        }

        if (document.Uri != null)
        {
            sb.AppendLine($"URI: {document.Uri}");
        }

        if (document.ReferenceTypeCode != null)
        {
            sb.AppendLine($"{Resources.Typ}: {CodeText.Name(CodeLists.ReferenceType, document.ReferenceTypeCode)}");
        }

        if (document.LineId != null)
        {
            sb.AppendLine($"{Resources.Position}: {document.LineId}");
        }

        return sb.ToString();
    }
    
    public static string FormatAdvancePayment(AdvancePayment payment)
    {
        var sb = new StringBuilder();
        var amount = FormatAmount(payment.PaidAmount);
        // The caption is written even without a paid amount, so the block is never empty.
        sb.AppendLine(amount.Length > 0 ? Resources.Anzahlung + ": " + amount : Resources.Anzahlung + ":");
        if (payment.ReceivedDate is not null)
        {
            sb.AppendLine($"{Resources.ErhaltenAm}: {payment.ReceivedDate.Value:d}");
        }

        foreach (var tax in payment.IncludedTax)
        {
            // One line per included tax: rate, type, category, tax amount and captioned basis,
            // with empty parts dropped.
            sb.AppendLine(
                FormatGroup(
                    Resources.EnthalteneSteuer + ":",
                    tax.RatePercent.HasValue
                        ? tax.RatePercent.Value.ToString("0.00") + "%"
                        : null,
                    tax.TypeCode.ToTaxTypeName(),
                    tax.CategoryCode.ToTaxCategoryName(),
                    FormatAmount(tax.CalculatedAmount),
                    tax.BasisAmount == null
                        ? null
                        : Resources.basis + ": " + FormatAmount(tax.BasisAmount)));
        }

        if (payment.Invoice is not null)
        {
            sb.AppendLine(
                FormatGroup(
                    Resources.RechnungDerAnzahlung + ":",
                    payment.Invoice.Reference,
                    payment.Invoice.Name,
                    payment.Invoice.IssueDate?.ToString("d")));
        }

        return sb.ToString().TrimEnd();
    }

    public static string FormatAddress(PostalAddress address)
    {
        var sb = new StringBuilder();
        if (!string.IsNullOrWhiteSpace(address.AddressLine1))
        {
            sb.AppendLine(address.AddressLine1);
        }

        if (!string.IsNullOrWhiteSpace(address.AddressLine2))
        {
            sb.AppendLine(address.AddressLine2);
        }

        if (!string.IsNullOrWhiteSpace(address.AddressLine3))
        {
            sb.AppendLine(address.AddressLine3);
        }

        // Post code, city, subdivision and country share the last line with no newline after it,
        // e.g. 10115, Berlin and DE give "10115 Berlin DE".
        if (!string.IsNullOrWhiteSpace(address.PostCode))
        {
            sb.Append(address.PostCode + " ");
        }

        if (!string.IsNullOrWhiteSpace(address.City))
        {
            sb.Append(address.City);
        }

        if (!string.IsNullOrWhiteSpace(address.CountrySubdivision))
        {
            sb.Append(" " + address.CountrySubdivision);
        }

        if (!string.IsNullOrWhiteSpace(address.CountryCode))
        {
            sb.Append(" " + address.CountryCode);
        }
        return sb.ToString();
    }
}
