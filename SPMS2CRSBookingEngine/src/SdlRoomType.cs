namespace SPMS2CRS
{
    /// <summary>
    /// A room type of a venue (table RoomTypes); each room (table Rooms) is of one type.
    /// </summary>
    public partial class SdlRoomType
    {
        /// <summary>
        /// The name of the type of room pProductID at the venue, or "".
        /// </summary>
        public static string getProductTypeName(int pProductID, int pVenueID)
        {
            return SdlVenues.Value("SELECT t.ProductTypeName FROM Rooms r INNER JOIN RoomTypes t ON t.ProductTypeID = r.ProductTypeID AND t.VenueID = r.VenueID WHERE r.ProductID = @ProductID AND r.VenueID = @VenueID", "@ProductID", pProductID, "@VenueID", pVenueID);
        }
    }
}
