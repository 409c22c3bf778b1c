/*
 * Holds string constants for the table names (T_ prefix) and column names (A_ prefix) used when
 * SQL text is built. Each value is exactly the text after its prefix. Because these are const,
 * their values are compiled into every caller, so changing one means rebuilding whatever uses it.
 * SQL elsewhere in these files, such as the SdTransactions and SdReservations queries, writes the
 * same names literally rather than through these constants, so renaming a value here does not
 * change those queries.
 */
namespace BelraBex
{
    /// <summary>
    /// Names of tables (T_) and columns (A_) for SQL text.
    /// </summary>
    public static class HC
    {
        /// <summary>
        /// The column constants are sorted ordinally by name, which puts uppercase before
        /// lowercase: "ETA" and "ETD" come before "EmailAddress".
        /// </summary>
        public const string A_AccountID = "AccountID";
        public const string A_Account_ContactID = "Account_ContactID";
        public const string A_AddressPostalProv = "AddressPostalProv";
        public const string A_Adults = "Adults";
        public const string A_Agent_AccountID = "Agent_AccountID";
        public const string A_Amount = "Amount";
        /// <summary>
        /// The guest balance query in GuestOnlineAccountDirect treats a transaction as not
        /// cancelled when this column is NULL.
        /// </summary>
        public const string A_Cancel_TransactionID = "Cancel_TransactionID";
        public const string A_Child1 = "Child1";
        public const string A_Child2 = "Child2";
        public const string A_Child3 = "Child3";
        public const string A_Conf_ReservationID = "Conf_ReservationID";
        public const string A_ContactID = "ContactID";
        public const string A_CountryID = "CountryID";
        /// <summary>
        /// DateArrival and DateDepart are the SdReservations stay dates that LoadClientAccount
        /// reads as the guest's arrival and departure.
        /// </summary>
        public const string A_DateArrival = "DateArrival";
        public const string A_DateCreated = "DateCreated";
        public const string A_DateDepart = "DateDepart";
        public const string A_Description = "Description";
        public const string A_ETA = "ETA";
        public const string A_ETD = "ETD";
        public const string A_EmailAddress = "EmailAddress";
        public const string A_EndTime = "EndTime";
        public const string A_ExpenseTypeID = "ExpenseTypeID";
        public const string A_Firstname = "Firstname";
        public const string A_GroupName = "GroupName";
        public const string A_IntTourOperatorID = "IntTourOperatorID";
        public const string A_Is24Hours = "Is24Hours";
        /// <summary>
        /// IsActive is the boolean column the queries here compare against
        /// DatabaseHandler.SQLBoolean, for example to list only active lookup entries and catalogue
        /// products.
        /// </summary>
        public const string A_IsActive = "IsActive";
        public const string A_IsConference = "IsConference";
        public const string A_IsTentative = "IsTentative";
        public const string A_Lastname = "Lastname";
        public const string A_LevyID = "LevyID";
        public const string A_MarketCategoryID = "MarketCategoryID";
        public const string A_Name = "Name";
        public const string A_NoShow = "NoShow";
        public const string A_Other_AccountID = "Other_AccountID";
        public const string A_Package_RateNameID = "Package_RateNameID";
        public const string A_PaymentTypeID = "PaymentTypeID";
        public const string A_ProductID = "ProductID";
        public const string A_ProductTypeID = "ProductTypeID";
        /// <summary>
        /// Holds the numbers of the ProductTypeType enum: 0 for rooms, 1 for sales extras, 2 for
        /// conference rooms. The online catalogue queries use 1 to pick their categories.
        /// </summary>
        public const string A_ProductTypeType = "ProductTypeType";
        public const string A_RateNameID = "RateNameID";
        public const string A_ReferalID = "ReferalID";
        public const string A_Remarks = "Remarks";
        public const string A_ReservationID = "ReservationID";
        public const string A_ReservationReasonID = "ReservationReasonID";
        /// <summary>
        /// Holds the numbers of the ResStatus enum, where 5 is Cancelled and also where quotes sit.
        /// </summary>
        public const string A_ReservationStatusID = "ReservationStatusID";
        public const string A_ReservationTypeID = "ReservationTypeID";
        public const string A_StartTime = "StartTime";
        public const string A_TelNumberCell = "TelNumberCell";
        public const string A_TelNumberWork = "TelNumberWork";
        public const string A_TempStorage = "TempStorage";
        public const string A_UserField1 = "UserField1";
        public const string A_VenueID = "VenueID";
        /// <summary>
        /// The table constants follow, sorted the same way and named exactly as the tables are,
        /// including the differing Sd, Sdl and Sl prefixes.
        /// </summary>
        public const string T_SdAccounts = "SdAccounts";
        public const string T_SdContacts = "SdContacts";
        public const string T_SdReservations = "SdReservations";
        public const string T_SdTransactions = "SdTransactions";
        public const string T_SdlMarketCategories = "SdlMarketCategories";
        public const string T_SdlProductTypes = "SdlProductTypes";
        public const string T_SdlProducts = "SdlProducts";
        public const string T_SdlRateNames = "SdlRateNames";
        public const string T_SdlReferals = "SdlReferals";
        public const string T_SdlReservationReasons = "SdlReservationReasons";
        public const string T_SdlReservationStatuses = "SdlReservationStatuses";
        public const string T_SdlReservationTypes = "SdlReservationTypes";
        public const string T_SlCountries = "SlCountries";
    }
}
