// A replacement for the iText 9 PDF library, written for this project from its callers; the work
// is handed on to PDFsharp-MigraDoc. This file: the layout elements, each of which turns itself
// into MigraDoc document objects when the document is closed.
using iText.Kernel.Font;
using iText.Layout.Borders;
using iText.Layout.Properties;
using MigraDoc.DocumentObjectModel;
using PdfSharp.Drawing;
using Border = iText.Layout.Borders.Border;
using MCell = MigraDoc.DocumentObjectModel.Tables.Cell;
using MParagraph = MigraDoc.DocumentObjectModel.Paragraph;

namespace iText.Layout.Element;

/// <summary>An element that can be added to a document, a div or a cell.</summary>
public interface IBlockElement
{
    /// <summary>Adds the element to a MigraDoc container; text is fontSize points unless set.</summary>
    internal void Render(DocumentElements into, double width, float fontSize);
}

/// <summary>The properties an element was given; unset ones are inherited through MigraDoc.</summary>
internal sealed class Style
{
    public PdfFont? Font;
    public float? FontSize;
    public TextAlignment? Alignment;
    public Border? Border;
    public float[] Padding = new float[4]; // top, right, bottom, left
    public float MarginTop;

    public void Apply(MigraDoc.DocumentObjectModel.Font font)
    {
        if (Font != null)
            font.Bold = Font.Bold;
        if (FontSize is float size)
            font.Size = size;
    }

    public void Apply(ParagraphFormat format)
    {
        Apply(format.Font);
        if (Alignment is TextAlignment alignment)
            format.Alignment = alignment switch
            {
                TextAlignment.CENTER => ParagraphAlignment.Center,
                TextAlignment.RIGHT => ParagraphAlignment.Right,
                TextAlignment.JUSTIFIED => ParagraphAlignment.Justify,
                _ => ParagraphAlignment.Left,
            };
    }

    public static void Apply(Border? border, MigraDoc.DocumentObjectModel.Border edge)
    {
        edge.Visible = border != null;
        if (border != null)
        {
            edge.Width = border.Width;
            edge.Color = border.Color.Value;
        }
    }

    public void ApplyBorders(MigraDoc.DocumentObjectModel.Borders borders)
    {
        foreach (var edge in new[] { borders.Top, borders.Right, borders.Bottom, borders.Left })
            Apply(Border, edge);
    }

    /// <summary>An empty paragraph exactly <paramref name="height"/> points high.</summary>
    public static void Space(DocumentElements into, float height)
    {
        if (height <= 0)
            return;
        MParagraph space = into.AddParagraph();
        space.Format.LineSpacingRule = LineSpacingRule.Exactly;
        space.Format.LineSpacing = height;
        space.Format.SpaceBefore = 0;
        space.Format.SpaceAfter = 0;
    }

    private static readonly XGraphics Measure =
        XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);

    public static double Width(string text, double size, bool bold)
    {
        lock (Measure)
            return text.Length == 0 ? 0 : Measure.MeasureString(text, new XFont("DejaVu Sans", size, bold ? XFontStyleEx.Bold : XFontStyleEx.Regular)).Width;
    }
}

public class Text
{
    internal readonly string Content;
    internal readonly Style Style = new();

    public Text(string text) => Content = text;

    public Text SetFont(PdfFont font) { Style.Font = font; return this; }

    public Text SetFontSize(float fontSize) { Style.FontSize = fontSize; return this; }

    /// <summary>
    /// A "\n" breaks the line. Breaks are written only before more text, so a paragraph that ends
    /// in "\n" does not end in an empty line. A word wider than <paramref name="room"/> gets soft
    /// hyphens between its letters, as MigraDoc breaks lines only at spaces and hyphens.
    /// </summary>
    internal void Render(MParagraph paragraph, ref int pendingBreaks, double room, float fontSize, bool bold)
    {
        FormattedText run = paragraph.AddFormattedText();
        Style.Apply(run.Font);
        double size = Style.FontSize ?? fontSize;
        bold = Style.Font?.Bold ?? bold;
        string[] lines = Content.Replace("\r", "").Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0)
                pendingBreaks++;
            if (lines[i].Length == 0)
                continue;
            for (; pendingBreaks > 0; pendingBreaks--)
                run.AddLineBreak();
            run.AddText(string.Join(' ', lines[i].Split(' ').Select(word =>
                Style.Width(word, size, bold) > room ? string.Join('\u00AD', word.EnumerateRunes()) : word)));
        }
    }
}

