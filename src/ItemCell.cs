/*
 * A table cell holding one paragraph of text in a 10-point font with 5 units of padding on every
 * side.
 */
using iText.Layout.Element;


namespace Dalnevia.Pdf.Invoice
{
    /// <summary>
    /// Normal text cell for invoice lines.
    /// </summary>
    internal class ItemCell : Cell
    {
        const float pad = 5f;
        public ItemCell(string text) : base(1, 1)
        {
            Add(new Paragraph(text));
            SetFontSize(10f);
            SetPaddings(pad, pad, pad, pad);
        }

        /// <summary>
        /// Rowspan comes first, then colspan, as in Cell's own constructor; the other constructor
        /// is the 1×1 case.
        /// </summary>
        public ItemCell(string text, int rowspan, int colspan) : base(rowspan, colspan)
        {
            Add(new Paragraph(text));
            SetFontSize(10f);
            SetPaddings(pad, pad, pad, pad);
        }
    }
}
