/*
 * Builds a report of active reservations at the active venue that were created in a given period,
 * optionally limited to the user who created them. UserTrackingNewReservationsReport sets the
 * title, the description lines and twelve columns. UserTrackingReport supplies the rows by running
 * one SQL query with the two date bounds as parameters and turning each result row into twelve
 * text cells, using getRateName for the rate cell. An exception during the query or the row loop
 * is logged, and the report keeps the rows built before it.
 */
using System;
using System.Collections.Generic;

namespace TorteBex.FrontDesk
{
    public class UserTrackingNewReservations
    {
        /// <summary>
        /// One builder per instance creates the section, columns, rows and cells.
        /// </summary>
        private BelraBex.ReportBuilder mBuilder;

        public UserTrackingNewReservations()
        {
            mBuilder = new BelraBex.ReportBuilder();
        }

        public BelraBex.Report UserTrackingNewReservationsReport(DateTime pStartDate, DateTime pEndDate, int pEmployeeID)
        {
            List<string> lSubjects = new List<string>();
            lSubjects.Add("User Tracking New Reservations");
            lSubjects.Add("This report generates a list of new reservations that were made between the user specified time period and by which user/employee it was created.");
            lSubjects.Add("The report is inclusive of the starting & ending date.");
            lSubjects.Add("The aim of this report is to keep track of which user performed specific tasks.");
            BelraBex.Report lReport = new BelraBex.Report("User Tracking New Reservations", lSubjects, pStartDate, pEndDate);

            BelraBex.Report.Section lSection = mBuilder.NewSection();
            lSection.Columns.Add(mBuilder.NewColumn("Folio", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Product", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Description", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Guest", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Arrival", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Departure", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Adults", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Children", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Rate", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Booked By", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("Payment Resp", true, false));
            lSection.Columns.Add(mBuilder.NewColumn("User", true, false));
            // The row cells from UserTrackingReport must line up with these twelve columns in
            // order.
            lSection.Rows.AddRange(UserTrackingReport(pStartDate, pEndDate, pEmployeeID));

            lReport.AddSection(lSection);
            return lReport;
        }

        //Get Rate Name
        private string getRateName(int pRateNameID)
        {
            // Non-positive IDs return "Unspecified" at once. Otherwise the first cached rate with
            // the same ID gives its name, and no match also gives "Unspecified". For example, an
            // ID of -1 never reaches the loop.
            if (pRateNameID <= 0)
            {
                return "Unspecified";
            }

            foreach (BelraBex.SdhRateName lRateName in BelraBex.SdlCache.RateNames)
            {
                if (lRateName.RateNameID == pRateNameID)
                {
                    return lRateName.Name;
                }
            }
            return "Unspecified";
        }


        private List<BelraBex.Report.Row> UserTrackingReport(DateTime pStartdate, DateTime pEndDate, int pEmployeeID)
        {
            List<BelraBex.Report.Row> lReports = new List<BelraBex.Report.Row>();
            // row[0] to row[12] below read this SELECT list by position, so adding or moving a
            // column here shifts every index after it; the last entry is the name of the user who
            // created the reservation. Only active reservations of the active venue are picked.
            // The LEFT OUTER JOIN keeps those with no product row, since the products table is
            // used only for ordering.
            string command = "SELECT SdReservations.ReservationID,SdReservations.ProductID,(SELECT (" + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".Lastname + ' ' + " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".Firstname) FROM " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".Contactid=SdReservations.ContactID) AS Guest ,SdReservations.DateArrival,SdReservations.DateDepart,SdReservations.Adults,SdReservations.Child1,SdReservations.Child2,SdReservations.Child3,SdReservations.RateNameID,(SELECT " + BelraBex.SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + BelraBex.SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + BelraBex.SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Other_AccountID) AS BookedBy ,(SELECT " + BelraBex.SdlCache.GetSharedTableName("SdAccounts") + ".Name FROM " + BelraBex.SdlCache.GetSharedTableName("SdAccounts") + " (NOLOCK) WHERE " + BelraBex.SdlCache.GetSharedTableName("SdAccounts") + ".AccountID=SdReservations.Agent_AccountID) AS PayResp ,(SELECT (SdUsers.Lastname + ' ' + SdUsers.Firstname) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID=SdReservations.UserID) AS UserName FROM SdReservations (NOLOCK)  LEFT OUTER JOIN SdlProducts (NOLOCK) ON SdReservations.ProductID = SdlProducts.ProductID WHERE  SdReservations.IsActive= " + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND SdReservations.VenueID= " + BelraBex.SdlCache.ActiveVenue.VenueID.ToString();
            // With an employee ID of zero or less, every creator is included; a positive ID keeps
            // only the reservations that user created.
            if (pEmployeeID > 0)
            {
                command = command + " AND SdReservations.UserID = " + pEmployeeID.ToString();
            }
            // The window runs on DateCreated, with the start bound included and the end bound
            // excluded, and quotes are left out.
            command = command + " AND SdReservations.DateCreated >= @Date1 AND SdReservations.DateCreated < @Date2  AND SdReservations.ReservationStatusID<>" + ((int)BelraBex.SdlGlobals.ReservationStatusTypes.Quote).ToString() + " ";
            // Rows come in arrival order, and reservations arriving on the same date are ordered
            // by the product's display sequence.
            command = command + " Order By SdReservations.DateArrival,SdlProducts.DispSequence";
            try
            {
                List<BelraBex.Structs.DBParam> lSqlParams = new List<BelraBex.Structs.DBParam>();
                BelraBex.Report.Row lReport;
                BelraBex.Structs.DBParam lNewItem = new BelraBex.Structs.DBParam();
                lNewItem.Name = "@Date1";
                lNewItem.DBType = System.Data.DbType.DateTime;
                // Both bounds are midnight, the end one being the excluded midnight after the end
                // date. For example, a period of 1 to 3 March sends 00:00 on 1 March and 00:00 on 4 March.
                lNewItem.Value = pStartdate.Date;
                lSqlParams.Add(lNewItem);
                lNewItem = new BelraBex.Structs.DBParam();
                lNewItem.Name = "@Date2";
                lNewItem.DBType = System.Data.DbType.DateTime;
                lNewItem.Value = pEndDate.Date.AddDays(1);
                lSqlParams.Add(lNewItem);
                System.Data.DataTable dataTable = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(command, lSqlParams));
                // A null table leaves the list empty instead of throwing.
                if (dataTable != null)
                {
                    foreach (System.Data.DataRow row in dataTable.Rows)
                    {
                        lReport = mBuilder.NewRow();
                        lReport.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetId(row[0]).ToString()));
                        lReport.Cells.Add(mBuilder.NewCell(BelraBex.SdhProducts.GetProductName(SBase.Utils.SQLObjectGetId(row[1]))));
                        lReport.Cells.Add(mBuilder.NewCell(BelraBex.SdhProducts.GetProductDescription(SBase.Utils.SQLObjectGetId(row[1]))));
                        lReport.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[2]).Trim()));
                        lReport.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(row[3]).ToString("dd/MM/yyyy")));
                        lReport.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(row[4]).ToString("dd/MM/yyyy")));
                        // The adults and child columns go through Convert, which throws on a
                        // database null; the catch below then ends the loop.
                        lReport.Cells.Add(mBuilder.NewCell(Convert.ToInt32(row[5]).ToString()));
                        // Children sums three columns, so 2, 0 and 1 show as 3.
                        lReport.Cells.Add(mBuilder.NewCell((Convert.ToInt32(row[6]) + Convert.ToInt16(row[7]) + Convert.ToInt16(row[8])).ToString()));
                        lReport.Cells.Add(mBuilder.NewCell(getRateName(SBase.Utils.SQLObjectGetId(row[9]))));
                        // A blank booker or payer account shows as "Guest". The emptiness check
                        // uses the untrimmed value.
                        lReport.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[10]) == "" ? "Guest" : SBase.Utils.SQLObjectGetString(row[10]).Trim()));
                        lReport.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[11]) == "" ? "Guest" : SBase.Utils.SQLObjectGetString(row[11]).Trim()));
                        lReport.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(row[12]).Trim()));
                        lReports.Add(lReport);
                    }
                }
            }
            catch (Exception expt)
            {
                // Logging instead of rethrowing lets the caller still render the report with the
                // rows gathered so far.
                SBase.Utils.WriteLog(expt, SBase.Utils.LogType.FatalError);
            }
            return lReports;
        }
    }
}
