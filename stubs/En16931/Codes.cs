// A replacement for the EN 16931 code lists, written for this project from its callers in src/:
// for each list, the codes that invoices commonly carry, with their English and German names.
// The codes and English names are those of the public standard lists.

namespace En16931.Codes;

public enum CodeLanguage
{
    English,
    German,
}

/// <summary>A code list: code → name in English and German.</summary>
public sealed class CodeList
{
    private readonly Dictionary<string, string[]> names = new(StringComparer.Ordinal);

    /// <summary>Reads a table of lines "code|English name|German name".</summary>
    internal CodeList(params string[] tables)
    {
        foreach (var line in tables.SelectMany(t => t.Split('\n')))
        {
            var parts = line.Split('|', StringSplitOptions.TrimEntries);
            if (parts.Length == 3)
                names[parts[0]] = [parts[1], parts[2]];
        }
    }

    /// <summary>The name of the code in the language, or null for a code the list does not hold.</summary>
    public string? GetName(string code, CodeLanguage language) =>
        code is not null && names.TryGetValue(code.Trim(), out string[]? name) ? name[(int)language] : null;
}

/// <summary>
/// UN/ECE Recommendation 20, UNTDID 5153, the VATEX list and the ISO/IEC 6523 register each define
/// many more codes than these tables hold. In this stub, a code that is valid in the standard but
/// not listed here gives null from GetName, the same result as an unknown code.
/// </summary>
public static class CodeLists
{
    // ISO/IEC 6523 ICD: the schemes that both party identifiers and electronic addresses use.
    private const string Icd = """
        0002|System Information et Repertoire des Entreprise et des Etablissements: SIRENE|SIRENE-Nummer
        0007|Organisationsnummer (Swedish legal entities)|Organisationsnummer (Schweden)
        0009|SIRET-CODE|SIRET-Code (Frankreich)
        0060|Data Universal Numbering System (D-U-N-S Number)|D-U-N-S-Nummer
        0088|Global Location Number (GLN)|Globale Lokationsnummer (GLN)
        0106|Association of Chambers of Commerce and Industry in the Netherlands|KvK-Nummer (Niederlande)
        0160|GS1 Global Trade Item Number (GTIN)|Globale Artikelnummer (GTIN)
        0183|Swiss Unique Business Identification Number (UIDB)|Unternehmens-Identifikationsnummer (UID, Schweiz)
        0190|Dutch Originator's Identification Number (OIN)|Organisatie-identificatienummer (OIN, Niederlande)
        0192|Enhetsregisteret ved Bronnoysundregisterne|Organisationsnummer (Norwegen)
        0204|Leitweg-ID (German public administration)|Leitweg-ID
        0208|Numero d'entreprise / ondernemingsnummer|Unternehmensnummer (Belgien)
        0209|GS1 identification keys|GS1-Identifikationsschlüssel
        0210|Codice Fiscale (Italian tax code)|Codice Fiscale (Italien)
        0211|Partita IVA (Italian VAT number)|Partita IVA (Italien)
        """;

    public static CodeList IdentifierScheme { get; } = new(Icd, """
        VA|VAT identifier|Umsatzsteuer-Identifikationsnummer
        FC|Tax registration number|Steuernummer
        """);

    public static CodeList ElectronicAddressScheme { get; } = new(Icd, """
        EM|Electronic mail|E-Mail
        AS|AS2 exchange|AS2-Austausch
        9914|Austria VAT number|Umsatzsteuer-Identifikationsnummer Österreich
        9925|Belgium VAT number|Umsatzsteuer-Identifikationsnummer Belgien
        9930|Germany VAT number|Umsatzsteuer-Identifikationsnummer Deutschland
        9944|Netherlands VAT number|Umsatzsteuer-Identifikationsnummer Niederlande
        9957|France VAT number|Umsatzsteuer-Identifikationsnummer Frankreich
        """);

    // UN/ECE Recommendation 20, and Rec. 21 (X…) package codes.
    public static CodeList UnitOfMeasure { get; } = new("""
        C62|one|Stück
        H87|piece|Stück
        EA|each|Einheit
        XPP|piece|Stück
        XPK|package|Packung
        XBX|box|Karton
        SET|set|Satz
        PR|pair|Paar
        LS|lump sum|Pauschale
        E48|service unit|Serviceeinheit
        P1|percent|Prozent
        GRM|gram|Gramm
        KGM|kilogram|Kilogramm
        TNE|tonne (metric ton)|Tonne
        MMT|millimetre|Millimeter
        CMT|centimetre|Zentimeter
        MTR|metre|Meter
        KMT|kilometre|Kilometer
        MTK|square metre|Quadratmeter
        MTQ|cubic metre|Kubikmeter
        LTR|litre|Liter
        KWH|kilowatt hour|Kilowattstunde
        SEC|second [unit of time]|Sekunde
        MIN|minute [unit of time]|Minute
        HUR|hour|Stunde
        DAY|day|Tag
        WEE|week|Woche
        MON|month|Monat
        ANN|year|Jahr
        """);

