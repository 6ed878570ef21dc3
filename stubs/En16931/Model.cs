// A replacement for the EN 16931 invoice model, written for this project from its callers in src/:
// the core types, with the members that src/ reads. Lists are never null; optional values are null
// when the XML does not carry them.

using En16931.Model.Extended;

namespace En16931.Model;

/// <summary>An invoice or credit note (EN 16931 core, with the extensions the layout uses).</summary>
public class Invoice
{
    public string? InvoiceNumber { get; set; }
    public string? InvoiceTypeCode { get; set; }
    public DateOnly? IssueDate { get; set; }
    public string? CurrencyCode { get; set; }
    public List<InvoiceNote> Notes { get; set; } = [];
    public string? BuyerReference { get; set; }
    public string? PurchaseOrderReference { get; set; }
    public string? SalesOrderReference { get; set; }
    public string? ContractReference { get; set; }
    public string? ProjectReference { get; set; }
    public string? BuyerAccountingReference { get; set; }
    public Party? Seller { get; set; }
    public Party? Buyer { get; set; }
    public Party? SellerTaxRepresentative { get; set; }
    public Party? Payee { get; set; }
    public DeliveryInformation? Delivery { get; set; }
    public Period? InvoicingPeriod { get; set; }
    public List<PrecedingInvoiceReference> PrecedingInvoiceReferences { get; set; } = [];
    public List<SupportingDocument> SupportingDocuments { get; set; } = [];
    public List<AllowanceCharge> Allowances { get; set; } = [];
    public List<AllowanceCharge> Charges { get; set; } = [];
    public List<VatBreakdownEntry> VatBreakdown { get; set; } = [];
    public DocumentTotals Totals { get; set; } = new();
    public PaymentInstructions? PaymentInstructions { get; set; }
    public List<InvoiceLine> Lines { get; set; } = [];
    public InvoiceExtensions? Extensions { get; set; }
}

/// <summary>A money amount with the currency its XML element names.</summary>
public class Amount
{
    public decimal Value { get; set; }
    public string? CurrencyCode { get; set; }
}

/// <summary>A quantity with its UN/ECE Rec. 20 unit code (empty when the XML names none).</summary>
public class Quantity
{
    public decimal Value { get; set; }
    public string UnitCode { get; set; } = "";
}

/// <summary>An identifier with its scheme (empty when the XML names none).</summary>
public class Identifier
{
    public string Value { get; set; } = "";
    public string SchemeId { get; set; } = "";
}

public class Period
{
    public DateOnly? StartDate { get; set; }
    public DateOnly? EndDate { get; set; }
}

public class InvoiceNote
{
    public string? Text { get; set; }
    public string SubjectCode { get; set; } = "";
    public InvoiceNoteExtensions? Extensions { get; set; }
}

public class Party
{
    public string? Name { get; set; }
    public string? TradingName { get; set; }
    public List<Identifier> Identifiers { get; set; } = [];
    public Identifier? LegalRegistrationIdentifier { get; set; }
    public string? AdditionalLegalInformation { get; set; }
    public PostalAddress? PostalAddress { get; set; }
    public Contact? Contact { get; set; }
    public Identifier? ElectronicAddress { get; set; }
    public string? BankAssignedCreditorIdentifier { get; set; }
    public PartyExtensions? Extensions { get; set; }
}

public class PostalAddress
{
    public string? AddressLine1 { get; set; }
    public string? AddressLine2 { get; set; }
    public string? AddressLine3 { get; set; }
    public string? PostCode { get; set; }
    public string? City { get; set; }
    public string? CountrySubdivision { get; set; }
    public string? CountryCode { get; set; }
}

public class Contact
{
    public string? Name { get; set; }
    public string? Telephone { get; set; }
    public string? Email { get; set; }
    public ContactExtensions? Extensions { get; set; }
}

public class DeliveryInformation
{
    public DateOnly? ActualDeliveryDate { get; set; }
}

public class PrecedingInvoiceReference
{
    public string? InvoiceNumber { get; set; }
    public DateOnly? IssueDate { get; set; }
    public PrecedingInvoiceReferenceExtensions? Extensions { get; set; }
}

public class SupportingDocument
{
    public string? Reference { get; set; }
    public string? Description { get; set; }
    public string? ExternalLocation { get; set; }
    public Attachment? Attachment { get; set; }
    public SupportingDocumentExtensions? Extensions { get; set; }
}

