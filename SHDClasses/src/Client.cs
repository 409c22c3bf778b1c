namespace SHDClasses
{
    /// <summary>
    /// The client of the licence server. No licence server can be reached from here and no key is
    /// held, so the server's answer is always a refusal: no venue is authorised for any product.
    /// </summary>
    public static class Client
    {
        public static bool VenueAuthorisedForProduct(int pVenueID, SdlSerial.ShAppTypes pProduct)
        {
            return false;
        }
    }
}
