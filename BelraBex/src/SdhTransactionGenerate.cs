using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// Posts the room charges of reservations night by night (the day-end "generate transactions").
    /// A room charge is a transaction of the reservation's product with TransferedFrom_ReservationID
    /// set to the reservation it was generated for; its price is the rate of the reservation's rate
    /// name for the product's type on the night, priced for the reservation's guests by the month
    /// rate's type (SdhMonthRates.nightRate), or the amount put in its place for the reservation
    /// (SdOverrideRates).
    /// </summary>
    public class SdhTransactionGenerate
    {
        bool mSkipZeroCharges;

        /// <summary>
        /// pSkipZeroCharges: a night whose rate gives no amount is not posted. The day-end counts
        /// only non-zero charges, so a posted zero charge would be posted again on every run.
        /// </summary>
        public SdhTransactionGenerate(bool pSkipZeroCharges)
        {
            mSkipZeroCharges = pSkipZeroCharges;
        }

        /// <summary>
        /// Charges the next night of the reservation not yet charged: the arrival date plus the
        /// number of its room charges that are neither zero nor cancelled. Returns the night's
        /// amount, 0 when every night is charged. The charge is written only when both pDoSave and
        /// pInfo.DoSave are set and neither pIsQuote nor pInfo.IsQuote; otherwise it is only priced.
        /// </summary>
        public decimal ChargeReservation(Structs.ChargeInfo pInfo, int pUserID, bool pDoSave, bool pIsQuote)
        {
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT COUNT(*) FROM SdTransactions T INNER JOIN SdlProducts P ON P.ProductID=T.ProductID INNER JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID" +
                        " WHERE PT.ProductTypeType=@Room AND T.Amount<>0 AND T.Cancel_TransactionID IS NULL AND T.TransferedFrom_ReservationID=@ReservationID");
                    lDB.AddParameter("@Room", DbType.Int32, (int)Enums.ProductTypeType.Room);
                    lDB.AddParameter("@ReservationID", DbType.Int32, pInfo.Original_ReservationID);
                    DateTime lNight = pInfo.DateArrival.Date.AddDays(Convert.ToInt32(lDB.ExecuteScalar()));
                    if (lNight >= pInfo.DateDeparture.Date)
                        return 0;

                    int lProductTypeID = SdlCache.GetProductTypeID(pInfo.ProductID);
                    object lOverride = SdlCache.Scalar("SELECT Amount FROM SdOverrideRates WHERE ReservationID=@ResID AND RateDate=@Night", "@ResID", pInfo.Original_ReservationID, "@Night", lNight);
                    decimal lAmount = lOverride != null ? Convert.ToDecimal(lOverride)
                        : SdhMonthRates.nightRate(pInfo.RateNameID, lProductTypeID, lNight, pInfo.Adults, pInfo.Child1, pInfo.Child2, pInfo.Child3);
                    if (lAmount == 0 && mSkipZeroCharges)
                        return 0;
                    if (!pDoSave || !pInfo.DoSave || pIsQuote || pInfo.IsQuote)
                        return lAmount;

                    SdhRateName lRateName = SdlCache.RateNames.Find(r => r.RateNameID == pInfo.RateNameID);
                    lDB.CreateCommand("INSERT INTO SdTransactions (TransactionID,ProductID,Amount,Quantity,UnitPrice,DateEffective,ReservationID,TransferedFrom_ReservationID,Conf_ReservationID,AccountID,Package_RateNameID,VenueID,UserID,DateCreated)" +
                        " VALUES (@TransactionID,@ProductID,@Amount,1,@UnitPrice,@DateEffective,@ReservationID,@FromReservationID,@ConfReservationID,@AccountID,@PackageRateNameID,@VenueID,@UserID,@DateCreated)");
                    lDB.AddParameter("@TransactionID", DbType.Int32, SdlCache.NewID("SdTransactions", "TransactionID"));
                    lDB.AddParameter("@ProductID", DbType.Int32, pInfo.ProductID);
                    lDB.AddParameter("@Amount", DbType.Decimal, lAmount);
                    lDB.AddParameter("@UnitPrice", DbType.Decimal, lAmount);
                    lDB.AddParameter("@DateEffective", DbType.DateTime, lNight);
                    lDB.AddParameter("@ReservationID", DbType.Int32, pInfo.ChargeTo_ReservationID);
                    lDB.AddParameter("@FromReservationID", DbType.Int32, pInfo.Original_ReservationID);
                    lDB.AddParameter("@ConfReservationID", DbType.Int32, pInfo.ConfResID > 0 ? (object)pInfo.ConfResID : DBNull.Value);
                    lDB.AddParameter("@AccountID", DbType.Int32, pInfo.ChargeTo_AccountID > 0 ? (object)pInfo.ChargeTo_AccountID : DBNull.Value);
                    // Only a package rate marks the charge as part of a package.
                    lDB.AddParameter("@PackageRateNameID", DbType.Int32, lRateName != null && lRateName.IsPackage ? (object)pInfo.RateNameID : DBNull.Value);
                    lDB.AddParameter("@VenueID", DbType.Int32, SdlCache.ActiveVenue.VenueID);
                    lDB.AddParameter("@UserID", DbType.Int32, pUserID);
                    lDB.AddParameter("@DateCreated", DbType.DateTime, DateTime.Now);
                    lDB.ExecuteNonQuery();
                    return lAmount;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not charge reservation " + pInfo.Original_ReservationID.ToString(), ex);
            }
        }
    }
}
