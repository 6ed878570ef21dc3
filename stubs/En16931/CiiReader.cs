// A replacement for the CII (UN/CEFACT CrossIndustryInvoice D16B) mapping of the EN 16931 reader,
// written for this project from its callers in src/. Bare path steps are in the ram namespace.

using System.Xml.Linq;
using En16931.Model;
using En16931.Model.Extended;
using static En16931.Mapping;

namespace En16931;

internal static class CiiReader
{
    private const string SupportingDocumentType = "916";

    public static Invoice Read(XElement root)
    {
        var ed = root.One("rsm:ExchangedDocument");
        var tx = root.One("rsm:SupplyChainTradeTransaction");
        var hta = tx.One("ApplicableHeaderTradeAgreement");
        var htd = tx.One("ApplicableHeaderTradeDelivery");
        var hts = tx.One("ApplicableHeaderTradeSettlement");
        var currency = hts.Str("InvoiceCurrencyCode");
        var documents = hta.All("AdditionalReferencedDocument").ToList();
        var allowancesCharges = hts.All("SpecifiedTradeAllowanceCharge").Select(AllowanceCharge).ToList();

        var seller = hta.One("SellerTradeParty").Map(Party);
        if (seller is not null)
            seller.BankAssignedCreditorIdentifier = hts.Str("CreditorReferenceID");

        return new Invoice
        {
            InvoiceNumber = ed.Str("ID"),
            InvoiceTypeCode = ed.Str("TypeCode"),
            IssueDate = ed.Date("IssueDateTime"),
            Notes = ed.All("IncludedNote").Select(Note).ToList(),
            CurrencyCode = currency,
            BuyerReference = hta.Str("BuyerReference"),
            PurchaseOrderReference = hta.Str("BuyerOrderReferencedDocument/IssuerAssignedID"),
            SalesOrderReference = hta.Str("SellerOrderReferencedDocument/IssuerAssignedID"),
            ContractReference = hta.Str("ContractReferencedDocument/IssuerAssignedID"),
            ProjectReference = hta.Str("SpecifiedProcuringProject/ID"),
            BuyerAccountingReference = hts.Str("ReceivableSpecifiedTradeAccountingAccount/ID"),
            Seller = seller,
            Buyer = hta.One("BuyerTradeParty").Map(Party),
            SellerTaxRepresentative = hta.One("SellerTaxRepresentativeTradeParty").Map(Party),
            Payee = hts.One("PayeeTradeParty").Map(Party),
            Delivery = htd.One("ActualDeliverySupplyChainEvent/OccurrenceDateTime")
                .Map(e => new DeliveryInformation { ActualDeliveryDate = e.Date("") }),
            InvoicingPeriod = hts.One("BillingSpecifiedPeriod").Map(Period),
            PrecedingInvoiceReferences = hts.All("InvoiceReferencedDocument").Select(Preceding).ToList(),
            SupportingDocuments = documents.Where(d => d.Str("TypeCode") == SupportingDocumentType).Select(Supporting).ToList(),
            Allowances = allowancesCharges.FindAll(a => !a.IsCharge),
            Charges = allowancesCharges.FindAll(a => a.IsCharge),
            VatBreakdown = hts.All("ApplicableTradeTax").Select(Tax).Select(Vat).ToList(),
            Totals = Totals(hts.One("SpecifiedTradeSettlementHeaderMonetarySummation"), hts.Str("TaxCurrencyCode"), currency),
            PaymentInstructions = Payment(hts),
            Lines = tx.All("IncludedSupplyChainTradeLineItem").Select(Line).ToList(),
            Extensions = OrNull(new InvoiceExtensions
            {
                Title = ed.Str("Name"),
                Invoicee = hts.One("InvoiceeTradeParty").Map(Party),
                ShipTo = htd.One("ShipToTradeParty").Map(Party),
                ShipFrom = htd.One("ShipFromTradeParty").Map(Party),
                DeliveryNote = htd.One("DeliveryNoteReferencedDocument").Map(Reference),
                DespatchAdvice = htd.One("DespatchAdviceReferencedDocument").Map(Reference),
                TransportModeCodes = htd.Strs("RelatedSupplyChainConsignment/SpecifiedLogisticsTransportMovement/ModeCode"),
                Quotation = hta.One("QuotationReferencedDocument").Map(Reference),
                AdditionalDocuments = documents.Where(d => d.Str("TypeCode") != SupportingDocumentType).Select(Reference).ToList(),
                ProjectName = hta.Str("SpecifiedProcuringProject/Name"),
                PurchaseOrderDate = hta.Date("BuyerOrderReferencedDocument/FormattedIssueDateTime"),
                SalesOrderName = hta.Str("SellerOrderReferencedDocument/Name"),
                AccountingAccountTypeCode = hts.Str("ReceivableSpecifiedTradeAccountingAccount/TypeCode"),
                PaymentTerms = hts.All("SpecifiedTradePaymentTerms").Select(PaymentTerm).ToList(),
                LogisticsServiceCharges = hts.All("SpecifiedLogisticsServiceCharge").Select(s => new LogisticsServiceCharge
                {
                    Description = s.Str("Description"),
                    Amount = s.Amt("AppliedAmount"),
                    Tax = s.All("AppliedTradeTax").Select(Tax).ToList(),
                }).ToList(),
                AdvancePayments = hts.All("SpecifiedAdvancePayment").Select(a => new AdvancePayment
                {
                    PaidAmount = a.Amt("PaidAmount"),
                    ReceivedDate = a.Date("FormattedReceivedDateTime"),
                    IncludedTax = a.All("IncludedTradeTax").Select(Tax).ToList(),
                    Invoice = a.One("InvoiceSpecifiedReferencedDocument").Map(Reference),
                }).ToList(),
                TaxCurrencyExchange = hts.One("TaxApplicableTradeCurrencyExchange").Map(x => new TaxCurrencyExchange
                {
                    SourceCurrencyCode = x.Str("SourceCurrencyCode"),
                    TargetCurrencyCode = x.Str("TargetCurrencyCode"),
                    Rate = x.Dec("ConversionRate"),
                    RateDate = x.Date("ConversionRateDateTime"),
                }),
            }),
        };
    }

