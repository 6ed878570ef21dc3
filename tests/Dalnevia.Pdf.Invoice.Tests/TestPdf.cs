using System.Globalization;
using Dalnevia.Language.Resources;
using Dalnevia.Pdf.Invoice;
using Dalnevia.Pdf.Invoice.Sections;
using Xunit;

// Resources.Culture is one static setting, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalnevia.Pdf.Invoice.Tests;

/// <summary>
/// Test data, PDFs that carry files, and the text of a written PDF.
/// </summary>
internal static class TestPdf
{
    public static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);

    public static byte[] Bytes(string name) => File.ReadAllBytes(Data(name));

    /// <summary>Sets the printed language and the culture of dates and numbers.</summary>
    public static void Language(string name)
    {
        CultureInfo culture = CultureInfo.GetCultureInfo(name);
        Resources.Culture = culture;
        CultureInfo.CurrentCulture = culture;
    }

    /// <summary>Writes the invoice in the given language and returns the words of the PDF.</summary>
    public static string Write(InvoiceWriter writer, string language = "en")
    {
        Language(language);
        string output = TempPdf();
        writer.Write(output);
        return Text(output);
    }

    /// <summary>Runs the given sections over an invoice model.</summary>
    public static string Render(En16931.Model.Invoice invoice, params IInvoiceSection[] sections)
    {
        Language("en");
        string output = TempPdf();
        var pdf = new iText.Kernel.Pdf.PdfDocument(new iText.Kernel.Pdf.PdfWriter(output));
        var document = new iText.Layout.Document(pdf);
        pdf.AddNewPage();
        var context = new InvoiceContext(invoice, "test.xml");
        foreach (IInvoiceSection section in sections)
        {
            section.Write(document, context);
        }
        document.Close();
        return Text(output);
    }

    private static string TempPdf() => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");

    public static string Text(string pdf)
    {
        using var document = UglyToad.PdfPig.PdfDocument.Open(pdf);
        return string.Join(" ", document.GetPages().SelectMany(page => page.GetWords()).Select(word => word.Text));
    }

    /// <summary>A one-page PDF that carries the given files, made with PDFsharp.</summary>
    public static string Attach(params (string Name, byte[] Data)[] files)
    {
        string output = TempPdf();
        using var pdf = new PdfSharp.Pdf.PdfDocument();
        pdf.AddPage();
        foreach (var (name, data) in files)
        {
            pdf.AddEmbeddedFile(name, new MemoryStream(data));
        }
        pdf.Save(output);
        return output;
    }
}
