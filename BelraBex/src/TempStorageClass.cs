using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// Reservations put aside in temporary storage (SdReservations.TempStorage): kept, but out of
    /// the front desk's lists, until they are restored.
    /// </summary>
    public partial class TempStorageClass
    {
        /// <summary>
        /// Puts the reservations in temporary storage, all but those checked in or out.
        /// </summary>
        public static Structs.ResponseStruct MoveToTempStorage(List<int> pReservationIDs, int pActiveUserID)
        {
            List<int> lMoved = new List<int>();
            foreach (int lID in pReservationIDs ?? new List<int>())
            {
                if (SdlCache.Execute("UPDATE SdReservations SET TempStorage=@Yes WHERE ReservationID=@ID AND (ReservationStatusID IS NULL OR ReservationStatusID NOT IN (@InHouse,@Out,@Occupied))",
                    "@Yes", true, "@ID", lID, "@InHouse", (int)Enums.ResStatus.InHouse, "@Out", (int)Enums.ResStatus.CheckedOut, "@Occupied", (int)Enums.ResStatus.Occupied) > 0)
                {
                    lMoved.Add(lID);
                    SdlActivityLog.AddActivity("User moved the reservation to temporary storage", Enums.ActivityCategory.Default, lID, pActiveUserID);
                }
            }
            int lLeft = (pReservationIDs ?? new List<int>()).Count - lMoved.Count;
            return new Structs.ResponseStruct
            {
                ID = lMoved.Count,
                Result = lLeft == 0 && lMoved.Count > 0,
                CaptionText = "Temporary storage",
                MessageText = lMoved.Count + " reservation(s) moved to temporary storage" + (lLeft > 0 ? "; " + lLeft + " checked in, checked out or unknown, left where they were." : ".")
            };
        }
    }
}