    private static InvoiceLine Line(XElement line)
    {
        var document = line.One("AssociatedDocumentLineDocument");
        var agreement = line.One("SpecifiedLineTradeAgreement");
        var delivery = line.One("SpecifiedLineTradeDelivery");
        var settlement = line.One("SpecifiedLineTradeSettlement");
        var net = agreement.One("NetPriceProductTradePrice");
        var gross = agreement.One("GrossPriceProductTradePrice");
        var taxes = settlement.All("ApplicableTradeTax").Select(Tax).ToList();
        var allowancesCharges = settlement.All("SpecifiedTradeAllowanceCharge").Select(AllowanceCharge).ToList();

        return new InvoiceLine
        {
            Id = document.Str("LineID"),
            Note = document.Str("IncludedNote/Content"),
            InvoicedQuantity = delivery.Qty("BilledQuantity"),
            NetAmount = settlement.Dec("SpecifiedTradeSettlementLineMonetarySummation/LineTotalAmount"),
            Period = settlement.One("BillingSpecifiedPeriod").Map(Period),
            BuyerAccountingReference = settlement.Str("ReceivableSpecifiedTradeAccountingAccount/ID"),
            Allowances = allowancesCharges.FindAll(a => !a.IsCharge),
            Charges = allowancesCharges.FindAll(a => a.IsCharge),
            Vat = LineVat(taxes),
            Price = new PriceDetails
            {
                NetPrice = net.Dec("ChargeAmount"),
                GrossPrice = gross.Dec("ChargeAmount"),
                Extensions = OrNull(new PriceExtensions
                {
                    NetBaseQuantity = net.Qty("BasisQuantity"),
                    GrossBaseQuantity = gross.Qty("BasisQuantity"),
                    GrossPriceAllowances = gross.All("AppliedTradeAllowanceCharge").Select(AllowanceCharge).ToList(),
                }),
            },
            Item = Item(line.One("SpecifiedTradeProduct")),
            Extensions = OrNull(new InvoiceLineExtensions
            {
                Notes = document.All("IncludedNote").Select(Note).ToList(),
                Tax = taxes,
                AccountingAccountTypeCode = settlement.Str("ReceivableSpecifiedTradeAccountingAccount/TypeCode"),
                ActualDeliveryDate = delivery.Date("ActualDeliverySupplyChainEvent/OccurrenceDateTime"),
                ShipTo = delivery.One("ShipToTradeParty").Map(Party),
                DeliveryNote = delivery.One("DeliveryNoteReferencedDocument").Map(Reference),
                PurchaseOrder = agreement.One("BuyerOrderReferencedDocument").Map(Reference),
                Contract = agreement.One("ContractReferencedDocument").Map(Reference),
                Quotation = agreement.One("QuotationReferencedDocument").Map(Reference),
                Documents = agreement.All("AdditionalReferencedDocument").Select(Supporting).ToList(),
            }),
        };
    }

