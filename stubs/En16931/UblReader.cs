// A replacement for the UBL 2.1 (Invoice and CreditNote) mapping of the EN 16931 reader, written
// for this project from its callers in src/: the business terms that UBL carries.

using System.Xml.Linq;
using En16931.Model;
using En16931.Model.Extended;
using static En16931.Mapping;

namespace En16931;

internal static class UblReader
{
    private const string InvoicedObjectType = "130";

    public static Invoice Read(XElement root)
    {
        var credit = root.Name.LocalName == "CreditNote";
        var currency = root.Str("cbc:DocumentCurrencyCode");
        var taxCurrency = root.Str("cbc:TaxCurrencyCode");
        var documents = root.All("cac:AdditionalDocumentReference").ToList();
        var allowancesCharges = root.All("cac:AllowanceCharge").Select(AllowanceCharge).ToList();

        var (taxTotal, inTaxCurrency) = TaxTotals(root.All("cac:TaxTotal"), "cbc:TaxAmount", taxCurrency, currency);
        var sum = root.One("cac:LegalMonetaryTotal");

        // The bank-assigned creditor identifier is the seller's party identification in the SEPA scheme.
        var seller = root.One("cac:AccountingSupplierParty/cac:Party").Map(Party);
        if (seller?.Identifiers.Find(i => i.SchemeId == "SEPA") is { } creditor)
        {
            seller.Identifiers.Remove(creditor);
            seller.BankAssignedCreditorIdentifier = creditor.Value;
        }

        // The payment terms carry BT-9 due date and the direct debit mandate, as in CII.
        var terms = root.All("cac:PaymentTerms").Select(t => new PaymentTerm { Description = t.Str("cbc:Note") }).ToList();
        var dueDate = root.Date("cbc:DueDate") ?? root.Date("cac:PaymentMeans/cbc:PaymentDueDate");
        var mandate = root.Str("cac:PaymentMeans/cac:PaymentMandate/cbc:ID");
        if (dueDate is not null || mandate is not null)
        {
            if (terms.Count == 0)
                terms.Add(new PaymentTerm());
            terms[0].DueDate = dueDate;
            terms[0].DirectDebitMandateReference = mandate;
        }

        return new Invoice
        {
            InvoiceNumber = root.Str("cbc:ID"),
            InvoiceTypeCode = root.Str(credit ? "cbc:CreditNoteTypeCode" : "cbc:InvoiceTypeCode"),
            IssueDate = root.Date("cbc:IssueDate"),
            Notes = root.All("cbc:Note").Select(Note).ToList(),
            CurrencyCode = currency,
            BuyerReference = root.Str("cbc:BuyerReference"),
            PurchaseOrderReference = root.Str("cac:OrderReference/cbc:ID"),
            SalesOrderReference = root.Str("cac:OrderReference/cbc:SalesOrderID"),
            ContractReference = root.Str("cac:ContractDocumentReference/cbc:ID"),
            ProjectReference = root.Str("cac:ProjectReference/cbc:ID"),
            BuyerAccountingReference = root.Str("cbc:AccountingCost"),
            Seller = seller,
            Buyer = root.One("cac:AccountingCustomerParty/cac:Party").Map(Party),
            SellerTaxRepresentative = root.One("cac:TaxRepresentativeParty").Map(Party),
            Payee = root.One("cac:PayeeParty").Map(Party),
            Delivery = root.Date("cac:Delivery/cbc:ActualDeliveryDate") is { } delivered
                ? new DeliveryInformation { ActualDeliveryDate = delivered }
                : null,
            InvoicingPeriod = root.One("cac:InvoicePeriod").Map(Period),
            PrecedingInvoiceReferences = root.All("cac:BillingReference/cac:InvoiceDocumentReference")
                .Select(d => new PrecedingInvoiceReference { InvoiceNumber = d.Str("cbc:ID"), IssueDate = d.Date("cbc:IssueDate") }).ToList(),
            SupportingDocuments = documents.Where(d => d.Str("cbc:DocumentTypeCode") != InvoicedObjectType).Select(Supporting).ToList(),
            Allowances = allowancesCharges.FindAll(a => !a.IsCharge),
            Charges = allowancesCharges.FindAll(a => a.IsCharge),
            VatBreakdown = taxTotal.All("cac:TaxSubtotal").Select(Subtotal).ToList(),
            Totals = new DocumentTotals
            {
                LineTotalAmount = sum.Dec("cbc:LineExtensionAmount"),
                AllowanceTotalAmount = sum.Dec("cbc:AllowanceTotalAmount"),
                ChargeTotalAmount = sum.Dec("cbc:ChargeTotalAmount"),
                TaxExclusiveAmount = sum.Dec("cbc:TaxExclusiveAmount"),
                TaxAmount = taxTotal.Amt("cbc:TaxAmount"),
                TaxAmountInAccountingCurrency = inTaxCurrency.Amt("cbc:TaxAmount"),
                TaxInclusiveAmount = sum.Dec("cbc:TaxInclusiveAmount"),
                PaidAmount = sum.Dec("cbc:PrepaidAmount"),
                RoundingAmount = sum.Dec("cbc:PayableRoundingAmount"),
                DuePayableAmount = sum.Dec("cbc:PayableAmount"),
            },
            PaymentInstructions = Payment(root),
            Lines = root.All(credit ? "cac:CreditNoteLine" : "cac:InvoiceLine").Select(Line).ToList(),
            Extensions = OrNull(new InvoiceExtensions
            {
                ShipTo = root.One("cac:Delivery").Map(DeliverTo),
                DespatchAdvice = root.One("cac:DespatchDocumentReference").Map(Reference),
                AdditionalDocuments = documents.Where(d => d.Str("cbc:DocumentTypeCode") == InvoicedObjectType).Select(Reference).ToList(),
                PaymentTerms = terms,
            }),
        };
    }

