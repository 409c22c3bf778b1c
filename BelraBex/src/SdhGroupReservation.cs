using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// A group booking: the group reservation and the reservations whose Group_ReservationID
    /// names it.
    /// </summary>
    public partial class SdhGroupReservation
    {
        /// <summary>
        /// Marks the reservation tentative or not; when the group's tentative status changed
        /// (pStatusChanged), every reservation of the group pGroupResID with it. False when no
        /// reservation was found.
        /// </summary>
        public static bool ChangeGroupTentative(int pResID, int pGroupResID, bool pIsTentative, bool pStatusChanged)
        {
            string lWhere = pStatusChanged && pGroupResID > 0 ? "ReservationID=@ResID OR ReservationID=@GroupID OR Group_ReservationID=@GroupID" : "ReservationID=@ResID";
            return SdlCache.Execute("UPDATE SdReservations SET IsTentative=@Tentative WHERE " + lWhere, "@Tentative", pIsTentative, "@ResID", pResID, "@GroupID", pGroupResID) > 0;
        }

        /// <summary>
        /// Marks the reservation a no-show and takes it out of its group: off the charge master,
        /// with the charges moved from it to the group's folio going back to it.
        /// </summary>
        public static Structs.ResponseStruct NoShowRemoveFromGroup(SdhReservation pReservation, int pActiveUserID)
        {
            int lResID = pReservation.ReservationID;
            SdhReservation lRes = SdhReservation.Load(lResID);
            if (lRes == null)
            {
                return noShowResponse(lResID, false, "The reservation does not exist.");
            }
            if (lRes.GroupReservationFolio > 0)
            {
                SdlCache.Execute("UPDATE SdTransactions SET ReservationID=@ID WHERE ReservationID=@G AND TransferedFrom_ReservationID=@ID", "@ID", lResID, "@G", lRes.GroupReservationFolio);
            }
            SdlCache.Execute("UPDATE SdReservations SET NoShow=@Yes,Group_ReservationID=NULL,ChargeMaster=@No WHERE ReservationID=@ID", "@Yes", true, "@No", false, "@ID", lResID);
            SdlActivityLog.AddActivity("User marked the reservation a no-show and removed it from its group", Enums.ActivityCategory.Default, lResID, pActiveUserID);
            return noShowResponse(lResID, true, "The reservation is a no-show and no longer in its group.");
        }

        /// <summary>
        /// Marks the reservation a no-show, leaving it in its group.
        /// </summary>
        public static Structs.ResponseStruct NoShowGroupResult(SdhReservation pReservation, int pActiveUserID)
        {
            bool lDone = SdlCache.Execute("UPDATE SdReservations SET NoShow=@Yes WHERE ReservationID=@ID", "@Yes", true, "@ID", pReservation.ReservationID) > 0;
            if (lDone)
            {
                SdlActivityLog.AddActivity("User marked the reservation a no-show", Enums.ActivityCategory.Default, pReservation.ReservationID, pActiveUserID);
            }
            return noShowResponse(pReservation.ReservationID, lDone, lDone ? "The reservation is a no-show." : "The reservation does not exist.");
        }

        static Structs.ResponseStruct noShowResponse(int pID, bool pResult, string pMessage)
        {
            return new Structs.ResponseStruct { ID = pID, Result = pResult, CaptionText = "No show", MessageText = pMessage };
        }

        /// <summary>
        /// Gives the reservation's guest to the reservations of its group that have none, and lists
        /// the group's other reservations with their guest, Moved where it was given.
        /// </summary>
        public static List<Structs.ReservationMoveDetail> ReservationMoveContactDetails(SdhReservation pRes, int pActiveUserID)
        {
            SdhReservation lRes = SdhReservation.Load(pRes.ReservationID);
            if (lRes == null)
            {
                return new List<Structs.ReservationMoveDetail>();
            }
            int lGroup = lRes.GroupReservationFolio > 0 ? lRes.GroupReservationFolio : lRes.ReservationID;
            List<int> lMoved = lRes.ContactID > 0 ? SdlCache.LoadList("SELECT ReservationID FROM SdReservations WHERE (ReservationID=@G OR Group_ReservationID=@G) AND ReservationID<>@ID AND ContactID IS NULL",
                (db, r) => db.SQLGetId(r, 0), "@G", lGroup, "@ID", lRes.ReservationID) : new List<int>();
            foreach (int lID in lMoved)
            {
                SdlCache.Execute("UPDATE SdReservations SET ContactID=@C WHERE ReservationID=@ID", "@C", lRes.ContactID, "@ID", lID);
                SdlActivityLog.AddActivity("User moved the guest " + SdlContact.GetNameSurname(lRes.ContactID) + " from reservation " + lRes.ReservationID, Enums.ActivityCategory.Default, lID, pActiveUserID);
            }
            return SdlCache.LoadList("SELECT ReservationID,ContactID FROM SdReservations WHERE (ReservationID=@G OR Group_ReservationID=@G) AND ReservationID<>@ID ORDER BY ReservationID",
                (db, r) => new Structs.ReservationMoveDetail
                {
                    ReservationID = db.SQLGetId(r, 0),
                    ContactID = db.SQLGetId(r, 1),
                    GuestName = SdlContact.GetNameSurname(db.SQLGetId(r, 1)),
                    Moved = lMoved.Contains(db.SQLGetId(r, 0))
                }, "@G", lGroup, "@ID", lRes.ReservationID);
        }

        // Active rooms that no reservation (other than cancelled ones, no-shows and those in temporary
        // storage) holds in the stay; a block is a reservation of the room.
        const string FreeRooms = " FROM SdlProducts P INNER JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID WHERE PT.ProductTypeType=0 AND (P.IsActive IS NULL OR P.IsActive=@Yes)" +
            " AND NOT EXISTS (SELECT 1 FROM SdReservations R WHERE R.ProductID=P.ProductID AND R.DateArrival<@Depart AND R.DateDepart>@Arrive AND (R.ReservationStatusID IS NULL OR R.ReservationStatusID<>@Cancelled)" +
            " AND R.TempStorage<>@Yes AND (R.NoShow IS NULL OR R.NoShow<>@Yes))";

        /// <summary>
        /// The rooms (of the room type, when one is given) free for the whole stay, by name.
        /// </summary>
        public static List<Structs.LoadRoomsDataTable> ReservationCopyLoadRooms(Structs.ReservationCopyloadParams pDate)
        {
            return SdlCache.LoadList("SELECT P.ProductID,P.ProductTypeID,P.Name,P.Description,PT.Name" + FreeRooms + (pDate.ProductTypeID > 0 ? " AND P.ProductTypeID=@Type" : "") + " ORDER BY P.Name",
                (db, r) => new Structs.LoadRoomsDataTable { ProductID = db.SQLGetId(r, 0), ProductTypeID = db.SQLGetId(r, 1), Name = db.SQLGetString(r, 2), Description = db.SQLGetString(r, 3), ProductTypeName = db.SQLGetString(r, 4) },
                "@Yes", true, "@Arrive", pDate.DateArrival.Date, "@Depart", pDate.DateDeparture.Date, "@Cancelled", (int)Enums.ResStatus.Cancelled, "@Type", pDate.ProductTypeID);
        }

        /// <summary>
        /// Makes a new reservation like pRes, in the room pProdID for the dates given, with the same
        /// guests; in pRes's group (pRes heading it when it has none) when pAddResToGroup. The room
        /// must be free for the stay. The new ReservationID is the response's ID.
        /// </summary>
        public static Structs.ResponseStruct CopyReservation(SdhReservation pRes, string pArrivalDate, string pDepartureDate, int pProdID, bool pAddResToGroup, int pActiveUserID)
        {
            Structs.ResponseStruct lResponse = new Structs.ResponseStruct { ID = -1, CaptionText = "Copy reservation" };
            SdhReservation lCopy = SdhReservation.Load(pRes.ReservationID);
            DateTime lArrive = DateTime.Parse(pArrivalDate, CultureInfo.InvariantCulture).Date;
            DateTime lDepart = DateTime.Parse(pDepartureDate, CultureInfo.InvariantCulture).Date;
            if (lCopy == null || lDepart <= lArrive)
            {
                lResponse.MessageText = lCopy == null ? "The reservation does not exist." : "The departure date must be after the arrival date.";
                return lResponse;
            }
            if (!ReservationCopyLoadRooms(new Structs.ReservationCopyloadParams { DateArrival = lArrive, DateDeparture = lDepart, ProductTypeID = -1 }).Exists(r => r.ProductID == pProdID))
            {
                lResponse.MessageText = "The room is not available for these dates.";
                return lResponse;
            }
            int lOriginal = lCopy.ReservationID;
            lCopy.ReservationID = -1;
            lCopy.ProductID = pProdID;
            lCopy.DateArrival = lArrive;
            lCopy.DateDeparture = lDepart;
            lCopy.NoShow = false;
            lCopy.WebResNumber = null;
            if (lCopy.ReservationStatusID != (int)Enums.ResStatus.Provisional)
            {
                lCopy.ReservationStatusID = (int)Enums.ResStatus.Confirmed;
            }
            lCopy.GroupReservationFolio = pAddResToGroup ? (lCopy.GroupReservationFolio > 0 ? lCopy.GroupReservationFolio : lOriginal) : -1;
            lCopy.ChargeMaster = pAddResToGroup && lCopy.ChargeMaster;
            lResponse.Result = lCopy.Save(pActiveUserID);
            if (lResponse.Result)
            {
                SdlCache.Execute("INSERT INTO SxReservationContacts (ContactID,ReservationID) SELECT ContactID,@New FROM SxReservationContacts WHERE ReservationID=@Old", "@New", lCopy.ReservationID, "@Old", lOriginal);
                SdlCache.Execute("UPDATE SdReservations SET Is24Hours=(SELECT O.Is24Hours FROM SdReservations O WHERE O.ReservationID=@Old) WHERE ReservationID=@New", "@New", lCopy.ReservationID, "@Old", lOriginal);
                SdlActivityLog.AddActivity("User copied reservation " + lOriginal + " to reservation " + lCopy.ReservationID, Enums.ActivityCategory.Default, lCopy.ReservationID, pActiveUserID);
            }
            lResponse.ID = lCopy.ReservationID;
            lResponse.MessageText = "Reservation " + lCopy.ReservationID + " was made.";
            return lResponse;
        }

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
