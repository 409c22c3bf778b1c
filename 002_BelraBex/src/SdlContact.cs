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
    }
}
