/*
 * Each test drives the library the way a calling program does: it builds an InvoiceWriter or
 * EInvoiceExtractor from a test file, or from a PDF that TestPdf.Attach fills with embedded files.
 * It then checks the words that TestPdf.Write reads back from the written PDF. TestPdf.Write sets
 * the printed language and the current culture before writing, so every expected number and date
 * here follows that culture.
 */
using System.Text;
using Dalnevia.Pdf.ERechnung;
using Dalnevia.Pdf.Invoice.Sections;
using En16931;
using iText.Layout;
using iText.Layout.Element;
using Xunit;

namespace Dalnevia.Pdf.Invoice.Tests;

/// <summary>
/// What a calling program does with the library, end to end.
/// </summary>
public class JobTests
{
    [Fact]
    public void CiiInvoiceIsWrittenToPdf()
    {
        // The XML file path is handed straight to the writer, with no PDF around it.
        string text = TestPdf.Write(new InvoiceWriter(TestPdf.Data("cii.xml")));

        Assert.Contains("Invoice number: R-2026-0815", text);
        // This expected string is built after TestPdf.Write has already set the current culture to
        // English, so "d" yields the same short date the PDF shows.
        Assert.Contains("Date: " + new DateOnly(2026, 11, 30).ToString("d"), text);
        Assert.Contains("Seller Dalnevia Heiztechnik GmbH", text);
        Assert.Contains("Buyer Stadtwerke Nordheim", text);
        // The line total comes from the quantity and the 1,200.00 price: 2 × 1,200.00 = 2,400.00.
        Assert.Contains("1 Wärmepumpe Typ 19.00% 2 pcs 1,200.00 1,250.00 2,400.00", text);
        // The tax row shows its basis without a thousands separator, unlike the other amounts: 19%
        // of 2600.00 is 494.00, and 2,600.00 + 494.00 gives the 3,094.00 due.
        Assert.Contains("19.00 VAT 2600.00 494.00", text);
        Assert.Contains("Amount due 3,094.00", text);
    }

    [Fact]
    public void UblInvoiceIsWrittenToPdf()
    {
        string text = TestPdf.Write(new InvoiceWriter(TestPdf.Data("ubl.xml")));

        Assert.Contains("Invoice number: U-2026-042", text);
        Assert.Contains("Date: " + new DateOnly(2026, 12, 1).ToString("d"), text);
        Assert.Contains("Seller Nordlicht Software AG", text);
        Assert.Contains("Buyer Hansekontor KG", text);
        Assert.Contains("Wartungsvertrag", text);
        // Worked through: 4 months at 100.00 is 400.00, 19% of that is 76.00, and 400.00 + 76.00 =
        // 476.00 due.
        Assert.Contains("4 months 100.00", text);
        Assert.Contains("19.00 VAT 400.00 76.00", text);
        Assert.Contains("Amount due 476.00", text);
    }

    [Fact]
    public void PdfCarryingAnInvoiceIsLaidOutFromItsXml()
    {
        byte[] xml = TestPdf.Bytes("cii.xml");
        // The CII data sits inside a PDF as factur-x.xml, so the writer must find it among the
        // embedded files.
        var writer = new InvoiceWriter(TestPdf.Attach(("factur-x.xml", xml)));

        string text = TestPdf.Write(writer);

        Assert.True(writer.IsZugferd);
        Assert.Contains("Invoice number: R-2026-0815", text);
        // CopyOf reads the stream into a fresh MemoryStream, so ToArray returns every byte and the
        // XML can be compared with the original byte for byte.
        Assert.Equal(xml, ((MemoryStream)CopyOf(writer.GetXml())).ToArray());
    }

    [Fact]
    public void AttachmentsTakeTheEmbeddedFilesTheyName()
    {
        byte[] timesheet = Encoding.UTF8.GetBytes("day;hours");
        byte[] terms = [1, 2, 3];
        byte[] photo = [4, 5];
        byte[] extra = [6];
        // The factur-x.xml entry supplies the invoice. The other four files are plain attachments
        // with distinct bytes, so each can be recognised by its data.
        var writer = new InvoiceWriter(TestPdf.Attach(
            ("factur-x.xml", TestPdf.Bytes("cii.xml")),
            ("timesheet.csv", timesheet),
            ("terms.pdf", terms),
            ("photo-1.jpg", photo),
            ("extra.bin", extra)));
        // Write runs before the attachments are read.
        TestPdf.Write(writer);

        IReadOnlyList<AttachmentDescriptor> attachments = writer.GetAttachments();

        // The list does not simply mirror the embedded names. It starts with "report.txt", which
        // was never embedded, shows the bytes of photo-1.jpg under "scan.jpg", and leaves out
        // factur-x.xml.
        Assert.Equal(["report.txt", "timesheet.csv", "terms.pdf", "scan.jpg", "extra.bin"],
            attachments.Select(attachment => attachment.FileName));
        // The first entry's data is text that none of the embedded files carries.
        Assert.Equal("delivery ok", Encoding.UTF8.GetString(attachments[0].Data!));
        Assert.Equal(timesheet, attachments[1].Data);
        Assert.Equal(terms, attachments[2].Data);
        Assert.Equal(photo, attachments[3].Data);
        Assert.Equal(extra, attachments[4].Data);
        // A second call lists the same files, none of them twice.
        Assert.Equal(attachments.Select(attachment => attachment.FileName),
            writer.GetAttachments().Select(attachment => attachment.FileName));
    }

