using System.Collections.Generic;
using System.Linq;

namespace BelraBex
{
    public partial class SdlCache
    {
        // The table and ID column of each list whose items are set active or inactive.
        static readonly Dictionary<Structs.ActivateDataTableItem.ItemTypes, string[]> mActiveTables = new Dictionary<Structs.ActivateDataTableItem.ItemTypes, string[]>
        {
            { Structs.ActivateDataTableItem.ItemTypes.PaymentTypes, new[] { "SdlPaymentTypes", "PaymentTypeID" } },
            { Structs.ActivateDataTableItem.ItemTypes.ExpenseTypes, new[] { "SdlExpenseTypes", "ExpenseTypeID" } },
            { Structs.ActivateDataTableItem.ItemTypes.ProductTypes, new[] { "SdlProductTypes", "ProductTypeID" } },
            { Structs.ActivateDataTableItem.ItemTypes.Products, new[] { "SdlProducts", "ProductID" } },
            { Structs.ActivateDataTableItem.ItemTypes.RateNames, new[] { "SdlRateNames", "RateNameID" } },
            { Structs.ActivateDataTableItem.ItemTypes.Users, new[] { "SdUsers", "UserID" } },
            { Structs.ActivateDataTableItem.ItemTypes.ReservationStatuses, new[] { "SdlReservationStatuses", "ReservationStatusID" } },
            { Structs.ActivateDataTableItem.ItemTypes.Levies, new[] { "SdlLevies", "LevyID" } },
            { Structs.ActivateDataTableItem.ItemTypes.HousekeepingLocations, new[] { "SdlHousekeepingLocations", "LocationID" } },
            { Structs.ActivateDataTableItem.ItemTypes.POSRevenueCentres, new[] { "GarletorPOSRevenueCentres", "POSRevenueID" } }
        };

        /// <summary>
        /// The next number of the table's sequence (SdlSequence, named after the table) that no
        /// row of the table holds yet.
        /// </summary>
        internal static int NewID(string pTable, string pIDColumn)
        {
            int lID;
            do
            {
                lID = SdlSequence.GetNextValue(pTable);
            } while (Scalar("SELECT " + pIDColumn + " FROM " + pTable + " WHERE " + pIDColumn + "=@ID", "@ID", lID) != null);
            return lID;
        }

        /// <summary>
        /// Sets the items (pIDs) of the list pType names active or inactive; false when none was found.
        /// </summary>
        public static bool SetIsActive(int pType, List<int> pIDs, bool pIsActive)
        {
            string[] lTable;
            if (pIDs == null || pIDs.Count == 0 || !mActiveTables.TryGetValue((Structs.ActivateDataTableItem.ItemTypes)pType, out lTable))
            {
                return false;
            }
            List<object> lParams = new List<object> { "@Active", pIsActive };
            for (int i = 0; i < pIDs.Count; i++)
            {
                lParams.AddRange(new object[] { "@ID" + i, pIDs[i] });
            }
            bool lDone = Execute("UPDATE " + lTable[0] + " SET IsActive=@Active WHERE " + lTable[1] + " IN (" + string.Join(",", Enumerable.Range(0, pIDs.Count).Select(i => "@ID" + i)) + ")", lParams.ToArray()) > 0;
            ResetAll();
            return lDone;
        }

        /// <summary>
        /// The deposit percentage the venue asks of the reservation: its conference percentage for
        /// a conference, else its deposit percentage.
        /// </summary>
        public static float GetDepositPerc(SdhReservation pRes)
        {
            object lPerc = Scalar("SELECT " + (pRes.IsConference ? "ConfDepositPercentage" : "DepositPercentage") + " FROM SdVenues WHERE VenueID=@ID", "@ID", ActiveVenue.VenueID);
            return lPerc == null ? 0 : System.Convert.ToSingle(lPerc);
        }

        /// <summary>
        /// Takes the contact off the reservation: out of its guests, and as its main contact (the
        /// next guest, if any, taking that place). False when the contact is not on it.
        /// </summary>
        public static bool RemoveContactFromReservation(ref SdhReservation pReservation, int pContactID)
        {
            bool lGuest = Execute("DELETE FROM SxReservationContacts WHERE ReservationID=@R AND ContactID=@C", "@R", pReservation.ReservationID, "@C", pContactID) > 0;
            if (pReservation.ContactID != pContactID)
            {
                return lGuest;
            }
            object lNext = Scalar("SELECT MIN(ContactID) FROM SxReservationContacts WHERE ReservationID=@R", "@R", pReservation.ReservationID);
            pReservation.ContactID = lNext == null ? -1 : System.Convert.ToInt32(lNext);
            return true;
        }
    }
}
