// A replacement for the iText 9 PDF library, written for this project from its callers; the work
// is handed on to PDFsharp-MigraDoc. This file: the document, its pages, and reading the objects
// of an existing PDF through PDFsharp's reader.
using System.Text;
using iText.Kernel.Geom;
using iText.Layout.Element;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Filters;
using Sharp = PdfSharp.Pdf;

namespace iText.Kernel.Pdf;

/// <summary>Opens an existing PDF; a file that is not a PDF throws.</summary>
public class PdfReader : IDisposable
{
    internal readonly Sharp.PdfDocument Document;

    public PdfReader(string filename)
        => Document = Sharp.IO.PdfReader.Open(filename, Sharp.IO.PdfDocumentOpenMode.Import);

    public void Dispose() => Document.Dispose();
}

public class PdfWriter
{
    internal readonly string Path;

    public PdfWriter(string filename) => Path = filename;
}

/// <summary>A PDF being read (from a reader) or written (to a writer).</summary>
public class PdfDocument : IDisposable
{
    internal readonly Sharp.PdfDocument? Source;
    internal readonly string? Path;
    internal readonly List<PdfPage> Pages = [];

    public PdfDocument(PdfReader reader) => Source = reader.Document;

    public PdfDocument(PdfWriter writer) => Path = writer.Path;

    /// <summary>The next page; the first is the one the content starts on.</summary>
    public PdfPage AddNewPage()
    {
        PdfPage page = new(Pages.Count);
        Pages.Add(page);
        return page;
    }

    public PdfCatalog GetCatalog()
        => new(Source?.Internals.Catalog ?? throw new InvalidOperationException("The document was not read from a PDF."));

    public void Dispose() { } // the reader owns the file
}

/// <summary>A page of a document being written, with what is to be drawn on it.</summary>
public class PdfPage
{
    internal readonly int Index;
    internal readonly List<(Rectangle Area, IBlockElement Element)> Drawings = [];

    internal PdfPage(int index) => Index = index;
}

/// <summary>The root dictionary of a PDF.</summary>
public class PdfCatalog
{
    private readonly Sharp.PdfDictionary root;

    internal PdfCatalog(Sharp.PdfDictionary root) => this.root = root;

    public PdfNameTree GetNameTree(PdfName treeType)
        => new(PdfObject.Resolve(root.Elements["/Names"]) is Sharp.PdfDictionary names
            ? names.Elements[treeType.Key] : null);
}

/// <summary>A name tree such as /Names /EmbeddedFiles.</summary>
public class PdfNameTree
{
    private readonly Sharp.PdfItem? top;

    internal PdfNameTree(Sharp.PdfItem? top) => this.top = top;

    /// <summary>The entries in the tree's own order; empty when there is no tree.</summary>
    public IDictionary<PdfString, PdfObject> GetNames()
    {
        Dictionary<PdfString, PdfObject> names = [];
        Walk(top, names, []);
        return names;
    }

    private static void Walk(Sharp.PdfItem? item, Dictionary<PdfString, PdfObject> names, HashSet<Sharp.PdfDictionary> seen)
    {
        if (PdfObject.Resolve(item) is not Sharp.PdfDictionary node || !seen.Add(node))
            return;
        if (PdfObject.Resolve(node.Elements["/Names"]) is Sharp.PdfArray pairs)
        {
            for (int i = 0; i + 1 < pairs.Elements.Count; i += 2)
            {
                if (PdfObject.Wrap(pairs.Elements[i]) is PdfString key)
                    names[key] = PdfObject.Wrap(pairs.Elements[i + 1]);
            }
        }
        if (PdfObject.Resolve(node.Elements["/Kids"]) is Sharp.PdfArray kids)
        {
            foreach (Sharp.PdfItem kid in kids.Elements)
                Walk(kid, names, seen);
        }
    }
}

public class PdfObject
{
    internal PdfObject() { }

    internal static Sharp.PdfItem? Resolve(Sharp.PdfItem? item) => item is PdfReference reference ? reference.Value : item;

    internal static PdfObject Wrap(Sharp.PdfItem? item) => Resolve(item) switch
    {
        Sharp.PdfDictionary { Stream: not null } stream => new PdfStream(stream),
        Sharp.PdfDictionary dictionary => new PdfDictionary(dictionary),
        Sharp.PdfString text => new PdfString(text.Value, text.Encoding),
        Sharp.PdfStringObject text => new PdfString(text.Value, text.Encoding),
        _ => new PdfObject(),
    };
}

public class PdfDictionary : PdfObject
{
    internal readonly Sharp.PdfDictionary Inner;

    internal PdfDictionary(Sharp.PdfDictionary inner) => Inner = inner;

    public PdfString? GetAsString(PdfName key) => Wrap(Inner.Elements[key.Key]) as PdfString;

    public PdfDictionary? GetAsDictionary(PdfName key) => Wrap(Inner.Elements[key.Key]) as PdfDictionary;

    public PdfStream? GetAsStream(PdfName key) => Wrap(Inner.Elements[key.Key]) as PdfStream;
}

public class PdfStream : PdfDictionary
{
    internal PdfStream(Sharp.PdfDictionary inner) : base(inner) { }

    /// <summary>The content decoded through its filters; a filter PDFsharp cannot undo throws.</summary>
    public byte[] GetBytes() => GetBytes(true);

    /// <summary>The content decoded, or with <paramref name="decoded"/> false as stored.</summary>
    public byte[] GetBytes(bool decoded)
    {
        byte[] stored = Inner.Stream!.Value;
        Sharp.PdfItem? filter = Resolve(Inner.Elements["/Filter"]);
        if (!decoded || filter == null || filter is Sharp.PdfArray { Elements.Count: 0 })
            return stored;
        return Filtering.Decode(stored, filter, Resolve(Inner.Elements["/DecodeParms"]))
            ?? throw new NotSupportedException($"The stream filter {filter} cannot be decoded.");
    }
}

/// <summary>A text string: UTF-16 with byte-order mark, or PDFDocEncoding.</summary>
public class PdfString : PdfObject
{
    // PDFDocEncoding where it differs from Latin-1: 0x18-0x1F and 0x80-0xA0 (PDF 32000, Annex D).
    private const string Low = "˘ˇˆ˙˝˛˚˜";
    private const string High = "•†‡…—–ƒ⁄‹›−‰„“”‘’‚™ﬁﬂŁŒŠŸŽıłœšž\uFFFD€";

    private readonly string text;

    internal PdfString(string value, Sharp.PdfStringEncoding encoding)
    {
        if (encoding == Sharp.PdfStringEncoding.Unicode)
            text = value;
        else if (value.StartsWith("\u00FE\u00FF") || value.StartsWith("\u00EF\u00BB\u00BF"))
        {
            byte[] bytes = value.Select(c => (byte)c).ToArray();
            text = bytes[0] == 0xFE ? Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2)
                : Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
        }
        else
        {
            text = string.Concat(value.Select(c => c switch
            {
                >= '\u0018' and <= '\u001F' => Low[c - 0x18],
                >= '\u0080' and <= '\u00A0' => High[c - 0x80],
                _ => c,
            }));
        }
    }

    public string ToUnicodeString() => text;

    public override string ToString() => text;
}

public sealed class PdfName
{
    public static readonly PdfName EmbeddedFiles = new("/EmbeddedFiles");
    public static readonly PdfName EF = new("/EF");
    public static readonly PdfName F = new("/F");
    public static readonly PdfName UF = new("/UF");

    internal readonly string Key;

    private PdfName(string key) => Key = key;
}
