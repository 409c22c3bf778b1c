using System;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;
using System.Linq;
using CurrencyCodes;

namespace BelraBex
{
    /// <summary>
    /// A currency of SdlCurrencies other than the venue's own, with the rate that converts an
    /// amount in the venue's currency into it.
    /// </summary>
    public class SdhCurrency
    {
        public int CurrencyID { get; set; }
        public int CurrencyNumber { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
        public decimal ExchangeRate { get; set; }

        /// <summary>
        /// Inserts the currency when CurrencyID is below 1 (CurrencyID then holds the new ID),
        /// otherwise updates it. pUserID, the user making the change, is not recorded.
        /// </summary>
        public bool Save(int pUserID)
        {
            try
            {
                bool lIsNew = CurrencyID <= 0;
                int lID = lIsNew ? SdlSequence.GetNextValue("SdlCurrencies") : CurrencyID;
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(lIsNew
                        ? "INSERT INTO SdlCurrencies (CurrencyID,CurrencyNumber,Name,Symbol,ExchangeRate) VALUES (@CurrencyID,@CurrencyNumber,@Name,@Symbol,@ExchangeRate)"
                        : "UPDATE SdlCurrencies SET CurrencyNumber=@CurrencyNumber,Name=@Name,Symbol=@Symbol,ExchangeRate=@ExchangeRate WHERE CurrencyID=@CurrencyID");
                    db.AddParameter("@CurrencyID", DbType.Int32, lID);
                    db.AddParameter("@CurrencyNumber", DbType.Int32, CurrencyNumber);
                    db.AddParameter("@Name", DbType.String, Utils.SQLStringPar(Name, false));
                    db.AddParameter("@Symbol", DbType.String, Utils.SQLStringPar(Symbol, false));
                    db.AddParameter("@ExchangeRate", DbType.Decimal, ExchangeRate);
                    if (db.ExecuteNonQuery() != 1)
                    {
                        return false;
                    }
                }
                CurrencyID = lID;
                return true;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not save the currency " + Name, ex);
            }
        }

        /// <summary>
        /// Deletes the currency; pUserID, the user making the change, is not recorded.
        /// </summary>
        public bool Delete(int pUserID)
        {
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand("DELETE FROM SdlCurrencies WHERE CurrencyID=@CurrencyID");
                    db.AddParameter("@CurrencyID", DbType.Int32, CurrencyID);
                    bool lResult = db.ExecuteNonQuery() == 1;
                    SdlCache.ResetCurrencies();
                    return lResult;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not delete CurrencyID=" + CurrencyID.ToString(), ex);
            }
        }
    }

    public partial class SdhCurrencies
    {
        public static List<SdhCurrency> LoadAll()
        {
            return SdlCache.LoadList("SELECT CurrencyID,CurrencyNumber,Name,Symbol,ExchangeRate FROM SdlCurrencies ORDER BY CurrencyID",
                (db, r) => new SdhCurrency
                {
                    CurrencyID = db.SQLGetId(r, 0),
                    CurrencyNumber = db.SQLGetZeroId(r, 1),
                    Name = db.SQLGetString(r, 2),
                    Symbol = db.SQLGetString(r, 3),
                    ExchangeRate = db.SQLGetDecimal(r, 4)
                });
        }

        /// <summary>
        /// Drops the cached currencies, so they are read again on their next use.
        /// </summary>
        public static void Reload()
        {
            SdlCache.ResetCurrencies();
        }

        /// <summary>
        /// The active venue's alternate currency (its ForeignCurrencyID), or null when it has none.
        /// </summary>
        public static SdhCurrency GetVenueAltCurrency()
        {
            SdlVenueInfo lVenue = SdlCache.ActiveVenue;
            if (lVenue == null || lVenue.ForeignCurrencyID <= 0)
            {
                return null;
            }
            return SdlCache.Currencies.Find(c => c.CurrencyID == lVenue.ForeignCurrencyID);
        }

        public static string GetCurrencyName(int pCurrencyID)
        {
            SdhCurrency lCurrency = SdlCache.Currencies.Find(c => c.CurrencyID == pCurrencyID);
            return lCurrency == null ? "" : lCurrency.Name;
        }

        /// <summary>
        /// The currency codes that may still be set up as foreign currencies: those not set up
        /// yet, the venue's own currency only with pIncludeVenueDefault.
        /// </summary>
        public static List<CurrencyCode> GetSetupCurrencyCodes(bool pIncludeVenueDefault)
        {
            List<int> lSetUp = LoadAll().Select(c => c.CurrencyNumber).ToList();
            SdlVenueInfo lVenue = SdlCache.ActiveVenue;
            return SdlCache.CurrencyCodes.CurrCodes.Where(c => !lSetUp.Contains(c.Number) && (pIncludeVenueDefault || lVenue == null || c.Number != lVenue.CurrencyNumber)).ToList();
        }

        /// <summary>
        /// The currency, or null when it is not set up.
        /// </summary>
        public static SdhCurrency GetCurrency(int pCurrencyID)
        {
            return SdlCache.Currencies.Find(c => c.CurrencyID == pCurrencyID);
        }
    }

    public class ApplyExchangeRate
    {
        /// <summary>
        /// The currency a reservation's amounts are also shown in: the venue's alternate currency
        /// at its current rate. Without one, the venue's own currency at rate 0, which leaves
        /// amounts unconverted.
        /// </summary>
        public static Structs.ResExchangeCurrencyInfo GetExchangeCurrencyInfo(int pReservationID)
        {
            SdhCurrency lCurrency = SdhCurrencies.GetVenueAltCurrency();
            if (lCurrency == null)
            {
                SdlVenueInfo lVenue = SdlCache.ActiveVenue;
                return new Structs.ResExchangeCurrencyInfo { CurrencyNumber = lVenue.CurrencyNumber, CurrencySymbol = lVenue.CurrencySymbol, CurrencyRate = 0 };
            }
            return new Structs.ResExchangeCurrencyInfo { CurrencyNumber = lCurrency.CurrencyNumber, CurrencySymbol = lCurrency.Symbol, CurrencyRate = lCurrency.ExchangeRate };
        }
    }
}
