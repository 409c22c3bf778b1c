/*
 * Reads, writes and lists reservations of SdReservations for reports, invoicing and front-desk
 * lists. The constructor reads a few columns through its own database handler, while Load, Save
 * and the list methods pass SQL and name/value parameter pairs to SdlCache.LoadList, Scalar and
 * Execute. Many queries are assembled from shared SQL fragments (guestName, Balance, ProductName)
 * that are correlated subqueries on the alias R, so the outer query must select FROM
 * SdReservations R. A single day D is matched as the half-open range D 00:00 up to, but not
 * including, D+1 00:00. invoiceAll creates one invoice per reservation and then links its open
 * transactions to it, in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;
using System.Linq;
using ResStatus = BelraBex.Enums.ResStatus;

namespace BelraBex
{
    /// <summary>
    /// A reservation (a row of SdReservations) as the documents and charge rules read it.
    /// </summary>
    public partial class SdhReservation
    {
        /// <summary>
        /// The constructor sets -1 for a reservation not found, and Save treats 0 or less as new.
        /// </summary>
        public int ReservationID { get; set; }
        /// <summary>
        /// The group reservation this one belongs to; its folio carries the charges of a charge
        /// master.
        /// </summary>
        public int GroupReservationFolio { get; set; }
        /// <summary>
        /// Compared with ResStatus values. Save writes a negative value as NULL but stores 0 as it
        /// is.
        /// </summary>
        public int ReservationStatusID { get; set; }
        public bool ChargeMaster { get; set; }
        /// <summary>
        /// Read from and written to the column Agent_AccountID.
        /// </summary>
        public int AgentID { get; set; }
        /// <summary>
        /// -1 after a failed constructor lookup. Save writes 0 or less as NULL through Id.
        /// </summary>
        public int ContactID { get; set; }
        public decimal DepositAmount { get; set; }
        public DateTime DepositDate { get; set; }
        /// <summary>
        /// Leaves the local-currency prices off the PDF when the venue shows a foreign currency.
        /// </summary>
        public bool ExcludeLocalPricePDF { get; set; }
        public DateTime DateArrival { get; set; }
        /// <summary>
        /// Maps to the column DateDepart.
        /// </summary>
        public DateTime DateDeparture { get; set; }

        /// <summary>
        /// Leaves every property at its default. ReservationID 0 makes Save insert a new row, and
        /// Load fills the properties through this constructor.
        /// </summary>
        public SdhReservation()
        {
        }

        /// <summary>
        /// The reservation as SdReservations holds it. No reservation (an ID below 1) or an
        /// unknown one leaves ReservationID and ContactID -1 and the dates unset.
        /// </summary>
        public SdhReservation(int pReservationID)
        {
            // These are set before the early return and before the read, so a missing row still
            // leaves -1 for callers to test.
            ReservationID = -1;
            ContactID = -1;
            // An ID of 0 or below never reaches the database.
            if (pReservationID <= 0)
            {
                return;
            }
            try
            {
                // The using blocks dispose the handler and the reader even when the read throws.
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    // Only these five columns are read and every other property keeps its default,
                    // so Load is the way to get a full record.
                    db.CreateCommand("SELECT ReservationID,ReservationStatusID,ContactID,DateArrival,DateDepart FROM SdReservations WHERE ReservationID=@ReservationID");
                    db.AddParameter("@ReservationID", DbType.Int32, pReservationID);
                    using (DbDataReader reader = db.ExecuteReader())
                    {
                        // Only the first row is used. Without a row the -1 values and unset dates
                        // stay.
                        if (reader.Read())
                        {
                            ReservationID = db.SQLGetId(reader, 0);
                            ReservationStatusID = db.SQLGetId(reader, 1);
                            ContactID = db.SQLGetId(reader, 2);
                            DateArrival = db.SQLGetDateTime(reader, 3);
                            DateDeparture = db.SQLGetDateTime(reader, 4);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged before being rethrown wrapped with the ID, and the original
                // stays as InnerException.
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not load ReservationID=" + pReservationID.ToString(), ex);
            }
        }

        /// <summary>
        /// The reservations whose stay touches pStartDate..pEndDate (whole days), of status
        /// pReservationStatus (-1: any), with the guest balance (transactions without an account)
        /// and the company balance (transactions on an account), cancelled transactions left out.
        /// No-shows are included. Ordered by ReservationID.
        /// </summary>
        public static List<Structs.OutstandingBalanceReportData> GetOutstandingBalanceReportData(DateTime pStartDate, DateTime pEndDate, int pReservationStatus)
        {
            // A stay overlaps the range when it arrives on or before the end and departs on or
            // after the start. For a range of the 10th to the 12th, a stay of the 12th to the 15th
            // and a stay of the 5th to the 10th are both included. The parameter @DateDepart holds
            // the range end and @DateArrival the range start. Guest and company balances split the
            // transactions on whether AccountID is set.
            string lSql = "SELECT R.ReservationID," +
                "(SELECT P.Name + ' -  ' + P.Description FROM SdlProducts P WHERE P.ProductID=R.ProductID)," +
                "R.DateArrival,R.DateDepart," +
                "(SELECT TOP 1 ISNULL(C.FirstName,'') + ' - ' + ISNULL(C.LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE C.ContactID=R.ContactID)," +
                "(SELECT A.Name FROM " + SdlCache.GetSharedTableName("SdAccounts") + " A WHERE A.AccountID=R.Other_AccountID)," +
                "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL AND T.AccountID IS NULL)," +
                "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL AND T.AccountID IS NOT NULL) " +
                "FROM SdReservations R WHERE R.DateArrival<=@DateDepart AND R.DateDepart>=@DateArrival" +
                (pReservationStatus >= 0 ? " AND R.ReservationStatusID=@Status" : "") +
                " ORDER BY R.ReservationID";
            // Stays empty when nothing matches.
            List<Structs.OutstandingBalanceReportData> lList = new List<Structs.OutstandingBalanceReportData>();
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(lSql);
                    // .Date drops the time of day, so the range is compared from midnight.
                    db.AddParameter("@DateArrival", DbType.DateTime, pStartDate.Date);
                    db.AddParameter("@DateDepart", DbType.DateTime, pEndDate.Date);
                    // The parameter is added under the same condition that put @Status into the
                    // SQL, so the two stay in step.
                    if (pReservationStatus >= 0)
                    {
                        db.AddParameter("@Status", DbType.Int32, pReservationStatus);
                    }
                    using (DbDataReader reader = db.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The columns are read by position in the SELECT order: 0 ID, 1
                            // product text, 2 and 3 dates, 4 guest, 5 company, 6 and 7 balances.
                            lList.Add(new Structs.OutstandingBalanceReportData
                            {
                                ReservationID = db.SQLGetId(reader, 0),
                                ProductName = db.SQLGetString(reader, 1),
                                DateArrival = db.SQLGetDateTime(reader, 2),
                                DateDepart = db.SQLGetDateTime(reader, 3),
                                GuestName = db.SQLGetString(reader, 4),
                                Company = db.SQLGetString(reader, 5),
                                BalanceGuest = db.SQLGetDecimal(reader, 6),
                                BalanceCompany = db.SQLGetDecimal(reader, 7)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not read the outstanding balances", ex);
            }
            return lList;
        }

        public int ProductID { get; set; }
        public int RateNameID { get; set; }
        public int Adults { get; set; }
        public int Child1 { get; set; }
        public int VenueID { get; set; }
        public int ChannelID { get; set; }
        public string WebResNumber { get; set; }
        public bool NoShow { get; set; }
        public bool IsConference { get; set; }
        public string Remarks { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// The room charges of the folio (products of a room type), cancelled ones left out.
        /// </summary>
        public decimal AccommodationTotal { get; set; }

        /// <summary>
        /// The column order is the index order that Load reads, so inserting or moving a column
        /// shifts every index after it. The last item refers to SdReservations by its table name,
        /// so the outer FROM must name SdReservations without an alias.
        /// </summary>
        internal const string Columns = "ReservationID,ProductID,RateNameID,Adults,Child1,DateArrival,DateDepart,ReservationStatusID,ContactID,Group_ReservationID,ChargeMaster," +
            "Agent_AccountID,ChannelID,VenueID,WebResNumber,NoShow,IsConference,Remarks,GroupName," +
            "(SELECT SUM(T.Amount) FROM SdTransactions T INNER JOIN SdlProducts P ON P.ProductID=T.ProductID INNER JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID" +
            " WHERE T.ReservationID=SdReservations.ReservationID AND PT.ProductTypeType=0 AND T.Cancel_TransactionID IS NULL)";

        /// <summary>
        /// The whole reservation as SdReservations holds it; null for an unknown one.
        /// </summary>
        internal static SdhReservation Load(int pReservationID)
        {
            // Adults and Child1 are converted directly, with NULL becoming 0. AccommodationTotal
            // at index 19 comes from the computed subquery and is never written back.
            List<SdhReservation> lList = SdlCache.LoadList("SELECT " + Columns + " FROM SdReservations WHERE ReservationID=@ID",
                (db, r) => new SdhReservation
                {
                    ReservationID = db.SQLGetId(r, 0),
                    ProductID = db.SQLGetId(r, 1),
                    RateNameID = db.SQLGetId(r, 2),
                    Adults = r.IsDBNull(3) ? 0 : Convert.ToInt32(r.GetValue(3)),
                    Child1 = r.IsDBNull(4) ? 0 : Convert.ToInt32(r.GetValue(4)),
                    DateArrival = db.SQLGetDateTime(r, 5),
                    DateDeparture = db.SQLGetDateTime(r, 6),
                    ReservationStatusID = db.SQLGetId(r, 7),
                    ContactID = db.SQLGetId(r, 8),
                    GroupReservationFolio = db.SQLGetId(r, 9),
                    ChargeMaster = db.SQLGetBoolean(r, 10),
                    AgentID = db.SQLGetId(r, 11),
                    ChannelID = db.SQLGetId(r, 12),
                    VenueID = db.SQLGetId(r, 13),
                    WebResNumber = db.SQLGetString(r, 14),
                    NoShow = db.SQLGetBoolean(r, 15),
                    IsConference = db.SQLGetBoolean(r, 16),
                    Remarks = db.SQLGetString(r, 17),
                    GroupName = db.SQLGetString(r, 18),
                    AccommodationTotal = db.SQLGetDecimal(r, 19)
                }, "@ID", pReservationID);
            // Returns null when no row matched.
            return lList.Count > 0 ? lList[0] : null;
        }

        /// <summary>
        /// Turns an ID of 0 or less into null so Save writes NULL to reference columns. For
        /// example, ContactID -1 becomes NULL and ContactID 12 stays 12.
        /// </summary>
        internal static object Id(int pID)
        {
            return pID > 0 ? (object)pID : null;
        }

        /// <summary>
        /// Writes the reservation to SdReservations; a new one (ReservationID 0 or less) gets the
        /// next number and is recorded as made by the user.
        /// </summary>
        public bool Save(int pActiveUserID)
        {
            // Must be worked out before NewID changes ReservationID. A positive ID that is not yet
            // in the table also counts as new and is inserted under that same ID.
            bool lNew = ReservationID <= 0 || SdlCache.Scalar("SELECT ReservationID FROM SdReservations WHERE ReservationID=@ID", "@ID", ReservationID) == null;
            if (ReservationID <= 0)
            {
                // The new number is assigned to the object here, before the insert runs, so the
                // caller sees it even when the insert affects no row.
                ReservationID = SdlCache.NewID("SdReservations", "ReservationID");
            }
            // One array serves both statements. The UPDATE uses only part of it, leaving out
            // @UserID, @Now, @Active and @No.
            object[] lParams = { "@ID", ReservationID, "@ProductID", Id(ProductID), "@RateNameID", Id(RateNameID), "@Adults", Adults, "@Child1", Child1,
                "@DateArrival", DateArrival, "@DateDepart", DateDeparture, "@Status", ReservationStatusID >= 0 ? (object)ReservationStatusID : null, "@ContactID", Id(ContactID), "@GroupID", Id(GroupReservationFolio),
                "@ChargeMaster", ChargeMaster, "@AgentID", Id(AgentID), "@ChannelID", Id(ChannelID), "@VenueID", Id(VenueID), "@WebResNumber", WebResNumber,
                "@NoShow", NoShow, "@IsConference", IsConference, "@Remarks", Remarks, "@GroupName", GroupName, "@UserID", Id(pActiveUserID), "@Now", DateTime.Now, "@Active", true, "@No", false };
            if (lNew)
            {
                // Only an insert records the user, the creation time, IsActive true and
                // IsTentative false. The result is true only when exactly one row was written.
                return SdlCache.Execute("INSERT INTO SdReservations (ReservationID,ProductID,RateNameID,Adults,Child1,DateArrival,DateDepart,ReservationStatusID,ContactID,Group_ReservationID," +
                    "ChargeMaster,Agent_AccountID,ChannelID,VenueID,WebResNumber,NoShow,IsConference,Remarks,GroupName,UserID,DateCreated,IsActive,IsTentative) VALUES (@ID,@ProductID,@RateNameID,@Adults,@Child1," +
                    "@DateArrival,@DateDepart,@Status,@ContactID,@GroupID,@ChargeMaster,@AgentID,@ChannelID,@VenueID,@WebResNumber,@NoShow,@IsConference,@Remarks,@GroupName,@UserID,@Now,@Active,@No)", lParams) == 1;
            }
            // UserID, DateCreated, IsActive and IsTentative keep their stored values. The result
            // is false when no row has this ID.
            return SdlCache.Execute("UPDATE SdReservations SET ProductID=@ProductID,RateNameID=@RateNameID,Adults=@Adults,Child1=@Child1,DateArrival=@DateArrival,DateDepart=@DateDepart," +
                "ReservationStatusID=@Status,ContactID=@ContactID,Group_ReservationID=@GroupID,ChargeMaster=@ChargeMaster,Agent_AccountID=@AgentID,ChannelID=@ChannelID,VenueID=@VenueID," +
                "WebResNumber=@WebResNumber,NoShow=@NoShow,IsConference=@IsConference,Remarks=@Remarks,GroupName=@GroupName WHERE ReservationID=@ID", lParams) == 1;
        }

        /// <summary>
        /// The reservations that came in online (from a channel or the own website), arriving or
        /// made in the filter's dates, of its channel, without the cancelled ones unless asked for.
        /// </summary>
        public static List<Structs.ReservationManagementStruct> LoadOnlineReservations(Structs.ReservationManagementFilterStruct pFilter)
        {
            // The choice of date column sets both the date window and the first sort key.
            string lDate = pFilter.ByArrivalDate ? "R.DateArrival" : "R.DateCreated";
            // A reservation counts as online when ChannelID is set or FromOwnWebsite is true. The
            // window is half-open with DateTo plus one day: From the 1st and To the 3rd covers the
            // 1st 00:00 up to, but not including, the 4th 00:00. @ChannelID is always passed but
            // used only when above 0. A NULL status is kept, and Trim removes the space left when
            // a name part is empty.
            return SdlCache.LoadList("SELECT R.ReservationID,R.WebResNumber,R.ChannelID,(SELECT C.Name FROM SdlChannels C WHERE C.ChannelID=R.ChannelID)," +
                "(SELECT TOP 1 ISNULL(C.FirstName,'') + ' ' + ISNULL(C.LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE C.ContactID=R.ContactID)," +
                "R.DateArrival,R.DateDepart,R.DateCreated,R.ReservationStatusID FROM SdReservations R WHERE (R.ChannelID IS NOT NULL OR R.FromOwnWebsite=@Yes)" +
                " AND " + lDate + ">=@From AND " + lDate + "<@To" + (pFilter.ChannelID > 0 ? " AND R.ChannelID=@ChannelID" : "") +
                (pFilter.ShowCancelled ? "" : " AND (R.ReservationStatusID IS NULL OR R.ReservationStatusID<>@Cancelled)") + " ORDER BY " + lDate + ",R.ReservationID",
                (db, r) => new Structs.ReservationManagementStruct
                {
                    ReservationID = db.SQLGetId(r, 0),
                    WebResNumber = db.SQLGetString(r, 1),
                    ChannelID = db.SQLGetId(r, 2),
                    ChannelName = db.SQLGetString(r, 3),
                    GuestName = db.SQLGetString(r, 4).Trim(),
                    DateArrival = db.SQLGetDateTime(r, 5),
                    DateDepart = db.SQLGetDateTime(r, 6),
                    DateCreated = db.SQLGetDateTime(r, 7),
                    ReservationStatusID = db.SQLGetId(r, 8)
                }, "@Yes", true, "@From", pFilter.DateFrom.Date, "@To", pFilter.DateTo.Date.AddDays(1), "@ChannelID", pFilter.ChannelID, "@Cancelled", (int)Enums.ResStatus.Cancelled);
        }

        /// <summary>
        /// The reservation's room; with pIncludeGroup also the rooms of the reservations in its group.
        /// </summary>
        public static List<int> GetProductID(int pResID, bool pIncludeGroup)
        {
            // Rows without a room are skipped, so the list can be empty. With pIncludeGroup,
            // pResID matches both the reservation itself and its group members.
            return SdlCache.LoadList("SELECT ProductID FROM SdReservations WHERE ProductID IS NOT NULL AND (ReservationID=@ResID" + (pIncludeGroup ? " OR Group_ReservationID=@ResID" : "") + ") ORDER BY ReservationID",
                (db, r) => db.SQLGetId(r, 0), "@ResID", pResID);
        }

        /// <summary>
        /// The group reservation the reservation belongs to: its Group_ReservationID, its own ID
        /// when rooms are booked under it, otherwise -1.
        /// </summary>
        public static int IsGroupBooking(int pResID)
        {
            // For example, reservation 50 in group 40 returns 40. Reservation 40 with members
            // under it returns 40. A lone reservation returns -1.
            object lGroup = SdlCache.Scalar("SELECT Group_ReservationID FROM SdReservations WHERE ReservationID=@ResID", "@ResID", pResID);
            if (lGroup != null && Convert.ToInt32(lGroup) > 0)
                return Convert.ToInt32(lGroup);
            // Counts the reservations that name pResID as their group.
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdReservations WHERE Group_ReservationID=@ResID", "@ResID", pResID)) > 0 ? pResID : -1;
        }

        /// <summary>
        /// A conference whose rooms come from groups added to it is not split into rooms.
        /// </summary>
        public static bool IsDisableSplitRooms(int pConfResID)
        {
            // Excludes the conference itself in case its own Conf_ReservationID points to it.
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdReservations WHERE Conf_ReservationID=@ResID AND ReservationID<>@ResID", "@ResID", pConfResID)) > 0;
        }

        /// <summary>
        /// "First Last" of the reservation's guest; "" without one.
        /// </summary>
        public static string GetGuestName(int pResID)
        {
            // Without a row for pResID the result is "". Otherwise the name comes from SdlContact.
            object lContact = SdlCache.Scalar("SELECT ContactID FROM SdReservations WHERE ReservationID=@ResID", "@ResID", pResID);
            return lContact == null ? "" : SdlContact.GetNameSurname(Convert.ToInt32(lContact));
        }

        /// <summary>
        /// The conference reservations, not cancelled, that have not ended.
        /// </summary>
        public static List<Structs.ConfListStruct> GetActiveConferences()
        {
            // The LEFT JOIN keeps conferences without a product. A conference counts as not
            // cancelled when CancelDate is NULL, and DateDepart>=today keeps those leaving today.
            // An empty GroupName is replaced by the guest name, which costs one extra query for
            // each such conference.
            return SdlCache.LoadList("SELECT R.ReservationID,R.GroupName,R.ContactID,P.Name,R.DateArrival,R.DateDepart FROM SdReservations R LEFT JOIN SdlProducts P ON P.ProductID=R.ProductID" +
                " WHERE R.IsConference=@Yes AND R.CancelDate IS NULL AND R.DateDepart>=@Today ORDER BY R.DateArrival,R.ReservationID",
                (db, r) => new Structs.ConfListStruct
                {
                    ReservationID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), ProductName = db.SQLGetString(r, 3), DateArrival = db.SQLGetDateTime(r, 4), DateDeparture = db.SQLGetDateTime(r, 5)
                }, "@Yes", true, "@Today", DateTime.Today).Select(c => { if (string.IsNullOrEmpty(c.Name)) c.Name = GetGuestName(c.ReservationID); return c; }).ToList();
        }

        // The guest's name of reservation R, and what R owes (transactions not cancelled).
        static string guestName { get { string c = SdlCache.GetSharedTableName("SdContacts"); return "(SELECT ISNULL(C.FirstName,'')+' '+ISNULL(C.LastName,'') FROM " + c + " C WHERE C.ContactID=R.ContactID)"; } }
        /// <summary>
        /// ISNULL makes a reservation without transactions give 0 rather than NULL, so the &lt;0
        /// and &gt;0 filters treat it as settled. For example, charges of 300 and a payment of -300
        /// give 0.
        /// </summary>
        const string Balance = "(SELECT ISNULL(SUM(T.Amount),0) FROM SdTransactions T WHERE T.ReservationID=R.ReservationID AND T.Cancel_TransactionID IS NULL)";
        /// <summary>
        /// NULL, and so an empty ProductName, for a reservation without a product.
        /// </summary>
        const string ProductName = "(SELECT P.Name FROM SdlProducts P WHERE P.ProductID=R.ProductID)";

        /// <summary>
        /// Invoices, on pInvDate, each checked-out reservation's transactions that are on no
        /// invoice yet: one invoice per reservation.
        /// </summary>
        public static bool InvoiceAllHistory(DateTime pInvDate, int pActiveUserID)
        {
            // Picks reservations whose status is CheckedOut.
            return invoiceAll(ResStatus.CheckedOut, pInvDate, pActiveUserID);
        }

        /// <summary>
        /// The same for the cancelled reservations, whose transactions are cancellation fees.
        /// </summary>
        public static bool InvoiceAllHistoryCancellationFees(DateTime pInvDate, int pActiveUserID)
        {
            // Picks reservations whose status is Cancelled.
            return invoiceAll(ResStatus.Cancelled, pInvDate, pActiveUserID);
        }

        static bool invoiceAll(ResStatus pStatus, DateTime pInvDate, int pUserID)
        {
            // A transaction is open when it is not cancelled and is not linked to any invoice
            // whose link is uncancelled. A cancelled link counts as open again, so its transaction
            // can be invoiced once more. The same fragment selects the reservations and fills each
            // invoice, so an invoice receives exactly the transactions that qualified.
            const string lOpen = " FROM SdTransactions T WHERE T.Cancel_TransactionID IS NULL AND NOT EXISTS (SELECT 1 FROM SxInvoiceTransaction X WHERE X.TransactionID=T.TransactionID AND (X.IsCancelled IS NULL OR X.IsCancelled=0))";
            // Each row is a pair of reservation ID and contact ID, and only reservations with at
            // least one open transaction are returned.
            List<int[]> lRes = SdlCache.LoadList("SELECT R.ReservationID,R.ContactID FROM SdReservations R WHERE R.ReservationStatusID=@Status AND EXISTS (SELECT 1" + lOpen + " AND T.ReservationID=R.ReservationID) ORDER BY R.ReservationID",
                (db, r) => new[] { db.SQLGetId(r, 0), db.SQLGetId(r, 1) }, "@Status", (int)pStatus);
            foreach (int[] lR in lRes)
            {
                // One new invoice number per reservation, taken before any of its rows are
                // written.
                int lInvoiceID = SdlCache.NewID("SdInvoices", "InvoiceID");
                DateTime lNow = DateTime.Now;
                // The invoice row must exist before the link rows below refer to it. A contact of
                // 0 or less is stored as NULL.
                SdlCache.Execute("INSERT INTO SdInvoices (InvoiceID,DateCreated,IssueDate,ReservationID,ContactID,IsCancelled,IsProforma,UserID) VALUES (@ID,@Now,@Date,@ResID,@ContactID,0,0,@UserID)",
                    "@ID", lInvoiceID, "@Now", lNow, "@Date", pInvDate, "@ResID", lR[0], "@ContactID", lR[1] > 0 ? (object)lR[1] : null, "@UserID", pUserID);
                // Copies each open transaction's amount and marks it as a payment when
                // PaymentTypeID is set. Every link starts unallocated and uncancelled.
                SdlCache.Execute("INSERT INTO SxInvoiceTransaction (InvoiceID,TransactionID,Amount,IsAllocated,IsCancelled,DateCreated,IsPayment) SELECT @ID,T.TransactionID,T.Amount,0,0,@Now," +
                    "CASE WHEN T.PaymentTypeID IS NULL THEN 0 ELSE 1 END" + lOpen + " AND T.ReservationID=@ResID", "@ID", lInvoiceID, "@Now", lNow, "@ResID", lR[0]);
            }
            // Returns true whenever the loop finishes, including when no reservation qualified.
            return true;
        }

        /// <summary>
        /// The reservations the guest overpaid (balance below zero) and, with pShowProcessed,
        /// also those already refunded.
        /// </summary>
        public static List<Structs.RefundReservations> GetRefundReservations(bool pShowProcessed)
        {
            // Refund types come as a SQL list fragment from SdhTransaction, and only refund
            // transactions that are not cancelled count.
            string lRefunded = "EXISTS (SELECT 1 FROM SdTransactions F WHERE F.ReservationID=R.ReservationID AND F.Cancel_TransactionID IS NULL AND F.ExpenseTypeID IN " + SdhTransaction.RefundTypes + ")";
            // For example, a balance of -50 with no refund is listed with Processed false. Once
            // refunded to 0, it is listed only with pShowProcessed, and then with Processed true.
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + ",R.DateArrival,R.DateDepart," + Balance + ",CASE WHEN " + lRefunded + " THEN 1 ELSE 0 END FROM SdReservations R" +
                " WHERE " + Balance + "<0" + (pShowProcessed ? " OR " + lRefunded : "") + " ORDER BY R.ReservationID",
                (db, r) => new Structs.RefundReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), DateArrival = db.SQLGetDateTime(r, 2),
                    DateDeparture = db.SQLGetDateTime(r, 3), Balance = db.SQLGetDecimal(r, 4), Processed = Convert.ToInt32(r.GetValue(5)) == 1 });
        }

        /// <summary>
        /// True when the guest overpaid the reservation, so a refund is due.
        /// </summary>
        public static bool CheckRefund(int pResID)
        {
            // Uses SdhTransaction's refund balance, not the Balance fragment of this class.
            return SdhTransaction.GetRefundReservationBalance(pResID) < 0;
        }

        /// <summary>
        /// The cancelled reservations, with pFutureChecked only those that would arrive today or later.
        /// </summary>
        public static List<Structs.CancelledReservations> GetCancelledReservationStruct(bool pFutureChecked)
        {
            // RestoredID is the value recorded by UpdateRestoredID. pFutureChecked keeps only
            // arrivals from today on.
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + ",R.DateArrival,R.DateDepart,R.CancelDate,R.CancelReason,R.Restored_ReservationID FROM SdReservations R" +
                " WHERE R.ReservationStatusID=@Cancelled" + (pFutureChecked ? " AND R.DateArrival>=@Today" : "") + " ORDER BY R.DateArrival,R.ReservationID",
                (db, r) => new Structs.CancelledReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), DateArrival = db.SQLGetDateTime(r, 2),
                    DateDeparture = db.SQLGetDateTime(r, 3), CancelDate = db.SQLGetDateTime(r, 4), CancelReason = db.SQLGetString(r, 5), RestoredID = db.SQLGetId(r, 6) },
                "@Cancelled", (int)ResStatus.Cancelled, "@Today", DateTime.Today);
        }

        /// <summary>
        /// Records that cancelled reservation pResID was restored as reservation pRestoredID.
        /// </summary>
        public static void UpdateRestoredID(int pResID, int pRestoredID)
        {
            // Nothing is reported when pResID is not in the table.
            SdlCache.Execute("UPDATE SdReservations SET Restored_ReservationID=@RestoredID WHERE ReservationID=@ResID", "@RestoredID", pRestoredID, "@ResID", pResID);
        }

        /// <summary>
        /// The provisional and confirmed reservations not marked no-show that should have arrived:
        /// on pArrivalDate with pByArrivalDate, else by it; with pByBalance only those owing.
        /// </summary>
        public static IEnumerable<Structs.NoShowReservations> NoShowsReservations(bool pByArrivalDate, bool pByBalance, DateTime pArrivalDate)
        {
            // NoShow NULL counts as not marked. For pArrivalDate the 10th, any arrival before the
            // 11th 00:00 is listed, including arrivals on earlier days. pByArrivalDate narrows
            // this to the 10th alone, and pByBalance keeps only balances above 0.
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + "," + ProductName + ",R.DateArrival,R.DateDepart," + Balance + " FROM SdReservations R" +
                " WHERE R.ReservationStatusID IN (@Provisional,@Confirmed) AND (R.NoShow IS NULL OR R.NoShow=" + DatabaseHandler.SQLBoolean(false) + ") AND R.DateArrival<@End" +
                (pByArrivalDate ? " AND R.DateArrival>=@Day" : "") + (pByBalance ? " AND " + Balance + ">0" : "") + " ORDER BY R.DateArrival,R.ReservationID",
                (db, r) => new Structs.NoShowReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), ProductName = db.SQLGetString(r, 2),
                    DateArrival = db.SQLGetDateTime(r, 3), DateDeparture = db.SQLGetDateTime(r, 4), Balance = db.SQLGetDecimal(r, 5) },
                "@Provisional", (int)ResStatus.Provisional, "@Confirmed", (int)ResStatus.Confirmed, "@Day", pArrivalDate.Date, "@End", pArrivalDate.Date.AddDays(1));
        }

        /// <summary>
        /// The provisional and confirmed reservations arriving on pArrivalDate; with
        /// pCheckAllGuests only those with a guest for every adult.
        /// </summary>
        public static IEnumerable<Structs.ReadyForCheckInReservations> loadReadyForCheckInReservations(DateTime pArrivalDate, bool pCheckAllGuests)
        {
            // The number of contacts linked to the reservation. With pCheckAllGuests, a
            // reservation of 2 adults with one linked contact is left out.
            const string lGuests = "(SELECT COUNT(*) FROM SxReservationContacts X WHERE X.ReservationID=R.ReservationID)";
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + "," + ProductName + ",R.DateArrival,R.DateDepart,R.ReservationStatusID," + lGuests + " FROM SdReservations R" +
                " WHERE R.ReservationStatusID IN (@Provisional,@Confirmed) AND R.DateArrival>=@Day AND R.DateArrival<@End" + (pCheckAllGuests ? " AND " + lGuests + ">=R.Adults" : "") +
                " ORDER BY R.ReservationID",
                (db, r) => new Structs.ReadyForCheckInReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), ProductName = db.SQLGetString(r, 2),
                    DateArrival = db.SQLGetDateTime(r, 3), DateDeparture = db.SQLGetDateTime(r, 4), ReservationStatusID = db.SQLGetId(r, 5), Guests = Convert.ToInt32(r.GetValue(6)) },
                "@Provisional", (int)ResStatus.Provisional, "@Confirmed", (int)ResStatus.Confirmed, "@Day", pArrivalDate.Date, "@End", pArrivalDate.Date.AddDays(1));
        }

        /// <summary>
        /// The in-house reservations departing on pDepartureDate, with what each owes.
        /// </summary>
        public static IEnumerable<Structs.ReadyForCheckOutReservations> loadReadyForCheckOutReservations(DateTime pDepartureDate)
        {
            // In-house reservations whose departure falls within pDepartureDate. Balance is 0 when
            // no transactions are recorded.
            return SdlCache.LoadList("SELECT R.ReservationID," + guestName + "," + ProductName + ",R.DateDepart," + Balance + " FROM SdReservations R" +
                " WHERE R.ReservationStatusID=@InHouse AND R.DateDepart>=@Day AND R.DateDepart<@End ORDER BY R.ReservationID",
                (db, r) => new Structs.ReadyForCheckOutReservations { ReservationID = db.SQLGetId(r, 0), GuestName = db.SQLGetString(r, 1).Trim(), ProductName = db.SQLGetString(r, 2),
                    DateDeparture = db.SQLGetDateTime(r, 3), Balance = db.SQLGetDecimal(r, 4) },
                "@InHouse", (int)ResStatus.InHouse, "@Day", pDepartureDate.Date, "@End", pDepartureDate.Date.AddDays(1));
        }
    }
}
