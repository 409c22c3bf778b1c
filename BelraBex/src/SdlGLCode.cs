using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// A general-ledger mapping (a row of SdlGLCodes): the ledger account that one product, the
    /// purchases of one product, a levy, a payment type or an expense type posts to. The IDs that
    /// do not apply are -1.
    /// </summary>
    public class SdlGLCode
    {
        public int ProductID { get; set; } = -1;
        public int Purchase_ProductID { get; set; } = -1;
        public int LevyID { get; set; } = -1;
        public int PaymentTypeID { get; set; } = -1;
        public int ExpenseTypeID { get; set; } = -1;
        public string GLAccount { get; set; } = "";
        public string GLAccountDescription { get; set; } = "";
        /// <summary>
        /// The account's ID in Pastel, -1 when none is set.
        /// </summary>
        public int GLPastelID { get; set; } = -1;
        /// <summary>
        /// The account's ID in Xero.
        /// </summary>
        public Guid InternalGUID { get; set; }
        public string DefaultAccount { get; set; } = "";
        public bool GenerateReversal { get; set; }
        public string ReverseAccount { get; set; } = "";

        /// <summary>
        /// All mappings, or with a non-empty pGLAccount only those posting to that account.
        /// </summary>
        public List<SdlGLCode> loadall(string pGLAccount)
        {
            List<SdlGLCode> lCodes = new List<SdlGLCode>();
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    string lSql = "SELECT ProductID,Purchase_ProductID,LevyID,PaymentTypeID,ExpenseTypeID,GLAccount,GLAccountDescription,GLPastelID,InternalGUID,DefaultAccount,GenerateReversal,ReverseAccount FROM SdlGLCodes";
                    if (!string.IsNullOrEmpty(pGLAccount))
                        lSql += " WHERE GLAccount=@GLAccount";
                    lDB.CreateCommand(lSql);
                    if (!string.IsNullOrEmpty(pGLAccount))
                        lDB.AddParameter("@GLAccount", DbType.String, pGLAccount);
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            lCodes.Add(new SdlGLCode
                            {
                                ProductID = lDB.SQLGetId(lReader, 0),
                                Purchase_ProductID = lDB.SQLGetId(lReader, 1),
                                LevyID = lDB.SQLGetId(lReader, 2),
                                PaymentTypeID = lDB.SQLGetId(lReader, 3),
                                ExpenseTypeID = lDB.SQLGetId(lReader, 4),
                                GLAccount = lDB.SQLGetString(lReader, 5),
                                GLAccountDescription = lDB.SQLGetString(lReader, 6),
                                GLPastelID = lDB.SQLGetId(lReader, 7),
                                InternalGUID = lDB.SQLGetGuid(lReader, 8),
                                DefaultAccount = lDB.SQLGetString(lReader, 9),
                                GenerateReversal = lDB.SQLGetBoolean(lReader, 10),
                                ReverseAccount = lDB.SQLGetString(lReader, 11)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not load the GL codes", ex);
            }
            return lCodes;
        }
    }
}