    private static InvoiceLine Line(XElement line)
    {
        var item = line.One("cac:Item");
        var price = line.One("cac:Price");
        var taxes = item.All("cac:ClassifiedTaxCategory").Select(Tax).ToList();
        var allowancesCharges = line.All("cac:AllowanceCharge").Select(AllowanceCharge).ToList();
        var notes = line.All("cbc:Note").Select(Note).ToList();

        return new InvoiceLine
        {
            Id = line.Str("cbc:ID"),
            Note = notes.FirstOrDefault()?.Text,
            InvoicedQuantity = line.Qty("cbc:InvoicedQuantity") ?? line.Qty("cbc:CreditedQuantity"),
            NetAmount = line.Dec("cbc:LineExtensionAmount"),
            Period = line.One("cac:InvoicePeriod").Map(Period),
            BuyerAccountingReference = line.Str("cbc:AccountingCost"),
            Allowances = allowancesCharges.FindAll(a => !a.IsCharge),
            Charges = allowancesCharges.FindAll(a => a.IsCharge),
            Vat = LineVat(taxes),
            Price = new PriceDetails
            {
                NetPrice = price.Dec("cbc:PriceAmount"),
                GrossPrice = price.Dec("cac:AllowanceCharge/cbc:BaseAmount"),
                Extensions = OrNull(new PriceExtensions
                {
                    NetBaseQuantity = price.Qty("cbc:BaseQuantity"),
                    GrossPriceAllowances = price.All("cac:AllowanceCharge").Select(AllowanceCharge).ToList(),
                }),
            },
            Item = new LineItem
            {
                Name = item.Str("cbc:Name"),
                Description = item.Str("cbc:Description"),
                SellerIdentifier = item.Str("cac:SellersItemIdentification/cbc:ID"),
                BuyerIdentifier = item.Str("cac:BuyersItemIdentification/cbc:ID"),
                StandardIdentifier = item.Id("cac:StandardItemIdentification/cbc:ID"),
                CountryOfOrigin = item.Str("cac:OriginCountry/cbc:IdentificationCode"),
                Attributes = item.All("cac:AdditionalItemProperty")
                    .Select(p => new ItemAttribute { Name = p.Str("cbc:Name"), Value = p.Str("cbc:Value") }).ToList(),
                ClassificationIdentifiers = item.Ids("cac:CommodityClassification/cbc:ItemClassificationCode", "listID"),
            },
            Extensions = OrNull(new InvoiceLineExtensions
            {
                Notes = notes,
                Tax = taxes,
                PurchaseOrder = line.One("cac:OrderLineReference")
                    .Map(o => new ReferencedDocument { Reference = o.Str("cac:OrderReference/cbc:ID"), LineId = o.Str("cbc:LineID") }),
                Documents = line.All("cac:DocumentReference").Select(Supporting).ToList(),
            }),
        };
    }

