/*
 * Declares a value type of 24 Boolean flags named after reservation statuses and details, such as
 * Provisional, ActiveOut, Departure and ResStatus, with no logic.
 */
using System;
using DatabaseHandlers;
using BelraBex;
using ShMSOffice;


namespace TorteBex.Reservations
{
    #region ResVoucherStruct
    /// <summary>
    /// The fields match ResEmployeeStruct and ResStatusStruct by name and order, yet it is a
    /// separate type. Every flag is false until set, and copies are independent values.
    /// </summary>
    public struct ResVoucherStruct
    {
      
        public Boolean Tentative;
        public Boolean InHouse;
        public Boolean Provisional;
        public Boolean ActiveOut;
        public Boolean Confirmed;
        public Boolean CheckedOut;
        public Boolean Arrival;
        public Boolean ArrivalAndStayOver;
        public Boolean CaptureDate;
        public Boolean Departure;
        public Boolean Nationality;
        public Boolean BusSource;
        public Boolean BookedBy;
        public Boolean CarReg;
        public Boolean ResText1;
        public Boolean ResType;
        public Boolean ResText2;
        public Boolean Remarks;
        public Boolean Eta;
        public Boolean Etd;
        public Boolean Province;
        public Boolean PayResp;
        public Boolean Discount;
        public Boolean ResStatus;       
    }
    #endregion
}
