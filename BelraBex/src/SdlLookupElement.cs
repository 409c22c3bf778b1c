namespace BelraBex
{
    /// <summary>
    /// One entry of a lookup table: its id, name and whether it is active.
    /// </summary>
    public partial class SdlLookupElement
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
    }
}
