using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// A transaction on a folio or account (a row of SdTransactions): a charge for a product, a
    /// levy, a payment or an expense. Amount includes the tax Tax1.
    /// </summary>
    public partial class SdhTransaction
    {
        /// <summary>
        /// One line of a document as it is shown: the transactions behind it (mTransacts) summed,
        /// with their levies (mLevies, tax mLevyTaxes) kept apart from the line's own amount.
        /// </summary>
        public struct sTransDispInfo
        {
            public DateTime mDateEffective;
            public string mDateEffectiveShort;
            public string mBankDateShort;
            public string mDescription;
            public int mProductID;
            public int mLevyID;
            public int mPaymentTypeID;
            public int mExpenseTypeID;
            public int mRateNameID;
            /// <summary>
            /// The rate name of the package the line belongs to, or 0 or less when it is none.
            /// </summary>
            public int mPackageID;
            public int mQuantity;
            public decimal mUnitPrice;
            public decimal mAmount;
            public decimal mTax;
            public decimal mLevies;
            public decimal mLevyTaxes;
            public List<SdhTransaction> mTransacts;
        }

        Enums.TransactionTypes mTransactionType;

        public SdhTransaction(Enums.TransactionTypes pTransactionType)
        {
            mTransactionType = pTransactionType;
        }

        public int TransactionID { get; set; }
        public int TransactionId { get { return TransactionID; } set { TransactionID = value; } }
        public int ProductID { get; set; }
        public int LevyID { get; set; }
        public int ExpenseTypeID { get; set; }
        public decimal Amount { get; set; }
        public decimal Tax1 { get; set; }
        public double Tax1Perc { get; set; }
        public int Quantity { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// For a levy, the transaction it was levied on.
        /// </summary>
        public int LevySource_TransactionID { get; set; }
        /// <summary>
        /// For a write-off, the invoice it writes off.
        /// </summary>
        public int WriteOff_InvoiceID { get; set; }
        /// <summary>
        /// The accounting-system GUIDs of the product and the levy, from SdlPastelMappings.
        /// </summary>
        public Guid ProductGuid { get; set; }
        public Guid LevyGuid { get; set; }

        /// <summary>
        /// Loads the transactions that pSQL selects: the text after "FROM SdTransactions", for
        /// example " (NOLOCK) WHERE ...". Columns in it are unqualified or qualified with
        /// SdTransactions.
        /// </summary>
        public List<SdhTransaction> LoadTransactions(string pSQL)
        {
            return load(mTransactionType, pSQL);
        }

        internal static List<SdhTransaction> load(Enums.TransactionTypes pTransactionType, string pSQL, params KeyValuePair<string, object>[] pParameters)
        {
            List<SdhTransaction> lTrans = new List<SdhTransaction>();
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT TransactionID,ProductID,LevyID,ExpenseTypeID,Amount,Tax1,Tax1Perc,Quantity,Comments,LevySource_TransactionID,WriteOff_InvoiceID," +
                        "(SELECT TOP 1 M.InternalGuid FROM SdlPastelMappings M WHERE M.ProductID=SdTransactions.ProductID AND M.CloseID IS NULL)," +
                        "(SELECT TOP 1 M.InternalGuid FROM SdlPastelMappings M WHERE M.LevyID=SdTransactions.LevyID AND M.CloseID IS NULL)" +
                        " FROM SdTransactions" + pSQL);
                    foreach (KeyValuePair<string, object> lParameter in pParameters)
                        lDB.AddParameter(lParameter.Key, lParameter.Value is DateTime ? DbType.DateTime : lParameter.Value is bool ? DbType.Boolean : DbType.Int32, lParameter.Value);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            lTrans.Add(new SdhTransaction(pTransactionType)
                            {
                                TransactionID = lDB.SQLGetId(lReader, 0),
                                ProductID = lDB.SQLGetId(lReader, 1),
                                LevyID = lDB.SQLGetId(lReader, 2),
                                ExpenseTypeID = lDB.SQLGetId(lReader, 3),
                                Amount = lDB.SQLGetDecimal(lReader, 4),
                                Tax1 = lDB.SQLGetDecimal(lReader, 5),
                                Tax1Perc = lReader.IsDBNull(6) ? 0 : Convert.ToDouble(lReader.GetValue(6)),
                                Quantity = lReader.IsDBNull(7) ? 0 : Convert.ToInt32(lReader.GetValue(7)),
                                Comments = lDB.SQLGetString(lReader, 8),
                                LevySource_TransactionID = lDB.SQLGetId(lReader, 9),
                                WriteOff_InvoiceID = lDB.SQLGetId(lReader, 10),
                                ProductGuid = lDB.SQLGetGuid(lReader, 11),
                                LevyGuid = lDB.SQLGetGuid(lReader, 12)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load transactions", ex);
            }
            return lTrans;
        }

        /// <summary>
        /// True when the folio holds a room charge (a product of a room type) that is neither
        /// zero nor cancelled.
        /// </summary>
        public static bool AccomChargeExist(int pReservationID)
        {
            if (pReservationID <= 0)
                return false;
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    lDB.CreateCommand("SELECT COUNT(*) FROM SdTransactions T INNER JOIN SdlProducts P ON P.ProductID=T.ProductID INNER JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID" +
                        " WHERE T.ReservationID=@ReservationID AND PT.ProductTypeType=@Room AND T.Amount<>0 AND T.Cancel_TransactionID IS NULL");
                    lDB.AddParameter("@ReservationID", DbType.Int32, pReservationID);
                    lDB.AddParameter("@Room", DbType.Int32, (int)Enums.ProductTypeType.Room);
                    return Convert.ToInt32(lDB.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not check the room charges of reservation " + pReservationID.ToString(), ex);
            }
        }
    }
}
