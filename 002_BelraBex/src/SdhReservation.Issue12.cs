using System;
using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdhReservation
    {
        public int ProductID { get; set; }
        public int RateNameID { get; set; }
        public int Adults { get; set; }
        public int Child1 { get; set; }
        public int VenueID { get; set; }
        public int ChannelID { get; set; }
        public string WebResNumber { get; set; }
        public bool NoShow { get; set; }
        public bool IsConference { get; set; }
        public string Remarks { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// The room charges of the folio (products of a room type), cancelled ones left out.
        /// </summary>
        public decimal AccommodationTotal { get; set; }

        internal const string Columns = "ReservationID,ProductID,RateNameID,Adults,Child1,DateArrival,DateDepart,ReservationStatusID,ContactID,Group_ReservationID,ChargeMaster," +
            "Agent_AccountID,ChannelID,VenueID,WebResNumber,NoShow,IsConference,Remarks,GroupName," +
            "(SELECT SUM(T.Amount) FROM SdTransactions T INNER JOIN SdlProducts P ON P.ProductID=T.ProductID INNER JOIN SdlProductTypes PT ON PT.ProductTypeID=P.ProductTypeID" +
            " WHERE T.ReservationID=SdReservations.ReservationID AND PT.ProductTypeType=0 AND T.Cancel_TransactionID IS NULL)";

        /// <summary>
        /// The whole reservation as SdReservations holds it; null for an unknown one.
        /// </summary>
        internal static SdhReservation Load(int pReservationID)
        {
            List<SdhReservation> lList = SdlCache.LoadList("SELECT " + Columns + " FROM SdReservations WHERE ReservationID=@ID",
                (db, r) => new SdhReservation
                {
                    ReservationID = db.SQLGetId(r, 0),
                    ProductID = db.SQLGetId(r, 1),
                    RateNameID = db.SQLGetId(r, 2),
                    Adults = r.IsDBNull(3) ? 0 : Convert.ToInt32(r.GetValue(3)),
                    Child1 = r.IsDBNull(4) ? 0 : Convert.ToInt32(r.GetValue(4)),
                    DateArrival = db.SQLGetDateTime(r, 5),
                    DateDeparture = db.SQLGetDateTime(r, 6),
                    ReservationStatusID = db.SQLGetId(r, 7),
                    ContactID = db.SQLGetId(r, 8),
                    GroupReservationFolio = db.SQLGetId(r, 9),
                    ChargeMaster = db.SQLGetBoolean(r, 10),
                    AgentID = db.SQLGetId(r, 11),
                    ChannelID = db.SQLGetId(r, 12),
                    VenueID = db.SQLGetId(r, 13),
                    WebResNumber = db.SQLGetString(r, 14),
                    NoShow = db.SQLGetBoolean(r, 15),
                    IsConference = db.SQLGetBoolean(r, 16),
                    Remarks = db.SQLGetString(r, 17),
                    GroupName = db.SQLGetString(r, 18),
                    AccommodationTotal = db.SQLGetDecimal(r, 19)
                }, "@ID", pReservationID);
            return lList.Count > 0 ? lList[0] : null;
        }

        internal static object Id(int pID)
        {
            return pID > 0 ? (object)pID : null;
        }

        /// <summary>
        /// Writes the reservation to SdReservations; a new one (ReservationID 0 or less) gets the
        /// next number and is recorded as made by the user.
        /// </summary>
        public bool Save(int pActiveUserID)
        {
            bool lNew = ReservationID <= 0 || SdlCache.Scalar("SELECT ReservationID FROM SdReservations WHERE ReservationID=@ID", "@ID", ReservationID) == null;
            if (ReservationID <= 0)
            {
                ReservationID = SdlCache.NewID("SdReservations", "ReservationID");
            }
            object[] lParams = { "@ID", ReservationID, "@ProductID", Id(ProductID), "@RateNameID", Id(RateNameID), "@Adults", Adults, "@Child1", Child1,
                "@DateArrival", DateArrival, "@DateDepart", DateDeparture, "@Status", ReservationStatusID >= 0 ? (object)ReservationStatusID : null, "@ContactID", Id(ContactID), "@GroupID", Id(GroupReservationFolio),
                "@ChargeMaster", ChargeMaster, "@AgentID", Id(AgentID), "@ChannelID", Id(ChannelID), "@VenueID", Id(VenueID), "@WebResNumber", WebResNumber,
                "@NoShow", NoShow, "@IsConference", IsConference, "@Remarks", Remarks, "@GroupName", GroupName, "@UserID", Id(pActiveUserID), "@Now", DateTime.Now, "@Active", true, "@No", false };
            if (lNew)
            {
                return SdlCache.Execute("INSERT INTO SdReservations (ReservationID,ProductID,RateNameID,Adults,Child1,DateArrival,DateDepart,ReservationStatusID,ContactID,Group_ReservationID," +
                    "ChargeMaster,Agent_AccountID,ChannelID,VenueID,WebResNumber,NoShow,IsConference,Remarks,GroupName,UserID,DateCreated,IsActive,IsTentative) VALUES (@ID,@ProductID,@RateNameID,@Adults,@Child1," +
                    "@DateArrival,@DateDepart,@Status,@ContactID,@GroupID,@ChargeMaster,@AgentID,@ChannelID,@VenueID,@WebResNumber,@NoShow,@IsConference,@Remarks,@GroupName,@UserID,@Now,@Active,@No)", lParams) == 1;
            }
            return SdlCache.Execute("UPDATE SdReservations SET ProductID=@ProductID,RateNameID=@RateNameID,Adults=@Adults,Child1=@Child1,DateArrival=@DateArrival,DateDepart=@DateDepart," +
                "ReservationStatusID=@Status,ContactID=@ContactID,Group_ReservationID=@GroupID,ChargeMaster=@ChargeMaster,Agent_AccountID=@AgentID,ChannelID=@ChannelID,VenueID=@VenueID," +
                "WebResNumber=@WebResNumber,NoShow=@NoShow,IsConference=@IsConference,Remarks=@Remarks,GroupName=@GroupName WHERE ReservationID=@ID", lParams) == 1;
        }

        /// <summary>
        /// The reservations that came in online (from a channel or the own website), arriving or
        /// made in the filter's dates, of its channel, without the cancelled ones unless asked for.
        /// </summary>
        public static List<Structs.ReservationManagementStruct> LoadOnlineReservations(Structs.ReservationManagementFilterStruct pFilter)
        {
            string lDate = pFilter.ByArrivalDate ? "R.DateArrival" : "R.DateCreated";
            return SdlCache.LoadList("SELECT R.ReservationID,R.WebResNumber,R.ChannelID,(SELECT C.Name FROM SdlChannels C WHERE C.ChannelID=R.ChannelID)," +
                "(SELECT TOP 1 ISNULL(C.FirstName,'') + ' ' + ISNULL(C.LastName,'') FROM " + SdlCache.GetSharedTableName("SdContacts") + " C WHERE C.ContactID=R.ContactID)," +
                "R.DateArrival,R.DateDepart,R.DateCreated,R.ReservationStatusID FROM SdReservations R WHERE (R.ChannelID IS NOT NULL OR R.FromOwnWebsite=@Yes)" +
                " AND " + lDate + ">=@From AND " + lDate + "<@To" + (pFilter.ChannelID > 0 ? " AND R.ChannelID=@ChannelID" : "") +
                (pFilter.ShowCancelled ? "" : " AND (R.ReservationStatusID IS NULL OR R.ReservationStatusID<>@Cancelled)") + " ORDER BY " + lDate + ",R.ReservationID",
                (db, r) => new Structs.ReservationManagementStruct
                {
                    ReservationID = db.SQLGetId(r, 0),
                    WebResNumber = db.SQLGetString(r, 1),
                    ChannelID = db.SQLGetId(r, 2),
                    ChannelName = db.SQLGetString(r, 3),
                    GuestName = db.SQLGetString(r, 4).Trim(),
                    DateArrival = db.SQLGetDateTime(r, 5),
                    DateDepart = db.SQLGetDateTime(r, 6),
                    DateCreated = db.SQLGetDateTime(r, 7),
                    ReservationStatusID = db.SQLGetId(r, 8)
                }, "@Yes", true, "@From", pFilter.DateFrom.Date, "@To", pFilter.DateTo.Date.AddDays(1), "@ChannelID", pFilter.ChannelID, "@Cancelled", (int)Enums.ResStatus.Cancelled);
        }
    }
}
