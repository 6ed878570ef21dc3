// The calling program's part: choose the language, write the readable PDF, and hand on what the
// invoice carries.
using System.Globalization;
using Dalnevia.Language.Resources;
using Dalnevia.Pdf.Invoice;

if (args.Length is < 2 or > 3)
{
    Console.Error.WriteLine("usage: example <invoice.xml|invoice.pdf> <output.pdf> [de|en]");
    return 1;
}

if (args.Length == 3)
{
    CultureInfo culture = CultureInfo.GetCultureInfo(args[2]);
    Resources.Culture = culture;
    CultureInfo.CurrentCulture = culture;
}

InvoiceWriter writer = new InvoiceWriter(args[0]);
writer.Write(args[1]);

Console.WriteLine($"XML from a PDF: {writer.IsZugferd}");
Console.WriteLine($"XML: {writer.GetXml().Length} bytes");
foreach (var attachment in writer.GetAttachments())
{
    Console.WriteLine($"attachment: {attachment.FileName} {attachment.Data?.Length ?? 0} bytes");
}
return 0;
