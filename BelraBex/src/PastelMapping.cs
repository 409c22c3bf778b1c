using System;

namespace BelraBex
{
    /// <summary>
    /// One row of SdlPastelMappings: the link between a venue record (an expense type, a product
    /// or levy through its InternalGuid) and its account in the accounting system.
    /// </summary>
    public class PastelMapping
    {
        public int Pastel_InternalID { get; set; }
        public Guid InternalGuid { get; set; }
        public int ExpenseTypeID { get; set; }
        public string GLAccount { get; set; }
    }
}
