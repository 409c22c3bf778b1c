using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    public partial class SdhReservation
    {
        /// <summary>
        /// The reservation's room; with pIncludeGroup also the rooms of the reservations in its group.
        /// </summary>
        public static List<int> GetProductID(int pResID, bool pIncludeGroup)
        {
            return SdlCache.LoadList("SELECT ProductID FROM SdReservations WHERE ProductID IS NOT NULL AND (ReservationID=@ResID" + (pIncludeGroup ? " OR Group_ReservationID=@ResID" : "") + ") ORDER BY ReservationID",
                (db, r) => db.SQLGetId(r, 0), "@ResID", pResID);
        }

        /// <summary>
        /// The group reservation the reservation belongs to: its Group_ReservationID, its own ID
        /// when rooms are booked under it, otherwise -1.
        /// </summary>
        public static int IsGroupBooking(int pResID)
        {
            object lGroup = SdlCache.Scalar("SELECT Group_ReservationID FROM SdReservations WHERE ReservationID=@ResID", "@ResID", pResID);
            if (lGroup != null && Convert.ToInt32(lGroup) > 0)
                return Convert.ToInt32(lGroup);
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdReservations WHERE Group_ReservationID=@ResID", "@ResID", pResID)) > 0 ? pResID : -1;
        }

        /// <summary>
        /// A conference whose rooms come from groups added to it is not split into rooms.
        /// </summary>
        public static bool IsDisableSplitRooms(int pConfResID)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdReservations WHERE Conf_ReservationID=@ResID AND ReservationID<>@ResID", "@ResID", pConfResID)) > 0;
        }

        /// <summary>
        /// "First Last" of the reservation's guest; "" without one.
        /// </summary>
        public static string GetGuestName(int pResID)
        {
            object lContact = SdlCache.Scalar("SELECT ContactID FROM SdReservations WHERE ReservationID=@ResID", "@ResID", pResID);
            return lContact == null ? "" : SdlContact.GetNameSurname(Convert.ToInt32(lContact));
        }

        /// <summary>
        /// The conference reservations, not cancelled, that have not ended.
        /// </summary>
        public static List<Structs.ConfListStruct> GetActiveConferences()
        {
            return SdlCache.LoadList("SELECT R.ReservationID,R.GroupName,R.ContactID,P.Name,R.DateArrival,R.DateDepart FROM SdReservations R LEFT JOIN SdlProducts P ON P.ProductID=R.ProductID" +
                " WHERE R.IsConference=@Yes AND R.CancelDate IS NULL AND R.DateDepart>=@Today ORDER BY R.DateArrival,R.ReservationID",
                (db, r) => new Structs.ConfListStruct
                {
                    ReservationID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), ProductName = db.SQLGetString(r, 3), DateArrival = db.SQLGetDateTime(r, 4), DateDeparture = db.SQLGetDateTime(r, 5)
                }, "@Yes", true, "@Today", DateTime.Today).Select(c => { if (string.IsNullOrEmpty(c.Name)) c.Name = GetGuestName(c.ReservationID); return c; }).ToList();
        }
    }
}