public class Paragraph : IBlockElement
{
    internal readonly Style Style = new();
    internal readonly List<Text> Runs = [];

    public Paragraph() { }

    public Paragraph(string text) => Runs.Add(new Text(text));

    public Paragraph Add(string text) => Add(new Text(text));

    public Paragraph Add(Text text) { Runs.Add(text); return this; }

    public Paragraph SetFont(PdfFont font) { Style.Font = font; return this; }

    public Paragraph SetFontSize(float fontSize) { Style.FontSize = fontSize; return this; }

    public Paragraph SetTextAlignment(TextAlignment alignment) { Style.Alignment = alignment; return this; }

    public Paragraph SetBorder(Border? border) { Style.Border = border; return this; }

    public Paragraph SetPadding(float padding) { Array.Fill(Style.Padding, padding); return this; }

    public Paragraph SetMarginTop(float value) { Style.MarginTop = value; return this; }

    void IBlockElement.Render(DocumentElements into, double width, float fontSize)
    {
        MParagraph paragraph = into.AddParagraph();
        double room = width - 1;
        Style.Apply(paragraph.Format);
        if (Style.MarginTop > 0)
            paragraph.Format.SpaceBefore = Style.MarginTop;
        if (Style.Border != null || Style.Padding.Any(padding => padding > 0))
        {
            // MigraDoc draws a paragraph's border outside its text, so the text is indented by
            // the padding and the line to keep the box within the width.
            var (format, padding, line) = (paragraph.Format, Style.Padding, Style.Border?.Width ?? 0);
            Style.ApplyBorders(format.Borders);
            (format.Borders.DistanceFromTop, format.Borders.DistanceFromRight) = (padding[0], padding[1]);
            (format.Borders.DistanceFromBottom, format.Borders.DistanceFromLeft) = (padding[2], padding[3]);
            (format.SpaceBefore, format.RightIndent) = (Style.MarginTop + padding[0] + line, padding[1] + line);
            (format.SpaceAfter, format.LeftIndent) = (4 + padding[2] + line, padding[3] + line);
            room -= padding[1] + padding[3] + 2 * line;
        }
        int pendingBreaks = 0;
        foreach (Text run in Runs)
            run.Render(paragraph, ref pendingBreaks, room, Style.FontSize ?? fontSize, Style.Font?.Bold ?? false);
    }
}

/// <summary>A cell of a table, spanning rows and columns; a thin black border by default.</summary>
public class Cell
{
    internal readonly int Rowspan, Colspan;
    internal readonly Style Style = new() { Border = new SolidBorder(0.5f), Padding = [2, 2, 2, 2] };
    internal readonly List<IBlockElement> Content = [];

    public Cell() : this(1, 1) { }

    public Cell(int rowspan, int colspan)
    {
        Rowspan = Math.Max(1, rowspan);
        Colspan = Math.Max(1, colspan);
    }

    public Cell Add(IBlockElement element) { Content.Add(element); return this; }

    public Cell SetFontSize(float fontSize) { Style.FontSize = fontSize; return this; }

    public Cell SetTextAlignment(TextAlignment alignment) { Style.Alignment = alignment; return this; }

    public Cell SetBorder(Border? border) { Style.Border = border; return this; }

    public Cell SetPaddings(float paddingTop, float paddingRight, float paddingBottom, float paddingLeft)
    {
        Style.Padding = [paddingTop, paddingRight, paddingBottom, paddingLeft];
        return this;
    }

