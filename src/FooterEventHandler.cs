/*
 * Draws one stored paragraph into a band 50 units high at the bottom of a page whenever a PDF
 * document event reaches the handler. The constructor keeps the margins, page width and paragraph.
 * HandleEvent and OnEvent do the same work: take the page from the event, open a canvas on it and
 * add the paragraph into that band.
 */
using iText.Commons.Actions;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Event;
using iText.Layout;
using iText.Layout.Element;

namespace Dalnevia.Pdf.Invoice
{
    /// <summary>
    /// Footer event handler.
    /// </summary>
    internal class FooterEventHandler :
        IEventHandler
    {
        private float _leftMargin;
        private float _bottomMargin;
        private float _rightMargin;
        private float _pageWidth;
        private Paragraph _para;

        public FooterEventHandler(float leftMargin, float bottomMargin, float rightMargin, float pageWidth, Paragraph para)
        {
            _leftMargin = leftMargin;
            _bottomMargin = bottomMargin;
            _rightMargin = rightMargin;
            _pageWidth = pageWidth;
            _para = para;
        }
        public void HandleEvent(IEvent ev)
        {
            // Only document events are expected here; any other event type makes this cast throw.
            PdfDocumentEvent docEvent = (PdfDocumentEvent)ev;
            PdfPage page = docEvent.GetPage();
            PdfCanvas pdfCanvas = new PdfCanvas(page);

            // The band starts at the bottom margin and spans the page width less both side
            // margins; for example, width 595 with margins of 36 each gives a box 523 wide.
            Canvas canvas = new Canvas(pdfCanvas, new Rectangle(_leftMargin, _bottomMargin, _pageWidth - _leftMargin - _rightMargin, 50f));
            canvas.Add(_para);
        }

        public void OnEvent(IEvent @event)
        {
            PdfDocumentEvent docEvent = (PdfDocumentEvent)@event;
            PdfPage page = docEvent.GetPage();
            PdfCanvas pdfCanvas = new PdfCanvas(page);

            // This is the same band and paragraph as in HandleEvent, so both entry points print an
            // identical footer.
            Canvas canvas = new Canvas(pdfCanvas,
                new Rectangle(_leftMargin, _bottomMargin, _pageWidth - _leftMargin - _rightMargin, 50f));
            canvas.Add(_para);
        }
    }
}
