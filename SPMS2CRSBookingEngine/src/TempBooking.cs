using System;
using System.Collections.Generic;

namespace SPMS2CRS
{
    /// <summary>
    /// An online booking as the booking engine holds it before it reaches the venue (tables
    /// TempBookings, TempRooms, TempGuests, TempExtras), named by its reference number.
    /// </summary>
    public class TempBooking
    {
        public string ReferenceNumber;
        public int VenueID;
        public int ChannelID;
        public decimal Amount;
        public decimal DepositAmount;
        public List<TempRoom> Rooms = new List<TempRoom>();
    }

    public class TempRoom
    {
        public int VenueID;
        public int ProductID;
        public decimal Amount;
        public decimal DepositAmount;
        public DateTime DateArrive;
        public DateTime DateDepart;
        public int Adults;
        public int Child1;
        public int Child2;
        public int Child3;
        public string Remarks;
        public List<TempGuest> Guests = new List<TempGuest>();
        public List<TempExtra> Extras = new List<TempExtra>();
    }

    public class TempGuest
    {
        public string FirstName;
        public string LastName;
        public string Email;
        public string MobileNumber;
        public string PhoneNumber;
        public string SpecialRequirements;
    }

    public class TempExtra
    {
        public string Description;
        public int Quantity;
        public decimal Price;
    }
}
