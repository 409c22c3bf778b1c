/*
 * Builds the front-desk arrivals and departures report. The public report method lays out an
 * arrivals section, a departures section or both, each with fixed columns plus optional ones
 * chosen by flags in the options struct. One shared loader fills each section: it runs a single
 * reservation query filtered by arrival or departure date and turns each result row into cells
 * whose order must match that section's columns. The departures loader reuses the arrivals loader
 * with the departure date and with the Folio flag cleared. Every section, column, row and cell
 * comes from the one report builder held by the instance.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BelraBex;
using DatabaseHandlers;
namespace TorteBex.FrontDesk
{
    /// <summary>
    /// Holds one report builder and a few running counters as instance state, shared by both
    /// loaders.
    /// </summary>
    public class ArrivalsAndDepartures
    {
        //========
        #region Declaration
        //========
        private BelraBex.ReportBuilder mBuilder;
        /// <summary>
        /// tmpAdults and tmpChildren are set to zero at the start of each load; tmpNights is only
        /// ever added to, so it holds the nights of every row loaded by this instance since it was
        /// created.
        /// </summary>
        int tmpAdults;
        int tmpChildren;
        int tmpNights;
        #endregion

        public ArrivalsAndDepartures()
        {
            // Created once and used for every section, column, row and cell this instance makes.
            this.mBuilder = new BelraBex.ReportBuilder();
        }

        //========
        #region Arrivals & Departures
        //========
        public BelraBex.Report ArrivalsAndDeparturesReport(DateTime pStartDate, DateTime pEndDate, bool pArrival, bool pDeparture, bool pCheckResStatus, ArrivalDepartStruct pArrivalDepartStruct)
        {
            // The first entry is the report title and the rest are description lines; the report
            // also receives the chosen start and end dates.
            var parameters = new List<String>();
            parameters.Add("Arrivals And Departures");
            parameters.Add("This report generates a list of all reservations where the arrival or departure date falls on or between the user specified time period.");
            parameters.Add("If the 'Check Reservation Statuses' check box is ticked, the report will only display in house arrivals and departures.");
            parameters.Add("User is given the option of displaying further additional columns.");

            var rpt = new BelraBex.Report("Arrivals And Departures", parameters, pStartDate, pEndDate);

            //Arrivals
            if (pArrival)
            {
                // A section's column list must line up one to one with the cells loadArrivals adds
                // per row, so Folio is added here under the same flag the loader checks before
                // adding the reservation ID cell.
                Report.Section section = mBuilder.NewSection();
                if (pArrivalDepartStruct.Folio)
                {
                    section.Columns.Add(mBuilder.NewColumn("Folio", true));
                }
                section.Columns.Add(mBuilder.NewColumn("Description", true));
                section.Columns.Add(mBuilder.NewColumn("Guest", true));
                section.Columns.Add(mBuilder.NewColumn("Mobile", true));
                section.Columns.Add(mBuilder.NewColumn("Home Phone", true));
                section.Columns.Add(mBuilder.NewColumn("Car Reg1", true));
                section.Columns.Add(mBuilder.NewColumn("Created Date", true));

                section.Columns.Add(mBuilder.NewColumn("Arrival", true));
                section.Columns.Add(mBuilder.NewColumn("Departure", true));
                section.Columns.Add(mBuilder.NewColumn("Nights", true));
                section.Columns.Add(mBuilder.NewColumn("Adults", true));
                section.Columns.Add(mBuilder.NewColumn("Children", true));
                section.Columns.Add(mBuilder.NewColumn("Reason", true));
                section.Columns.Add(mBuilder.NewColumn("Visits", true));
                // Optional columns follow the fixed ones, just as the loader adds the optional
                // cells after the Visits cell.
                addOptionalColumns(section, pArrivalDepartStruct);
                // pDeparture is passed on too, but because pArrival is true here, the loader
                // filters and checks status by arrival date.
                section.Rows.AddRange(loadArrivals(pStartDate, pEndDate, pArrival, pDeparture, pCheckResStatus, pArrivalDepartStruct));
                rpt.AddSection(section);
            };
            //Departures
            if (pDeparture)
            {
                // Unlike the arrivals section, this one never gets a Folio column, whatever the
                // flag says.
                Report.Section section = mBuilder.NewSection();
                section.Columns.Add(mBuilder.NewColumn("Description", true));
                section.Columns.Add(mBuilder.NewColumn("Guest", true));
                section.Columns.Add(mBuilder.NewColumn("Mobile", true));
                section.Columns.Add(mBuilder.NewColumn("Home Phone", true));
                section.Columns.Add(mBuilder.NewColumn("Car Reg1", true));
                section.Columns.Add(mBuilder.NewColumn("Created Date", true));

                section.Columns.Add(mBuilder.NewColumn("Arrival", true));
                section.Columns.Add(mBuilder.NewColumn("Departure", true));
                section.Columns.Add(mBuilder.NewColumn("Nights", true));
                section.Columns.Add(mBuilder.NewColumn("Adults", true));
                section.Columns.Add(mBuilder.NewColumn("Children", true));
                section.Columns.Add(mBuilder.NewColumn("Reason", true));
                section.Columns.Add(mBuilder.NewColumn("Visits", true));
                addOptionalColumns(section, pArrivalDepartStruct);
                // With both flags set, the report gets two sections, and a reservation that both
                // arrives and departs in the range appears in each.
                section.Rows.AddRange(loadDepartures(pStartDate, pEndDate, pArrival, pDeparture, pCheckResStatus, pArrivalDepartStruct));
                rpt.AddSection(section);
            };
            // If neither pArrival nor pDeparture is set, the report comes back with no sections.
            return rpt;
        }
        #endregion

        /// <summary>
        /// Adds the optional columns, each under its flag and in the order of the cell that the
        /// row loaders add for it.
        /// </summary>
        private void addOptionalColumns(Report.Section section, ArrivalDepartStruct pArrivalDepartStruct)
        {
            // Adding, removing or moving a line here needs the same change in the optional-cell
            // block of loadArrivals, or cells will sit under the wrong headers.
            if (pArrivalDepartStruct.Eta) section.Columns.Add(mBuilder.NewColumn("ETA", true));
            if (pArrivalDepartStruct.Etd) section.Columns.Add(mBuilder.NewColumn("ETD", true));
            if (pArrivalDepartStruct.RateSelect) section.Columns.Add(mBuilder.NewColumn("Rate", true));
            if (pArrivalDepartStruct.BookedBy) section.Columns.Add(mBuilder.NewColumn("Booked By", true));
            if (pArrivalDepartStruct.PayResp) section.Columns.Add(mBuilder.NewColumn("Payment Resp", true));
            if (pArrivalDepartStruct.GroupName) section.Columns.Add(mBuilder.NewColumn("Group Name", true));
            if (pArrivalDepartStruct.ResText2) section.Columns.Add(mBuilder.NewColumn("Reservation Text2", true));
            if (pArrivalDepartStruct.ResText3) section.Columns.Add(mBuilder.NewColumn("Reservation Text3", true));
            if (pArrivalDepartStruct.ResText4) section.Columns.Add(mBuilder.NewColumn("Reservation Text4", true));
            if (pArrivalDepartStruct.TelExtension) section.Columns.Add(mBuilder.NewColumn("Tel Extension", true));
            if (pArrivalDepartStruct.RespEmployee) section.Columns.Add(mBuilder.NewColumn("Resp Employee", true));
            if (pArrivalDepartStruct.Status) section.Columns.Add(mBuilder.NewColumn("Status", true));
            if (pArrivalDepartStruct.Remarks) section.Columns.Add(mBuilder.NewColumn("Remarks", true));
            if (pArrivalDepartStruct.GuestBalance) section.Columns.Add(mBuilder.NewColumn("Guest Balance", true));
            if (pArrivalDepartStruct.CompanyBalance) section.Columns.Add(mBuilder.NewColumn("Company Balance", true));
            // Reservation Text1 comes last rather than beside the other reservation-text columns;
            // its cell in loadArrivals is also last.
            if (pArrivalDepartStruct.ResText1) section.Columns.Add(mBuilder.NewColumn("Reservation Text1", true));
        }

        //========
        #region Load Functions
        //========
        private List<Report.Row> loadArrivals(DateTime pStartDate, DateTime pEndDate, bool pArrival, bool pDeparture, bool pCheckResStatus, ArrivalDepartStruct pArrivalDepartStruct)
        {
            var rows = new List<Report.Row>();
            // Stays empty if neither date flag is set; no query runs then, and an empty list is
            // returned.
            string tmpQuery = "";
            string tmpSql;
            // Only active reservations are selected; this flag feeds the IsActive condition in the
            // WHERE clause.
            bool isActive = true;
            //Arrivals, or departures when only pDeparture is set (see loadDepartures)
            if (pArrival || pDeparture)
            {
                // The filter is inclusive at both ends on the chosen date column, with bounds
                // bound through @Date1 and @Date2 rather than written into the string; status ID 5
                // is excluded.
                tmpQuery = " AND SdReservations." + (pArrival ? "DateArrival" : "DateDepart") + ">=@Date1 AND SdReservations." + (pArrival ? "DateArrival" : "DateDepart") + "<=@Date2 AND SdReservations.ReservationStatusID<>" + 5;
                if (pCheckResStatus)
                {
                    // With the status check ticked, arrivals keep only statuses below 2 (not yet
                    // in house) and departures only status 2 (in house).
                    tmpQuery = tmpQuery + " AND SdReservations.ReservationStatusID" + (pArrival ? "<" : "=") + 2;
                };
                tmpAdults = tmpChildren = 0;

                // Result columns are read back by position, not by name, so adding, removing or
                // reordering any selected expression shifts every later index used below. Indices:
                // 0 reservation ID, 3 arrival, 4 departure, 5 adults, 6 to 8 children, 9 and 10
                // ETA and ETD, 11 rate name ID, 12 and 13 account IDs, 14 group name, 16 to 19
                // user fields, text and postings, 20 remarks, 21 and 22 balances, 23 employee, 24
                // status, 25 market category, 26 reason, 28 visits, 29 created, 30 to 35 guest
                // name, mobile, product, market category, home phone, car registration.
                tmpSql = "SELECT SdReservations.ReservationID,"
                        + "SdReservations.ProductID,"
                        + "SdReservations.ContactID,"
                        + "SdReservations.DateArrival,"
                        + "SdReservations.DateDepart,"
                        + "SdReservations.Adults,"
                        + "SdReservations.Child1,"
                        + "SdReservations.Child2,"
                        + "SdReservations.Child3,"
                        + "CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETA ELSE SdReservations.StartTime END,"
                        + "CASE WHEN Is24Hours=" + DatabaseHandler.SQLBoolean(true) + " THEN ETD ELSE SdReservations.EndTime END,"
                        + "SdReservations.RateNameID,"
                        + "SdReservations.Other_AccountID,"
                        + "SdReservations.Agent_AccountID,"
                        + "SdReservations.GroupName,"
                        + "(SELECT TOP 1 " + BelraBex.GarletorCache.GetSharedTableName("SlCountries") + ".Name FROM " + BelraBex.GarletorCache.GetSharedTableName("SlCountries") + " (NOLOCK)"
                            + " WHERE " + BelraBex.GarletorCache.GetSharedTableName("SlCountries") + ".CountryID = (SELECT " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".CountryID FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " (NOLOCK) WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID) )"
                        + "AS Country, SdReservations.UserField1,"
                        + "(SELECT T.Name FROM GarletorReservationText3s T (NOLOCK) WHERE T.ReservationText3ID=SdReservations.ReservationText3ID),"
                        + "SdReservations.UserField3,"
                        + "(Select TOP 1 Postings from GarletorProducts (NOLOCK) where GarletorProducts.ProductID = SdReservations.ProductID),"
                        + "(case when IsConfRoom = 1 then(select remarks from SdReservations R1 where R1.Conf_ReservationID = SdReservations.Conf_ReservationID and IsConference = 1) else Remarks end),"//Remarks
                        + "BalanceGuest AS gbalance,"
                        + "BalanceCompany AS cbalance,"
                        + "(SELECT TOP 1 (ISNULL(SdUsers.Firstname,'') + ' ' + ISNULL(SdUsers.Lastname,'')) FROM SdUsers (NOLOCK) WHERE SdUsers.UserID = SdReservations.Responsible_UserID) AS RespEmp,"// Responsible User/Employee
                        + "(SELECT TOP 1 GarletorReservationStatuses.Description " // Reservation Status
                            + "FROM GarletorReservationStatuses "
                            + "WHERE GarletorReservationStatuses.ReservationStatusID = " + "SdReservations.ReservationStatusID AND SdReservations.ReservationStatusID IS NOT NULL ) AS ReservationStatus, "
                        + "(SELECT TOP 1 Name "// Market Category 
                            + "FROM GarletorMarketCategories "
                            + "WHERE GarletorMarketCategories.MarketCategoryID = " + "SdReservations.MarketCategoryID AND SdReservations.MarketCategoryID IS NOT NULL ) AS MarketCat,"
                        + "(SELECT TOP 1 reason.Description FROM GarletorReservationReasons AS reason WHERE reason.ReservationReasonID=SdReservations.ReservationReasonID) AS ResReason,"
                        + "(SELECT TOP 1 " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".EmailAddress FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID), "
                        + "(SELECT COUNT(*) FROM SxReservationContacts (NOLOCK) WHERE SxReservationContacts.ContactID=SdReservations.ContactID "
                            + "AND SxReservationContacts.ReservationID NOT IN (SELECT ReservationID FROM SdReservations R (NOLOCK) WHERE R.IsActive=" + DatabaseHandler.SQLBoolean(false) + " OR NoShow =" + DatabaseHandler.SQLBoolean(true) + ")), "
                        + "SdReservations.DateCreated, "
                        + "(SELECT TOP 1 " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".Firstname + ' ' + " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".Lastname FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID), "
                        + " (SELECT " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".TelNumberCell FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " WHERE " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + ".ContactID = SdReservations.ContactID), "
                        + " (Select Name FROM GarletorProducts (NOLOCK) WHERE GarletorProducts.ProductID = SdReservations.ProductID), "
                        + "(Select MC.Name FROM GarletorMarketCategories MC WHERE SdReservations.MarketCategoryID = MC.MarketCategoryID) "
                        + ", (SELECT C.TelNumberHome FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " C WHERE C.ContactID = SdReservations.ContactID)"
                        + ", (SELECT C.CarRegistration1 FROM " + BelraBex.GarletorCache.GetSharedTableName("SdContacts") + " C WHERE C.ContactID = SdReservations.ContactID) "
                        + "FROM SdReservations (NOLOCK) "
                        + " LEFT OUTER JOIN GarletorProducts (NOLOCK) ON SdReservations.ProductID = GarletorProducts.ProductID "
                        + "WHERE "
                        + " SdReservations.IsActive= " + DatabaseHandler.SQLBoolean(isActive)
                        + " AND SdReservations.NoShow= " + DatabaseHandler.SQLBoolean(false)
                        + " AND SdReservations.VenueID=" + APIGlobal.LoggedInVenueID
                        + " AND SdReservations.ReservationStatusID<>" + 5
                        + " AND SdReservations.ProductID IS NOT NULL";

                // The date and status filter is appended after the fixed WHERE conditions, which
                // keep only active, non-no-show reservations of the logged-in venue that have a
                // product.
                tmpSql = tmpSql + tmpQuery;

                try
                {
                    var parameters = new List<BelraBex.Structs.DBParam>();
                    // Both bounds are cut to midnight with .Date; a start of 5 March 15:30 becomes
                    // 5 March 00:00, so the whole start day is included.
                    parameters.Add(new BelraBex.Structs.DBParam { Name = "@Date1", DBType = DbType.DateTime, Value = pStartDate.Date});
                    parameters.Add(new BelraBex.Structs.DBParam { Name = "@Date2", DBType = DbType.DateTime, Value = pEndDate.Date });

                    // GetDataSet2 runs the query with the parameters and GetDataSetTable takes its
                    // result table; an empty table yields an empty list.
                    var data = HelperClass.GetDataSet2(tmpSql, parameters);
                    var tmpTable = HelperClass.GetDataSetTable(data);

                    foreach (DataRow dataRow in tmpTable.Rows)
                    {
                        // One report row per reservation, with cells added in exactly the column
                        // order built by ArrivalsAndDeparturesReport.
                        Report.Row section = mBuilder.NewRow();

                        // The reservation ID is the value shown in the Folio cell.
                        int tmpLdId = SBase.Utils.SQLObjectGetId(dataRow[0]);
                        if (pArrivalDepartStruct.Folio)
                        {
                            section.Cells.Add(mBuilder.NewCell(tmpLdId.ToString()));
                        }
                        // Column 32 holds the product name for the Description cell, then the
                        // guest's name, mobile, home phone and car registration follow the headers.
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[32])));
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[30])));
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[31])));
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[34])));
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[35])));
                        // Created, arrival and departure dates are shown day first as dd/MM/yyyy.
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(dataRow[29]).ToString("dd/MM/yyyy")));
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(dataRow[3]).ToString("dd/MM/yyyy")));
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetDateTime(dataRow[4]).ToString("dd/MM/yyyy")));
                        // Nights counts calendar days between the date parts only: arriving 10
                        // March 14:00 and leaving 13 March 10:00 gives 3, and a same-day stay
                        // gives 0.
                        var nights = (SBase.Utils.SQLObjectGetDateTime(dataRow[4]).Date - SBase.Utils.SQLObjectGetDateTime(dataRow[3]).Date).Days;
                        tmpNights += nights;
                        section.Cells.Add(mBuilder.NewCell(nights.ToString()));

                        // Convert.ToInt16 throws on a NULL count because DBNull cannot be
                        // converted; the catch below then rethrows the error.
                        section.Cells.Add(mBuilder.NewCell(Convert.ToInt16(dataRow[5]).ToString()));
                        // Children is the sum of the three child columns, so 1 + 0 + 2 shows 3.
                        section.Cells.Add(mBuilder.NewCell((Convert.ToInt16(dataRow[6]) + Convert.ToInt16(dataRow[7]) + Convert.ToInt16(dataRow[8])).ToString()));
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[26])));
                        // Visits is the number of the contact's reservation links, leaving out any
                        // reservation that is inactive or a no-show.
                        section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetId(dataRow[28]).ToString()));

                        // ETA and ETD come from the ETA and ETD fields when Is24Hours is true,
                        // otherwise from the reservation's start and end times, and are trimmed.
                        if (pArrivalDepartStruct.Eta)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[9]).Trim()));
                        if (pArrivalDepartStruct.Etd)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[10]).Trim()));
                        // The Rate cell shows the rate name ID as a number, not a name.
                        if (pArrivalDepartStruct.RateSelect)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetId(dataRow[11]).ToString()));

                        if (pArrivalDepartStruct.BookedBy)
                        {
                            // "Guest" when the account ID is -1 or less (no account), otherwise
                            // the account's name.
                            if (SBase.Utils.SQLObjectGetId(dataRow[12]) <= -1)
                                section.Cells.Add(mBuilder.NewCell("Guest"));
                            else
                                section.Cells.Add(mBuilder.NewCell(GarletorAccount.GetName(SBase.Utils.SQLObjectGetId(dataRow[12]))));
                        }
                        // Payment Resp applies the Booked By rule to index 13, the Agent_AccountID
                        // column, while Booked By reads index 12, Other_AccountID.
                        if (pArrivalDepartStruct.PayResp)
                        {
                            if (SBase.Utils.SQLObjectGetId(dataRow[13]) <= -1)
                                section.Cells.Add(mBuilder.NewCell("Guest"));
                            else
                                section.Cells.Add(mBuilder.NewCell(GarletorAccount.GetName(SBase.Utils.SQLObjectGetId(dataRow[13]))));
                        }
                        if (pArrivalDepartStruct.GroupName)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[14]).Trim()));
                        // Reservation Text2, 3 and 4 read indices 16, 17 and 18: UserField1, the
                        // ReservationText3 name lookup and UserField3.
                        if (pArrivalDepartStruct.ResText2)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[16]).Trim()));
                        if (pArrivalDepartStruct.ResText3)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[17]).Trim()));
                        if (pArrivalDepartStruct.ResText4)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[18]).Trim()));
                        // Tel Extension reads index 19, the product's Postings value.
                        if (pArrivalDepartStruct.TelExtension)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[19]).Trim()));
                        if (pArrivalDepartStruct.RespEmployee)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[23]).Trim()));
                        if (pArrivalDepartStruct.Status)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[24]).Trim()));
                        // For a conference room, the remarks at index 20 come from the conference
                        // reservation sharing its Conf_ReservationID; otherwise they come from the
                        // reservation itself.
                        if (pArrivalDepartStruct.Remarks)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[20]).Trim()));
                        // Balances are shown as the database returns them, with no number
                        // formatting.
                        if (pArrivalDepartStruct.GuestBalance)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[21]).Trim()));
                        if (pArrivalDepartStruct.CompanyBalance)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[22]).Trim()));
                        // Reservation Text1 reads index 25, the market category name.
                        if (pArrivalDepartStruct.ResText1)
                            section.Cells.Add(mBuilder.NewCell(SBase.Utils.SQLObjectGetString(dataRow[25]).Trim()));
                        rows.Add(section);
                    };
                }
                catch (Exception e)
                {
                    // Any failure in the query or while reading a row is rethrown as a plain
                    // Exception with the same message and the original as its inner exception, so
                    // no partial list is returned.
                    throw new Exception(e.Message, e);
                }
            }
            return rows;
        }
        //======

        private List<Report.Row> loadDepartures(DateTime pStartDate, DateTime pEndDate, bool pArrival, bool pDeparture, bool pCheckResStatus, ArrivalDepartStruct pArrivalDepartStruct)
        {
            // The same rows as arrivals, by departure date and without the Folio cell, which the
            // departures section has no column for.
            pArrivalDepartStruct.Folio = false;
            // Passing pArrival as false makes the loader filter on DateDepart instead of
            // DateArrival.
            return loadArrivals(pStartDate, pEndDate, false, true, pCheckResStatus, pArrivalDepartStruct);
        }
        #endregion
    }
}
