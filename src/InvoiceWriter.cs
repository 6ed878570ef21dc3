using En16931;
using En16931.Model;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Pdf.Event;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using Dalnevia.Language.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;

namespace Dalnevia.Pdf.Invoice
{
    using Dalnevia.Pdf.ERechnung;
    using static Dalnevia.Pdf.ERechnung.EInvoiceExtractor;
    using Dalnevia.Pdf.Invoice.Sections;

    /// <summary>
    /// The XML is read and parsed once, in the constructor; Write lays it out by running each
    /// section in order.
    /// </summary>
    public class InvoiceWriter
    {
        En16931.Model.Invoice invoice;
        string sourceFile;
        InvoiceContext? context;
        public bool IsZugferd { get; private set; }
        Stream XmlData = new MemoryStream();
        IReadOnlyList<EmbeddedFile> embeddedFiles = new List<EmbeddedFile>();
        public List<IInvoiceSection> Sections { get; } = InvoiceSections.Default();

        public InvoiceWriter(string fileName)
        {
            sourceFile = fileName;

            EInvoiceExtractor extractor = new EInvoiceExtractor(fileName);
            // A PDF carrying invoice XML is read from the extracted XML; anything else is read as
            // the XML file itself.
            IsZugferd = extractor.HasInvoice;
            embeddedFiles = extractor.EmbeddedFiles;

            if (IsZugferd)
            {
                using (Stream s = extractor.XmlDataStream)
                {
                    s.CopyTo(XmlData);
                }
            }
            else
            {
                using (FileStream s = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    s.CopyTo(XmlData);
                }
            }

            // CopyTo leaves the stream at its end, so it is rewound before parsing, and again
            // afterwards so GetXml readers start at the beginning.
            XmlData.Seek(0, SeekOrigin.Begin);
            invoice = InvoiceReader.Read(XmlData);
            XmlData.Seek(0, SeekOrigin.Begin);
            
        }

        /// <summary>
        /// This is the shared stream, not a copy; a reader moves its position for every later
        /// caller.
        /// </summary>
        public Stream GetXml() { return XmlData; }

        /// <summary>
        /// The invoice’s own attachments, plus every embedded file that was
        /// not matched to one of them.
        /// <para />
        /// An attachment without data takes its content from the embedded
        /// file it points at.
        /// </summary>
        public IReadOnlyList<AttachmentDescriptor> GetAttachments()
        {
            // The context is set only by Write, so before Write this list starts empty. The
            // descriptors are copied, so filling Data below leaves the context's descriptors as
            // they were and a second call matches the same files again.
            List<AttachmentDescriptor> result =
                new List<AttachmentDescriptor>(
                    (context?.Attachments ?? new List<AttachmentDescriptor>())
                        .Select(attachment => new AttachmentDescriptor()
                        {
                            Name = attachment.Name,
                            ReferenceId = attachment.ReferenceId,
                            Uri = attachment.Uri,
                            Data = attachment.Data,
                            MimeType = attachment.MimeType,
                            FileName = attachment.FileName,
                        }));

            if (embeddedFiles.Count == 0)
            {
                return result;
            }

            List<EmbeddedFile> open = new List<EmbeddedFile>(embeddedFiles);
            foreach (AttachmentDescriptor attachment in result)
            {
                // Only attachments without content are matched; one that has data keeps it and
                // claims no embedded file.
                if (attachment.Data == null || attachment.Data.Length == 0)
                {
                    EmbeddedFile? file = TakeFileFor(attachment, open);
                    if (file != null)
                    {
                        attachment.Data = file.Data;
                        if (string.IsNullOrWhiteSpace(attachment.FileName))
                        {
                            attachment.FileName = file.Name ?? string.Empty;
                        }
                    }
                }
            }

            // Whatever no attachment took is listed on its own, named after the file.
            foreach (EmbeddedFile file in open)
            {
                result.Add(new AttachmentDescriptor()
                {
                    FileName = file.Name ?? string.Empty,
                    Name = file.Name,
                    Data = file.Data,
                });
            }

            return result;
        }

        /// <summary>
        /// The embedded file an attachment descriptor points at, by its Uri
        /// where one is given and otherwise the file the descriptor names;
        /// when neither fits, the one file of the right kind.
        /// <para />
        /// Taken once, so the file is not listed twice.
        /// </summary>
        private static EmbeddedFile? TakeFileFor(
            AttachmentDescriptor attachment, List<EmbeddedFile> open)
        {
            string wanted = EmbeddedFileNameOf(attachment);
            if (wanted.Length == 0)
            {
                return null;
            }

            // Exact name first, then a name ending with it, then the only file of that extension,
            // all case-insensitive. Wanted "a.xml" matches "a.xml", then "dir/a.xml", then a lone
            // ".xml" file.
            EmbeddedFile? file =
                open.Find((EmbeddedFile file) => Equal(file.Name, wanted))
                ?? open.Find((EmbeddedFile file) => EndsWith(file.Name, wanted))
                ?? OnlyFileOfTheKind(open, System.IO.Path.GetExtension(wanted));
            if (file != null)
            {
                // Removed so that no second attachment takes it and it is not listed again as
                // unmatched.
                open.Remove(file);
            }
            return file;
        }

        /// <summary>
        /// The single file with the given extension, when only one file has
        /// it.
        /// </summary>
        private static EmbeddedFile? OnlyFileOfTheKind(List<EmbeddedFile> open, string extension)
        {
            if (string.IsNullOrWhiteSpace(extension))
            {
                return null;
            }

            EmbeddedFile? found = null;
            foreach (EmbeddedFile file in open)
            {
                if (EndsWith(file.Name, extension))
                {
                    if (found != null)
                    {
                        // A second file with the extension makes the choice ambiguous, so none is
                        // taken.
                        return null;
                    }
                    found = file;
                }
            }
            return found;
        }

        private static string EmbeddedFileNameOf(AttachmentDescriptor attachment)
        {
            string uri = attachment.Uri ?? string.Empty;
            // The text after "#ef=" names the file, found case-insensitively: "x.pdf#ef=a.xml"
            // gives "a.xml".
            int at = uri.IndexOf("#ef=", StringComparison.OrdinalIgnoreCase);
            if (at >= 0)
            {
                return uri.Substring(at + "#ef=".Length).Trim();
            }
            return attachment.FileName.Trim();
        }

        private static bool Equal(string? name, string wanted)
        {
            return name != null && string.Equals(name, wanted, StringComparison.OrdinalIgnoreCase);
        }

        private static bool EndsWith(string? name, string wanted)
        {
            return name != null && name.EndsWith(wanted, StringComparison.OrdinalIgnoreCase);
        }

        public void Write(string outputFileName)
        {
            PdfDocument pdfDoc;
            Document document;

            pdfDoc = new PdfDocument(new PdfWriter(outputFileName));
            document = new Document(pdfDoc);

            pdfDoc.AddNewPage();
            // The context is built here, so GetAttachments reflects the invoice's own attachments
            // only after Write.
            context = new InvoiceContext(invoice, sourceFile);
            try
            {
                foreach (IInvoiceSection section in Sections)
                {
                    section.Write(document, context);
                }
            }
            finally
            {
                // Closing the document also closes the PDF and writes the file, even when a
                // section fails, so the output file is not left open.
                document.Close();
            }
        }
    }
}
