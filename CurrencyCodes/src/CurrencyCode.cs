/*
 * Turns a fixed table of ISO 4217 entries into CurrencyCode objects and looks them up by numeric
 * code. Each CurrencyCodeList instance parses the whole table once, in its constructor, into
 * CurrCodes. Get then scans that list, and GetSymbol and GetCode wrap Get, turning a miss into an
 * empty string instead of null. Instances share nothing but the static read-only table.
 */
using System;
using System.Collections.Generic;

namespace CurrencyCodes
{
    /// <summary>
    /// One ISO 4217 currency: its number, its three-letter code, its English name and the symbol
    /// shown before amounts (the code where the currency has no symbol of its own).
    /// </summary>
    public class CurrencyCode
    {
        /// <summary>
        /// The ISO numeric code as an int, so leading zeros are gone: the table writes the Lek as
        /// 8, not 008.
        /// </summary>
        public int Number { get; set; }
        /// <summary>
        /// The three-letter code, the second part of each table entry.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// The rest of the table entry after the symbol, so it may hold spaces, as in "US Dollar".
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Never holds a space, since the entry is split at its first three spaces; a symbol of
        /// several characters such as "Sh.So." stays whole.
        /// </summary>
        public string Symbol { get; set; }
    }

    /// <summary>
    /// The ISO 4217 currencies in use, looked up by their number (710 for the South African
    /// rand), which is what venues store.
    /// </summary>
    public class CurrencyCodeList
    {
        // number, code, symbol, name
        private static readonly string[] mTable =
        {
            "784 AED AED UAE Dirham", "971 AFN Af Afghani", "8 ALL Lek Lek", "51 AMD AMD Armenian Dram",
            "532 ANG NAf. Netherlands Antillean Guilder", "973 AOA Kz Kwanza", "32 ARS $ Argentine Peso",
            "36 AUD A$ Australian Dollar", "533 AWG Afl. Aruban Florin", "944 AZN AZN Azerbaijan Manat",
            "977 BAM KM Convertible Mark", "52 BBD Bds$ Barbados Dollar", "50 BDT Tk Taka", "975 BGN lv Bulgarian Lev",
            "48 BHD BD Bahraini Dinar", "108 BIF FBu Burundi Franc", "60 BMD $ Bermudian Dollar", "96 BND B$ Brunei Dollar",
            "68 BOB Bs. Boliviano", "986 BRL R$ Brazilian Real", "44 BSD B$ Bahamian Dollar", "64 BTN Nu. Ngultrum",
            "72 BWP P Pula", "933 BYN Br Belarusian Ruble", "84 BZD BZ$ Belize Dollar", "124 CAD C$ Canadian Dollar",
            "976 CDF FC Congolese Franc", "756 CHF CHF Swiss Franc", "152 CLP $ Chilean Peso", "156 CNY \u00A5 Yuan Renminbi",
            "170 COP $ Colombian Peso", "188 CRC \u20A1 Costa Rican Colon", "192 CUP $ Cuban Peso", "132 CVE Esc Cabo Verde Escudo",
            "203 CZK K\u010D Czech Koruna", "262 DJF Fdj Djibouti Franc", "208 DKK kr Danish Krone", "214 DOP RD$ Dominican Peso",
            "12 DZD DA Algerian Dinar", "818 EGP E\u00A3 Egyptian Pound", "232 ERN Nfk Nakfa", "230 ETB Br Ethiopian Birr",
            "978 EUR \u20AC Euro", "242 FJD FJ$ Fiji Dollar", "238 FKP \u00A3 Falkland Islands Pound", "826 GBP \u00A3 Pound Sterling",
            "981 GEL \u20BE Lari", "936 GHS GH\u20B5 Ghana Cedi", "292 GIP \u00A3 Gibraltar Pound", "270 GMD D Dalasi",
            "324 GNF FG Guinean Franc", "320 GTQ Q Quetzal", "328 GYD G$ Guyana Dollar", "344 HKD HK$ Hong Kong Dollar",
            "340 HNL L Lempira", "332 HTG G Gourde", "348 HUF Ft Forint", "360 IDR Rp Rupiah",
            "376 ILS \u20AA New Israeli Sheqel", "356 INR \u20B9 Indian Rupee", "368 IQD IQD Iraqi Dinar", "364 IRR IRR Iranian Rial",
            "352 ISK kr Iceland Krona", "388 JMD J$ Jamaican Dollar", "400 JOD JD Jordanian Dinar", "392 JPY \u00A5 Yen",
            "404 KES KSh Kenyan Shilling", "417 KGS KGS Som", "116 KHR KHR Riel", "174 KMF CF Comorian Franc",
            "408 KPW \u20A9 North Korean Won", "410 KRW \u20A9 Won", "414 KWD KD Kuwaiti Dinar", "136 KYD CI$ Cayman Islands Dollar",
            "398 KZT \u20B8 Tenge", "418 LAK \u20AD Lao Kip", "422 LBP LBP Lebanese Pound", "144 LKR Rs Sri Lanka Rupee",
            "430 LRD L$ Liberian Dollar", "426 LSL L Loti", "434 LYD LD Libyan Dinar", "504 MAD MAD Moroccan Dirham",
            "498 MDL MDL Moldovan Leu", "969 MGA Ar Malagasy Ariary", "807 MKD den Denar", "104 MMK K Kyat",
            "496 MNT \u20AE Tugrik", "446 MOP MOP$ Pataca", "929 MRU UM Ouguiya", "480 MUR Rs Mauritius Rupee",
            "462 MVR Rf Rufiyaa", "454 MWK MK Malawi Kwacha", "484 MXN Mex$ Mexican Peso", "458 MYR RM Malaysian Ringgit",
            "943 MZN MT Mozambique Metical", "516 NAD N$ Namibia Dollar", "566 NGN \u20A6 Naira", "558 NIO C$ Cordoba Oro",
            "578 NOK kr Norwegian Krone", "524 NPR Rs Nepalese Rupee", "554 NZD NZ$ New Zealand Dollar", "512 OMR OMR Rial Omani",
            "590 PAB B/. Balboa", "604 PEN S/ Sol", "598 PGK K Kina", "608 PHP \u20B1 Philippine Peso",
            "586 PKR Rs Pakistan Rupee", "985 PLN z\u0142 Zloty", "600 PYG \u20B2 Guarani", "634 QAR QR Qatari Rial",
            "946 RON lei Romanian Leu", "941 RSD din Serbian Dinar", "643 RUB \u20BD Russian Ruble", "646 RWF FRw Rwanda Franc",
            "682 SAR SR Saudi Riyal", "90 SBD SI$ Solomon Islands Dollar", "690 SCR SR Seychelles Rupee", "938 SDG SDG Sudanese Pound",
            "752 SEK kr Swedish Krona", "702 SGD S$ Singapore Dollar", "654 SHP \u00A3 Saint Helena Pound", "925 SLE Le Leone",
            "706 SOS Sh.So. Somali Shilling", "968 SRD $ Surinam Dollar", "728 SSP SSP South Sudanese Pound", "930 STN Db Dobra",
            "222 SVC \u20A1 El Salvador Colon", "760 SYP SYP Syrian Pound", "748 SZL E Lilangeni", "764 THB \u0E3F Baht",
            "972 TJS SM Somoni", "934 TMT m Turkmenistan New Manat", "788 TND DT Tunisian Dinar", "776 TOP T$ Pa'anga",
            "949 TRY \u20BA Turkish Lira", "780 TTD TT$ Trinidad and Tobago Dollar", "901 TWD NT$ New Taiwan Dollar", "834 TZS TSh Tanzanian Shilling",
            "980 UAH \u20B4 Hryvnia", "800 UGX USh Uganda Shilling", "840 USD $ US Dollar", "858 UYU $U Peso Uruguayo",
            "860 UZS UZS Uzbekistan Sum", "928 VES Bs.S Bolivar Soberano", "704 VND \u20AB Dong", "548 VUV VT Vatu",
            "882 WST WS$ Tala", "950 XAF FCFA CFA Franc BEAC", "951 XCD EC$ East Caribbean Dollar", "952 XOF CFA CFA Franc BCEAO",
            "953 XPF CFP CFP Franc", "886 YER YER Yemeni Rial", "710 ZAR R Rand", "967 ZMW K Zambian Kwacha",
            "932 ZWL Z$ Zimbabwe Dollar"
        };

