using System;
using System.Data.SqlClient;

namespace SPMS2CRS
{
    /// <summary>
    /// A venue of the booking engine (table Venues): its name, the admin contact that the
    /// confirmations name and whether confirmations also go out by SMS.
    /// </summary>
    public partial class SdlVenue
    {
        public string Name = "";
        public string AdminFirstname = "";
        public string AdminLastname = "";
        public string AdminEmail = "";
        public string AdminTell = "";
        public string AdminCell = "";
        public bool SendGuestConfirmationSMS;
        public bool SendVenueConfirmationSMS;

        /// <summary>
        /// Reads venue pVenueID through pConnection and closes it. A venue that is not found
        /// leaves the fields as they are.
        /// </summary>
        public void load(int pVenueID, SqlConnection pConnection)
        {
            using (pConnection)
            {
                SqlCommand lCommand = new SqlCommand("SELECT VenueID, Name, AdminFirstname, AdminLastname, AdminEmail, AdminTell, AdminCell, SendGuestConfirmationSMS, SendVenueConfirmationSMS FROM Venues WHERE VenueID = @VenueID", pConnection);
                lCommand.Parameters.AddWithValue("@VenueID", pVenueID);
                pConnection.Open();
                using (SqlDataReader reader = lCommand.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        VenueID = reader.GetInt32(0);
                        Name = Text(reader, 1);
                        AdminFirstname = Text(reader, 2);
                        AdminLastname = Text(reader, 3);
                        AdminEmail = Text(reader, 4);
                        AdminTell = Text(reader, 5);
                        AdminCell = Text(reader, 6);
                        SendGuestConfirmationSMS = Convert.ToBoolean(reader[7]);
                        SendVenueConfirmationSMS = Convert.ToBoolean(reader[8]);
                    }
                }
            }
        }

        /// <summary>
        /// The venue's name, or "" for a venue that is not found.
        /// </summary>
        public static string GetVenueName(int pVenueID)
        {
            return SdlVenues.Value("SELECT Name FROM Venues WHERE VenueID = @VenueID", "@VenueID", pVenueID);
        }

        internal static string Text(SqlDataReader pReader, int pIndex)
        {
            return pReader.IsDBNull(pIndex) ? "" : pReader.GetString(pIndex);
        }
    }
}
