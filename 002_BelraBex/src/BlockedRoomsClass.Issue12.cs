using System;
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// Rooms taken out of use for a time (SdBlockedRooms): a blocked room is not offered for a stay
    /// that touches its days, DateFrom to DateTo inclusive.
    /// </summary>
    public partial class BlockedRoomsClass
    {
        /// <summary>
        /// Blocks each room for its dates; a block's new BlockedRoomID is the next number.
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
                SdlCache.Execute("INSERT INTO SdBlockedRooms (BlockedRoomID,ProductID,DateFrom,DateTo,Reason,UserID,DateCreated) VALUES (@ID,@P,@From,@To,@Reason,@User,@Now)",
                    "@ID", SdlCache.NewID("SdBlockedRooms", "BlockedRoomID"), "@P", lBlock.ProductID, "@From", lBlock.DateFrom.Date, "@To", lBlock.DateTo.Date, "@Reason", lBlock.Reason ?? "",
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
                lChanged += SdlCache.Execute("UPDATE SdBlockedRooms SET DateFrom=@From,DateTo=@To WHERE BlockedRoomID=@ID", "@From", pFromDate.Date, "@To", pToDate.Date, "@ID", lBlock.BlockedRoomID);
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
                lRemoved += SdlCache.Execute("DELETE FROM SdBlockedRooms WHERE BlockedRoomID=@ID", "@ID", lBlock.BlockedRoomID);
            }
            return lRemoved > 0;
        }
    }
}