        /// <summary>
        /// Filled only by the constructor. The setter is private, but callers can still change the
        /// list itself, and Get searches whatever it holds.
        /// </summary>
        public List<CurrencyCode> CurrCodes { get; private set; }

        /// <summary>
        /// Parses all table entries on each construction, so building one instance per lookup
        /// repeats the whole parse.
        /// </summary>
        public CurrencyCodeList()
        {
            CurrCodes = new List<CurrencyCode>();
            foreach (string lEntry in mTable)
            {
                // A split limit of 4 keeps the name whole: "840 USD $ US Dollar" gives "840",
                // "USD", "$" and "US Dollar". An entry with fewer than four parts would make
                // lParts[3] throw.
                string[] lParts = lEntry.Split(new[] { ' ' }, 4);
                // int.Parse throws on a non-numeric first part, so each entry must start with its
                // number. Symbol and Name are taken in the table's order of number, code, symbol,
                // name.
                CurrCodes.Add(new CurrencyCode { Number = int.Parse(lParts[0]), Code = lParts[1], Symbol = lParts[2], Name = lParts[3] });
            }
        }

        /// <summary>
        /// The currency with this number, or null for a number that is no ISO 4217 currency.
        /// </summary>
        public CurrencyCode Get(int pNumber)
        {
            // List.Find scans in order and returns the first match, or null when none matches: 710
            // returns the rand entry, and a number not in the table returns null.
            return CurrCodes.Find(c => c.Number == pNumber);
        }

        /// <summary>
        /// The symbol of the currency with this number; "" for an unknown number.
        /// </summary>
        public string GetSymbol(int pNumber)
        {
            CurrencyCode lCode = Get(pNumber);
            // A miss gives "" rather than null, so the result can go straight into text. 710 gives
            // "R", and 784 gives "AED", the code repeated where the currency has no symbol.
            return lCode == null ? "" : lCode.Symbol;
        }

        /// <summary>
        /// The three-letter code of the currency with this number; "" for an unknown number.
        /// </summary>
        public string GetCode(int pNumber)
        {
            CurrencyCode lCode = Get(pNumber);
            // Same pattern as GetSymbol: 978 gives "EUR", and an unknown number gives "".
            return lCode == null ? "" : lCode.Code;
        }
    }
}
