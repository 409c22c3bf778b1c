/*
 * Turns whichever search fields are filled into SQL conditions, runs one query through
 * SdlCache.LoadList and maps each row into a SearchResultsModel. Search collects the conditions in
 * a list joined with AND. The list starts with the temporary-storage exclusion, so the WHERE
 * clause is never empty. Every parameter is passed on each call, even when its condition was not
 * added. At most 500 rows come back, ordered by arrival and then by ID.
 */
using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// The reservation search of the front desk.
    /// </summary>
    public partial class ReservationSearchFilter
    {
        /// <summary>
        /// What to look for; empty fields (IDs below 1, no text, no dates) are not used. The dates
        /// bound the stay: reservations in the house at some time from DateFrom to DateTo.
        /// </summary>
        public class SearchFields
        {
            /// <summary>
            /// Search only filters on this when it is above 0, so both the -1 default and 0 mean
            /// unused.
            /// </summary>
            public int ReservationID { get; set; } = -1;
            public string WebResNumber { get; set; }
            public string Voucher { get; set; }
            public string GuestName { get; set; }
            public DateTime? DateFrom { get; set; }
            public DateTime? DateTo { get; set; }
            /// <summary>
            /// Unlike the IDs, status 0 counts as given: Search filters on it whenever this is 0 or
            /// more.
            /// </summary>
            public int ReservationStatusID { get; set; } = -1;
            public int ChannelID { get; set; } = -1;
        }

        public struct SearchResultsModel
        {
            public int ReservationID { get; set; }
            public string GuestName { get; set; }
            public string Room { get; set; }
            public DateTime DateArrival { get; set; }
            public DateTime DateDepart { get; set; }
            public string ReservationStatus { get; set; }
            public decimal Balance { get; set; }
        }

        /// <summary>
        /// The reservations matching every field given (the guest by part of the first or last
        /// name), with their balance net of cancelled transactions; by arrival.
        /// </summary>
        public static List<SearchResultsModel> Search(SearchFields pFields)
        {
            // The contacts table name is resolved at run time and concatenated into the SQL. It
            // serves both the guest filter and the guest-name column.
            string lContacts = SdlCache.GetSharedTableName("SdContacts");
            List<string> lWhere = new List<string> { "R.TempStorage=@No" };
            if (pFields.ReservationID > 0) lWhere.Add("R.ReservationID=@ID");
            if (!string.IsNullOrWhiteSpace(pFields.WebResNumber)) lWhere.Add("R.WebResNumber=@Web");
            if (!string.IsNullOrWhiteSpace(pFields.Voucher)) lWhere.Add("R.Voucher=@Voucher");
            // A reservation matches when its own contact, or any contact linked in
            // SxReservationContacts, holds the text case-insensitively in the first name, the last
            // name or "First Last". For example, "na smi" matches Anna Smith only through the
            // combined form.
            if (!string.IsNullOrWhiteSpace(pFields.GuestName))
                lWhere.Add("EXISTS (SELECT 1 FROM " + lContacts + " C WHERE (C.ContactID=R.ContactID OR C.ContactID IN (SELECT X.ContactID FROM SxReservationContacts X WHERE X.ReservationID=R.ReservationID))" +
                    " AND (UPPER(C.FirstName) LIKE UPPER(@Guest) OR UPPER(C.LastName) LIKE UPPER(@Guest) OR UPPER(ISNULL(C.FirstName,'') + ' ' + ISNULL(C.LastName,'')) LIKE UPPER(@Guest)))");
            // Together with the next line this is an overlap test. A stay from the 10th to the
            // 12th matches From=11 and To=15, because 12>=11 and 10<=15. A departure on From
            // itself also matches.
            if (pFields.DateFrom.HasValue) lWhere.Add("R.DateDepart>=@From");
            if (pFields.DateTo.HasValue) lWhere.Add("R.DateArrival<=@To");
            if (pFields.ReservationStatusID >= 0) lWhere.Add("R.ReservationStatusID=@Status");
            if (pFields.ChannelID > 0) lWhere.Add("R.ChannelID=@Channel");
            // The name is trimmed because an empty first or last name leaves a space from the
            // concatenation. Only the date part of the bounds is passed. @Guest becomes "%%" when
            // no name is given.
            return SdlCache.LoadList("SELECT TOP 500 R.ReservationID,(SELECT TOP 1 ISNULL(C.FirstName,'') + ' ' + ISNULL(C.LastName,'') FROM " + lContacts + " C WHERE C.ContactID=R.ContactID)," +
                "(SELECT P.Name FROM SdlProducts P WHERE P.ProductID=R.ProductID),R.DateArrival,R.DateDepart,(SELECT S.Description FROM SdlReservationStatuses S WHERE S.ReservationStatusID=R.ReservationStatusID)," +
                "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL) FROM SdReservations R WHERE " + string.Join(" AND ", lWhere) +
                " ORDER BY R.DateArrival,R.ReservationID",
                (db, r) => new SearchResultsModel
                {
                    ReservationID = db.SQLGetId(r, 0),
                    GuestName = db.SQLGetString(r, 1).Trim(),
                    Room = db.SQLGetString(r, 2),
                    DateArrival = db.SQLGetDateTime(r, 3),
                    DateDepart = db.SQLGetDateTime(r, 4),
                    ReservationStatus = db.SQLGetString(r, 5),
                    Balance = db.SQLGetDecimal(r, 6)
                }, "@No", false, "@ID", pFields.ReservationID, "@Web", pFields.WebResNumber, "@Voucher", pFields.Voucher, "@Guest", "%" + (pFields.GuestName ?? "").Trim() + "%",
                "@From", pFields.DateFrom.HasValue ? (object)pFields.DateFrom.Value.Date : null, "@To", pFields.DateTo.HasValue ? (object)pFields.DateTo.Value.Date : null,
                "@Status", pFields.ReservationStatusID, "@Channel", pFields.ChannelID);
        }
    }
}
