using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// A user's cash-up: the payments (SdTransactions with a PaymentTypeID) the user took since
    /// the last cash-up are marked with the new CashupID and totalled per payment type into
    /// SdCashups and SdCashupPayments, with the cash the user counted on hand. A payment's
    /// Amount is negative, so what a user took is the amounts' sum negated. Cash-ups are
    /// later consolidated: the ones handed in together get one consolidation number.
    /// </summary>
    public partial class Cashup
    {
        public struct UsersModel
        {
            public int UserID { get; set; }
            public string Name { get; set; }
            public decimal Amount { get; set; }
        }

        public struct SearchUserComboModel
        {
            public int UserID { get; set; }
            public string Name { get; set; }
        }

        public struct CashOnHandModel
        {
            public int PaymentTypeID { get; set; }
            public string PaymentType { get; set; }
            public decimal Amount { get; set; }
        }

        public struct cashupcheckModel
        {
            public bool doCashupChecked { get; set; }
            public int cashUpID { get; set; }
        }

        internal const string OutstandingPayments = " FROM SdTransactions T WHERE T.PaymentTypeID IS NOT NULL AND T.CashupID IS NULL";

        /// <summary>
        /// Whether the user (any user for -1) has payments that are not cashed up.
        /// </summary>
        public static bool AnyOutstandingCashups(int pUserID = -1)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*)" + OutstandingPayments + (pUserID > 0 ? " AND T.UserID=@UserID" : ""), "@UserID", pUserID)) > 0;
        }

        /// <summary>
        /// A user can cash up once they have taken a payment since their last cash-up.
        /// </summary>
        public static bool CashupButtonEnabled(int pUserID)
        {
            return pUserID > 0 && AnyOutstandingCashups(pUserID);
        }

        /// <summary>
        /// Cashes up the user's payments since their last cash-up with the cash counted on hand.
        /// Gives the new cash-up's ID in pCashUpID, and false (pCashUpID unchanged) when there
        /// is nothing to cash up.
        /// </summary>
        public static bool doCashUp(int pUserID, decimal pTotalCashOnHand, ref int pCashUpID)
        {
            if (pUserID <= 0 || !AnyOutstandingCashups(pUserID))
            {
                return false;
            }
            int lID = SdlSequence.GetNextValue("SdCashups");
            // Marking first means the totals are exactly the payments this cash-up took, even
            // when another payment comes in meanwhile.
            if (SdlCache.Execute("UPDATE SdTransactions SET CashupID=@ID WHERE PaymentTypeID IS NOT NULL AND CashupID IS NULL AND UserID=@UserID", "@ID", lID, "@UserID", pUserID) == 0)
            {
                return false;
            }
            SdlCache.Execute("INSERT INTO SdCashupPayments (CashupID, PaymentTypeID, Amount) SELECT @ID, PaymentTypeID, -SUM(Amount) FROM SdTransactions WHERE CashupID=@ID GROUP BY PaymentTypeID", "@ID", lID);
            SdlCache.Execute("INSERT INTO SdCashups (CashupID, UserID, DateCreated, CashOnHand, TotalAmount) VALUES (@ID, @UserID, @Date, @CashOnHand, (SELECT ISNULL(SUM(Amount), 0) FROM SdCashupPayments WHERE CashupID=@ID))",
                "@ID", lID, "@UserID", pUserID, "@Date", DateTime.Now, "@CashOnHand", pTotalCashOnHand);
            pCashUpID = lID;
            return true;
        }

        /// <summary>
        /// Cashes up the user's payments without a count of the cash on hand.
        /// </summary>
        public static Structs.ResponseStruct doCashUp(int pUserID)
        {
            int lID = -1;
            Structs.ResponseStruct lResponse = new Structs.ResponseStruct();
            lResponse.CaptionText = "Cash-up";
            lResponse.Result = doCashUp(pUserID, 0, ref lID);
            lResponse.ID = lID;
            lResponse.MessageText = lResponse.Result ? "Cash-up #" + lID + " done for " + SdlCache.GetUserFirstLastName(pUserID) + "."
                : SdlCache.GetUserFirstLastName(pUserID) + " has no payments to cash up.";
            return lResponse;
        }

        /// <summary>
        /// A new consolidation number.
        /// </summary>
        public static int getNewConsID()
        {
            return SdlSequence.GetNextValue("SdCashupConsolidations");
        }

        /// <summary>
        /// Puts the cash-up in consolidation pConsCashUpID; a cash-up is consolidated once only.
        /// </summary>
        public static void addConsolidatedID(int pConsCashUpID, int pCashUpID, int pActiveUserID)
        {
            if (SdlCache.Execute("UPDATE SdCashups SET Consolidated_CashupID=@Cons, Consolidated_UserID=@UserID, DateConsolidated=@Date WHERE CashupID=@ID AND Consolidated_CashupID IS NULL",
                "@Cons", pConsCashUpID, "@UserID", pActiveUserID, "@Date", DateTime.Now, "@ID", pCashUpID) == 0)
            {
                throw new ApplicationException("Cash-up #" + pCashUpID + " does not exist or is already consolidated.");
            }
        }

        /// <summary>
        /// What is on hand and not cashed up yet, per active payment type.
        /// </summary>
        public static List<CashOnHandModel> PopulateCashOnHand()
        {
            return SdlCache.LoadList("SELECT P.PaymentTypeID, P.Name, (SELECT -ISNULL(SUM(T.Amount), 0)" + OutstandingPayments + " AND T.PaymentTypeID=P.PaymentTypeID)" +
                " FROM SdlPaymentTypes P WHERE P.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " ORDER BY P.Name",
                (db, r) => new CashOnHandModel { PaymentTypeID = db.SQLGetId(r, 0), PaymentType = db.SQLGetString(r, 1), Amount = db.SQLGetDecimal(r, 2) });
        }

        /// <summary>
        /// The users with payments to cash up, with what they hold.
        /// </summary>
        public static List<UsersModel> LoadCashUpUsers()
        {
            return SdlCache.LoadList("SELECT T.UserID, -SUM(T.Amount)" + OutstandingPayments + " AND T.UserID IS NOT NULL GROUP BY T.UserID ORDER BY T.UserID",
                (db, r) => new UsersModel { UserID = db.SQLGetId(r, 0), Name = SdlCache.GetUserFirstLastName(db.SQLGetId(r, 0)), Amount = db.SQLGetDecimal(r, 1) });
        }

        /// <summary>
        /// The users who have cashed up, to search their cash-ups by.
        /// </summary>
        public static List<SearchUserComboModel> loadCashupSearchUserComboBox()
        {
            return SdlCache.LoadList("SELECT DISTINCT UserID FROM SdCashups ORDER BY UserID",
                (db, r) => new SearchUserComboModel { UserID = db.SQLGetId(r, 0), Name = SdlCache.GetUserFirstLastName(db.SQLGetId(r, 0)) });
        }

        /// <summary>
        /// What the cash-up button asks before cashing up: the user pUserID (pSingleUser) or the
        /// selected users, and what each took since their last cash-up. Result is false when none
        /// of them has anything to cash up.
        /// </summary>
        public static Structs.CashUpResponseStruct CashupButtonMessage(List<UsersModel> pUsersSelected, bool pSingleUser, int pActiveUserID, int pUserID)
        {
            List<int> lIDs = pSingleUser ? new List<int> { pUserID } : (pUsersSelected ?? new List<UsersModel>()).Select(u => u.UserID).ToList();
            List<UsersModel> lUsers = LoadCashUpUsers().FindAll(u => lIDs.Contains(u.UserID));
            Structs.CashUpResponseStruct lResponse = new Structs.CashUpResponseStruct { SingleUser = pSingleUser, CaptionText = "Cash-up", Result = lUsers.Count > 0, Total = lUsers.Sum(u => u.Amount) };
            lResponse.MessageText = lUsers.Count == 0 ? "There is nothing to cash up."
                : "Cash up " + string.Join(", ", lUsers.Select(u => u.Name + " (" + SdlCache.FormatToCurrencyString(u.Amount) + ")")) + "?" +
                  (lUsers.Count > 1 ? " The cash-ups will be consolidated, " + SdlCache.FormatToCurrencyString(lResponse.Total) + " in all." : "");
            return lResponse;
        }

        /// <summary>
        /// Cashes up the user pUserID with the cash counted on hand, or each user of pUserIDs (the
        /// count going with the first) and consolidates their cash-ups together. The response's ID
        /// is the cash-up's, or the consolidation's.
        /// </summary>
        public static Structs.ResponseStruct CashupButton(List<int> pUserIDs, int pActiveUserID, int pUserID, decimal ptotalCashOnHand)
        {
            List<int> lUsers = pUserIDs != null && pUserIDs.Count > 0 ? pUserIDs : new List<int> { pUserID };
            List<int> lCashups = new List<int>();
            foreach (int lUser in lUsers)
            {
                int lID = -1;
                if (doCashUp(lUser, lCashups.Count == 0 ? ptotalCashOnHand : 0, ref lID))
                {
                    lCashups.Add(lID);
                }
            }
            Structs.ResponseStruct lResponse = new Structs.ResponseStruct { ID = -1, CaptionText = "Cash-up", Result = lCashups.Count > 0 };
            if (lCashups.Count == 1 && lUsers.Count == 1)
            {
                lResponse.ID = lCashups[0];
            }
            else if (lCashups.Count > 0)
            {
                lResponse.ID = getNewConsID();
                lCashups.ForEach(c => addConsolidatedID(lResponse.ID, c, pActiveUserID));
            }
            lResponse.MessageText = lCashups.Count == 0 ? "There was nothing to cash up." : lCashups.Count + " cash-up(s) done.";
            return lResponse;
        }
    }

    /// <summary>
    /// The review of past cash-ups (SdCashups) and what each took per payment type.
    /// </summary>
    public partial class CashupManagement
    {
        public struct SearchUserComboModel
        {
            public int UserID { get; set; }
            public string Name { get; set; }
        }

        public struct ManagementUsersData
        {
            public int CashupID { get; set; }
            public int UserID { get; set; }
            public string UserName { get; set; }
            public DateTime DateCreated { get; set; }
            public decimal CashOnHand { get; set; }
            public decimal TotalAmount { get; set; }
            public int ConsolidatedID { get; set; }
        }

        public struct CashUpManagementDetailedModel
        {
            public int PaymentTypeID { get; set; }
            public string PaymentType { get; set; }
            public decimal Amount { get; set; }
            public int Transactions { get; set; }
        }

        /// <summary>
        /// The users who have cashed up.
        /// </summary>
        public static List<SearchUserComboModel> loadCashupUsers()
        {
            return SdlCache.LoadList("SELECT DISTINCT UserID FROM SdCashups ORDER BY UserID",
                (db, r) => new SearchUserComboModel { UserID = db.SQLGetId(r, 0), Name = SdlCache.GetUserFirstLastName(db.SQLGetId(r, 0)) });
        }

        /// <summary>
        /// The cash-ups done on pDate by the user pUserID (shown as pUserDesc), or when no user is
        /// given by the users in pUsers, or by everyone when that list is empty too.
        /// </summary>
        public static List<ManagementUsersData> loadPerUserCashUp(int pUserID, string pUserDesc, DateTime pDate, List<int> pUsers)
        {
            string lUsers = "";
            List<object> lParams = new List<object> { "@From", pDate.Date, "@To", pDate.Date.AddDays(1), "@UserID", pUserID };
            if (pUserID > 0)
            {
                lUsers = " AND UserID=@UserID";
            }
            else if (pUsers != null && pUsers.Count > 0)
            {
                for (int i = 0; i < pUsers.Count; i++)
                {
                    lParams.AddRange(new object[] { "@User" + i, pUsers[i] });
                }
                lUsers = " AND UserID IN (" + string.Join(",", Enumerable.Range(0, pUsers.Count).Select(i => "@User" + i)) + ")";
            }
            return SdlCache.LoadList("SELECT CashupID, UserID, DateCreated, CashOnHand, TotalAmount, Consolidated_CashupID FROM SdCashups WHERE DateCreated>=@From AND DateCreated<@To" + lUsers + " ORDER BY CashupID",
                (db, r) => new ManagementUsersData
                {
                    CashupID = db.SQLGetId(r, 0),
                    UserID = db.SQLGetId(r, 1),
                    UserName = pUserID > 0 && !string.IsNullOrEmpty(pUserDesc) ? pUserDesc : SdlCache.GetUserFirstLastName(db.SQLGetId(r, 1)),
                    DateCreated = db.SQLGetDateTime(r, 2),
                    CashOnHand = db.SQLGetDecimal(r, 3),
                    TotalAmount = db.SQLGetDecimal(r, 4),
                    ConsolidatedID = db.SQLGetId(r, 5)
                }, lParams.ToArray());
        }

        /// <summary>
        /// What the cash-up took per payment type, with the number of payments.
        /// </summary>
        public static List<CashUpManagementDetailedModel> loadDetailedCashUpManagement(int pcashUpID)
        {
            return SdlCache.LoadList("SELECT C.PaymentTypeID, (SELECT P.Name FROM SdlPaymentTypes P WHERE P.PaymentTypeID=C.PaymentTypeID), C.Amount," +
                " (SELECT COUNT(*) FROM SdTransactions T WHERE T.CashupID=C.CashupID AND T.PaymentTypeID=C.PaymentTypeID) FROM SdCashupPayments C WHERE C.CashupID=@ID ORDER BY C.PaymentTypeID",
                (db, r) => new CashUpManagementDetailedModel { PaymentTypeID = db.SQLGetId(r, 0), PaymentType = db.SQLGetString(r, 1), Amount = db.SQLGetDecimal(r, 2), Transactions = Convert.ToInt32(r.GetValue(3)) },
                "@ID", pcashUpID);
        }
    }

    public partial class CashupManagement
    {
        /// <summary>
        /// The cash-ups to review: done from DateFrom to DateTo, by the user (-1: any).
        /// </summary>
        public class CashUpManagementData
        {
            public DateTime DateFrom { get; set; }
            public DateTime DateTo { get; set; }
            public int UserID { get; set; } = -1;
        }

        public struct CashupManagementUsers
        {
            public int UserID { get; set; }
            public string Name { get; set; }
            public int Cashups { get; set; }
            public decimal CashOnHand { get; set; }
            public decimal TotalAmount { get; set; }
            public decimal Difference { get; set; }
        }

        /// <summary>
        /// Per user, the number of cash-ups in the dates, what they counted on hand and what they took.
        /// </summary>
        public static List<CashupManagementUsers> loadCashUpManagement(CashUpManagementData pData)
        {
            return SdlCache.LoadList("SELECT UserID,COUNT(*),SUM(CashOnHand),SUM(TotalAmount) FROM SdCashups WHERE DateCreated>=@From AND DateCreated<@To" + (pData.UserID > 0 ? " AND UserID=@User" : "") +
                " GROUP BY UserID ORDER BY UserID",
                (db, r) => new CashupManagementUsers
                {
                    UserID = db.SQLGetId(r, 0),
                    Name = SdlCache.GetUserFirstLastName(db.SQLGetId(r, 0)),
                    Cashups = Convert.ToInt32(r.GetValue(1)),
                    CashOnHand = db.SQLGetDecimal(r, 2),
                    TotalAmount = db.SQLGetDecimal(r, 3),
                    Difference = db.SQLGetDecimal(r, 2) - db.SQLGetDecimal(r, 3)
                }, "@From", pData.DateFrom.Date, "@To", pData.DateTo.Date.AddDays(1), "@User", pData.UserID);
        }
    }
}
