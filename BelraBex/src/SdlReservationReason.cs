namespace BelraBex
{
    /// <summary>
    /// A reason for a stay (SdhReservationReason) as the reservation form edits it.
    /// </summary>
    public partial class SdlReservationReason : SdhReservationReason
    {
        /// <summary>
        /// Writes the reason to SdlReservationReasons; a new one (ReservationReasonID 0 or less)
        /// gets the next number.
        /// </summary>
        public bool Save()
        {
            bool lNew = ReservationReasonID <= 0 || SdlCache.Scalar("SELECT ReservationReasonID FROM SdlReservationReasons WHERE ReservationReasonID=@ID", "@ID", ReservationReasonID) == null;
            if (ReservationReasonID <= 0)
            {
                ReservationReasonID = SdlCache.NewID("SdlReservationReasons", "ReservationReasonID");
            }
            bool lSaved = SdlCache.Execute(lNew ? "INSERT INTO SdlReservationReasons (ReservationReasonID,Description) VALUES (@ID,@Description)"
                : "UPDATE SdlReservationReasons SET Description=@Description WHERE ReservationReasonID=@ID", "@ID", ReservationReasonID, "@Description", Description) == 1;
            SdlCache.ResetAll();
            return lSaved;
        }
    }
}
