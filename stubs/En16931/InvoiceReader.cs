// A replacement for the EN 16931 invoice reader, written for this project from its callers in src/:
// syntax detection, the entry point, and the small XML helpers that the CII and UBL mappers share.

using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using En16931.Model;

namespace En16931;

/// <summary>The XML syntax of an electronic invoice.</summary>
public enum InvoiceSyntax
{
    Unknown,
    Cii,
    Ubl,
}

/// <summary>Reads an EN 16931 invoice from CII or UBL XML.</summary>
public static class InvoiceReader
{
    internal static readonly XNamespace Rsm = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100";
    internal static readonly XNamespace UblInvoice = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
    internal static readonly XNamespace UblCreditNote = "urn:oasis:names:specification:ubl:schema:xsd:CreditNote-2";

    /// <summary>Cii for a CII CrossIndustryInvoice, Ubl for a UBL 2.1 Invoice or CreditNote, else Unknown.</summary>
    public static InvoiceSyntax DetectSyntax(XDocument document)
    {
        var root = document.Root?.Name;
        if (root == Rsm + "CrossIndustryInvoice")
            return InvoiceSyntax.Cii;
        if (root == UblInvoice + "Invoice" || root == UblCreditNote + "CreditNote")
            return InvoiceSyntax.Ubl;
        return InvoiceSyntax.Unknown;
    }

    /// <summary>Loads the XML, detects its syntax and maps it; throws InvalidDataException for anything else.</summary>
    public static Invoice Read(Stream stream)
    {
        XDocument document;
        try
        {
            document = XDocument.Load(stream);
        }
        catch (XmlException e)
        {
            throw new InvalidDataException("The file holds no EN 16931 invoice: it is not well-formed XML.", e);
        }
        return DetectSyntax(document) switch
        {
            InvoiceSyntax.Cii => CiiReader.Read(document.Root!),
            InvoiceSyntax.Ubl => UblReader.Read(document.Root!),
            _ => throw new InvalidDataException(
                $"The file holds no EN 16931 invoice: its root element {document.Root?.Name} is neither a CII nor a UBL invoice."),
        };
    }
}

/// <summary>
/// What the CII and UBL mappers share: path helpers over XElement, and a few small mappings.
/// A path is a '/'-separated list of steps; a step is "prefix:Name"
/// (rsm, ram, udt, qdt, cac, cbc) or a bare name in the CII ram namespace. The empty path is the
/// element itself. Every helper accepts a null element and then finds nothing.
/// </summary>
internal static class Mapping
{
    private static readonly Dictionary<string, XNamespace> Namespaces = new()
    {
        ["rsm"] = InvoiceReader.Rsm,
        ["ram"] = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100",
        ["udt"] = "urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100",
        ["qdt"] = "urn:un:unece:uncefact:data:standard:QualifiedDataType:100",
        ["cac"] = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2",
        ["cbc"] = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2",
    };

    private static XName NameOf(string step)
    {
        var colon = step.IndexOf(':');
        return colon < 0 ? Namespaces["ram"] + step : Namespaces[step[..colon]] + step[(colon + 1)..];
    }

    /// <summary>Every element the path reaches, in document order.</summary>
    public static IEnumerable<XElement> All(this XElement? element, string path)
    {
        IEnumerable<XElement> found = element is null ? [] : [element];
        if (path.Length == 0)
            return found;
        foreach (var step in path.Split('/'))
        {
            var name = NameOf(step);
            found = found.SelectMany(e => e.Elements(name));
        }
        return found;
    }

    public static XElement? One(this XElement? element, string path) => element.All(path).FirstOrDefault();

    /// <summary>The trimmed text of the first element on the path; null when absent or empty.</summary>
    public static string? Str(this XElement? element, string path) => Text(element.One(path));

    public static List<string> Strs(this XElement? element, string path) =>
        element.All(path).Select(Text).OfType<string>().ToList();

    public static string? Attr(this XElement? element, string path, string attribute) =>
        element.One(path)?.Attribute(attribute)?.Value.Trim() is { Length: > 0 } value ? value : null;

    public static decimal? Dec(this XElement? element, string path) => Number(element.One(path));

    public static Amount? Amt(this XElement? element, string path) =>
        element.One(path) is { } e && Number(e) is { } value
            ? new Amount { Value = value, CurrencyCode = e.Attr("", "currencyID") }
            : null;

