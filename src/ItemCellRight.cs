/*
 * Like the single-cell ItemCell, but the text is right-aligned. The allowance table uses it for
 * amounts and percentages, so their digits line up.
 */
using iText.Layout.Element;
using iText.Layout.Properties;

namespace Dalnevia.Pdf.Invoice
{
    /// <summary>
    /// Normal text cell with right alignment
    /// </summary>
    internal class ItemCellRight : Cell
    {
        const float pad = 5f;
        public ItemCellRight(string text) : base(1, 1)
        {
            Add(new Paragraph(text));
            SetFontSize(10f);
            SetPaddings(pad, pad, pad, pad);
            SetTextAlignment(TextAlignment.RIGHT);
        }
    }
}
