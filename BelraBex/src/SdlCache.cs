using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Net;
using CurrencyCodes;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Newtonsoft.Json;
using SBase;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// The venue served and the lookup lists that the business classes share. Each is read from
    /// the database on first use and kept until ResetAll; access is serialised by one lock.
    /// </summary>
    public partial class SdlCache
    {
        /// <summary>
        /// SdVenues.AccountingSystemType values.
        /// </summary>
        public enum AcctSystem
        {
            None = -1,
            Pastel = 1,
            Sage = 2
        }

        private static readonly object mLock = new object();
        private static SdlVenueInfo mActiveVenue;
        // The venue whose Load is running, so that GetSharedTableName can answer during that load.
        private static SdlVenueInfo mLoadingVenue;
        private static List<SdlVenueInfo> mVenues;
        private static List<SdhRateName> mRateNames;
        private static List<SdhProduct> mProducts;
        private static List<SdhProductType> mProductTypes;
        private static List<SdhProductStatus> mProductStatuses;
        private static List<SdhCurrency> mCurrencies;
        private static List<Structs.LevyInfo> mLevies;
        private static List<SdlPaymentType> mPaymentTypes;
        private static List<SdlExpenseType> mExpenseTypes;
        private static List<SdlUser> mUsers;
        private static string mDefaultTaxName;

        public static CurrencyCodeList CurrencyCodes { get; } = new CurrencyCodeList();

        /// <summary>
        /// The venue served: DatabaseHandler.VenueID, or the lowest VenueID in SdVenues when no
        /// venue is set. It is taken from Venues when that list is loaded, otherwise read from
        /// SdVenues; null when there is no such venue.
        /// </summary>
        public static SdlVenueInfo ActiveVenue
        {
            get
            {
                lock (mLock)
                {
                    if (mActiveVenue == null)
                    {
                        mActiveVenue = fromVenues() ?? loadActiveVenue();
                    }
                    return mActiveVenue;
                }
            }
            set
            {
                lock (mLock)
                {
                    mActiveVenue = value;
                }
            }
        }

        /// <summary>
        /// The venue served, read again from SdVenues; it replaces the cached ActiveVenue.
        /// </summary>
        public static SdlVenueInfo ActiveVenueFromDB
        {
            get
            {
                lock (mLock)
                {
                    mActiveVenue = loadActiveVenue();
                    return mActiveVenue;
                }
            }
        }

        /// <summary>
        /// Every venue of SdVenues. Setting the list also drops the cached ActiveVenue, so the next
        /// read of ActiveVenue takes it from the new list.
        /// </summary>
        public static List<SdlVenueInfo> Venues
        {
            get { return cached(ref mVenues, SdlVenues.LoadAll); }
            set
            {
                lock (mLock)
                {
                    mVenues = value;
                    mActiveVenue = null;
                }
            }
        }

        public static List<SdhRateName> RateNames { get { return cached(ref mRateNames, SdhRateName.LoadAll); } }
        public static List<SdhProduct> Products { get { return cached(ref mProducts, SdhProduct.LoadAll); } }
        public static List<SdhProductType> ProductTypes { get { return cached(ref mProductTypes, SdhProductType.LoadAll); } }
        public static List<SdhProductStatus> ProductStatuses { get { return cached(ref mProductStatuses, SdhProductStatuses.LoadAll); } }
        public static List<SdhCurrency> Currencies { get { return cached(ref mCurrencies, SdhCurrencies.LoadAll); } }
        public static List<Structs.LevyInfo> Levies { get { return cached(ref mLevies, SdhLevies.LoadAll); } }
        public static List<SdlPaymentType> PaymentTypes { get { return cached(ref mPaymentTypes, SdlPaymentType.LoadAll); } }
        public static List<SdlExpenseType> ExpenseTypes { get { return cached(ref mExpenseTypes, SdlExpenseType.LoadAll); } }
        public static List<SdlUser> Users { get { return cached(ref mUsers, SdlUsers.LoadAll); } set { lock (mLock) { mUsers = value; } } }

        /// <summary>
        /// Drops the active venue and every cached list, so each is read again on its next use.
        /// </summary>
        public static void ResetAll()
        {
            lock (mLock)
            {
                mActiveVenue = null;
                mVenues = null;
                mRateNames = null;
                mProducts = null;
                mProductTypes = null;
                mProductStatuses = null;
                mCurrencies = null;
                mLevies = null;
                mPaymentTypes = null;
                mExpenseTypes = null;
                mUsers = null;
                mDefaultTaxName = null;
                mMealCategories = null;
                mReservationReasons = null;
                mReservationStatuses = null;
            }
        }

        internal static void ResetCurrencies()
        {
            lock (mLock)
            {
                mCurrencies = null;
            }
        }

        private static List<T> cached<T>(ref List<T> pList, Func<List<T>> pLoad)
        {
            lock (mLock)
            {
                if (pList == null)
                {
                    pList = pLoad();
                }
                return pList;
            }
        }

        private static SdlVenueInfo fromVenues()
        {
            if (mVenues == null)
            {
                return null;
            }
            foreach (SdlVenueInfo lVenue in mVenues)
            {
                if (DatabaseHandler.VenueID <= 0 || lVenue.VenueID == DatabaseHandler.VenueID)
                {
                    return lVenue;
                }
            }
            return null;
        }

        private static SdlVenueInfo loadActiveVenue()
        {
            int lVenueID = DatabaseHandler.VenueID;
            try
            {
                if (lVenueID <= 0)
                {
                    using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                    {
                        db.CreateCommand("SELECT MIN(VenueID) FROM SdVenues WHERE VenueID > 0");
                        object lMin = db.ExecuteScalar();
                        lVenueID = (lMin == null || lMin == DBNull.Value) ? -1 : Convert.ToInt32(lMin);
                    }
                }
                if (lVenueID <= 0)
                {
                    return null;
                }
                SdlVenueInfo lVenue = new SdlVenueInfo();
                mLoadingVenue = lVenue;
                return lVenue.Load(lVenueID) ? lVenue : null;
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not load the active venue VenueID=" + lVenueID.ToString(), ex);
            }
            finally
            {
                mLoadingVenue = null;
            }
        }

        /// <summary>
        /// Runs pSql and turns each row into an item with pRead.
        /// </summary>
        internal static List<T> LoadList<T>(string pSql, Func<IDatabase, DbDataReader, T> pRead)
        {
            List<T> lList = new List<T>();
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand(pSql);
                    using (DbDataReader reader = db.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            lList.Add(pRead(db, reader));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not load: " + pSql, ex);
            }
            return lList;
        }

        /// <summary>
        /// The name to use for a table that may live in the shared contacts database: when the
        /// active venue shares its contacts (SdlVenueInfo.ShareContactDatabase), the table in that
        /// database, "&lt;ContactDatabaseName&gt;.dbo.&lt;table&gt;"; otherwise the table itself.
        /// </summary>
        public static string GetSharedTableName(string pTable)
        {
            SdlVenueInfo lVenue;
            lock (mLock)
            {
                lVenue = mLoadingVenue ?? ActiveVenue;
            }
            if (lVenue != null && lVenue.ShareContactDatabase())
            {
                return lVenue.ContactDatabaseName + ".dbo." + pTable;
            }
            return pTable;
        }

        /// <summary>
        /// The amount with two decimals and thousands separators after the active venue's currency
        /// symbol, as "R 1,234.50" or "R -12.00".
        /// </summary>
        public static string FormatToCurrencyString(decimal pValue)
        {
            SdlVenueInfo lVenue = ActiveVenue;
            string lSymbol = lVenue == null || string.IsNullOrEmpty(lVenue.CurrencySymbol) ? "" : "\"" + lVenue.CurrencySymbol.Replace("\"", "") + "\" ";
            return pValue.ToString(lSymbol + "#,##0.00", CultureInfo.InvariantCulture);
        }

        public static bool ListIsNullOrEmpty(ICollection pList)
        {
            return pList == null || pList.Count == 0;
        }

        public static bool GuidIsNullOrEmpty(Guid? pGuid)
        {
            return pGuid == null || pGuid.Value == Guid.Empty;
        }

        public static string ConvertJsonToString(object pData)
        {
            return JsonConvert.SerializeObject(pData);
        }

        /// <summary>
        /// The maker's own office machines are not among the machines this build runs on: false.
        /// </summary>
        public static bool IsLordaliaPC()
        {
            return false;
        }

        /// <summary>
        /// The maker's development machines are not among the machines this build runs on: false.
        /// </summary>
        public static bool IsLordaliaDevelopmentPC()
        {
            return false;
        }

        /// <summary>
        /// "First Last" of the user, or the login name when both are empty; "" for an unknown user.
        /// </summary>
        public static string UserDisplayName(int pUserID)
        {
            SdlUser lUser = Users.Find(u => u.UserID == pUserID);
            if (lUser == null)
            {
                return "";
            }
            string lName = ((lUser.FirstName ?? "") + " " + (lUser.LastName ?? "")).Trim();
            return lName.Length > 0 ? lName : lUser.LoginName;
        }

        /// <summary>
        /// The product's ProductTypeID, or -1 for a product not in Products.
        /// </summary>
        public static int GetProductTypeID(int pProductID)
        {
            SdhProduct lProduct = Products.Find(p => p.ProductID == pProductID);
            return lProduct == null ? -1 : lProduct.ProductTypeID;
        }

        public static bool IsTypeNonAccommodation(int pProductTypeID)
        {
            SdhProductType lType = ProductTypes.Find(t => t.ProductTypeID == pProductTypeID);
            return lType != null && lType.IsNonAccommodation;
        }

        public static bool IsNonAccommodation(int pProductID)
        {
            return IsTypeNonAccommodation(GetProductTypeID(pProductID));
        }

        /// <summary>
        /// True for a product bought in that is not kept as stock, so its purchase is an expense.
        /// </summary>
        public static bool IsGeneralExpense(int pProductID)
        {
            SdhProduct lProduct = Products.Find(p => p.ProductID == pProductID);
            return lProduct != null && !lProduct.StockItem;
        }

        /// <summary>
        /// True when the expense type is shown as a refund (SdlExpenseTypes.ShowRefund).
        /// </summary>
        public static bool IsRefund(int pExpenseTypeID)
        {
            SdlExpenseType lType = ExpenseTypes.Find(e => e.ExpenseTypeID == pExpenseTypeID);
            return lType != null && lType.ShowRefund;
        }

        /// <summary>
        /// The name of the default tax (SdlTaxes.IsDefault, the lowest TaxID of them), shown as the
        /// tax column's heading; "Tax" when no tax is marked default.
        /// </summary>
        public static string GetDefaultTaxName()
        {
            lock (mLock)
            {
                if (mDefaultTaxName == null)
                {
                    List<string> lNames = LoadList("SELECT Name FROM SdlTaxes WHERE IsDefault=" + DatabaseHandler.SQLBoolean(true) + " ORDER BY TaxID", (db, r) => db.SQLGetString(r, 0));
                    mDefaultTaxName = lNames.Count > 0 && lNames[0].Length > 0 ? lNames[0] : "Tax";
                }
                return mDefaultTaxName;
            }
        }

        /// <summary>
        /// The online payment page that document links point at, on the host of the active venue's
        /// central reservation service (CRSAddress).
        /// </summary>
        public static string GetBankingGETUrl()
        {
            return new Uri(new Uri(ActiveVenue.CRSAddress), "/WebApps/banking").ToString();
        }

        /// <summary>
        /// The guest web API, on the host of the active venue's central reservation service
        /// (CRSAddress), which keeps each venue's guest registration setup.
        /// </summary>
        public static class GuestAPI
        {
            public static string Url
            {
                get { return new Uri(new Uri(ActiveVenue.CRSAddress), "/GuestAPI/").ToString(); }
            }

            /// <summary>
            /// Fetches the venue's stored setup; false when the service fails or holds none.
            /// </summary>
            public static bool DownloadGuestRegistrationSetupInfo(int pVenueID, out byte[] pBytes)
            {
                pBytes = null;
                try
                {
                    using (WebClient lClient = new WebClient())
                    {
                        pBytes = lClient.DownloadData(Url + "GuestRegistrationSetup?venueID=" + pVenueID.ToString());
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex, Utils.LogType.Comms);
                    return false;
                }
                return pBytes != null && pBytes.Length > 0;
            }

            /// <summary>
            /// Stores the setup for the active venue; false when the service fails.
            /// </summary>
            public static bool SaveGuestRegistrationSetupInfo(byte[] pBytes)
            {
                try
                {
                    using (WebClient lClient = new WebClient())
                    {
                        lClient.UploadData(Url + "GuestRegistrationSetup?venueID=" + ActiveVenue.VenueID.ToString(), "POST", pBytes);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    Utils.WriteLog(ex, Utils.LogType.Comms);
                    return false;
                }
            }
        }

        // The table and ID column of each list whose items are set active or inactive.
        static readonly Dictionary<Structs.ActivateDataTableItem.ItemTypes, string[]> mActiveTables = new Dictionary<Structs.ActivateDataTableItem.ItemTypes, string[]>
        {
            { Structs.ActivateDataTableItem.ItemTypes.PaymentTypes, new[] { "SdlPaymentTypes", "PaymentTypeID" } },
            { Structs.ActivateDataTableItem.ItemTypes.ExpenseTypes, new[] { "SdlExpenseTypes", "ExpenseTypeID" } },
            { Structs.ActivateDataTableItem.ItemTypes.ProductTypes, new[] { "SdlProductTypes", "ProductTypeID" } },
            { Structs.ActivateDataTableItem.ItemTypes.Products, new[] { "SdlProducts", "ProductID" } },
            { Structs.ActivateDataTableItem.ItemTypes.RateNames, new[] { "SdlRateNames", "RateNameID" } },
            { Structs.ActivateDataTableItem.ItemTypes.Users, new[] { "SdUsers", "UserID" } },
            { Structs.ActivateDataTableItem.ItemTypes.ReservationStatuses, new[] { "SdlReservationStatuses", "ReservationStatusID" } },
            { Structs.ActivateDataTableItem.ItemTypes.Levies, new[] { "SdlLevies", "LevyID" } },
            { Structs.ActivateDataTableItem.ItemTypes.HousekeepingLocations, new[] { "SdlHousekeepingLocations", "LocationID" } },
            { Structs.ActivateDataTableItem.ItemTypes.POSRevenueCentres, new[] { "GarletorPOSRevenueCentres", "POSRevenueID" } }
        };

        /// <summary>
        /// The next number of the table's sequence (SdlSequence, named after the table) that no
        /// row of the table holds yet.
        /// </summary>
        internal static int NewID(string pTable, string pIDColumn)
        {
            int lID;
            do
            {
                lID = SdlSequence.GetNextValue(pTable);
            } while (Scalar("SELECT " + pIDColumn + " FROM " + pTable + " WHERE " + pIDColumn + "=@ID", "@ID", lID) != null);
            return lID;
        }

        /// <summary>
        /// Sets the items (pIDs) of the list pType names active or inactive; false when none was found.
        /// </summary>
        public static bool SetIsActive(int pType, List<int> pIDs, bool pIsActive)
        {
            string[] lTable;
            if (pIDs == null || pIDs.Count == 0 || !mActiveTables.TryGetValue((Structs.ActivateDataTableItem.ItemTypes)pType, out lTable))
            {
                return false;
            }
            List<object> lParams = new List<object> { "@Active", pIsActive };
            for (int i = 0; i < pIDs.Count; i++)
            {
                lParams.AddRange(new object[] { "@ID" + i, pIDs[i] });
            }
            bool lDone = Execute("UPDATE " + lTable[0] + " SET IsActive=@Active WHERE " + lTable[1] + " IN (" + string.Join(",", Enumerable.Range(0, pIDs.Count).Select(i => "@ID" + i)) + ")", lParams.ToArray()) > 0;
            ResetAll();
            return lDone;
        }

        /// <summary>
        /// The deposit percentage the venue asks of the reservation: its conference percentage for
        /// a conference, else its deposit percentage.
        /// </summary>
        public static float GetDepositPerc(SdhReservation pRes)
        {
            object lPerc = Scalar("SELECT " + (pRes.IsConference ? "ConfDepositPercentage" : "DepositPercentage") + " FROM SdVenues WHERE VenueID=@ID", "@ID", ActiveVenue.VenueID);
            return lPerc == null ? 0 : System.Convert.ToSingle(lPerc);
        }

        /// <summary>
        /// Takes the contact off the reservation: out of its guests, and as its main contact (the
        /// next guest, if any, taking that place). False when the contact is not on it.
        /// </summary>
        public static bool RemoveContactFromReservation(ref SdhReservation pReservation, int pContactID)
        {
            bool lGuest = Execute("DELETE FROM SxReservationContacts WHERE ReservationID=@R AND ContactID=@C", "@R", pReservation.ReservationID, "@C", pContactID) > 0;
            if (pReservation.ContactID != pContactID)
            {
                return lGuest;
            }
            object lNext = Scalar("SELECT MIN(ContactID) FROM SxReservationContacts WHERE ReservationID=@R", "@R", pReservation.ReservationID);
            pReservation.ContactID = lNext == null ? -1 : System.Convert.ToInt32(lNext);
            return true;
        }

        /// <summary>
        /// The contact types of SdlContactTypes, read on each use.
        /// </summary>
        public static List<SdlContactType> LuContactTypes { get { return SdlContactType.LoadAll(); } }

        /// <summary>
        /// The bank account types (cheque, savings, ...) of SdlLookupBankAccountTypes.
        /// </summary>
        public static LookupTable LuLookupBankAccountTypes { get { return new LookupTable("SdlLookupBankAccountTypes", "BankAccountTypeID"); } }

        /// <summary>
        /// The POS terminals of SdPosTerminals.
        /// </summary>
        public static List<SdhTerminal> Terminals { get { return SdhTerminals.LoadAll(); } }

        /// <summary>
        /// The stock storage areas of SdlStorageAreas.
        /// </summary>
        public static List<StorageArea> StorageAreas { get { return StorageArea.LoadAll(); } }

        internal static void ReloadProductTypes()
        {
            lock (mLock)
            {
                mProductTypes = null;
            }
        }
    }

    /// <summary>
    /// The same cache under its other name.
    /// </summary>
    public class GarletorCache : SdlCache
    {
    }
}
