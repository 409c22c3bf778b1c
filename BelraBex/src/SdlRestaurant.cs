/*
 * Copies the restaurant's name and description to and from the SPMS2CRS type, which also carries a
 * VenueID that the caller passes in; a null incoming restaurant maps to null.
 */
namespace BelraBex
{
    /// <summary>
    /// The venue's restaurant as the channels show it.
    /// </summary>
    public class SdlRestaurant
    {
        public string Name;
        public string Description;

        public static SdlRestaurant Map(SPMS2CRS.SdlRestaurant pRestaurant)
        {
            return pRestaurant == null ? null : new SdlRestaurant { Name = pRestaurant.Name, Description = pRestaurant.Description };
        }

        public static SPMS2CRS.SdlRestaurant Map(SdlRestaurant pRestaurant, int pVenueID)
        {
            return new SPMS2CRS.SdlRestaurant { VenueID = pVenueID, Name = pRestaurant.Name, Description = pRestaurant.Description };
        }
    }
}
