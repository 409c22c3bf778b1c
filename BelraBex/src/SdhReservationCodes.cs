/*
 * Loads two lookup lists, reservation statuses and reservation reasons, each through
 * SdlCache.LoadList with a query and a row-mapping lambda. Each lambda reads the columns by
 * position, so the mapping depends on the SELECT column order.
 */
using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A reservation status of SdlReservationStatuses (the names of Enums.ResStatus).
    /// </summary>
    public class SdhReservationStatus
    {
        public int ReservationStatusID { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }

        public static List<SdhReservationStatus> LoadAll()
        {
            // Rows come ordered by ReservationStatusID. Indexes 0 to 2 follow the SELECT order, so
            // adding or reordering columns means changing these indexes too.
            return SdlCache.LoadList("SELECT ReservationStatusID,Description,IsActive FROM SdlReservationStatuses ORDER BY ReservationStatusID",
                (db, r) => new SdhReservationStatus
                {
                    ReservationStatusID = db.SQLGetId(r, 0),
                    Description = db.SQLGetString(r, 1),
                    IsActive = db.SQLGetBoolean(r, 2)
                });
        }
    }

    /// <summary>
    /// A reason for a stay, of SdlReservationReasons.
    /// </summary>
    public class SdhReservationReason
    {
        public int ReservationReasonID { get; set; }
        public string Description { get; set; }

        public static List<SdhReservationReason> LoadAll()
        {
            // Sorted by Description rather than by ID, so the list comes out alphabetical.
            return SdlCache.LoadList("SELECT ReservationReasonID,Description FROM SdlReservationReasons ORDER BY Description",
                (db, r) => new SdhReservationReason
                {
                    ReservationReasonID = db.SQLGetId(r, 0),
                    Description = db.SQLGetString(r, 1)
                });
        }
    }
}