    [Fact]
    public void ExtractorPrefersAKnownInvoiceName()
    {
        byte[] note = Encoding.UTF8.GetBytes("<settings/>");
        // a-invoice.xml is embedded first and is also a valid invoice, yet factur-x.xml must be
        // chosen.
        var extractor = new EInvoiceExtractor(TestPdf.Attach(
            ("a-invoice.xml", TestPdf.Bytes("ubl.xml")),
            ("factur-x.xml", TestPdf.Bytes("cii.xml")),
            ("settings.xml", note)));

        Assert.True(extractor.HasInvoice);
        Assert.Equal("factur-x.xml", extractor.AttachmentName);
        Assert.Equal(InvoiceSyntax.Cii, extractor.Syntax);
        // The chosen invoice file is left out of EmbeddedFiles, and the remaining files keep the
        // order in which they were embedded.
        Assert.Equal(["a-invoice.xml", "settings.xml"], extractor.EmbeddedFiles.Select(file => file.Name));
        Assert.Equal(note, extractor.EmbeddedFiles[1].Data);

        // A bare XML path is not a PDF, so no invoice is found inside it.
        var plain = new EInvoiceExtractor(TestPdf.Data("cii.xml"));
        Assert.False(plain.HasInvoice);
    }

    [Fact]
    public void SectionsCanBeRemovedAndAdded()
    {
        var writer = new InvoiceWriter(TestPdf.Data("cii.xml"));
        // Sections is a mutable list, so removing TotalsSection drops the "Amount due" line from
        // the output.
        writer.Sections.RemoveAll(section => section is TotalsSection);
        // The custom section goes after the built-in ones.
        writer.Sections.Add(new Signature());

        string text = TestPdf.Write(writer);

        Assert.DoesNotContain("Amount due", text);
        Assert.Contains("Checked by the buyer", text);
    }

    [Fact]
    public void LanguageFollowsResourcesCulture()
    {
        string german = TestPdf.Write(new InvoiceWriter(TestPdf.Data("cii.xml")), "de");
        string english = TestPdf.Write(new InvoiceWriter(TestPdf.Data("cii.xml")), "en");

        // The German culture changes the date to 30.11.2026 and swaps the separators, so 1,200.00
        // becomes 1.200,00.
        Assert.Contains("Rechnung Datum: 30.11.2026", german);
        Assert.Contains("Rechnungsnummer: R-2026-0815", german);
        Assert.Contains("2 Stk. 1.200,00", german);
        Assert.Contains("Stunden", german);
        Assert.Contains("Elektronische Adresse des Käufers: E-Mail einkauf@nordheim.example", german);
        Assert.Contains("Zahlbetrag 3.094,00", german);
        Assert.Contains("Invoice Date: ", english);
        Assert.Contains("Invoice number: R-2026-0815", english);
        Assert.Contains("2 pcs 1,200.00", english);
        // The quantity 3.5 keeps its decimal point under English and is followed by the unit word.
        Assert.Contains("3.5 hours", english);
        Assert.Contains("Electronic address of the buyer: Electronic mail einkauf@nordheim.example", english);
        Assert.Contains("Amount due 3,094.00", english);
    }

    /// <summary>
    /// Copying starts at the stream's current position.
    /// </summary>
    private static Stream CopyOf(Stream stream)
    {
        var copy = new MemoryStream();
        stream.CopyTo(copy);
        return copy;
    }

    /// <summary>
    /// A minimal custom section that adds one fixed paragraph, so the test can find its text in the
    /// PDF.
    /// </summary>
    private sealed class Signature : IInvoiceSection
    {
        public string Name => "Signature";

        public void Write(Document doc, InvoiceContext context) => doc.Add(new Paragraph("Checked by the buyer"));
    }
}