/// <summary>An embedded binary object, already decoded from base64.</summary>
public class Attachment
{
    public byte[]? Content { get; set; }
    public string? MimeCode { get; set; }
    public string? FileName { get; set; }
}

/// <summary>An allowance (IsCharge false) or a charge, on the document, a line or a price.</summary>
public class AllowanceCharge
{
    public bool IsCharge { get; set; }
    public decimal? Amount { get; set; }
    public decimal? BaseAmount { get; set; }
    public decimal? Percentage { get; set; }
    public string? Reason { get; set; }
    public string? VatCategoryCode { get; set; }
    public decimal? VatRate { get; set; }
}

/// <summary>One VAT category of the VAT breakdown.</summary>
public class VatBreakdownEntry
{
    public decimal? TaxableAmount { get; set; }
    public decimal? TaxAmount { get; set; }
    public string? CategoryCode { get; set; }
    public decimal? CategoryRate { get; set; }
    public string? ExemptionReasonText { get; set; }
    public string ExemptionReasonCode { get; set; } = "";
    public TaxDetail? Detail { get; set; }
}

/// <summary>A tax element read in full (any CII …TradeTax, or a UBL tax category).</summary>
public class TaxDetail
{
    public decimal? RatePercent { get; set; }
    public string? TypeCode { get; set; }
    public string? CategoryCode { get; set; }
    public Amount? CalculatedAmount { get; set; }
    public Amount? BasisAmount { get; set; }
    public Amount? LineTotalBasisAmount { get; set; }
    public Amount? AllowanceChargeBasisAmount { get; set; }
    public string? ExemptionReason { get; set; }
    public string? ExemptionReasonCode { get; set; }
    public DateOnly? TaxPointDate { get; set; }
}

public class DocumentTotals
{
    public decimal? LineTotalAmount { get; set; }
    public decimal? AllowanceTotalAmount { get; set; }
    public decimal? ChargeTotalAmount { get; set; }
    public decimal? TaxExclusiveAmount { get; set; }
    public Amount? TaxAmount { get; set; }
    public Amount? TaxAmountInAccountingCurrency { get; set; }
    public decimal? TaxInclusiveAmount { get; set; }
    public decimal? PaidAmount { get; set; }
    public decimal? RoundingAmount { get; set; }
    public decimal? DuePayableAmount { get; set; }
}

public class PaymentInstructions
{
    public string? PaymentMeansText { get; set; }
    public string? RemittanceInformation { get; set; }
    public List<CreditTransfer> CreditTransfers { get; set; } = [];
    public PaymentCard? PaymentCard { get; set; }
    public DirectDebit? DirectDebit { get; set; }
    public PaymentInstructionsExtensions? Extensions { get; set; }
}

public class CreditTransfer
{
    public string? AccountIdentifier { get; set; }
    public string? AccountName { get; set; }
    public string? ServiceProviderIdentifier { get; set; }
}

public class PaymentCard
{
    public string? PrimaryAccountNumber { get; set; }
    public string? HolderName { get; set; }
}

public class DirectDebit
{
    public string? DebitedAccountIdentifier { get; set; }
}

public class InvoiceLine
{
    public string? Id { get; set; }
    public string? Note { get; set; }
    public Quantity? InvoicedQuantity { get; set; }
    public decimal? NetAmount { get; set; }
    public Period? Period { get; set; }
    public string? BuyerAccountingReference { get; set; }
    public List<AllowanceCharge> Allowances { get; set; } = [];
    public List<AllowanceCharge> Charges { get; set; } = [];
    public LineVat Vat { get; set; } = new();
    public PriceDetails Price { get; set; } = new();
    public LineItem Item { get; set; } = new();
    public InvoiceLineExtensions? Extensions { get; set; }
}

public class LineVat
{
    public decimal? Rate { get; set; }
    public string? CategoryCode { get; set; }
}

public class PriceDetails
{
    public decimal? NetPrice { get; set; }
    public decimal? GrossPrice { get; set; }
    public PriceExtensions? Extensions { get; set; }
}

public class LineItem
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? SellerIdentifier { get; set; }
    public string? BuyerIdentifier { get; set; }
    public Identifier? StandardIdentifier { get; set; }
    public string? CountryOfOrigin { get; set; }
    public List<ItemAttribute> Attributes { get; set; } = [];
    public List<Identifier> ClassificationIdentifiers { get; set; } = [];
    public LineItemExtensions? Extensions { get; set; }
}

public class ItemAttribute
{
    public string? Name { get; set; }
    public string? Value { get; set; }
}
