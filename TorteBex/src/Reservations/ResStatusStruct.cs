/*
 * Declares a value type of 24 Boolean flags named after reservation statuses and details, such as
 * Confirmed, CheckedOut, Province and PayResp, with no logic.
 */
using System;
using DatabaseHandlers;
using SBase;
using BelraBex;
using ShMSOffice;

namespace TorteBex.Reservations
{
    #region ResStatusStruct
    /// <summary>
    /// The field list matches ResEmployeeStruct and ResVoucherStruct exactly. Because it is a
    /// struct, every flag defaults to false and instances are copied whenever they are assigned.
    /// </summary>
    public struct ResStatusStruct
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