    // UNTDID 5305, the VAT categories of EN 16931.
    public static CodeList TaxCategory { get; } = new("""
        S|Standard rate|Normalsatz
        Z|Zero rated goods|Nullsatz
        E|Exempt from tax|Steuerbefreit
        AE|VAT Reverse Charge|Umkehrung der Steuerschuldnerschaft
        K|VAT exempt for EEA intra-community supply of goods and services|Steuerfreie innergemeinschaftliche Lieferung
        G|Free export item, tax not charged|Steuerfreie Ausfuhr
        O|Services outside scope of tax|Nicht steuerbar
        L|Canary Islands general indirect tax|Indirekte Steuer der Kanarischen Inseln (IGIC)
        M|Tax for production, services and importation in Ceuta and Melilla|Steuer in Ceuta und Melilla (IPSI)
        """);

    // UNTDID 5153
    public static CodeList TaxType { get; } = new("""
        VAT|Value added tax|Umsatzsteuer
        GST|Goods and services tax|Waren- und Dienstleistungssteuer
        SAL|Sales tax|Verkaufssteuer
        LOC|Local tax|Lokale Steuer
        EXC|Excise duty|Verbrauchsteuer
        CUD|Customs duty|Zoll
        ENV|Environmental tax|Umweltsteuer
        OTH|Other taxes|Sonstige Steuern
        """);

    // VATEX, the VAT exemption reason codes.
    public static CodeList TaxExemptionReason { get; } = new("""
        VATEX-EU-79-C|Exempt based on article 79, point c of Council Directive 2006/112/EC|Steuerbefreit nach Artikel 79 Buchstabe c der Richtlinie 2006/112/EG
        VATEX-EU-132|Exempt based on article 132 of Council Directive 2006/112/EC|Steuerbefreit nach Artikel 132 der Richtlinie 2006/112/EG
        VATEX-EU-143|Exempt based on article 143 of Council Directive 2006/112/EC|Steuerbefreit nach Artikel 143 der Richtlinie 2006/112/EG
        VATEX-EU-148|Exempt based on article 148 of Council Directive 2006/112/EC|Steuerbefreit nach Artikel 148 der Richtlinie 2006/112/EG
        VATEX-EU-151|Exempt based on article 151 of Council Directive 2006/112/EC|Steuerbefreit nach Artikel 151 der Richtlinie 2006/112/EG
        VATEX-EU-309|Exempt based on article 309 of Council Directive 2006/112/EC|Steuerbefreit nach Artikel 309 der Richtlinie 2006/112/EG
        VATEX-EU-AE|Reverse charge|Umkehrung der Steuerschuldnerschaft
        VATEX-EU-G|Export outside the EU|Ausfuhr aus der EU
        VATEX-EU-IC|Intra-Community supply|Innergemeinschaftliche Lieferung
        VATEX-EU-O|Not subject to VAT|Nicht der Umsatzsteuer unterliegend
        VATEX-FR-FRANCHISE|France domestic VAT franchise in base|Französische Kleinunternehmerregelung
        """);

    // UN/ECE Recommendation 19
    public static CodeList TransportMode { get; } = new("""
        0|Transport mode not specified|Verkehrszweig nicht angegeben
        1|Maritime transport|Seeverkehr
        2|Rail transport|Schienenverkehr
        3|Road transport|Straßenverkehr
        4|Air transport|Luftverkehr
        5|Mail|Post
        6|Multimodal transport|Multimodaler Verkehr
        7|Fixed transport installation|Feste Transporteinrichtung
        8|Inland water transport|Binnenschifffahrt
        9|Transport mode not applicable|Verkehrszweig nicht anwendbar
        """);

    // UNTDID 1153
    public static CodeList ReferenceType { get; } = new("""
        ON|Order number (buyer)|Bestellnummer (Käufer)
        VN|Order number (supplier)|Auftragsnummer (Lieferant)
        CT|Contract number|Vertragsnummer
        DQ|Delivery note number|Lieferscheinnummer
        AAK|Despatch advice number|Versandanzeigenummer
        AAJ|Delivery order number|Lieferauftragsnummer
        IV|Invoice number|Rechnungsnummer
        OI|Previous invoice number|Vorherige Rechnungsnummer
        CR|Customer reference number|Kundenreferenznummer
        PQ|Payment reference|Zahlungsreferenz
        ZZZ|Mutually defined reference number|Gegenseitig vereinbarte Referenznummer
        """);

    // UNTDID 4451
    public static CodeList NoteSubject { get; } = new("""
        AAI|General information|Allgemeine Informationen
        ACB|Additional information|Zusätzliche Informationen
        ADU|Note|Anmerkung
        AAB|Terms of payments|Zahlungsbedingungen
        PMT|Payment information|Zahlungsinformation
        PMD|Payment detail/remittance information|Zahlungsdetails
        AAK|Price conditions|Preisbedingungen
        ABL|Government information|Behördliche Informationen
        REG|Regulatory information|Regulatorische Informationen
        TXD|Tax declaration|Steuerliche Angaben
        CUS|Customs declaration information|Zollangaben
        SUR|Supplier remarks|Anmerkungen des Lieferanten
        INV|Invoice instruction|Rechnungsanweisung
        PRD|Product information|Produktinformation
        PAC|Packing/marking information|Verpackungs- und Markierungsinformationen
        DEL|Delivery information|Lieferinformationen
        TRA|Transportation information|Transportinformationen
        """);
}