    private static Party Party(XElement party)
    {
        var contacts = party.All("cac:Contact")
            .Select(c => new Contact { Name = c.Str("cbc:Name"), Telephone = c.Str("cbc:Telephone"), Email = c.Str("cbc:ElectronicMail") })
            .ToList();
        var registrationName = party.Str("cac:PartyLegalEntity/cbc:RegistrationName");
        var partyName = party.Str("cac:PartyName/cbc:Name");

        return new Party
        {
            Name = registrationName ?? partyName,
            TradingName = registrationName is null ? null : partyName,
            Identifiers = party.Ids("cac:PartyIdentification/cbc:ID"),
            LegalRegistrationIdentifier = party.Id("cac:PartyLegalEntity/cbc:CompanyID"),
            AdditionalLegalInformation = party.Str("cac:PartyLegalEntity/cbc:CompanyLegalForm"),
            PostalAddress = party.One("cac:PostalAddress").Map(Address),
            Contact = contacts.FirstOrDefault(),
            ElectronicAddress = party.Id("cbc:EndpointID"),
            Extensions = OrNull(new PartyExtensions
            {
                // EN 16931 tells the VAT identifier (VA) from the seller's tax registration (FC) by the tax scheme.
                TaxRegistrations = party.All("cac:PartyTaxScheme")
                    .Select(t => t.Str("cbc:CompanyID") is { } id
                        ? new Identifier { Value = id, SchemeId = t.Str("cac:TaxScheme/cbc:ID") == "VAT" ? "VA" : "FC" }
                        : null)
                    .OfType<Identifier>().ToList(),
                Contacts = contacts,
            }),
        };
    }

    /// <summary>The deliver-to party: its name, the delivery location's identifier and address.</summary>
    private static Party? DeliverTo(XElement delivery)
    {
        var location = delivery.One("cac:DeliveryLocation");
        var party = delivery.One("cac:DeliveryParty");
        if (location is null && party is null)
            return null;
        return new Party
        {
            Name = party.Str("cac:PartyName/cbc:Name"),
            Identifiers = location.Ids("cbc:ID"),
            PostalAddress = location.One("cac:Address").Map(Address),
        };
    }

    private static PostalAddress Address(XElement address) => new()
    {
        AddressLine1 = address.Str("cbc:StreetName"),
        AddressLine2 = address.Str("cbc:AdditionalStreetName"),
        AddressLine3 = address.Str("cac:AddressLine/cbc:Line"),
        PostCode = address.Str("cbc:PostalZone"),
        City = address.Str("cbc:CityName"),
        CountrySubdivision = address.Str("cbc:CountrySubentity"),
        CountryCode = address.Str("cac:Country/cbc:IdentificationCode"),
    };

    /// <summary>A note; a leading "#CODE#" is its subject code (the EN 16931 UBL binding).</summary>
    private static InvoiceNote Note(XElement note)
    {
        var text = note.Str("") ?? "";
        var end = text.Length > 1 && text[0] == '#' ? text.IndexOf('#', 1) : -1;
        return end < 0
            ? new InvoiceNote { Text = text }
            : new InvoiceNote { SubjectCode = text[1..end], Text = text[(end + 1)..].Trim() };
    }

