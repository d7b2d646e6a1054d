/// <summary>
/// Numbered implicitly, so inserting a code shifts every later value. Both HE and IW, and both JI
/// and YI, are kept as separate entries.
/// </summary>
public enum LanguageCode
{
    N,
    /// <summary>
    /// Afar
    /// </summary>
    AA,
    /// <summary>
    /// Abkhaz
    /// </summary>
    AB,
    /// <summary>
    /// Afrikaans
    /// </summary>
    AF,
    /// <summary>
    /// Amharic
    /// </summary>
    AM,
    /// <summary>
    /// Arabic
    /// </summary>
    AR,
    /// <summary>
    /// Assamese
    /// </summary>
    AS,
    /// <summary>
    /// Aymara
    /// </summary>
    AY,
    /// <summary>
    /// Azerbaijani
    /// </summary>
    AZ,
    /// <summary>
    /// Bashkir
    /// </summary>
    BA,
    /// <summary>
    /// Byelorussian
    /// </summary>
    BE,
    /// <summary>
    /// Bulgarian
    /// </summary>
    BG,
    /// <summary>
    /// Bihari
    /// </summary>
    BH,
    /// <summary>
    /// Bislama
    /// </summary>
    BI,
    /// <summary>
    /// Bengali
    /// </summary>
    BN,
    /// <summary>
    /// Tibetan
    /// </summary>
    BO,
    /// <summary>
    /// Breton
    /// </summary>
    BR,
    /// <summary>
    /// Catalan
    /// </summary>
    CA,
    /// <summary>
    /// Corsican
    /// </summary>
    CO,
    /// <summary>
    /// Czech
    /// </summary>
    CS,
    /// <summary>
    /// Welsh
    /// </summary>
    CY,
    /// <summary>
    /// Danish
    /// </summary>
    DA,
    /// <summary>
    /// German
    /// </summary>
    DE,
    /// <summary>
    /// Buthen
    /// </summary>
    DZ,
    /// <summary>
    /// Greek
    /// </summary>
    EL,
    /// <summary>
    /// English
    /// </summary>
    EN,
    /// <summary>
    /// Esperanto
    /// </summary>
    EO,
    /// <summary>
    /// Spanish
    /// </summary>
    ES,
    /// <summary>
    /// Mexican Spanish
    /// </summary>
    ES_MX,
    /// <summary>
    /// Spanish (Latin America)
    /// </summary>
    ES_419,
    /// <summary>
    /// Estonian
    /// </summary>
    ET,
    /// <summary>
    /// Basque
    /// </summary>
    EU,
    /// <summary>
    /// Farsi
    /// </summary>
    FA,
    /// <summary>
    /// Finnish
    /// </summary>
    FI,
    /// <summary>
    /// Fiji
    /// </summary>
    FJ,
    /// <summary>
    /// Faeroese
    /// </summary>
    FO,
    /// <summary>
    /// French
    /// </summary>
    FR,
    /// <summary>
    /// Frisian
    /// </summary>
    FY,
    /// <summary>
    /// Irish
    /// </summary>
    GA,
    /// <summary>
    /// Scots Gaelic
    /// </summary>
    GD,
    /// <summary>
    /// Galician
    /// </summary>
    GL,
    /// <summary>
    /// Guarani
    /// </summary>
    GN,
    /// <summary>
    /// Gujarati
    /// </summary>
    GU,
    /// <summary>
    /// Hausa
    /// </summary>
    HA,
    /// <summary>
    /// Hindi
    /// </summary>
    HI,
    /// <summary>
    /// Hebrew (formerly iw)
    /// </summary>
    HE,
    /// <summary>
    /// Croatian
    /// </summary>
    HR,
    /// <summary>
    /// Hungarian
    /// </summary>
    HU,
    /// <summary>
    /// Armenian
    /// </summary>
    HY,
    /// <summary>
    /// Interlingua
    /// </summary>
    IA,
    /// <summary>
    /// Indonesian (formerly in)
    /// </summary>
    ID,
    /// <summary>
    /// Interlingue
    /// </summary>
    IE,
    /// <summary>
    /// Inupiak
    /// </summary>
    IK,
    /// <summary>
    /// Indonesian
    /// </summary>
    IN,
    /// <summary>
    /// Icelandic
    /// </summary>
    IS,
    /// <summary>
    /// Italian
    /// </summary>
    IT,
    /// <summary>
    /// Inuktitut
    /// </summary>
    IU,
    /// <summary>
    /// Hebrew (formerly iw)
    /// </summary>
    IW,
    /// <summary>
    /// Japanese
    /// </summary>
    JA,
    /// <summary>
    /// Yiddish (formerly ji)
    /// </summary>
    JI,
    /// <summary>
    /// Javanese
    /// </summary>
    JW,
    /// <summary>
    /// Georgian
    /// </summary>
    KA,
    /// <summary>
    /// Kazakh
    /// </summary>
    KK,
    /// <summary>
    /// Greenlandic
    /// </summary>
    KL,
    /// <summary>
    /// Cambodian
    /// </summary>
    KM,
    /// <summary>
    /// Kannada
    /// </summary>
    KN,
    /// <summary>
    /// Korean
    /// </summary>
    KO,
    /// <summary>
    /// Kashmiri
    /// </summary>
    KS,
    /// <summary>
    /// Kurdish
    /// </summary>
    KU,
    /// <summary>
    /// Kirghiz
    /// </summary>
    KY,
    /// <summary>
    /// Latin
    /// </summary>
    LA,
    /// <summary>
    /// Lingala
    /// </summary>
    LN,
    /// <summary>
    /// Laothian
    /// </summary>
    LO,
    /// <summary>
    /// Lithuanian
    /// </summary>
    LT,
    /// <summary>
    /// Latvian, Lettish
    /// </summary>
    LV,
    /// <summary>
    /// Malagasy
    /// </summary>
    MG,
    /// <summary>
    /// Maori
    /// </summary>
    MI,
    /// <summary>
    /// Macedonian
    /// </summary>
    MK,
    /// <summary>
    /// Malayalam
    /// </summary>
    ML,
    /// <summary>
    /// Mongolian
    /// </summary>
    MN,
    /// <summary>
    /// Moldavian
    /// </summary>
    MO,
    /// <summary>
    /// Marathi
    /// </summary>
    MR,
    /// <summary>
    /// Malay
    /// </summary>
    MS,
    /// <summary>
    /// Maltese
    /// </summary>
    MT,
    /// <summary>
    /// Burmese
    /// </summary>
    MY,
    /// <summary>
    /// Nauru
    /// </summary>
    NA,
    /// <summary>
    /// Nepali
    /// </summary>
    NE,
    /// <summary>
    /// Dutch
    /// </summary>
    NL,
    /// <summary>
    /// Norwegian
    /// </summary>
    NO,
    /// <summary>
    /// Occitan
    /// </summary>
    OC,
    /// <summary>
    /// (Afan) Oromo
    /// </summary>
    OM,
    /// <summary>
    /// Oriya
    /// </summary>
    OR,
    /// <summary>
    /// Punjabi
    /// </summary>
    PA,
    /// <summary>
    /// Polish
    /// </summary>
    PL,
    /// <summary>
    /// Pashto, Pushto
    /// </summary>
    PS,
    /// <summary>
    /// Portuguese
    /// </summary>
    PT,
    /// <summary>
    /// Brasilian Portuguese
    /// </summary>
    PT_BR,
    /// <summary>
    /// Continental Portuguese, Portugal
    /// </summary>
    PT_PT,
    /// <summary>
    /// Quechua
    /// </summary>
    QU,
    /// <summary>
    /// Rhaeto-Romance
    /// </summary>
    RM,
    /// <summary>
    /// Kirundi
    /// </summary>
    RN,
    /// <summary>
    /// Romanian
    /// </summary>
    RO,
    /// <summary>
    /// Russian
    /// </summary>
    RU,
    /// <summary>
    /// Kinyarwanda
    /// </summary>
    RW,
    /// <summary>
    /// Sanskrit
    /// </summary>
    SA,
    /// <summary>
    /// Sindhi
    /// </summary>
    SD,
    /// <summary>
    /// Sangro
    /// </summary>
    SG,
    /// <summary>
    /// Serbo-Croatian
    /// </summary>
    SH,
    /// <summary>
    /// Sinhalese
    /// </summary>
    SI,
    /// <summary>
    /// Slovak
    /// </summary>
    SK,
    /// <summary>
    /// Slovenian
    /// </summary>
    SL,
    /// <summary>
    /// Samoan
    /// </summary>
    SM,
    /// <summary>
    /// Shona
    /// </summary>
    SN,
    /// <summary>
    /// Somali
    /// </summary>
    SO,
    /// <summary>
    /// Albanian
    /// </summary>
    SQ,
    /// <summary>
    /// Serbian
    /// </summary>
    SR,
    /// <summary>
    /// Siswati
    /// </summary>
    SS,
    /// <summary>
    /// Sesotho
    /// </summary>
    ST,
    /// <summary>
    /// Sundanese
    /// </summary>
    SU,
    /// <summary>
    /// Swedish
    /// </summary>
    SV,
    /// <summary>
    /// Swahili
    /// </summary>
    SW,
    /// <summary>
    /// Tamil
    /// </summary>
    TA,
    /// <summary>
    /// Telugu
    /// </summary>
    TE,
    /// <summary>
    /// Tajik
    /// </summary>
    TG,
    /// <summary>
    /// Thai
    /// </summary>
    TH,
    /// <summary>
    /// Tigrinya
    /// </summary>
    TI,
    /// <summary>
    /// Turkmen
    /// </summary>
    TK,
    /// <summary>
    /// Tagalog
    /// </summary>
    TL,
    /// <summary>
    /// Setswana
    /// </summary>
    TN,
    /// <summary>
    /// Tonga
    /// </summary>
    TO,
    /// <summary>
    /// Turkish
    /// </summary>
    TR,
    /// <summary>
    /// Tsonga
    /// </summary>
    TS,
    /// <summary>
    /// Tatar
    /// </summary>
    TT,
    /// <summary>
    /// Twi
    /// </summary>
    TW,
    /// <summary>
    /// Uigur
    /// </summary>
    UG,
    /// <summary>
    /// Ukrainian
    /// </summary>
    UK,
    /// <summary>
    /// Urdu
    /// </summary>
    UR,
    /// <summary>
    /// Uzbek
    /// </summary>
    UZ,
    /// <summary>
    /// Vietnamese
    /// </summary>
    VI,
    /// <summary>
    /// Volapuk
    /// </summary>
    VO,
    /// <summary>
    /// Wolof
    /// </summary>
    WO,
    /// <summary>
    /// Xhosa
    /// </summary>
    XH,
    /// <summary>
    /// Yiddish (formerly ji)
    /// </summary>
    YI,
    /// <summary>
    /// Yoruba
    /// </summary>
    YO,
    /// <summary>
    /// Zhuang
    /// </summary>
    ZA,
    /// <summary>
    /// Chinese
    /// </summary>
    ZH,
    /// <summary>
    /// Simplified Chinese
    /// </summary>
    ZH_CN,
    /// <summary>
    /// Traditional Chinese
    /// </summary>
    ZH_TW,
    /// <summary>
    /// Zulu
    /// </summary>
    ZU
}
