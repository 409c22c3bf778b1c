namespace SHDClasses
{
    /// <summary>
    /// The licence side of the venue settings. No licence key is held or issued here, so a venue
    /// starts with no licensed application: defaultApps is the empty set of application flags
    /// (ShAppTypes) that a new or reset venue is given.
    /// </summary>
    public static class SdlSerial
    {
        public const int defaultApps = 0;

        /// <summary>
        /// The products a venue may be licensed for (Client.VenueAuthorisedForProduct).
        /// </summary>
        public enum ShAppTypes
        {
            SRAE_CRS
        }
    }
}