    private static LineItem Item(XElement? product)
    {
        var classifications = product.All("DesignatedProductClassification").ToList();
        var classNames = classifications.Select(c => c.Str("ClassName")).ToList();
        return new LineItem
        {
            Name = product.Str("Name"),
            Description = product.Str("Description"),
            SellerIdentifier = product.Str("SellerAssignedID"),
            BuyerIdentifier = product.Str("BuyerAssignedID"),
            StandardIdentifier = product.Id("GlobalID"),
            CountryOfOrigin = product.Str("OriginTradeCountry/ID"),
            Attributes = product.All("ApplicableProductCharacteristic")
                .Select(c => new ItemAttribute { Name = c.Str("Description"), Value = c.Str("Value") }).ToList(),
            ClassificationIdentifiers = classifications.Select(c => c.Id("ClassCode", "listID") ?? new Identifier()).ToList(),
            Extensions = OrNull(new LineItemExtensions
            {
                ClassificationNames = classNames.Any(n => n is not null) ? classNames : [],
                Instances = product.All("IndividualTradeProductInstance")
                    .Select(i => new ProductInstance { BatchId = i.Str("BatchID"), SerialId = i.Str("SupplierAssignedSerialID") }).ToList(),
                IncludedProducts = product.All("IncludedReferencedProduct").Select(p => new IncludedProduct
                {
                    Name = p.Str("Name"),
                    Description = p.Str("Description"),
                    SellerIdentifier = p.Str("SellerAssignedID"),
                    BuyerIdentifier = p.Str("BuyerAssignedID"),
                    IndustryIdentifier = p.Str("IndustryAssignedID"),
                    GlobalIdentifiers = p.Ids("GlobalID"),
                    UnitQuantity = p.Qty("UnitQuantity"),
                }).ToList(),
            }),
        };
    }

    private static Party Party(XElement party)
    {
        var contacts = party.All("DefinedTradeContact").Select(c => new Contact
        {
            Name = c.Str("PersonName"),
            Telephone = c.Str("TelephoneUniversalCommunication/CompleteNumber"),
            Email = c.Str("EmailURIUniversalCommunication/URIID"),
            Extensions = OrNull(new ContactExtensions
            {
                DepartmentName = c.Str("DepartmentName"),
                Fax = c.Str("FaxUniversalCommunication/CompleteNumber"),
            }),
        }).ToList();

        return new Party
        {
            Name = party.Str("Name"),
            TradingName = party.Str("SpecifiedLegalOrganization/TradingBusinessName"),
            Identifiers = party.Ids("ID"),
            LegalRegistrationIdentifier = party.Id("SpecifiedLegalOrganization/ID"),
            AdditionalLegalInformation = party.Str("Description"),
            PostalAddress = party.One("PostalTradeAddress").Map(Address),
            Contact = contacts.FirstOrDefault(),
            ElectronicAddress = party.Id("URIUniversalCommunication/URIID"),
            Extensions = OrNull(new PartyExtensions
            {
                GlobalIdentifiers = party.Ids("GlobalID"),
                TaxRegistrations = party.Ids("SpecifiedTaxRegistration/ID"),
                LegalOrganizationAddress = party.One("SpecifiedLegalOrganization/PostalTradeAddress").Map(Address),
                Contacts = contacts,
                ElectronicAddressNumber = party.Str("URIUniversalCommunication/CompleteNumber"),
            }),
        };
    }

