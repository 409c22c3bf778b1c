using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// A guest's online account for a stay (SdGuestOnlineAccounts): open while the guest stays,
    /// closed at check-out.
    /// </summary>
    public partial class GuestOnlineAccountDirect
    {
        public struct ClientAccount
        {
            public int ReservationID;
            public int ContactID;
            public string GuestName;
            public string EmailAddress;
            public DateTime DateArrival;
            public DateTime DateDeparture;
            public bool IsActive;
            public decimal Balance;
        }

        /// <summary>
        /// Closes the guest's online account of the reservation; false when it has none open.
        /// </summary>
        public bool CheckOut(int pResID, int pContactID)
        {
            return SdlCache.Execute("UPDATE SdGuestOnlineAccounts SET IsActive=@No,DateCheckedOut=@Now WHERE ReservationID=@ResID AND ContactID=@ContactID AND IsActive=@Yes",
                "@No", false, "@Now", DateTime.Now, "@ResID", pResID, "@ContactID", pContactID, "@Yes", true) > 0;
        }

        /// <summary>
        /// The guest's online account of the reservation with the stay and the guest's balance
        /// (the transactions not on an account, cancelled ones left out); false when there is none.
        /// </summary>
        public bool LoadClientAccount(int pResID, int pContactID, out ClientAccount pAccount)
        {
            pAccount = SdlCache.LoadList("SELECT G.ReservationID,G.ContactID,G.IsActive,R.DateArrival,R.DateDepart," +
                "(SELECT SUM(T.Amount) FROM SdTransactions T WHERE T.ReservationID=G.ReservationID AND T.AccountID IS NULL AND T.Cancel_TransactionID IS NULL)" +
                " FROM SdGuestOnlineAccounts G JOIN SdReservations R ON R.ReservationID=G.ReservationID WHERE G.ReservationID=@ResID AND G.ContactID=@ContactID",
                (db, r) => new ClientAccount
                {
                    ReservationID = db.SQLGetId(r, 0), ContactID = db.SQLGetId(r, 1), IsActive = db.SQLGetBoolean(r, 2), DateArrival = db.SQLGetDateTime(r, 3), DateDeparture = db.SQLGetDateTime(r, 4), Balance = db.SQLGetDecimal(r, 5)
                }, "@ResID", pResID, "@ContactID", pContactID).FirstOrDefault();
            if (pAccount.ReservationID <= 0)
                return false;
            pAccount.GuestName = SdlContact.GetNameSurname(pContactID);
            pAccount.EmailAddress = SdlAccount.ReadText("SdContacts", "EmailAddress", "ContactID", pContactID);
            return true;
        }
    }
}
