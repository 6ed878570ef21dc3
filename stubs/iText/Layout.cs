// A replacement for the iText 9 PDF library, written for this project from its callers; the work
// is handed on to PDFsharp-MigraDoc. This file: the document that lays the elements out with
// MigraDoc and saves the PDF, and the canvas that draws into an area of a page.
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout.Element;
using MigraDoc.DocumentObjectModel;
using MigraDoc.Rendering;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using MDocument = MigraDoc.DocumentObjectModel.Document;

namespace iText.Layout;

/// <summary>Lays out what is added, in order, on A4 pages with 36 pt margins.</summary>
public class Document
{
    private readonly PdfDocument pdf;
    private readonly List<IBlockElement> elements = [];

    public Document(PdfDocument pdfDoc) => pdf = pdfDoc;

    public void Add(IBlockElement element) => elements.Add(element);

    /// <summary>Lays everything out, draws what canvases added to pages, and saves the PDF.</summary>
    public void Close()
    {
        var (document, section) = Pages.Create();
        foreach (IBlockElement element in elements)
            element.Render(section.Elements, Pages.Width - 2 * Pages.Margin, 12);
        var renderer = new PdfDocumentRenderer { Document = document };
        renderer.RenderDocument();
        var output = renderer.PdfDocument;
        while (output.PageCount < Math.Max(1, pdf.Pages.Count))
            output.AddPage().Size = PdfSharp.PageSize.A4;
        foreach (PdfPage page in pdf.Pages.Where(page => page.Drawings.Count > 0))
            Pages.Draw(output.Pages[page.Index], page.Drawings);
        output.Save(pdf.Path ?? throw new InvalidOperationException("The document has no writer."));
    }
}

/// <summary>Draws elements inside an area of one page when the document is written.</summary>
public class Canvas
{
    private readonly PdfPage page;
    private readonly Rectangle area;

    public Canvas(iText.Kernel.Pdf.Canvas.PdfCanvas pdfCanvas, Rectangle rootArea)
    {
        page = pdfCanvas.Page;
        area = rootArea;
    }

    public void Add(IBlockElement element) => page.Drawings.Add((area, element));
}

/// <summary>The MigraDoc page set-up and the fonts every document shares.</summary>
internal static class Pages
{
    public const double Width = 595.28, Height = 841.89, Margin = 36;

    private static readonly object FontLock = new();

    /// <summary>A MigraDoc document with one A4 section, 12-point DejaVu Sans text.</summary>
    public static (MDocument, Section) Create()
    {
        lock (FontLock)
            GlobalFontSettings.FontResolver ??= new DejaVuFonts();
        var document = new MDocument();
        var normal = document.Styles[StyleNames.Normal]!;
        normal.Font.Name = "DejaVu Sans";
        normal.Font.Size = 12;
        normal.ParagraphFormat.SpaceAfter = 4;
        Section section = document.AddSection();
        section.PageSetup.PageWidth = Width;
        section.PageSetup.PageHeight = Height;
        section.PageSetup.TopMargin = section.PageSetup.BottomMargin = Margin;
        section.PageSetup.LeftMargin = section.PageSetup.RightMargin = Margin;
        return (document, section);
    }

    /// <summary>Draws each element at the top of its area, an area being measured from the page's lower left.</summary>
    public static void Draw(PdfSharp.Pdf.PdfPage page, List<(Rectangle Area, IBlockElement Element)> drawings)
    {
        var (document, section) = Create();
        var frames = drawings.Select(drawing =>
        {
            var table = section.AddTable();
            table.LeftPadding = table.RightPadding = 0;
            table.AddColumn(drawing.Area.Width);
            drawing.Element.Render(table.AddRow().Cells[0].Elements, drawing.Area.Width, 12);
            return (drawing.Area, table);
        }).ToList();
        var renderer = new DocumentRenderer(document);
        renderer.PrepareDocument();
        using XGraphics graphics = XGraphics.FromPdfPage(page);
        foreach (var (area, table) in frames)
            renderer.RenderObject(graphics, area.X, page.Height.Point - area.Y - area.Height, area.Width, table);
    }

    /// <summary>Serves DejaVu Sans and DejaVu Sans Bold for every family, so umlauts, ß and € print.</summary>
    private sealed class DejaVuFonts : IFontResolver
    {
        private const string Folder = "/usr/share/fonts/truetype/dejavu/";

        public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic)
            => new(bold ? "DejaVuSans-Bold" : "DejaVuSans");

        public byte[]? GetFont(string faceName) => File.ReadAllBytes(Folder + faceName + ".ttf");
    }
}
