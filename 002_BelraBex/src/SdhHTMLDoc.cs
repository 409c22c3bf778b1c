namespace BelraBex
{
    /// <summary>
    /// HTML documents (invoices, statements) built from templates.
    /// </summary>
    public partial class SdhHTMLDoc
    {
        /// <summary>
        /// Which entries a statement shows: Current hides future-dated entries and zero balances,
        /// Custom only the entries between its start and end dates, All shows everything.
        /// </summary>
        public enum StatementType
        {
            Current,
            Custom,
            All
        }
    }
}
