namespace BelraBex
{
    /// <summary>
    /// An attraction near the venue, as the channels show it.
    /// </summary>
    public class SdlAttractions
    {
        public int VenueID;
        public string Name;
        public string Description;

        public static SPMS2CRS.SdlAttractions Map(SdlAttractions pAttraction)
        {
            return new SPMS2CRS.SdlAttractions { VenueID = pAttraction.VenueID, Name = pAttraction.Name, Description = pAttraction.Description };
        }
    }
}
