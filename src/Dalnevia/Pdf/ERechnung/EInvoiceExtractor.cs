using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using En16931;
using iText.Kernel.Pdf;

namespace Dalnevia.Pdf.ERechnung
{
    /// <summary>
    /// Extracts an embedded e-invoice (Factur-X / ZUGFeRD / XRechnung XML) from a PDF.
    /// </summary>
    /// <remarks>
    /// An e-invoice PDF is hybrid data: a human-readable rendering plus a machine-readable
    /// payload embedded as a file attachment. The source XML is preserved bit-exact - its
    /// bytes are exposed as a read-only stream. No XML element is re-serialised.
    /// Whether or not the embedded XML conforms to EN 16931 is decided by the caller;
    /// this class only surfaces the bytes.
    /// </remarks>
    public sealed class EInvoiceExtractor
    {
        /// <summary>
        /// Extracts the machine-readable invoice from the PDF at <paramref name="fileName"/>.
        /// </summary>
        /// <param name="fileName">Full path to the PDF.</param>
        public EInvoiceExtractor(string fileName)
        {
            FileName = fileName;
            try
            {
                Read(fileName);
            }
            catch (Exception)
            {
                // Any failure while reading leaves the object in the "no invoice" state instead of
                // throwing, so a partly assigned stream from a later fault is disposed and every
                // invoice property is reset together.
                XmlDataStream?.Dispose();
                XmlDataStream = null;
                AttachmentName = null;
                Syntax = InvoiceSyntax.Unknown;
            }
        }

        /// <summary>Full path of the PDF that was read.</summary>
        public string FileName { get; }

        /// <summary>Gets value indicating whether the PDF embeds machine-readable invoice XML.</summary>
        public bool HasInvoice => XmlDataStream != null;

        /// <summary>
        /// The embedded XML, byte for byte as it was authored. <c>null</c> when the PDF is
        /// not an e-invoice. The caller is responsible for disposing the stream.
        /// </summary>
        public Stream XmlDataStream { get; private set; }

        /// <summary>Filename the XML is associated with, e.g. "factur-x.xml".</summary>
        public string AttachmentName { get; private set; }

        /// <summary>Which e-invoicing syntax the embedded XML uses.</summary>
        public InvoiceSyntax Syntax { get; private set; }

        /// <summary>
        /// File attachments embedded in the PDF that are not the electronic invoice.
        /// They are surfaced untouched.
        /// </summary>
        public IReadOnlyList<EmbeddedFile> EmbeddedFiles { get; private set; } = Array.Empty<EmbeddedFile>();

        // Attachments under one of these names are preferred as the electronic invoice, ahead
        // of any other XML attachment the document may also carry.
        private static readonly string[] KnownNames =
        {
            "factur-x.xml", "zugferd-invoice.xml", "xrechnung.xml", "cii.xml"
        };

        private void Read(string fileName)
        {
            // The reader and document are closed before the constructor returns; all attachment
            // bytes are copied into arrays first, so nothing here reads from the PDF afterwards.
            using (var pdfReader = new PdfReader(fileName))
            using (var document = new PdfDocument(pdfReader))
            {
                var embedded = new List<EmbeddedFile>();
                var isInvoiceSet = false;

                // Iterate through embedded Attachments in PDF
                foreach (var candidate in AttachmentsOf(document))
                {
                    // Only the first attachment with a recognised syntax becomes the invoice;
                    // every later attachment, even another invoice XML, is listed as an ordinary
                    // embedded file.
                    if (isInvoiceSet)
                    {
                        embedded.Add(new EmbeddedFile(candidate.Name, candidate.Data));
                        continue;
                    }

                    var syntax = SyntaxOf(candidate.Data);
                    if (syntax == InvoiceSyntax.Unknown)
                    {
                        embedded.Add(new EmbeddedFile(candidate.Name, candidate.Data));
                        continue;
                    }

                    // byte for byte; no XML element is re-serialised on the way out
                    XmlDataStream = new MemoryStream(candidate.Data, false);
                    AttachmentName = candidate.Name;
                    Syntax = syntax;
                    isInvoiceSet = true;
                }

                // Assigned even when no invoice was found, so EmbeddedFiles then holds every
                // non-empty attachment.
                EmbeddedFiles = embedded;
            }
        }

