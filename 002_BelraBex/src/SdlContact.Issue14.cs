using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public partial class SdlContact
    {
        /// <summary>
        /// The contacts whose birthday falls from pStartDate to pEndDate (any year), by date.
        /// </summary>
        public static List<Structs.BirthdaysStruct> GetBirthdays(DateTime pStartDate, DateTime pEndDate)
        {
            return datesInRange("Birthday", pStartDate, pEndDate).Select(c => new Structs.BirthdaysStruct { ContactID = c.Item1, Name = c.Item2, Birthday = c.Item3 }).ToList();
        }

        /// <summary>
        /// The contacts whose anniversary falls from pStartDate to pEndDate (any year), by date.
        /// </summary>
        public static List<Structs.AnniversariesStruct> GetAnniversaries(DateTime pStartDate, DateTime pEndDate)
        {
            return datesInRange("Anniversary", pStartDate, pEndDate).Select(c => new Structs.AnniversariesStruct { ContactID = c.Item1, Name = c.Item2, Anniversary = c.Item3 }).ToList();
        }

        // pColumn is a column name fixed in code.
        static IEnumerable<Tuple<int, string, DateTime, DateTime>> datesInRange(string pColumn, DateTime pStartDate, DateTime pEndDate)
        {
            string lTable = SdlCache.GetSharedTableName("SdContacts");
            return SdlCache.LoadList("SELECT ContactID,ISNULL(FirstName,'')+' '+ISNULL(LastName,''),"+ pColumn + " FROM " + lTable + " WHERE " + pColumn + " IS NOT NULL",
                (db, r) => new Tuple<int, string, DateTime, DateTime>(db.SQLGetId(r, 0), db.SQLGetString(r, 1).Trim(), db.SQLGetDateTime(r, 2), nextDate(db.SQLGetDateTime(r, 2), pStartDate)))
                .Where(c => c.Item4 <= pEndDate.Date).OrderBy(c => c.Item4).ThenBy(c => c.Item2);
        }

        // The first day on or after pFrom with the month and day of pDate (28 Feb for 29 Feb outside leap years).
        static DateTime nextDate(DateTime pDate, DateTime pFrom)
        {
            for (int lYear = pFrom.Year; ; lYear++)
            {
                DateTime lDate = new DateTime(lYear, pDate.Month, Math.Min(pDate.Day, DateTime.DaysInMonth(lYear, pDate.Month)));
                if (lDate >= pFrom.Date)
                    return lDate;
            }
        }

        /// <summary>
        /// Takes the guest reviews of the venue's Booking.com reservations from the channel
        /// service into GuestOnlineComments (each once); pMessage says how many were new.
        /// </summary>
        public static bool RetrieveBDCGuestReviews(out string pMessage)
        {
            List<string[]> lReviews;
            if (!SdlCache.PMS2WEB.DownloadGuestReviews(SdlCache.ActiveVenue.VenueID, out lReviews))
            {
                pMessage = "There are no guest reviews from Booking.com.";
                return false;
            }
            int lNew = 0;
            foreach (string[] lReview in lReviews)
            {
                lNew += SdlCache.Execute("INSERT INTO GuestOnlineComments (DateCreated,ContactID,ReservationID,Comments) SELECT @Now,R.ContactID,R.ReservationID,@Review FROM SdReservations R" +
                    " WHERE R.WebResNumber=@Number AND NOT EXISTS (SELECT 1 FROM GuestOnlineComments G WHERE G.ReservationID=R.ReservationID AND G.Comments=@Review)",
                    "@Now", DateTime.Now, "@Review", lReview[1], "@Number", lReview[0]);
            }
            pMessage = lNew + " new guest reviews retrieved.";
            return true;
        }
    }
}
