using System;

namespace BelraBex
{
    /// <summary>
    /// A reservation (a row of SdReservations) as the documents and charge rules read it.
    /// </summary>
    public class SdhReservation
    {
        public int ReservationID { get; set; }
        /// <summary>
        /// The group reservation this one belongs to; its folio carries the charges of a charge
        /// master.
        /// </summary>
        public int GroupReservationFolio { get; set; }
        public int ReservationStatusID { get; set; }
        public bool ChargeMaster { get; set; }
        public int AgentID { get; set; }
        public int ContactID { get; set; }
        public decimal DepositAmount { get; set; }
        public DateTime DepositDate { get; set; }
        /// <summary>
        /// Leaves the local-currency prices off the PDF when the venue shows a foreign currency.
        /// </summary>
        public bool ExcludeLocalPricePDF { get; set; }
    }
}
