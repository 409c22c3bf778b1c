using System.Linq;
using System;

namespace BelraBex
{
    public partial class SdlContact
    {
        /// <summary>
        /// The guest survey of SdSurveys found by its Booking.com review ID, or (with an empty
        /// pBDCReviewID) by pSurveyID, with its answers; an empty survey (SurveyID -1) when none is stored.
        /// </summary>
        public static Structs.Survey GetSurvey(string pBDCReviewID, int pSurveyID)
        {
            bool lByReview = !string.IsNullOrEmpty(pBDCReviewID);
            Structs.Survey lSurvey = SdlCache.LoadList("SELECT SurveyID,BDCReviewID,ReservationID,ContactID,DateCreated,Score,Comments FROM SdSurveys WHERE " + (lByReview ? "BDCReviewID=@Key" : "SurveyID=@Key"),
                (db, r) => new Structs.Survey
                {
                    SurveyID = db.SQLGetId(r, 0), BDCReviewID = db.SQLGetString(r, 1), ReservationID = db.SQLGetId(r, 2), ContactID = db.SQLGetId(r, 3),
                    DateCreated = db.SQLGetDateTime(r, 4), Score = db.SQLGetDecimal(r, 5), Comments = db.SQLGetString(r, 6)
                }, "@Key", lByReview ? (object)pBDCReviewID : pSurveyID).FirstOrDefault();
            if (lSurvey.SurveyID <= 0)
                return new Structs.Survey { SurveyID = -1, Answers = new System.Collections.Generic.List<Structs.SurveyAnswer>() };
            lSurvey.GuestName = GetNameSurname(lSurvey.ContactID);
            lSurvey.Answers = SdlCache.LoadList("SELECT Question,Score FROM SdSurveyAnswers WHERE SurveyID=@ID ORDER BY Question",
                (db, r) => new Structs.SurveyAnswer { Question = db.SQLGetString(r, 0), Score = db.SQLGetZeroId(r, 1) }, "@ID", lSurvey.SurveyID);
            return lSurvey;
        }
    }
}