    private static Period Period(XElement period) =>
        new() { StartDate = period.Date("cbc:StartDate"), EndDate = period.Date("cbc:EndDate") };

    private static ReferencedDocument Reference(XElement document) => new()
    {
        Reference = document.Str("cbc:ID"),
        Name = document.Str("cbc:DocumentDescription"),
        Uri = document.Str("cac:Attachment/cac:ExternalReference/cbc:URI"),
        ReferenceTypeCode = document.Attr("cbc:ID", "schemeID"),
        IssueDate = document.Date("cbc:IssueDate"),
    };

    private static SupportingDocument Supporting(XElement document) => new()
    {
        Reference = document.Str("cbc:ID"),
        Description = document.Str("cbc:DocumentDescription"),
        ExternalLocation = document.Str("cac:Attachment/cac:ExternalReference/cbc:URI"),
        Attachment = document.One("cac:Attachment/cbc:EmbeddedDocumentBinaryObject").Map(Binary),
        Extensions = OrNull(new SupportingDocumentExtensions
        {
            IssueDate = document.Date("cbc:IssueDate"),
            ReferenceTypeCode = document.Attr("cbc:ID", "schemeID"),
        }),
    };

    private static AllowanceCharge AllowanceCharge(XElement element) => new()
    {
        IsCharge = element.Str("cbc:ChargeIndicator") is "true" or "1",
        Amount = element.Dec("cbc:Amount"),
        BaseAmount = element.Dec("cbc:BaseAmount"),
        Percentage = element.Dec("cbc:MultiplierFactorNumeric"),
        Reason = element.Str("cbc:AllowanceChargeReason"),
        VatCategoryCode = element.Str("cac:TaxCategory/cbc:ID"),
        VatRate = element.Dec("cac:TaxCategory/cbc:Percent"),
    };

    /// <summary>A tax category (cac:TaxCategory or cac:ClassifiedTaxCategory) read as a TaxDetail.</summary>
    private static TaxDetail Tax(XElement category) => new()
    {
        RatePercent = category.Dec("cbc:Percent"),
        TypeCode = category.Str("cac:TaxScheme/cbc:ID"),
        CategoryCode = category.Str("cbc:ID"),
        ExemptionReason = category.Str("cbc:TaxExemptionReason"),
        ExemptionReasonCode = category.Str("cbc:TaxExemptionReasonCode"),
    };

    private static VatBreakdownEntry Subtotal(XElement subtotal)
    {
        var detail = subtotal.One("cac:TaxCategory").Map(Tax) ?? new TaxDetail();
        detail.CalculatedAmount = subtotal.Amt("cbc:TaxAmount");
        detail.BasisAmount = subtotal.Amt("cbc:TaxableAmount");
        return Vat(detail);
    }

    private static PaymentInstructions? Payment(XElement root)
    {
        return OrNull(new PaymentInstructions
        {
            PaymentMeansText = root.Attr("cac:PaymentMeans/cbc:PaymentMeansCode", "name"),
            RemittanceInformation = root.Str("cac:PaymentMeans/cbc:PaymentID"),
            CreditTransfers = root.All("cac:PaymentMeans/cac:PayeeFinancialAccount").Select(a => new CreditTransfer
            {
                AccountIdentifier = a.Str("cbc:ID"),
                AccountName = a.Str("cbc:Name"),
                ServiceProviderIdentifier = a.Str("cac:FinancialInstitutionBranch/cbc:ID"),
            }).ToList(),
            PaymentCard = root.One("cac:PaymentMeans/cac:CardAccount")
                .Map(c => new PaymentCard { PrimaryAccountNumber = c.Str("cbc:PrimaryAccountNumberID"), HolderName = c.Str("cbc:HolderName") }),
            DirectDebit = root.Str("cac:PaymentMeans/cac:PaymentMandate/cac:PayerFinancialAccount/cbc:ID") is { } account
                ? new DirectDebit { DebitedAccountIdentifier = account }
                : null,
        });
    }
}