    public static Quantity? Qty(this XElement? element, string path) =>
        element.One(path) is { } e && Number(e) is { } value
            ? new Quantity { Value = value, UnitCode = e.Attr("", "unitCode") ?? "" }
            : null;

    public static Identifier? Id(this XElement? element, string path, string schemeAttribute = "schemeID") =>
        element.One(path).Map(e => ToId(e, schemeAttribute));

    public static List<Identifier> Ids(this XElement? element, string path, string schemeAttribute = "schemeID") =>
        element.All(path).Select(e => ToId(e, schemeAttribute)).OfType<Identifier>().ToList();

    /// <summary>
    /// A date: the element's own text or that of its child (CII udt/qdt:DateTimeString or DateString),
    /// as yyyyMMdd (format 102) or yyyy-MM-dd (UBL).
    /// </summary>
    public static DateOnly? Date(this XElement? element, string path)
    {
        var e = element.One(path);
        var text = Text(e?.Elements().FirstOrDefault() ?? e);
        if (text is null)
            return null;
        if (text.Length > 10 && text[4] == '-')
            text = text[..10]; // a UBL date with a time zone
        return DateOnly.TryParseExact(text, ["yyyyMMdd", "yyyy-MM-dd"], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateOnly date)
            ? date
            : throw new FormatException($"'{text}' in {e!.Name.LocalName} is not a date of the form yyyyMMdd or yyyy-MM-dd.");
    }

    /// <summary>Maps the element when there is one.</summary>
    public static T? Map<T>(this XElement? element, Func<XElement, T?> map) where T : class =>
        element is null ? null : map(element);

    /// <summary>The object, or null when none of its properties holds a value or a non-empty list.</summary>
    public static T? OrNull<T>(T value) where T : class =>
        typeof(T).GetProperties().Any(p => p.GetValue(value) switch
        {
            null => false,
            string s => s.Length > 0,
            System.Collections.ICollection c => c.Count > 0,
            _ => true,
        })
            ? value
            : null;

    /// <summary>
    /// Of the tax totals, the one in the invoice currency, and the one in the tax (accounting)
    /// currency when that differs; each tells its currency by the @currencyID of the amount on the path.
    /// </summary>
    public static (XElement? Main, XElement? InTaxCurrency) TaxTotals(
        IEnumerable<XElement> totals, string amountPath, string? taxCurrency, string? currency)
    {
        var list = totals.ToList();
        var inTaxCurrency = taxCurrency is null || taxCurrency == currency
            ? null
            : list.Find(t => t.Attr(amountPath, "currencyID") == taxCurrency);
        return (list.Find(t => t != inTaxCurrency), inTaxCurrency);
    }

    /// <summary>A base64 binary object with its mimeCode and filename.</summary>
    public static Attachment Binary(XElement binary) => new()
    {
        Content = binary.Str("") is { } text ? Convert.FromBase64String(text) : null,
        MimeCode = binary.Attr("", "mimeCode"),
        FileName = binary.Attr("", "filename"),
    };

    /// <summary>The line's VAT: rate and category of its first tax.</summary>
    public static LineVat LineVat(List<TaxDetail> taxes) =>
        taxes.FirstOrDefault() is { } first ? new() { Rate = first.RatePercent, CategoryCode = first.CategoryCode } : new();

    /// <summary>A VAT breakdown entry from its tax element read in full.</summary>
    public static VatBreakdownEntry Vat(TaxDetail tax) => new()
    {
        TaxableAmount = tax.BasisAmount?.Value,
        TaxAmount = tax.CalculatedAmount?.Value,
        CategoryCode = tax.CategoryCode,
        CategoryRate = tax.RatePercent,
        ExemptionReasonText = tax.ExemptionReason,
        ExemptionReasonCode = tax.ExemptionReasonCode ?? "",
        Detail = tax,
    };

    private static string? Text(XElement? element) =>
        element?.Value.Trim() is { Length: > 0 } text ? text : null;

    private static decimal? Number(XElement? element) =>
        Text(element) is not { } text ? null
        : decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal value) ? value
        : throw new FormatException($"'{text}' in {element!.Name.LocalName} is not a number.");

    private static Identifier? ToId(XElement element, string schemeAttribute) =>
        Text(element) is { } value
            ? new Identifier { Value = value, SchemeId = element.Attr("", schemeAttribute) ?? "" }
            : null;
}
