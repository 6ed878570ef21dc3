// A replacement for the iText 9 PDF library, written for this project from its callers; the work
// is handed on to PDFsharp-MigraDoc. This file: the small kernel namespaces (events, geometry,
// fonts, colours, page canvas).
using iText.Layout.Element;

namespace iText.Commons.Actions
{
    /// <summary>Something that happened to a document.</summary>
    public interface IEvent { }

    /// <summary>Receives events.</summary>
    public interface IEventHandler
    {
        void OnEvent(IEvent @event);
    }
}

namespace iText.Kernel.Pdf.Event
{
    /// <summary>An event about one page of a document.</summary>
    public class PdfDocumentEvent : iText.Commons.Actions.IEvent
    {
        private readonly PdfPage page;

        internal PdfDocumentEvent(PdfPage page) => this.page = page;

        public PdfPage GetPage() => page;
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    /// <summary>Drawing on one page; what is drawn is kept by the page until the document is written.</summary>
    public class PdfCanvas
    {
        internal readonly PdfPage Page;

        public PdfCanvas(PdfPage page) => Page = page;
    }
}

namespace iText.Kernel.Geom
{
    /// <summary>An area of a page in points, measured from the lower left corner.</summary>
    public class Rectangle
    {
        internal readonly float X, Y, Width, Height;

        public Rectangle(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}

namespace iText.Kernel.Font
{
    /// <summary>A font; every font prints as DejaVu Sans, regular or bold.</summary>
    public class PdfFont
    {
        internal readonly bool Bold;

        internal PdfFont(bool bold) => Bold = bold;
    }

    public static class PdfFontFactory
    {
        /// <summary>A standard font by name, such as "Helvetica" or "Helvetica-Bold".</summary>
        public static PdfFont CreateFont(string fontProgram)
            => new(fontProgram.Contains("Bold", StringComparison.OrdinalIgnoreCase));
    }
}

namespace iText.Kernel.Colors
{
    /// <summary>An RGB colour.</summary>
    public class Color
    {
        internal readonly MigraDoc.DocumentObjectModel.Color Value;

        internal Color(byte red, byte green, byte blue) => Value = new(red, green, blue);
    }

    public static class ColorConstants
    {
        public static readonly Color BLACK = new(0, 0, 0);
        public static readonly Color BLUE = new(0, 0, 255);
        public static readonly Color GREEN = new(0, 255, 0);
        public static readonly Color LIGHT_GRAY = new(192, 192, 192);
    }
}
