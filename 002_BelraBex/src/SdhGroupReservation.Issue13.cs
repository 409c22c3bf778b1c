using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    public partial class SdhGroupReservation
    {
        /// <summary>
        /// The group reservations (those with rooms booked under them) arriving from pDateArrival.
        /// </summary>
        public static List<Structs.ManageGroupRow> GetMangeGroups(DateTime pDateArrival)
        {
            return SdlCache.LoadList("SELECT G.ReservationID,G.GroupName,G.DateArrival,G.DateDepart,(SELECT COUNT(*) FROM SdReservations R WHERE R.Group_ReservationID=G.ReservationID) FROM SdReservations G" +
                " WHERE G.DateArrival>=@Date AND G.CancelDate IS NULL AND EXISTS (SELECT 1 FROM SdReservations R WHERE R.Group_ReservationID=G.ReservationID) ORDER BY G.DateArrival,G.ReservationID",
                (db, r) => new Structs.ManageGroupRow
                {
                    ReservationID = db.SQLGetId(r, 0), GroupName = db.SQLGetString(r, 1), DateArrival = db.SQLGetDateTime(r, 2), DateDeparture = db.SQLGetDateTime(r, 3), Rooms = db.SQLGetZeroId(r, 4)
                }, "@Date", pDateArrival.Date).Select(g => { g.GuestName = SdhReservation.GetGuestName(g.ReservationID); return g; }).ToList();
        }

        /// <summary>
        /// The group reservation and its rooms become part of the conference.
        /// </summary>
        public static bool AddGroupToConference(int pConfResID, int pGroupResID, int pActiveUserID)
        {
            return SdlCache.Execute("UPDATE SdReservations SET Conf_ReservationID=@Conf WHERE ReservationID=@Group OR Group_ReservationID=@Group", "@Conf", pConfResID, "@Group", pGroupResID) > 0;
        }

        /// <summary>
        /// The reservation becomes its group's master: the group's rooms, the old master with them,
        /// are booked under it. With pCancelInvoices the old master's invoices are cancelled for pCancelReason.
        /// </summary>
        public static Structs.ResponseStruct MakeMasterRoom(int pReservationID, bool pCancelInvoices, string pCancelReason, int pActiveUserID)
        {
            int lOld = SdhReservation.IsGroupBooking(pReservationID);
            if (lOld <= 0 || lOld == pReservationID)
                return new Structs.ResponseStruct { ID = pReservationID, Result = lOld == pReservationID, MessageText = lOld == pReservationID ? "" : "The reservation is not in a group." };
            SdlCache.Execute("UPDATE SdReservations SET Group_ReservationID=@New WHERE ReservationID=@Old OR Group_ReservationID=@Old", "@New", pReservationID, "@Old", lOld);
            SdlCache.Execute("UPDATE SdReservations SET Group_ReservationID=NULL WHERE ReservationID=@New", "@New", pReservationID);
            if (pCancelInvoices)
                SdlCache.Execute("UPDATE SdInvoices SET IsCancelled=@Yes,CancelDate=@Now,CancelReason=@Reason,Cancel_UserID=@UserID WHERE ReservationID=@Old AND (IsCancelled IS NULL OR IsCancelled=@No)",
                    "@Yes", true, "@Now", DateTime.Now, "@Reason", pCancelReason ?? "", "@UserID", pActiveUserID, "@Old", lOld, "@No", false);
            return new Structs.ResponseStruct { ID = pReservationID, Result = true, MessageText = "" };
        }

        /// <summary>
        /// Takes a room out of its group; the master, with rooms under it, stays.
        /// </summary>
        public static Structs.ResponseStruct RemoveFromGroup(int pReservationID, int pActiveUserID)
        {
            if (SdhReservation.IsGroupBooking(pReservationID) == pReservationID)
                return new Structs.ResponseStruct { ID = pReservationID, Result = false, MessageText = "The master room cannot leave its group: make another room the master first." };
            bool lResult = SdlCache.Execute("UPDATE SdReservations SET Group_ReservationID=NULL WHERE ReservationID=@ID AND Group_ReservationID IS NOT NULL", "@ID", pReservationID) == 1;
            return new Structs.ResponseStruct { ID = pReservationID, Result = lResult, MessageText = lResult ? "" : "The reservation is not in a group." };
        }
    }
}
