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
    }
}
