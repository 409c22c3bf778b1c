// Stands in for the desktop back office's session cache (SdlBase.SdlCache): the logged-in user, the
// users and that user's permissions, read through the data service on first use, and the active
// venue's settings, which the web host's BelraBex.SdlCache holds.
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace SdlBase
{
    public class SdlCache
    {
        private static int mActiveUserID = -1;
        private static List<SdlUser> mUsers;
        private static List<int> mPermissions;

        /// <summary>
        /// The logged-in user, set by the host at log-in; setting it drops the cached users,
        /// permissions and venue lists, so the new session reads them afresh.
        /// </summary>
        public static int ActiveUserID
        {
            get { return mActiveUserID; }
            set
            {
                mActiveUserID = value;
                mUsers = null;
                mPermissions = null;
                BelraBex.SdlCache.ResetAll();
            }
        }

        /// <summary>
        /// Every user of SdUsers, in UserID order.
        /// </summary>
        public static List<SdlUser> Users
        {
            get { return mUsers ?? (mUsers = SdlDB.DBServer.LoadUsers(-1)); }
        }

        /// <summary>
        /// SdlProductTypes.ProductTypeType values.
        /// </summary>
        public enum ProductType
        {
            Levy = 1
        }

        /// <summary>
        /// The active venue (SdVenues): its id (-1 for none), name, and the captions of the
        /// reservation text fields 2 and 3.
        /// </summary>
        public static int ActiveVenueID
        {
            get { return BelraBex.SdlCache.ActiveVenue?.VenueID ?? -1; }
        }

        public static string ActiveVenueName
        {
            get { return BelraBex.SdlCache.ActiveVenue?.Name ?? ""; }
        }

        public static string ActiveVenueReservationText2
        {
            get { return BelraBex.SdlCache.ActiveVenue?.ReservationText2 ?? ""; }
        }

        public static string ActiveVenueReservationText3
        {
            get { return BelraBex.SdlCache.ActiveVenue?.ReservationText3 ?? ""; }
        }

        /// <summary>
        /// The active venue's currency symbol.
        /// </summary>
        public static string ActiveVenueCurrencySymbol
        {
            get { return BelraBex.SdlCache.ActiveVenue?.CurrencySymbol ?? ""; }
        }

        /// <summary>
        /// True when SxUserPermissions grants the logged-in user the permission pPermission (an
        /// Enums.SystemPermissions).
        /// </summary>
        public static bool ActiveUserMayExecute(int pPermission)
        {
            if (mPermissions == null)
            {
                List<int> lPermissions = new List<int>();
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                {
                    db.CreateCommand("SELECT PermissionID FROM SxUserPermissions WHERE UserID=@UserID");
                    db.AddParameter("@UserID", DbType.Int32, mActiveUserID);
                    using (DbDataReader reader = db.ExecuteReader())
                    {
                        while (reader.Read())
                            lPermissions.Add(db.SQLGetId(reader, 0));
                    }
                }
                mPermissions = lPermissions;
            }
            return mPermissions.Contains(pPermission);
        }

        /// <summary>
        /// As ActiveUserMayExecute(pPermission); a refusal is also told to the user over pOwner.
        /// </summary>
        public static bool ActiveUserMayExecute(int pPermission, Form pOwner)
        {
            if (ActiveUserMayExecute(pPermission))
                return true;
            MessageBox.Show(pOwner, "You do not have permission for " + (Enums.SystemPermissions)pPermission + ".", "Semper", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            return false;
        }

        public static SdlUser GetUserFromUserID(int pUserID)
        {
            return Users.Find(u => u.UserID == pUserID);
        }

        /// <summary>
        /// "Firstname Lastname" of the user; "" for no user or an unknown one.
        /// </summary>
        public static string GetUserFirstLastName(int pUserID)
        {
            SdlUser lUser = GetUserFromUserID(pUserID);
            return lUser == null ? "" : ((lUser.Firstname ?? "") + " " + (lUser.Lastname ?? "")).Trim();
        }

        public static string GetPaymentTypeName(int pPaymentTypeID)
        {
            return BelraBex.SdlCache.GetPaymentTypeName(pPaymentTypeID);
        }

        public static bool ListIsNullOrEmpty<T>(List<T> pList)
        {
            return pList == null || pList.Count == 0;
        }

        /// <summary>
        /// A copy of pItem (of a [Serializable] type) that shares nothing with it.
        /// </summary>
        public static T DeepCopy<T>(T pItem)
        {
            using (MemoryStream lStream = new MemoryStream())
            {
                BinaryFormatter lFormatter = new BinaryFormatter();
                lFormatter.Serialize(lStream, pItem);
                lStream.Position = 0;
                return (T)lFormatter.Deserialize(lStream);
            }
        }
    }
}
