/*
 * Loads each venue whose VenueID is above 0 and builds an SdlVenueInfo for it, in ascending
 * VenueID order.
 */
using System.Collections.Generic;

namespace BelraBex
{
    public class SdlVenues
    {
        /// <summary>
        /// Every venue of SdVenues, fully loaded, in VenueID order.
        /// </summary>
        public static List<SdlVenueInfo> LoadAll()
        {
            List<int> lIDs = SdlCache.LoadList("SELECT VenueID FROM SdVenues WHERE VenueID > 0 ORDER BY VenueID", (db, r) => db.SQLGetId(r, 0));
            List<SdlVenueInfo> lVenues = new List<SdlVenueInfo>();
            // All the IDs are read first, and only then is each venue constructed from its ID.
            foreach (int lID in lIDs)
            {
                lVenues.Add(new SdlVenueInfo(lID));
            }
            return lVenues;
        }
    }
}
