using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// Rooms taken out of use for a time: a block is a reservation of the room with the Blocked
    /// record status (as HistoryForecastReport counts out-of-service rooms), from DateFrom to the
    /// day after DateTo, so the room is not offered for a stay that touches its days.
    /// </summary>
    public partial class BlockedRoomsClass
    {
        /// <summary>
        /// Blocks each room for its dates; a block's BlockedRoomID is its reservation's number.
        /// </summary>
        public static bool BlockRooms(List<Structs.BlockedReservation> pBlockedRooms, Enums.ShAppTypes pCurrentApp, int pActiveUserID)
        {
            foreach (Structs.BlockedReservation lBlock in pBlockedRooms)
            {
                if (lBlock.DateTo < lBlock.DateFrom || lBlock.ProductID <= 0)
                {
                    return false;
                }
            }
            foreach (Structs.BlockedReservation lBlock in pBlockedRooms)
            {
                SdlCache.Execute("INSERT INTO SdReservations (ReservationID,ProductID,DateArrival,DateDepart,ReservationStatusID,IsActive,NoShow,TempStorage,IsTentative,Is24Hours,VenueID,Remarks,UserID,DateCreated)" +
                    " VALUES (@ID,@P,@From,@To,@Blocked,@Yes,@No,@No,@No,@Yes,@Venue,@Reason,@User,@Now)",
                    "@ID", SdlCache.NewID("SdReservations", "ReservationID"), "@P", lBlock.ProductID, "@From", lBlock.DateFrom.Date, "@To", lBlock.DateTo.Date.AddDays(1),
                    "@Blocked", (int)RESERVATION_RECORD_STATUS_ENUM.Blocked, "@Yes", true, "@No", false, "@Venue", SdlCache.ActiveVenue.VenueID, "@Reason", lBlock.Reason ?? "",
                    "@User", SdhReservation.Id(pActiveUserID), "@Now", DateTime.Now);
                SdlActivityLog.AddActivity("User blocked " + SdhProducts.GetProductName(lBlock.ProductID) + " from " + lBlock.DateFrom.ToShortDateString() + " to " + lBlock.DateTo.ToShortDateString(),
                    Enums.ActivityCategory.Default, lBlock.ProductID, pActiveUserID);
            }
            return true;
        }

        /// <summary>
        /// Moves the blocks to the new dates.
        /// </summary>
        public static bool ChangeDates(List<Structs.BlockedReservation> pBlockedRooms, DateTime pFromDate, DateTime pToDate, int pActiveUserID)
        {
            if (pToDate < pFromDate)
            {
                return false;
            }
            int lChanged = 0;
            foreach (Structs.BlockedReservation lBlock in pBlockedRooms)
            {
                lChanged += SdlCache.Execute("UPDATE SdReservations SET DateArrival=@From,DateDepart=@To WHERE ReservationID=@ID AND ReservationStatusID=@Blocked",
                    "@From", pFromDate.Date, "@To", pToDate.Date.AddDays(1), "@ID", lBlock.BlockedRoomID, "@Blocked", (int)RESERVATION_RECORD_STATUS_ENUM.Blocked);
            }
            return lChanged > 0;
        }

        /// <summary>
        /// Puts the rooms back in use.
        /// </summary>
        public static bool RemoveBlockedRooms(List<Structs.BlockedReservation> pBlockedRooms, int pActiveUserID)
        {
            int lRemoved = 0;
            foreach (Structs.BlockedReservation lBlock in pBlockedRooms)
            {
                lRemoved += SdlCache.Execute("DELETE FROM SdReservations WHERE ReservationID=@ID AND ReservationStatusID=@Blocked",
                    "@ID", lBlock.BlockedRoomID, "@Blocked", (int)RESERVATION_RECORD_STATUS_ENUM.Blocked);
            }
            return lRemoved > 0;
        }
    }
}
