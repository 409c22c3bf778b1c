/*
 * Builds the Quote Emails report, a two-column list of guest names and email addresses. The public
 * method sets up the header, one section and its columns. It then fills the section with rows from
 * the private method, which queries contacts that have an email address and at least one quote
 * created in the chosen days.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BelraBex;
using DatabaseHandlers;

namespace TorteBex.FrontDesk
{
    public class QuoteEmails
    {
        #region Fields (1) 

        /// <summary>
        /// Shared by both methods to make the section, columns, rows and cells.
        /// </summary>
        private ReportBuilder mBuilder;

        #endregion Fields 

        #region Constructors (1) 

        public QuoteEmails()
        {
            this.mBuilder = new ReportBuilder();
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (1) 

        public Report QuoteEmailsReport(DateTime pStartDate, DateTime pEndDate)
        {
            //Get the header information
            List<string> tmpDescription = new List<string>();
            tmpDescription.Add("Quote Emails");
            tmpDescription.Add("This report shows a list of all contacts that have email addresses and are linked to quotes where the quote's created date falls in between the user selected period.");

            //Temporary header
            Report tmpReport = new Report("Quote Emails", tmpDescription, pStartDate, pEndDate);


            //Temporary section
            Report.Section tmpSection = this.mBuilder.NewSection();
            //Add columns to the section header
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Guest", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));
            // Two columns, matching the two cells each row gets: the Guest expression first, then
            // EmailAddress.
            tmpSection.Columns.Add(this.mBuilder.NewColumn("Email Address", true, false, "", "", 0, 0, 0, ReportBuilder.HorizontalAlignment.Left));

            //Add the rows to the section
            tmpSection.Rows.AddRange(this.QuoteEmailReport(pStartDate, pEndDate));

            tmpReport.AddSection(tmpSection);
            return tmpReport;
        }

        // Private Methods (1) 

        //Get all the information
        private List<Report.Row> QuoteEmailReport(DateTime pStartdate, DateTime pEndDate)
        {
            List<Report.Row> tmpRowList = new List<Report.Row>();

            // The contacts table name comes from SdlCache.GetSharedTableName, while the quotes
            // table is named directly. Quotes are matched with IN rather than a join, so a contact
            // with several quotes in the period appears once. ISNULL stops a missing first or last
            // name from making the whole Guest value NULL, so a contact with neither shows as a
            // single space. Contacts whose email is NULL or empty are excluded.
            string distinctQuery = @"select isnull(firstname, '') + ' ' + ISNULL(lastname, '') as Guest,EmailAddress from " + SdlCache.GetSharedTableName("SdContacts") + @" (NOLOCK)
                                     where (isnull(EmailAddress, '') <> '') and ContactID in (select ContactID from SdQuotes (NOLOCK) where DateCreated>=@Date1 AND DateCreated<@Date2) order by Guest";
             
             try
             {
                 //Parameters
                 List<Structs.DBParam> pParameters = new List<Structs.DBParam>();
                 Structs.DBParam param = new Structs.DBParam();
                 param.Name = "@Date1";
                 param.DBType = System.Data.DbType.DateTime;
                 // Only the date part is passed; the end bound is the start of the day after the
                 // end date, so quotes created at any time on the end day fall inside the period.
                 param.Value = pStartdate.Date;
                 pParameters.Add(param);
                 param = new Structs.DBParam();
                 param.Name = "@Date2";
                 param.DBType = System.Data.DbType.DateTime;
                 param.Value = pEndDate.Date.AddDays(1);
                 pParameters.Add(param);
                 DataTable data = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(distinctQuery, pParameters));
                 // A null result table leaves the list empty, so the report shows only its
                 // headings.
                 if (data != null)
                 {
                     foreach (DataRow dRow in data.Rows)
                     {
                         Report.Row tmpRow = this.mBuilder.NewRow(-1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, 0);
                         tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dRow[0]), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                         tmpRow.Cells.Add(this.mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dRow[1]), -1, Report.EntityTypeEnum.Unknown, false, false, "", "", 0, ReportBuilder.HorizontalAlignment.Left));
                         tmpRowList.Add(tmpRow);
                     }
                 }
             }
             catch (Exception exc)
             {
                 // The failure is logged and swallowed, and the rows built so far are still
                 // returned.
                 SBase.Utils.WriteLog(exc, SBase.Utils.LogType.Notify);
             }
            return tmpRowList;
        }

        #endregion Methods 
    }
}