    /// <summary>The narrowest (longest word) and widest (longest line) the cell wants to be.</summary>
    internal (double Min, double Max) Extent(float tableFontSize)
    {
        double min = 0, max = 0;
        foreach (Paragraph paragraph in Content.OfType<Paragraph>())
        {
            double size = paragraph.Style.FontSize ?? Style.FontSize ?? tableFontSize;
            bool bold = paragraph.Style.Font?.Bold ?? false;
            foreach (string line in string.Concat(paragraph.Runs.Select(run => run.Content)).Replace("\r", "").Split('\n'))
            {
                max = Math.Max(max, Style.Width(line, size, bold));
                foreach (string word in line.Split(' '))
                    min = Math.Max(min, Style.Width(word, size, bold));
            }
        }
        double padding = Style.Padding[1] + Style.Padding[3] + 2 * (Style.Border?.Width ?? 0) + 2;
        return (min + padding, Math.Max(max, min) + padding);
    }

    /// <summary>The padding becomes the paragraphs' indents and spacing (MigraDoc pads only rows and columns).</summary>
    internal void Render(MCell cell, double width, float fontSize)
    {
        Style.Apply(cell.Format);
        (cell.Format.SpaceBefore, cell.Format.RightIndent) = (Style.Padding[0], Style.Padding[1]);
        (cell.Format.SpaceAfter, cell.Format.LeftIndent) = (Style.Padding[2], Style.Padding[3]);
        Style.ApplyBorders(cell.Borders);
        foreach (IBlockElement element in Content)
            element.Render(cell.Elements, width - Style.Padding[1] - Style.Padding[3], Style.FontSize ?? fontSize);
    }
}

/// <summary>A table whose header rows repeat on every page it runs onto.</summary>
public class Table : IBlockElement
{
    private readonly int columns;
    private readonly List<Cell> header = [], body = [];
    private readonly Style style = new();
    private UnitValue? width;
    private bool keepTogether;

    public Table(int numColumns) => columns = Math.Max(1, numColumns);

    public Table AddHeaderCell(string content) => AddHeaderCell(new Cell().Add(new Paragraph(content)));

    public Table AddHeaderCell(Cell headerCell) { header.Add(headerCell); return this; }

    public Table AddCell(string content) => AddCell(new Cell().Add(new Paragraph(content)));

    public Table AddCell(Cell cell) { body.Add(cell); return this; }

    public Table SetWidth(UnitValue width) { this.width = width; return this; }

    public Table SetKeepTogether(bool keepTogether) { this.keepTogether = keepTogether; return this; }

    public Table SetFontSize(float fontSize) { style.FontSize = fontSize; return this; }

    /// <summary>The line around the table as a whole; the cells keep their own borders.</summary>
    public Table SetBorder(Border? border) { style.Border = border; return this; }

    void IBlockElement.Render(DocumentElements into, double available, float fontSize)
    {
        fontSize = style.FontSize ?? fontSize;
        var placed = Place(header, 0, out int headerRows);
        placed.AddRange(Place(body, headerRows, out int rows));
        rows = Math.Max(rows, headerRows);

        var table = into.AddTable();
        table.LeftPadding = table.RightPadding = table.TopPadding = table.BottomPadding = 0;
        table.KeepTogether = keepTogether;
        style.Apply(table.Format);
        double[] widths = Widths(placed, available, fontSize);
        foreach (double columnWidth in widths)
            table.AddColumn(columnWidth);
        for (int r = 0; r < rows; r++)
            table.AddRow().HeadingFormat = r < headerRows;

        foreach (var (cell, row, column, span) in placed)
        {
            MCell target = table[row, column];
            target.MergeRight = span - 1;
            target.MergeDown = cell.Rowspan - 1;
            cell.Render(target, widths.Skip(column).Take(span).Sum(), fontSize);
            if (style.Border == null)
                continue;
            if (row == 0) Style.Apply(style.Border, target.Borders.Top);
            if (column == 0) Style.Apply(style.Border, target.Borders.Left);
            if (column + span == columns) Style.Apply(style.Border, target.Borders.Right);
            if (row + cell.Rowspan >= rows) Style.Apply(style.Border, target.Borders.Bottom);
        }
        Style.Space(into, 4);
    }

