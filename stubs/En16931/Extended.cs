// A replacement for the extended part of the EN 16931 invoice model, written for this project from
// its callers in src/: the …Extensions classes and the types only they carry. An Extensions object
// is null when the XML carries none of its parts.

using En16931.Model;

namespace En16931.Model.Extended;

public class InvoiceExtensions
{
    public string? Title { get; set; }
    public Party? Invoicee { get; set; }
    public Party? ShipTo { get; set; }
    public Party? ShipFrom { get; set; }
    public ReferencedDocument? DeliveryNote { get; set; }
    public ReferencedDocument? DespatchAdvice { get; set; }
    public List<string> TransportModeCodes { get; set; } = [];
    public ReferencedDocument? Quotation { get; set; }
    public List<ReferencedDocument> AdditionalDocuments { get; set; } = [];
    public string? ProjectName { get; set; }
    public DateOnly? PurchaseOrderDate { get; set; }
    public string? SalesOrderName { get; set; }
    public string? AccountingAccountTypeCode { get; set; }
    public List<PaymentTerm> PaymentTerms { get; set; } = [];
    public List<LogisticsServiceCharge> LogisticsServiceCharges { get; set; } = [];
    public List<AdvancePayment> AdvancePayments { get; set; } = [];
    public TaxCurrencyExchange? TaxCurrencyExchange { get; set; }
}

public class InvoiceNoteExtensions
{
    public string? ContentCode { get; set; }
}

public class PartyExtensions
{
    public List<Identifier> GlobalIdentifiers { get; set; } = [];
    public List<Identifier> TaxRegistrations { get; set; } = [];
    public PostalAddress? LegalOrganizationAddress { get; set; }
    public List<Contact> Contacts { get; set; } = [];
    public string? ElectronicAddressNumber { get; set; }
}

public class ContactExtensions
{
    public string? DepartmentName { get; set; }
    public string? Fax { get; set; }
}

public class PrecedingInvoiceReferenceExtensions
{
    public string? Name { get; set; }
    public string? Uri { get; set; }
    public string? ReferenceTypeCode { get; set; }
    public string? LineId { get; set; }
}

public class SupportingDocumentExtensions
{
    public DateOnly? IssueDate { get; set; }
    public string? LineId { get; set; }
    public string? ReferenceTypeCode { get; set; }
}

public class PaymentInstructionsExtensions
{
    public List<string> ProprietaryAccountIdentifiers { get; set; } = [];
    public string? DebitedAccountName { get; set; }
    public string? DebitedServiceProviderIdentifier { get; set; }
}

public class InvoiceLineExtensions
{
    public List<InvoiceNote> Notes { get; set; } = [];
    public List<TaxDetail> Tax { get; set; } = [];
    public string? AccountingAccountTypeCode { get; set; }
    public DateOnly? ActualDeliveryDate { get; set; }
    public Party? ShipTo { get; set; }
    public ReferencedDocument? DeliveryNote { get; set; }
    public ReferencedDocument? PurchaseOrder { get; set; }
    public ReferencedDocument? Contract { get; set; }
    public ReferencedDocument? Quotation { get; set; }
    public List<SupportingDocument> Documents { get; set; } = [];
}

public class PriceExtensions
{
    public Quantity? NetBaseQuantity { get; set; }
    public Quantity? GrossBaseQuantity { get; set; }
    public List<AllowanceCharge> GrossPriceAllowances { get; set; } = [];
}

public class LineItemExtensions
{
    /// <summary>The class names, index for index with the classification identifiers.</summary>
    public List<string?> ClassificationNames { get; set; } = [];
    public List<ProductInstance> Instances { get; set; } = [];
    public List<IncludedProduct> IncludedProducts { get; set; } = [];
}

/// <summary>A referenced document (any CII …ReferencedDocument, or a UBL document reference).</summary>
public class ReferencedDocument
{
    public string? Reference { get; set; }
    public string? Name { get; set; }
    public string? Uri { get; set; }
    public string? LineId { get; set; }
    public string? ReferenceTypeCode { get; set; }
    public DateOnly? IssueDate { get; set; }
}

public class PaymentTerm
{
    public string? Description { get; set; }
    public DateOnly? DueDate { get; set; }
    public string? DirectDebitMandateReference { get; set; }
    public PaymentTermCondition? Discount { get; set; }
    public PaymentTermCondition? Penalty { get; set; }
}

/// <summary>A discount or penalty condition of a payment term.</summary>
public class PaymentTermCondition
{
    public decimal? Percentage { get; set; }
    public Amount? Amount { get; set; }
    public Amount? BasisAmount { get; set; }
    public decimal? BasisPeriodDays { get; set; }
    public DateOnly? BasisDate { get; set; }
}

public class LogisticsServiceCharge
{
    public string? Description { get; set; }
    public Amount? Amount { get; set; }
    public List<TaxDetail> Tax { get; set; } = [];
}

public class AdvancePayment
{
    public Amount? PaidAmount { get; set; }
    public DateOnly? ReceivedDate { get; set; }
    public List<TaxDetail> IncludedTax { get; set; } = [];
    public ReferencedDocument? Invoice { get; set; }
}

public class TaxCurrencyExchange
{
    public string? SourceCurrencyCode { get; set; }
    public string? TargetCurrencyCode { get; set; }
    public decimal? Rate { get; set; }
    public DateOnly? RateDate { get; set; }
}

public class ProductInstance
{
    public string? BatchId { get; set; }
    public string? SerialId { get; set; }
}

public class IncludedProduct
{
    public string? Name { get; set; }
    public string? Description { get; set; }
    public string? SellerIdentifier { get; set; }
    public string? BuyerIdentifier { get; set; }
    public string? IndustryIdentifier { get; set; }
    public List<Identifier> GlobalIdentifiers { get; set; } = [];
    public Quantity? UnitQuantity { get; set; }
}
