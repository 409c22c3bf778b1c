using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// A reservation (a row of SdReservations) as the documents and charge rules read it.
    /// </summary>
    public partial class SdhReservation
    {
        public int ReservationID { get; set; }
        /// <summary>
        /// The group reservation this one belongs to; its folio carries the charges of a charge
        /// master.
        /// </summary>
        public int GroupReservationFolio { get; set; }
        public int ReservationStatusID { get; set; }
        public bool ChargeMaster { get; set; }
        public int AgentID { get; set; }
        public int ContactID { get; set; }
        public decimal DepositAmount { get; set; }
        public DateTime DepositDate { get; set; }
        /// <summary>
        /// Leaves the local-currency prices off the PDF when the venue shows a foreign currency.
        /// </summary>
        public bool ExcludeLocalPricePDF { get; set; }
        public DateTime DateArrival { get; set; }
        public DateTime DateDeparture { get; set; }

        public SdhReservation()
        {
        }

        /// <summary>
        /// The reservation as SdReservations holds it. No reservation (an ID below 1) or an
        /// unknown one leaves ReservationID and ContactID -1 and the dates unset.
        /// </summary>
        public SdhReservation(int pReservationID)
        {
            ReservationID = -1;
            ContactID = -1;
            if (pReservationID <= 0)
            {
                return;
            }
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand("SELECT ReservationID,ReservationStatusID,ContactID,DateArrival,DateDepart FROM SdReservations WHERE ReservationID=@ReservationID");
                    db.AddParameter("@ReservationID", DbType.Int32, pReservationID);
                    using (DbDataReader reader = db.ExecuteReader())
                    {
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
            List<Structs.OutstandingBalanceReportData> lList = new List<Structs.OutstandingBalanceReportData>();
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(lSql);
                    db.AddParameter("@DateArrival", DbType.DateTime, pStartDate.Date);
                    db.AddParameter("@DateDepart", DbType.DateTime, pEndDate.Date);
                    if (pReservationStatus >= 0)
                    {
                        db.AddParameter("@Status", DbType.Int32, pReservationStatus);
                    }
                    using (DbDataReader reader = db.ExecuteReader())
                    {
                        while (reader.Read())
                        {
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
    }
}
