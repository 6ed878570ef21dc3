// A replacement for the iText 9 PDF library, written for this project from its callers; the work
// is handed on to PDFsharp-MigraDoc. This file: borders, widths and alignment.
using iText.Kernel.Colors;

namespace iText.Layout.Borders
{
    /// <summary>The line around an element; <see cref="NO_BORDER"/> (null) means none.</summary>
    public abstract class Border
    {
        public static readonly Border? NO_BORDER = null;

        internal readonly Color Color;
        internal readonly float Width;

        private protected Border(Color color, float width)
        {
            Color = color;
            Width = width;
        }
    }

    /// <summary>A solid line, black unless a colour is given.</summary>
    public class SolidBorder : Border
    {
        public SolidBorder(float width) : base(ColorConstants.BLACK, width) { }

        public SolidBorder(Color color, float width) : base(color, width) { }
    }
}

namespace iText.Layout.Properties
{
    /// <summary>A width given as a share of the room between the margins.</summary>
    public class UnitValue
    {
        internal readonly float Percent;

        private UnitValue(float percent) => Percent = percent;

        public static UnitValue CreatePercentValue(float percent) => new(percent);
    }

    public enum TextAlignment
    {
        LEFT,
        CENTER,
        RIGHT,
        JUSTIFIED,
    }
}