    private static PostalAddress Address(XElement address) => new()
    {
        PostCode = address.Str("PostcodeCode"),
        AddressLine1 = address.Str("LineOne"),
        AddressLine2 = address.Str("LineTwo"),
        AddressLine3 = address.Str("LineThree"),
        City = address.Str("CityName"),
        CountryCode = address.Str("CountryID"),
        CountrySubdivision = address.Str("CountrySubDivisionName"),
    };

    private static InvoiceNote Note(XElement note) => new()
    {
        Text = note.Str("Content"),
        SubjectCode = note.Str("SubjectCode") ?? "",
        Extensions = OrNull(new InvoiceNoteExtensions { ContentCode = note.Str("ContentCode") }),
    };

    private static Period Period(XElement period) =>
        new() { StartDate = period.Date("StartDateTime"), EndDate = period.Date("EndDateTime") };

    private static ReferencedDocument Reference(XElement document) => new()
    {
        Reference = document.Str("IssuerAssignedID"),
        Name = document.Str("Name"),
        Uri = document.Str("URIID"),
        LineId = document.Str("LineID"),
        ReferenceTypeCode = document.Str("ReferenceTypeCode"),
        IssueDate = document.Date("FormattedIssueDateTime"),
    };

    private static PrecedingInvoiceReference Preceding(XElement document)
    {
        var reference = Reference(document);
        return new PrecedingInvoiceReference
        {
            InvoiceNumber = reference.Reference,
            IssueDate = reference.IssueDate,
            Extensions = OrNull(new PrecedingInvoiceReferenceExtensions
            {
                Name = reference.Name,
                Uri = reference.Uri,
                ReferenceTypeCode = reference.ReferenceTypeCode,
                LineId = reference.LineId,
            }),
        };
    }

    private static SupportingDocument Supporting(XElement document) => new()
    {
        Reference = document.Str("IssuerAssignedID"),
        Description = document.Str("Name"),
        ExternalLocation = document.Str("URIID"),
        Attachment = document.One("AttachmentBinaryObject").Map(Binary),
        Extensions = OrNull(new SupportingDocumentExtensions
        {
            IssueDate = document.Date("FormattedIssueDateTime"),
            LineId = document.Str("LineID"),
            ReferenceTypeCode = document.Str("ReferenceTypeCode"),
        }),
    };

    private static AllowanceCharge AllowanceCharge(XElement element) => new()
    {
        IsCharge = element.Str("ChargeIndicator/udt:Indicator") is "true" or "1",
        Amount = element.Dec("ActualAmount"),
        BaseAmount = element.Dec("BasisAmount"),
        Percentage = element.Dec("CalculationPercent"),
        Reason = element.Str("Reason"),
        VatCategoryCode = element.Str("CategoryTradeTax/CategoryCode"),
        VatRate = element.Dec("CategoryTradeTax/RateApplicablePercent"),
    };

    private static TaxDetail Tax(XElement tax) => new()
    {
        RatePercent = tax.Dec("RateApplicablePercent"),
        TypeCode = tax.Str("TypeCode"),
        CategoryCode = tax.Str("CategoryCode"),
        CalculatedAmount = tax.Amt("CalculatedAmount"),
        BasisAmount = tax.Amt("BasisAmount"),
        LineTotalBasisAmount = tax.Amt("LineTotalBasisAmount"),
        AllowanceChargeBasisAmount = tax.Amt("AllowanceChargeBasisAmount"),
        ExemptionReason = tax.Str("ExemptionReason"),
        ExemptionReasonCode = tax.Str("ExemptionReasonCode"),
        TaxPointDate = tax.Date("TaxPointDate"),
    };

