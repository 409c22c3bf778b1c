/*
 * Declares a value type holding 28 Boolean flags named after items such as Folio, Eta, Etd and
 * GuestBalance, with no methods or logic.
 */
using System;
using BelraBex;
using SBase;
using DatabaseHandlers;
using ShMSOffice;


namespace TorteBex.FrontDesk
{
    #region ArrivalDepartStruct
    /// <summary>
    /// Every flag is false in a new or default instance. As a struct, assigning it or passing it by
    /// value copies all flags, so setting a flag on a copy leaves the original unchanged.
    /// </summary>
    public struct ArrivalDepartStruct
    {
        public Boolean Folio;
        public Boolean RespEmployee;
        public Boolean TelExtension;
        public Boolean GroupName;
        public Boolean RoomName;
        public Boolean PayResp;
        public Boolean Remarks;
        public Boolean Id;
        public Boolean Eta;
        public Boolean BookedBy;
        public Boolean ResText1;
        public Boolean Passport;
        public Boolean Etd;
        public Boolean Nationality;
        public Boolean ResText2;
        public Boolean ResidentialAdd;
        public Boolean RateSelect;
        public Boolean GuestBalance;
        public Boolean ResText3;
        public Boolean ContactText1;
        public Boolean AccomVal;
        public Boolean CompanyBalance;
        public Boolean ResText4;
        public Boolean ContactText2;
        public Boolean TotalAccomVal;
        public Boolean Email;
        public Boolean CarRegNo2;
        public Boolean Status;
    }
    #endregion
}
