using System.Data.SqlClient;

namespace SPMS2CRS
{
    /// <summary>
    /// Venue look-ups of the booking engine.
    /// </summary>
    public static class SdlVenues
    {
        /// <summary>
        /// The currency symbol of the venue on the channel (table VenueChannels), or "".
        /// </summary>
        public static string GetCurrencySymbol(int pVenueID, int pChannelID)
        {
            return Value("SELECT CurrencySymbol FROM VenueChannels WHERE VenueID = @VenueID AND ChannelID = @ChannelID", "@VenueID", pVenueID, "@ChannelID", pChannelID);
        }

        /// <summary>
        /// The venue's general e-mail address, or "".
        /// </summary>
        public static string getEmail(int pVenueID)
        {
            return Value("SELECT Email FROM Venues WHERE VenueID = @VenueID", "@VenueID", pVenueID);
        }

        /// <summary>
        /// The first column of the first row of pSql as text, "" when there is no row or the value
        /// is NULL. pParameters holds name and value pairs, e.g. "@VenueID", 12.
        /// </summary>
        internal static string Value(string pSql, params object[] pParameters)
        {
            using (SqlConnection lConnection = SdlDB.newConnection())
            {
                SqlCommand lCommand = new SqlCommand(pSql, lConnection);
                for (int i = 0; i < pParameters.Length; i += 2)
                    lCommand.Parameters.AddWithValue((string)pParameters[i], pParameters[i + 1]);
                lConnection.Open();
                object lValue = lCommand.ExecuteScalar();
                return lValue == null ? "" : lValue.ToString();
            }
        }
    }
}