        // Returns Syntax of the Attachment if the embedded data is e-invoice XML
        private static InvoiceSyntax SyntaxOf(byte[] data)
        {
            using var stream = new MemoryStream(data, false);
            try
            {
                // Non-XML attachments such as spreadsheets throw XmlException here and are
                // therefore treated as plain files rather than failing the whole read.
                return InvoiceReader.DetectSyntax(XDocument.Load(stream));
            }
            catch (System.Xml.XmlException)
            {
                return InvoiceSyntax.Unknown;
            }
        }

        /// <summary>
        /// File attachments under the PDF's <c>/Names/EmbeddedFiles</c> name tree, known
        /// electronic-invoice names first, then any other XML attachment, then the rest.
        /// Within a group the PDF name tree's own order is kept.
        /// </summary>
        private static IEnumerable<Attachment> AttachmentsOf(PdfDocument document)
        {
            var entries = new List<(string Name, PdfDictionary Specification)>();

            foreach (var entry in document.GetCatalog().GetNameTree(PdfName.EmbeddedFiles).GetNames())
            {
                if (entry.Value is PdfDictionary specification)
                    entries.Add((NameOf(specification) ?? entry.Key?.ToString(), specification));
            }

            // OrderBy is a stable sort, so the name tree order survives inside each group; this
            // ordering is what makes preferred names win over other XML.
            foreach (var entry in entries.OrderBy(entry => GroupOf(entry.Name)))
            {
                var data = DataOf(entry.Specification);
                // Attachments without a file stream or with zero bytes are skipped entirely and
                // appear neither as invoice nor in EmbeddedFiles.
                if (data != null && data.Length > 0)
                    yield return new Attachment(entry.Name, data);
            }
        }

        private static int GroupOf(string name)
        {
            // Group 0 is a known invoice name, 1 any other ".xml" name, 2 everything else
            // including unnamed entries, e.g. "ZUGFeRD-invoice.xml" gives 0 because the match
            // ignores case.
            if (name == null)
                return 2;

            if (KnownNames.Any(known => string.Equals(name, known, StringComparison.OrdinalIgnoreCase)))
                return 0;

            return name.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) ? 1 : 2;
        }

        /// <summary>
        /// UF holds the Unicode filename and is preferred over F.
        /// </summary>
        private static string NameOf(PdfDictionary specification)
            => specification.GetAsString(PdfName.UF)?.ToUnicodeString()
               ?? specification.GetAsString(PdfName.F)?.ToUnicodeString();

        // Returns Embedded filestream data, decoded from the associated file stream
        private static byte[] DataOf(PdfDictionary specification)
        {
            var fileStreams = specification.GetAsDictionary(PdfName.EF);
            // F is tried before UF; either stream key is accepted.
            var fileStream = fileStreams?.GetAsStream(PdfName.F) ?? fileStreams?.GetAsStream(PdfName.UF);
            if (fileStream == null)
                return null;

            try
            {
                return fileStream.GetBytes();
            }
            catch (Exception)
            {
                // Bytes that cannot be decoded are returned as stored.
                try
                {
                    // Passing false returns the stored bytes without applying the stream filters.
                    return fileStream.GetBytes(false);
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// An attachment that is not the electronic invoice: its own name, reported next to
        /// the invoice so that the user can open it.
        /// </summary>
        public sealed class EmbeddedFile
        {
            public EmbeddedFile(string name, byte[] data)
            {
                this.Name = name;
                this.Data = data;
            }

            /// <summary>The name the file was embedded under, e.g. "Rechnung.xlsx".</summary>
            public string Name { get; }

            /// <summary>The file's own bytes, in the form found in the PDF.</summary>
            public byte[] Data { get; }
        }

        private sealed class Attachment
        {
            public Attachment(string name, byte[] data)
            {
                this.Name = name;
                this.Data = data;
            }

            public string Name { get; }

            public byte[] Data { get; }
        }
    }
}