    /// <summary>Fills rows left to right from <paramref name="firstRow"/>, skipping slots a span already takes.</summary>
    private List<(Cell Cell, int Row, int Column, int Span)> Place(List<Cell> cells, int firstRow, out int endRow)
    {
        var placed = new List<(Cell, int, int, int)>();
        var taken = new HashSet<(int, int)>();
        int row = firstRow, column = 0;
        endRow = firstRow;
        foreach (Cell cell in cells)
        {
            while (taken.Contains((row, column)))
            {
                if (++column == columns)
                    (row, column) = (row + 1, 0);
            }
            int span = Math.Min(cell.Colspan, columns - column);
            for (int r = 0; r < cell.Rowspan; r++)
                for (int c = 0; c < span; c++)
                    taken.Add((row + r, column + c));
            placed.Add((cell, row, column, span));
            endRow = Math.Max(endRow, row + cell.Rowspan);
            if ((column += span) == columns)
                (row, column) = (row + 1, 0);
        }
        return placed;
    }

    /// <summary>
    /// Each column gets its longest word and shares the rest by how much more its longest line
    /// wants; a table without a width is as wide as its content, up to the room available.
    /// </summary>
    private double[] Widths(List<(Cell Cell, int Row, int Column, int Span)> placed, double available, float fontSize)
    {
        double[] min = new double[columns], max = new double[columns];
        Array.Fill(min, 12);
        Array.Fill(max, 12);
        foreach (var (cell, _, column, span) in placed.Where(entry => entry.Span == 1))
        {
            var (low, high) = cell.Extent(fontSize);
            min[column] = Math.Max(min[column], low);
            max[column] = Math.Max(max[column], high);
        }
        double sumMin = min.Sum(), sumMax = max.Sum();
        double target = width == null ? Math.Min(available, sumMax) : available * width.Percent / 100;
        if (sumMin >= target)
        {
            // Too narrow for the longest words: the widest columns are cut to one width.
            double cap = target / columns;
            for (int k = 0; k < columns; k++)
            {
                var under = min.Where(value => value < cap).ToList();
                cap = (target - under.Sum()) / Math.Max(1, columns - under.Count);
            }
            return min.Select(value => Math.Min(value, cap)).ToArray();
        }
        return Enumerable.Range(0, columns).Select(i => sumMax <= target
            ? max[i] * target / sumMax
            : min[i] + (max[i] - min[i]) * (target - sumMin) / (sumMax - sumMin)).ToArray();
    }
}

/// <summary>A box, with a border and padding, around paragraphs and tables.</summary>
public class Div : IBlockElement
{
    private readonly Style style = new();
    private readonly List<IBlockElement> content = [];

    public Div Add(IBlockElement element) { content.Add(element); return this; }

    public Div SetBorder(Border? border) { style.Border = border; return this; }

    public Div SetPadding(float padding) { Array.Fill(style.Padding, padding); return this; }

    public Div SetMarginTop(float value) { style.MarginTop = value; return this; }

    /// <summary>A table of one cell holds the content, so that it can hold tables too.</summary>
    void IBlockElement.Render(DocumentElements into, double width, float fontSize)
    {
        Style.Space(into, style.MarginTop);
        var table = into.AddTable();
        (table.TopPadding, table.RightPadding) = (style.Padding[0], style.Padding[1]);
        (table.BottomPadding, table.LeftPadding) = (style.Padding[2], style.Padding[3]);
        table.AddColumn(width);
        MCell cell = table.AddRow().Cells[0];
        style.ApplyBorders(cell.Borders);
        double inner = width - style.Padding[1] - style.Padding[3] - 2 * (style.Border?.Width ?? 0);
        foreach (IBlockElement element in content)
            element.Render(cell.Elements, inner, fontSize);
        Style.Space(into, 4);
    }
}
