using iText.Kernel.Font;
using iText.Layout.Borders;
using iText.Layout.Element;
using Dalnevia.Language.Resources;
using En16931.Codes;
using En16931.Model;
using System.Collections.Generic;
using System.Linq;

namespace Dalnevia.Pdf.Invoice
{
    using Sections;

    /// <summary>
    /// Bordered text box containing the head line and the text.
    /// </summary>
    internal class PartyBox : Paragraph
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        /// <param name="title">heading text</param>
        /// <param name="text"> box text</param>
        public PartyBox(string title, string text)
        {
            // The plain box: bold title on its own line, then the text, with 5 points of padding
            // and a 2-point border.
            PdfFont font_bold = PdfFontFactory.CreateFont("Helvetica-Bold");
            Text title_text = new Text(title + "\n").SetFont(font_bold);
            Add(title_text).SetPadding(5f).SetBorder(new SolidBorder(2f));
            AddText(text);
        }

        /// <summary>
        /// A party, seller or buyer, with its name, contacts, address and
        /// identifiers.
        /// </summary>
        /// <param name="title">heading text</param>
        /// <param name="party">seller or customer</param>
        /// <remarks>
        /// When the party's extensions carry contacts, all of them are
        /// printed; otherwise the party's own contact is.
        /// </remarks>
        public PartyBox(string title, Party party)
        {
            PdfFont font_bold = PdfFontFactory.CreateFont("Helvetica-Bold");
            Text title_text = new Text(title + "\n").SetFont(font_bold).SetFontSize(12f);
            this.Add(title_text);
            // Each part is printed only when present, and most end in a line break so the next one
            // starts on a new line.
            if (string.IsNullOrWhiteSpace(party.Name) == false)
                AddText(party.Name + "\n");
            foreach (Contact contact in ContactsOf(party))
                AddText(CoreText.FormatContact(contact));
            if (string.IsNullOrWhiteSpace(party.AdditionalLegalInformation) == false)
                AddText(party.AdditionalLegalInformation + "\n");
            if (party.PostalAddress != null)
                AddText(CoreText.FormatAddress(party.PostalAddress) + "\n");

            // The first identifier that carries a value, with its scheme named.
            Identifier? identifier =
                party.Identifiers.FirstOrDefault(entry => !string.IsNullOrWhiteSpace(entry?.Value));
            // Only the first identifier with a value is printed; null entries and entries without
            // a value are passed over.
            if (identifier != null)
                AddText($"ID: {CodeText.Name(CodeLists.IdentifierScheme, identifier.SchemeId)}"
                    + $" {identifier.Value}\n");

            foreach (Identifier entry in party.Extensions?.TaxRegistrations ?? new List<Identifier>())
            {
                // Tax registrations without a value are left out.
                if (!string.IsNullOrWhiteSpace(entry.Value))
                    AddText($"{Resources.SteuerId}: {CodeText.Name(CodeLists.IdentifierScheme, entry.SchemeId)} {entry.Value}\n");
            }

            foreach (Identifier entry in party.Extensions?.GlobalIdentifiers ?? new List<Identifier>())
            {
                // Global Location Number (GLN) and the like, with the scheme
                // named.
                AddText($"{Resources.GlobalId}: {CodeText.Name(CodeLists.IdentifierScheme, entry.SchemeId)} {entry.Value}\n");
            }

            if (party.ElectronicAddress != null)
            {
                // Printed as the scheme name, a colon, then the address.
                AddLine(CodeText.Name(CodeLists.ElectronicAddressScheme, party.ElectronicAddress.SchemeId)
                    + ": " + party.ElectronicAddress.Value);
            }

            // The legal organisation block appears when any of its three parts is set; within it
            // the ID line is always printed.
            if (party.TradingName != null
                || party.LegalRegistrationIdentifier != null
                || party.Extensions?.LegalOrganizationAddress != null)
            {
                if (party.TradingName != null)
                    AddText(Resources.NameDerOrganisation + ": " + party.TradingName + "\n");
                AddText("ID: " + party.LegalRegistrationIdentifier?.Value + "\n");
                if (party.Extensions?.LegalOrganizationAddress != null)
                {
                    AddText(CoreText.FormatAddress(party.Extensions.LegalOrganizationAddress) + "\n");
                }
            }

            // Padding and border apply to the whole box, including the text added above.
            this.SetPadding(5f).SetBorder(new SolidBorder(2f));
        }

        private static IEnumerable<Contact> ContactsOf(Party party)
        {
            List<Contact>? all = party.Extensions?.Contacts;
            if (all != null && all.Count > 0)
                return all;
            // Contacts from the extensions replace the party's own contact rather than adding to
            // it; with neither, no contact lines are printed.
            return party.Contact != null ? [party.Contact] : [];
        }

        /// <summary>
        /// Adds normal text to the box
        /// </summary>
        /// <param name="text">String to add</param>
        private void AddText(string text)
        {
            // Body text is 10 points against the 12-point title; no line break is added, so
            // callers end their own lines.
            Text body_text = new Text(text).SetFontSize(10f);
            Add(body_text);
        }

        /// <summary>
        /// Adds a line of normal text to the box.
        /// </summary>
        private void AddLine(string text)
        {
            Add(new Text(text + "\n").SetFontSize(10f));
        }
    }
}
