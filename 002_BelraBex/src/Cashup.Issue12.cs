using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public partial class Cashup
    {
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
