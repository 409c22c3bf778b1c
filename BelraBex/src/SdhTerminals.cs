using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// The printers a POS terminal prints receipts and orders on.
    /// </summary>
    public partial class SdhTerminal
    {
        public string PrinterName { get; set; }
        public string OrderPrinterName { get; set; }
    }

    public partial class SdhTerminals
    {
        public static List<SdhTerminal> LoadAll()
        {
            return SdlCache.LoadList("SELECT POSTerminalID,TerminalNo,TerminalName,PrinterName,OrderPrinterName FROM SdPosTerminals ORDER BY TerminalName",
                (db, r) => new SdhTerminal { TerminalID = db.SQLGetId(r, 0), TerminalNo = db.SQLGetString(r, 1), TerminalName = db.SQLGetString(r, 2),
                    PrinterName = db.SQLGetString(r, 3), OrderPrinterName = db.SQLGetString(r, 4) });
        }

        /// <summary>
        /// The printers the terminals print on, each once, by name.
        /// </summary>
        public static List<string> loadTerminalPrinters()
        {
            return LoadAll().SelectMany(t => new[] { t.PrinterName, t.OrderPrinterName }).Where(p => !string.IsNullOrEmpty(p)).Distinct().OrderBy(p => p).ToList();
        }
    }
}
