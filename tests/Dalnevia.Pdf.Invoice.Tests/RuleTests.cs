/*
 * The number formats, code names, text joining and section rendering that the invoice sections
 * rely on are checked here, including what they return for null, blank or unknown input. The
 * shared TestPdf helpers write and read back the PDFs, and Render runs chosen sections over a
 * hand-built model.
 */
using System.Globalization;
using Dalnevia.Pdf.Invoice.Sections;
using En16931.Codes;
using En16931.Model;
using Xunit;

namespace Dalnevia.Pdf.Invoice.Tests;

/// <summary>
/// The rules that the sections rest on, and their error paths.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test starts in English, even after one
    /// has switched to German.
    /// </summary>
    public RuleTests() => TestPdf.Language("en");

    /// <summary>
    /// The format carries as many zeros as the value has decimals: "12.345" has three. The
    /// seven-decimal value gets only six.
    /// </summary>
    [Theory]
    [InlineData("7", "#,0")]
    [InlineData("12.345", "#,0.000")]
    [InlineData("0.1234567", "#,0.000000")]
    public void PrecFmtShowsTheDecimalsThatTheValueNeeds(string value, string format)
    {
        Assert.Equal(format, decimal.Parse(value, CultureInfo.InvariantCulture).PrecFmt());
    }

    [Fact]
    public void FmtTreatsAMissingValueInItsOwnWay()
    {
        // A null value prints "--" when formatted alone, but prints nothing when it is formatted
        // with a unit or a name.
        Assert.Equal("--", Fmt.ToString(null, "0.00"));
        Assert.Equal("", Fmt.ToStringWithUnit(null, "0.0", "%"));
        Assert.Equal("", Fmt.ToStringWithName("Basis:", null, "0.00"));
    }

    [Fact]
    public void CodeTextNamesKnownCodesAndPassesOthersThrough()
    {
        // The spaces around " EM " are ignored when the code is looked up.
        Assert.Equal("Electronic mail", CodeText.Name(CodeLists.ElectronicAddressScheme, " EM "));
        Assert.Equal("EM (Electronic mail)", CodeText.Describe(CodeLists.ElectronicAddressScheme, "EM"));
        // An unknown code is returned unchanged rather than as an empty string.
        Assert.Equal("Q99", CodeText.Name(CodeLists.ElectronicAddressScheme, "Q99"));
        Assert.Equal("Q99", CodeText.Describe(CodeLists.ElectronicAddressScheme, "Q99"));
        Assert.Equal("", CodeText.Name(CodeLists.ElectronicAddressScheme, " "));
        Assert.Equal("", CodeText.Describe(CodeLists.ElectronicAddressScheme, ""));
    }

    [Fact]
    public void UnitsTakeTheWordThenTheCodeListThenTheCode()
    {
        Assert.Equal("hours", "HUR".ToUnit());
        Assert.Equal("package", "XPK".ToUnit());
        Assert.Equal("kilowatt hour", "KWH".ToUnit());
        // A unit code with no known name comes back as the code itself.
        Assert.Equal("Q99", "Q99".ToUnit());
    }

    [Fact]
    public void TypeAndTaxCodesAreNamed()
    {
        Assert.Equal("Credit note", "381".Map());
        // An unknown document type code gives an empty string, unlike units, which pass the code
        // through.
        Assert.Equal("", "999".Map());
        // "S" yields an empty name, while "E" yields the code list's English name.
        Assert.Equal("", "S".ToTaxCategoryName());
        Assert.Equal(CodeLists.TaxCategory.GetName("E", CodeLanguage.English), "E".ToTaxCategoryName());
        // The switch to German lasts only for the rest of this test.
        TestPdf.Language("de");
        Assert.Equal("MwSt.", "VAT".ToTaxTypeName());
    }

    [Fact]
    public void CoreTextJoinsAddressesGroupsAndTaxes()
    {
        var address = new PostalAddress { AddressLine1 = "Hauptstraße 1", PostCode = "74226", City = "Nordheim", CountrySubdivision = "BW", CountryCode = "DE" };
        var tax = new TaxDetail
        {
            RatePercent = 19m,
            TypeCode = "VAT",
            CategoryCode = "S",
            CalculatedAmount = new Amount { Value = 19m, CurrencyCode = "EUR" },
            BasisAmount = new Amount { Value = 100m, CurrencyCode = "EUR" },
        };

        // The first address line stands alone. Post code, city, subdivision and country are joined
        // by spaces on the next line.
        Assert.Equal("Hauptstraße 1" + Environment.NewLine + "74226 Nordheim BW DE", CoreText.FormatAddress(address));
        // Null and empty parts are dropped without leaving double spaces.
        Assert.Equal("a b", CoreText.FormatGroup("a", null!, "", "b"));
        // A rate of 19 prints as "19.00%", and the whole tax text ends with a line break.
        Assert.Equal("Tax: 19.00% VAT Amount: 19.00 EUR Basis: 100.00 EUR" + Environment.NewLine, CoreText.FormatTax(tax));
        // A TaxDetail with no values produces no text at all.
        Assert.Equal("", CoreText.FormatTax(new TaxDetail()));
    }

    [Fact]
    public void TotalsNameTheCurrencyOfEachTaxAmount()
    {
        var invoice = new En16931.Model.Invoice();
        invoice.Totals.TaxAmount = new Amount { Value = 19m, CurrencyCode = "EUR" };
        invoice.Totals.TaxAmountInAccountingCurrency = new Amount { Value = 21.5m, CurrencyCode = "USD" };

        string text = TestPdf.Render(invoice, new TotalsSection());

        // Each tax amount is labelled with its own currency code, so EUR and USD appear side by
        // side.
        Assert.Contains("Tax amount (EUR) 19.00 Tax amount (USD) 21.50", text);
    }

    [Fact]
    public void SectionsWithoutTheirDataPrintNothing()
    {
        var invoice = new En16931.Model.Invoice();

        // On an empty model these three sections add no words to the page.
        Assert.Equal("", TestPdf.Render(invoice, new AllowanceChargeSection(), new NotesSection(), new PaymentTermsSection()));
    }

    [Fact]
    public void AFileThatIsNeitherPdfNorInvoiceIsRefused()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<order/>");

        // The constructor itself rejects the file, before any writing is attempted.
        Assert.Throws<InvalidDataException>(() => new InvoiceWriter(file));
    }
}
