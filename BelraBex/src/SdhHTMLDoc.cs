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

        public int HTMLDocID { get; set; } = -1;
        public Enums.HTMLDocType HTMLDocType { get; set; }
        public string Name { get; set; }
        public string HTMLText { get; set; }
        /// <summary>
        /// The document is the web back office's own template.
        /// </summary>
        public bool WebOnly { get; set; }

        /// <summary>
        /// Writes the document template to SdHTMLDocs; a new one (HTMLDocID 0 or less) gets the next number.
        /// </summary>
        public bool Save()
        {
            bool lNew = HTMLDocID <= 0 || SdlCache.Scalar("SELECT HTMLDocID FROM SdHTMLDocs WHERE HTMLDocID=@ID", "@ID", HTMLDocID) == null;
            if (HTMLDocID <= 0)
            {
                HTMLDocID = SdlCache.NewID("SdHTMLDocs", "HTMLDocID");
            }
            object[] lParams = { "@ID", HTMLDocID, "@Type", (int)HTMLDocType, "@Name", Name, "@HTML", HTMLText, "@WebOnly", WebOnly };
            return SdlCache.Execute(lNew ? "INSERT INTO SdHTMLDocs (HTMLDocID,HTMLDocType,Name,HTMLText,WebOnly) VALUES (@ID,@Type,@Name,@HTML,@WebOnly)"
                : "UPDATE SdHTMLDocs SET HTMLDocType=@Type,Name=@Name,HTMLText=@HTML,WebOnly=@WebOnly WHERE HTMLDocID=@ID", lParams) == 1;
        }
    }
}
