using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// A quote (SdQuotes) for a guest or a company.
    /// </summary>
    public partial class SdhQuote
    {
        /// <summary>
        /// The quote's guest, or without one its company; "" for an unknown quote.
        /// </summary>
        public static string GetGuestDisplayName(int pQuoteID)
        {
            var lQuote = SdlCache.LoadList("SELECT ContactID,OtherAccID FROM SdQuotes WHERE QuoteID=@ID", (db, r) => new { Contact = db.SQLGetId(r, 0), Account = db.SQLGetId(r, 1) }, "@ID", pQuoteID).FirstOrDefault();
            if (lQuote == null)
                return "";
            string lName = SdlContact.GetNameSurname(lQuote.Contact);
            return lName != "" ? lName : SdlAccount.GetName(lQuote.Account);
        }
    }
}
