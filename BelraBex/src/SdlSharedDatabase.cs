using System;

namespace BelraBex
{
    /// <summary>
    /// The shared database (the venue's contacts database when it shares one), which lists the
    /// venues' databases in SdDatabases.
    /// </summary>
    public partial class SdlSharedDatabase
    {
        /// <summary>
        /// Writes the active venue's database name and venue name into SdDatabases of the shared
        /// database; false without an active venue.
        /// </summary>
        public static bool SyncDatabaseInfo()
        {
            SdlVenueInfo lVenue = SdlCache.ActiveVenue;
            if (lVenue == null)
                return false;
            string lTable = SdlCache.GetSharedTableName("SdDatabases");
            object[] lParams = { "@VenueID", lVenue.VenueID, "@Database", SBase.Utils.DatabaseName(), "@Name", lVenue.Name ?? "", "@Now", DateTime.Now };
            if (SdlCache.Execute("UPDATE " + lTable + " SET DatabaseName=@Database,VenueName=@Name,DateSynced=@Now WHERE VenueID=@VenueID", lParams) == 0)
                SdlCache.Execute("INSERT INTO " + lTable + " (VenueID,DatabaseName,VenueName,DateSynced) VALUES (@VenueID,@Database,@Name,@Now)", lParams);
            return true;
        }
    }
}