    private static DocumentTotals Totals(XElement? sum, string? taxCurrency, string? currency)
    {
        var (taxTotal, inTaxCurrency) = TaxTotals(sum.All("TaxTotalAmount"), "", taxCurrency, currency);
        return new DocumentTotals
        {
            LineTotalAmount = sum.Dec("LineTotalAmount"),
            ChargeTotalAmount = sum.Dec("ChargeTotalAmount"),
            AllowanceTotalAmount = sum.Dec("AllowanceTotalAmount"),
            TaxExclusiveAmount = sum.Dec("TaxBasisTotalAmount"),
            TaxAmount = taxTotal.Amt(""),
            TaxAmountInAccountingCurrency = inTaxCurrency.Amt(""),
            TaxInclusiveAmount = sum.Dec("GrandTotalAmount"),
            PaidAmount = sum.Dec("TotalPrepaidAmount"),
            RoundingAmount = sum.Dec("RoundingAmount"),
            DuePayableAmount = sum.Dec("DuePayableAmount"),
        };
    }

    private static PaymentInstructions? Payment(XElement? settlement)
    {
        const string Means = "SpecifiedTradeSettlementPaymentMeans/";
        var means = settlement.All("SpecifiedTradeSettlementPaymentMeans").ToList();
        return OrNull(new PaymentInstructions
        {
            PaymentMeansText = settlement.Str(Means + "Information"),
            RemittanceInformation = settlement.Str("PaymentReference"),
            CreditTransfers = means.SelectMany(m => m.All("PayeePartyCreditorFinancialAccount")
                .Where(a => a.Str("IBANID") is not null)
                .Select(a => new CreditTransfer
                {
                    AccountIdentifier = a.Str("IBANID"),
                    AccountName = a.Str("AccountName"),
                    ServiceProviderIdentifier = m.Str("PayeeSpecifiedCreditorFinancialInstitution/BICID"),
                })).ToList(),
            PaymentCard = settlement.One(Means + "ApplicableTradeSettlementFinancialCard")
                .Map(c => new PaymentCard { PrimaryAccountNumber = c.Str("ID"), HolderName = c.Str("CardholderName") }),
            DirectDebit = settlement.Str(Means + "PayerPartyDebtorFinancialAccount/IBANID") is { } iban
                ? new DirectDebit { DebitedAccountIdentifier = iban }
                : null,
            Extensions = OrNull(new PaymentInstructionsExtensions
            {
                ProprietaryAccountIdentifiers = settlement.Strs(Means + "PayeePartyCreditorFinancialAccount/ProprietaryID"),
                DebitedAccountName = settlement.Str(Means + "PayerPartyDebtorFinancialAccount/AccountName"),
                DebitedServiceProviderIdentifier = settlement.Str(Means + "PayerSpecifiedDebtorFinancialInstitution/BICID"),
            }),
        });
    }

    private static PaymentTerm PaymentTerm(XElement terms) => new()
    {
        Description = terms.Str("Description"),
        DueDate = terms.Date("DueDateDateTime"),
        DirectDebitMandateReference = terms.Str("DirectDebitMandateID"),
        Discount = terms.One("ApplicableTradePaymentDiscountTerms").Map(c => Condition(c, "ActualDiscountAmount")),
        Penalty = terms.One("ApplicableTradePaymentPenaltyTerms").Map(c => Condition(c, "ActualPenaltyAmount")),
    };

    private static PaymentTermCondition Condition(XElement condition, string amount) => new()
    {
        Percentage = condition.Dec("CalculationPercent"),
        Amount = condition.Amt(amount),
        BasisAmount = condition.Amt("BasisAmount"),
        BasisPeriodDays = condition.Dec("BasisPeriodMeasure"),
        BasisDate = condition.Date("BasisDateTime"),
    };
}
