using System;
using System.Data.SqlClient;

namespace SPMS2CRS
{
    /// <summary>
    /// SMS messages of the booking engine: sent through the SMS gateway and kept in the table of
    /// sent SMSs (SdSMS), which the venue's SMS report lists.
    /// </summary>
    public static class SdlSMS
    {
        /// <summary>
        /// Hands the text to the SMS gateway for pNumber, sent in the name of pSender; true when
        /// the gateway accepted it.
        /// </summary>
        public static bool SendSMS(string pName, string pNumber, string pSender, string pText)
        {
            return SMSGateway.Gateway.Send(pNumber, pSender, pText);
        }

        /// <summary>
        /// Keeps a sent message: the venue as ClientID, the recipient's name and number, the text
        /// and the time it was sent.
        /// </summary>
        public static void SaveSMS(int pVenueID, string pName, string pNumber, string pText)
        {
            using (SqlConnection lConnection = SdlDB.newConnection())
            {
                SqlCommand lCommand = new SqlCommand("INSERT INTO SdSMS (ClientID, GuestName, TelNumber, Message, DateSend) VALUES (@ClientID, @GuestName, @TelNumber, @Message, @DateSend)", lConnection);
                lCommand.Parameters.AddWithValue("@ClientID", pVenueID);
                lCommand.Parameters.AddWithValue("@GuestName", pName);
                lCommand.Parameters.AddWithValue("@TelNumber", pNumber);
                lCommand.Parameters.AddWithValue("@Message", pText);
                lCommand.Parameters.AddWithValue("@DateSend", DateTime.Now);
                lConnection.Open();
                lCommand.ExecuteNonQuery();
            }
        }
    }
}
