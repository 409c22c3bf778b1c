/*
 * Lists, in name order, every active product that shares the given product's type, the given
 * product included. Each one is marked free when no live reservation overlaps the requested dates,
 * and the whole check runs as one SQL query through SdlCache.LoadList.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// The rooms a stay can be split over.
    /// </summary>
    public partial class SplitReservation
    {
        public class ResSplitRoomItem
        {
            public int ProductID { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// True when the reservation count for the stay came back as zero.
            /// </summary>
            public bool IsAvailable { get; set; }
        }

        /// <summary>
        /// The active rooms of pProductID's room type, each free or not for the whole stay.
        /// </summary>
        public static List<ResSplitRoomItem> GetSplitRoomsList(int pProductID, DateTime pDateArrival, DateTime pDateDeparture)
        {
            // The subquery counts the overlapping reservations that are not cancelled, not in
            // temporary storage and not no-shows. The overlap test is strict on both ends, so a
            // stay from the 10th to the 12th does not clash with a reservation arriving on the
            // 12th.
            return SdlCache.LoadList("SELECT P.ProductID,P.Name,(SELECT COUNT(*) FROM SdReservations R WHERE R.ProductID=P.ProductID AND (R.ReservationStatusID IS NULL OR R.ReservationStatusID<>@Cancelled)" +
                " AND R.TempStorage<>@Yes AND (R.NoShow IS NULL OR R.NoShow<>@Yes) AND R.DateArrival<@Depart AND R.DateDepart>@Arrive)" +
                " FROM SdlProducts P WHERE P.IsActive=@Yes AND P.ProductTypeID=(SELECT S.ProductTypeID FROM SdlProducts S WHERE S.ProductID=@ProductID) ORDER BY P.Name",
                (db, r) => new ResSplitRoomItem { ProductID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), IsAvailable = db.SQLGetZeroId(r, 2) == 0 },
                "@Depart", pDateDeparture, "@Arrive", pDateArrival, "@Yes", true, "@ProductID", pProductID, "@Cancelled", (int)Enums.ResStatus.Cancelled);
        }
    }
}
