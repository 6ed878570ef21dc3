/*
 * Plain data holder for one attachment: name, optional reference, link, raw bytes, MIME type and
 * file name.
 */
namespace Dalnevia.Pdf.ERechnung;

public class AttachmentDescriptor
{
    public string Name { get; set; }
    public string? ReferenceId { get; set; }
    public string? Uri { get; set; }
    public byte[]? Data { get; set; }
    public string? MimeType { get; set; }
    public string FileName { get; set; } = "";
}
