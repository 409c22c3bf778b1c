/*
 * Reads and writes guest contacts in the SdContacts table, whose name comes from
 * SdlCache.GetSharedTableName. It also serves other screens: enforced-field checks, guest surveys,
 * upcoming birthdays and anniversaries, and Booking.com reviews. All database access goes through
 * SdlCache.LoadList, Execute and Scalar with name, value parameter pairs. ContactSearch builds the
 * search form's filtered query. It saves form fields by loading the full SdlContact first and
 * overwriting four of them. It also logs which fields differ between an old and a new SdlContact.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    /// <summary>
    /// A contact of SdContacts (in the shared contacts database when the venue shares one).
    /// </summary>
    public partial class SdlContact
    {
        /// <summary>
        /// The contact's first name; "" for an unknown contact or no contact (-1).
        /// </summary>
        public static string GetFirstName(int pContactID)
        {
            return SdlAccount.ReadText("SdContacts", "FirstName", "ContactID", pContactID);
        }

        public static string GetLastName(int pContactID)
        {
            return SdlAccount.ReadText("SdContacts", "LastName", "ContactID", pContactID);
        }

        /// <summary>
        /// -1 means no contact for ContactID and no choice for the other IDs; Save treats a
        /// ContactID of 0 or less as new, and CheckEnforcedFieldsText counts an ID of 0 or less as
        /// empty.
        /// </summary>
        public int ContactID { get; set; } = -1;
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int CountryID { get; set; } = -1;
        public string EmailAddress { get; set; }
        public string TelNumberCell { get; set; }
        public string TelNumberWork { get; set; }
        public string TelNumberHome { get; set; }
        public string AddressPostalCity { get; set; }
        public string CarRegistration1 { get; set; }
        public int ContactText1ID { get; set; } = -1;
        public int ContactText2ID { get; set; } = -1;

        public SdlContact()
        {
        }

        /// <summary>
        /// The contact as SdContacts holds it; an unknown one (or -1) is a new, empty contact.
        /// </summary>
        public SdlContact(int pContactID)
        {
            // The callback fills this object's own properties and returns a throwaway 0, so the
            // list LoadList builds is ignored. With no matching row nothing is set and ContactID
            // keeps -1, so a later Save inserts.
            SdlCache.LoadList("SELECT ContactID,FirstName,LastName,CountryID,EmailAddress,TelNumberCell,TelNumberWork,TelNumberHome,AddressPostalCity,CarRegistration1,ContactText1ID,ContactText2ID FROM " +
                SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=@ID", (db, r) =>
                {
                    ContactID = db.SQLGetId(r, 0);
                    FirstName = db.SQLGetString(r, 1);
                    LastName = db.SQLGetString(r, 2);
                    CountryID = db.SQLGetId(r, 3);
                    EmailAddress = db.SQLGetString(r, 4);
                    TelNumberCell = db.SQLGetString(r, 5);
                    TelNumberWork = db.SQLGetString(r, 6);
                    TelNumberHome = db.SQLGetString(r, 7);
                    AddressPostalCity = db.SQLGetString(r, 8);
                    CarRegistration1 = db.SQLGetString(r, 9);
                    ContactText1ID = db.SQLGetId(r, 10);
                    ContactText2ID = db.SQLGetId(r, 11);
                    return 0;
                }, "@ID", pContactID);
        }

        /// <summary>
        /// "First Last" of the contact; "" for an unknown contact.
        /// </summary>
        public static string GetNameSurname(int pContactID)
        {
            // Each part is read by its own query; Trim removes the joining space when a part is
            // missing, and an unknown contact gives "".
            return (GetFirstName(pContactID) + " " + GetLastName(pContactID)).Trim();
        }

        /// <summary>
        /// Writes the contact to SdContacts; a new one (ContactID 0 or less) gets the next number.
        /// </summary>
        public bool Save(int pActiveUserID)
        {
            // A contact counts as new when it has no ID yet or when its ID is not in the table, so
            // an object holding an ID absent from SdContacts is inserted under that same ID rather
            // than updated.
            bool lNew = ContactID <= 0 || SdlCache.Scalar("SELECT ContactID FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE ContactID=@ID", "@ID", ContactID) == null;
            if (ContactID <= 0)
            {
                // lNew is set before this, so a contact that had no ID takes the INSERT path with
                // the number NewID gives for the ContactID column.
                ContactID = SdlCache.NewID(SdlCache.GetSharedTableName("SdContacts"), "ContactID");
            }
            object[] lParams = { "@ID", ContactID, "@First", FirstName, "@Last", LastName, "@Country", SdhReservation.Id(CountryID), "@Email", EmailAddress, "@Cell", TelNumberCell,
                "@Work", TelNumberWork, "@Home", TelNumberHome, "@City", AddressPostalCity, "@Car", CarRegistration1, "@Text1", SdhReservation.Id(ContactText1ID), "@Text2", SdhReservation.Id(ContactText2ID) };
            string lTable = SdlCache.GetSharedTableName("SdContacts");
            // true only when exactly one row was inserted or updated; an UPDATE that matched no
            // row gives false.
            return SdlCache.Execute(lNew
                ? "INSERT INTO " + lTable + " (ContactID,FirstName,LastName,CountryID,EmailAddress,TelNumberCell,TelNumberWork,TelNumberHome,AddressPostalCity,CarRegistration1,ContactText1ID,ContactText2ID)" +
                  " VALUES (@ID,@First,@Last,@Country,@Email,@Cell,@Work,@Home,@City,@Car,@Text1,@Text2)"
                : "UPDATE " + lTable + " SET FirstName=@First,LastName=@Last,CountryID=@Country,EmailAddress=@Email,TelNumberCell=@Cell,TelNumberWork=@Work,TelNumberHome=@Home," +
                  "AddressPostalCity=@City,CarRegistration1=@Car,ContactText1ID=@Text1,ContactText2ID=@Text2 WHERE ContactID=@ID", lParams) == 1;
        }

        /// <summary>
        /// The fields the venue enforces that the contact leaves empty, as the text to show; "" when
        /// none is missing.
        /// </summary>
        public string CheckEnforcedFieldsText()
        {
            // With no active venue no field is enforced and the result is "".
            SdlVenueInfo lVenue = SdlCache.ActiveVenue;
            List<string> lMissing = new List<string>();
            if (lVenue != null)
            {
                check(lMissing, lVenue.EnforceFname, FirstName, "First name");
                check(lMissing, lVenue.EnforceLname, LastName, "Last name");
                check(lMissing, lVenue.EnforceEmail, EmailAddress, "E-mail address");
                check(lMissing, lVenue.EnforceMobile, TelNumberCell, "Mobile number");
                // Either number meets the telephone rule: the work number is checked, or the home
                // number when the work one is blank.
                check(lMissing, lVenue.EnforceTelNo, string.IsNullOrWhiteSpace(TelNumberWork) ? TelNumberHome : TelNumberWork, "Telephone number");
                // Nationality and the two contact texts are IDs, so an ID above 0 becomes "x" and
                // anything else "", letting check apply its blank test to them.
                check(lMissing, lVenue.EnforceNationality, CountryID > 0 ? "x" : "", "Nationality");
                check(lMissing, lVenue.EnforceCarReg1, CarRegistration1, "Car registration");
                check(lMissing, lVenue.EnforceContactText1, ContactText1ID > 0 ? "x" : "", "Contact text 1");
                check(lMissing, lVenue.EnforceContactText2, ContactText2ID > 0 ? "x" : "", "Contact text 2");
            }
            // Missing fields are listed in the order checked; with first name and e-mail enforced
            // and both blank the text is "Please complete the following field(s): First name,
            // E-mail address".
            return lMissing.Count == 0 ? "" : "Please complete the following field(s): " + string.Join(", ", lMissing);
        }

        static void check(List<string> pMissing, bool pEnforced, string pValue, string pName)
        {
            // Only enforced fields count, and a value of spaces only is treated as missing, like
            // null or "".
            if (pEnforced && string.IsNullOrWhiteSpace(pValue))
            {
                pMissing.Add(pName);
            }
        }

        /// <summary>
        /// The guest survey of SdSurveys found by its Booking.com review ID, or (with an empty
        /// pBDCReviewID) by pSurveyID, with its answers; an empty survey (SurveyID -1) when none is stored.
        /// </summary>
        public static Structs.Survey GetSurvey(string pBDCReviewID, int pSurveyID)
        {
            // A non-empty review ID wins; pSurveyID is used only when pBDCReviewID is null or "",
            // and the single @Key parameter carries whichever key applies.
            bool lByReview = !string.IsNullOrEmpty(pBDCReviewID);
            Structs.Survey lSurvey = SdlCache.LoadList("SELECT SurveyID,BDCReviewID,ReservationID,ContactID,DateCreated,Score,Comments FROM SdSurveys WHERE " + (lByReview ? "BDCReviewID=@Key" : "SurveyID=@Key"),
                (db, r) => new Structs.Survey
                {
                    SurveyID = db.SQLGetId(r, 0), BDCReviewID = db.SQLGetString(r, 1), ReservationID = db.SQLGetId(r, 2), ContactID = db.SQLGetId(r, 3),
                    DateCreated = db.SQLGetDateTime(r, 4), Score = db.SQLGetDecimal(r, 5), Comments = db.SQLGetString(r, 6)
                }, "@Key", lByReview ? (object)pBDCReviewID : pSurveyID).FirstOrDefault();
            // When no SurveyID above 0 came back, a fresh survey with SurveyID -1 and an empty
            // answer list is returned, so callers can test the ID and loop over Answers without a
            // null check.
            if (lSurvey.SurveyID <= 0)
                return new Structs.Survey { SurveyID = -1, Answers = new System.Collections.Generic.List<Structs.SurveyAnswer>() };
            // GuestName is not stored in SdSurveys; it is built from the contact's names, "" for
            // an unknown contact.
            lSurvey.GuestName = GetNameSurname(lSurvey.ContactID);
            // Answers come from a second query on the survey's ID, sorted by question text.
            lSurvey.Answers = SdlCache.LoadList("SELECT Question,Score FROM SdSurveyAnswers WHERE SurveyID=@ID ORDER BY Question",
                (db, r) => new Structs.SurveyAnswer { Question = db.SQLGetString(r, 0), Score = db.SQLGetZeroId(r, 1) }, "@ID", lSurvey.SurveyID);
            return lSurvey;
        }

        /// <summary>
        /// The contacts whose birthday falls from pStartDate to pEndDate (any year), by date.
        /// </summary>
        public static List<Structs.BirthdaysStruct> GetBirthdays(DateTime pStartDate, DateTime pEndDate)
        {
            // Birthday keeps the stored date with its original year; the range test and the order
            // use the next occurrence computed in datesInRange.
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
            // Every contact with a non-null date is read, then filtered in code. Item4, the first
            // occurrence on or after pStartDate, must be no later than pEndDate's date. Rows are
            // ordered by that occurrence, then by name. A range from late December to early
            // January thus catches an early-January date, which nextDate moves into the following
            // year.
            return SdlCache.LoadList("SELECT ContactID,ISNULL(FirstName,'')+' '+ISNULL(LastName,''),"+ pColumn + " FROM " + lTable + " WHERE " + pColumn + " IS NOT NULL",
                (db, r) => new Tuple<int, string, DateTime, DateTime>(db.SQLGetId(r, 0), db.SQLGetString(r, 1).Trim(), db.SQLGetDateTime(r, 2), nextDate(db.SQLGetDateTime(r, 2), pStartDate)))
                .Where(c => c.Item4 <= pEndDate.Date).OrderBy(c => c.Item4).ThenBy(c => c.Item2);
        }

        // The first day on or after pFrom with the month and day of pDate (28 Feb for 29 Feb outside leap years).
        static DateTime nextDate(DateTime pDate, DateTime pFrom)
        {
            // The loop ends by the following year at the latest, since every month and day recurs
            // within a year of pFrom.
            for (int lYear = pFrom.Year; ; lYear++)
            {
                // The day is clamped to the month's length, so 29 February gives 28 February
                // outside leap years and stays 29 February in a leap year.
                DateTime lDate = new DateTime(lYear, pDate.Month, Math.Min(pDate.Day, DateTime.DaysInMonth(lYear, pDate.Month)));
                // Comparing with pFrom.Date drops the time of day; otherwise an occurrence on
                // pFrom's own day, at midnight, would count as earlier than a pFrom with a time
                // and be pushed a year ahead.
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
            // When DownloadGuestReviews returns false, pMessage says there are no reviews and
            // nothing is written.
            if (!SdlCache.PMS2WEB.DownloadGuestReviews(SdlCache.ActiveVenue.VenueID, out lReviews))
            {
                pMessage = "There are no guest reviews from Booking.com.";
                return false;
            }
            int lNew = 0;
            foreach (string[] lReview in lReviews)
            {
                // Element 0 of each review is matched against SdReservations.WebResNumber and
                // element 1 is the review text. The INSERT ... SELECT writes one row per matching
                // reservation. NOT EXISTS skips a reservation that already holds the same text, so
                // a repeated run adds nothing for reviews already taken.
                lNew += SdlCache.Execute("INSERT INTO GuestOnlineComments (DateCreated,ContactID,ReservationID,Comments) SELECT @Now,R.ContactID,R.ReservationID,@Review FROM SdReservations R" +
                    " WHERE R.WebResNumber=@Number AND NOT EXISTS (SELECT 1 FROM GuestOnlineComments G WHERE G.ReservationID=R.ReservationID AND G.Comments=@Review)",
                    "@Now", DateTime.Now, "@Review", lReview[1], "@Number", lReview[0]);
            }
            // lNew counts inserted rows, so a review matching no reservation adds 0 and one
            // matching two reservations adds 2.
            pMessage = lNew + " new guest reviews retrieved.";
            return true;
        }
    }

    /// <summary>
    /// Finding and keeping contacts from the contact search form.
    /// </summary>
    public partial class ContactSearch
    {
        /// <summary>
        /// ContactID -1 means no ID condition in SearchContact and a new contact in
        /// SaveContactInfo.
        /// </summary>
        public class ContactSearchFields
        {
            public int ContactID { get; set; } = -1;
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string EmailAddress { get; set; }
            public string TelNumberCell { get; set; }
        }

        public struct SearchContactResultModel
        {
            public int ContactID { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string EmailAddress { get; set; }
            public string TelNumberCell { get; set; }
        }

        /// <summary>
        /// The contacts matching every field filled in: the whole value with pMatchExact, else
        /// containing it; letter case aside. By last and first name.
        /// </summary>
        public static List<SearchContactResultModel> SearchContact(ContactSearchFields pFields, bool pMatchExact)
        {
            List<string> lWhere = new List<string>();
            List<object> lParams = new List<object>();
            // Each pair holds a column name and the entered value; the column name also names the
            // SQL parameter, as in @FirstName.
            string[][] lFields = { new[] { "FirstName", pFields.FirstName }, new[] { "LastName", pFields.LastName }, new[] { "EmailAddress", pFields.EmailAddress }, new[] { "TelNumberCell", pFields.TelNumberCell } };
            foreach (string[] lField in lFields)
            {
                // Blank fields add no condition, so only filled-in fields narrow the search.
                if (!string.IsNullOrWhiteSpace(lField[1]))
                {
                    // UPPER on both sides makes the match ignore letter case; FirstName " an "
                    // without pMatchExact becomes UPPER(FirstName) LIKE UPPER(@FirstName) with
                    // value "%an%", matching any first name containing "an" in any case.
                    lWhere.Add("UPPER(" + lField[0] + ")" + (pMatchExact ? "=UPPER(@" + lField[0] + ")" : " LIKE UPPER(@" + lField[0] + ")"));
                    lParams.AddRange(new object[] { "@" + lField[0], pMatchExact ? lField[1].Trim() : "%" + lField[1].Trim() + "%" });
                }
            }
            // A positive ContactID adds an exact ID condition, joined with AND like the others.
            if (pFields.ContactID > 0)
            {
                lWhere.Add("ContactID=@ID");
                lParams.AddRange(new object[] { "@ID", pFields.ContactID });
            }
            // With no condition at all the search returns an empty list instead of reading the
            // whole table.
            if (lWhere.Count == 0)
            {
                return new List<SearchContactResultModel>();
            }
            // At most 200 rows come back, sorted by last name, first name, then ID, so equal names
            // keep a fixed order.
            return SdlCache.LoadList("SELECT TOP 200 ContactID,FirstName,LastName,EmailAddress,TelNumberCell FROM " + SdlCache.GetSharedTableName("SdContacts") + " WHERE " + string.Join(" AND ", lWhere) +
                " ORDER BY LastName,FirstName,ContactID",
                (db, r) => new SearchContactResultModel { ContactID = db.SQLGetId(r, 0), FirstName = db.SQLGetString(r, 1), LastName = db.SQLGetString(r, 2), EmailAddress = db.SQLGetString(r, 3), TelNumberCell = db.SQLGetString(r, 4) },
                lParams.ToArray());
        }

        /// <summary>
        /// Keeps the contact the fields describe (a new one when no ContactID is given); its ID, or -1.
        /// </summary>
        public static int SaveContactInfo(ContactSearchFields pFields)
        {
            // The stored contact is loaded first, so the fields the form lacks (country, other
            // numbers, city, car, texts) survive the save; an ID of -1 or one not found gives an
            // empty contact that Save inserts.
            SdlContact lContact = new SdlContact(pFields.ContactID);
            // The four form values replace the loaded ones exactly as given, null or blank
            // included.
            lContact.FirstName = pFields.FirstName;
            lContact.LastName = pFields.LastName;
            lContact.EmailAddress = pFields.EmailAddress;
            lContact.TelNumberCell = pFields.TelNumberCell;
            // Save is true only when exactly one row changed; otherwise the caller gets -1.
            return lContact.Save(-1) ? lContact.ContactID : -1;
        }

        /// <summary>
        /// Logs on the reservation each field of the contact that the save changed.
        /// </summary>
        public static void DoContactActivityLogs(SdlContact pContact, SdlContact pOldContact, int pResID, int pActiveUserID)
        {
            // Each entry holds the label for the log text, the old value and the new value;
            // CountryID and the contact text IDs are not compared.
            string[][] lFields = {
                new[] { "first name", pOldContact.FirstName, pContact.FirstName }, new[] { "last name", pOldContact.LastName, pContact.LastName },
                new[] { "e-mail address", pOldContact.EmailAddress, pContact.EmailAddress }, new[] { "mobile number", pOldContact.TelNumberCell, pContact.TelNumberCell },
                new[] { "work number", pOldContact.TelNumberWork, pContact.TelNumberWork }, new[] { "home number", pOldContact.TelNumberHome, pContact.TelNumberHome },
                new[] { "city", pOldContact.AddressPostalCity, pContact.AddressPostalCity }, new[] { "car registration", pOldContact.CarRegistration1, pContact.CarRegistration1 } };
            foreach (string[] lField in lFields)
            {
                // null and "" count as equal, so putting "" in a null field logs nothing.
                if ((lField[1] ?? "") != (lField[2] ?? ""))
                {
                    // One activity entry per changed field, tied to reservation pResID and user
                    // pActiveUserID, quoting the old and new values.
                    SdlActivityLog.AddActivity("User changed the " + lField[0] + " of guest " + pContact.ContactID + " from '" + lField[1] + "' to '" + lField[2] + "'", Enums.ActivityCategory.Default, pResID, pActiveUserID);
                }
            }
        }
    }
}
