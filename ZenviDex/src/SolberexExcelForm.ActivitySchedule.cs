/*
 * Builds an Excel activity schedule with one worksheet per day, listing each active, non-no-show
 * reservation in house that day, grouped under product type headings. It also fills management
 * statistics sections from supplied tables, and declares report helper structs and the report
 * identifier enum. ActivitySchedule runs one query, then walks the rows in day and product type
 * order, starting a sheet when the day changes and a heading when the product type changes. It and
 * packManagementStatsData move the form's shared mRow and mCol cursor through mExcelView, so each
 * write lands wherever the previous step left it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ShMSOffice;
using SdlBase;
using SdlBase.LordaliaWCF.Structs;
using System.Runtime.InteropServices;

namespace ZenviDex
{
    public partial class SolberexExcelForm : FormTemplate
    {
        /// <summary>
        /// Query rows arrive sorted by day (column 10) and then product type, and the loop depends
        /// on that order: a sheet break is taken each time the day value differs from the last one
        /// written.
        /// </summary>
        private void ActivitySchedule()
        {
            // Any exception is logged and swallowed, so a failure part-way leaves the sheets
            // written so far in the workbook.
            try
            {
                List<DBParam> xDBParam = new List<DBParam>();
                xDBParam.Add(new DBParam
                {
                    Name = "@StartDate",
                    DBType = DbType.DateTime,
                    Value = mStartDate.Date
                });
                // The range is capped at 255 days after the start. Because mEndDate itself is
                // overwritten, the report title printed later shows the capped date. For example,
                // a start of 1 January with a much later end becomes 1 January plus 255 days.
                if (mEndDate.Date > mStartDate.AddDays(255).Date)
                {
                    mEndDate = mStartDate.AddDays(255);
                }
                xDBParam.Add(new DBParam
                {
                    Name = "@EndDate",
                    DBType = DbType.DateTime,
                    Value = mEndDate.Date
                });

                String xSql;
                // The recursive CTE yields one DateValue per day from @StartDate to @EndDate
                // inclusive. Each reservation joins to every day where it has arrived and not yet
                // departed, so the departure day is excluded. For example, arriving on the 1st and
                // departing on the 4th gives rows for the 1st, 2nd and 3rd. Output columns by
                // index: 0 product type, 1 product, 2 contact full name, 3 account, 4 arrival, 5
                // departure, 6 UserField1, 7 Remarks, 8 ReservationText3 name, 9 contact country,
                // 10 DateValue, 11 pax.
                xSql = " WITH mycte AS " +
                    "(" +
                    "	SELECT CAST(@StartDate AS DATETIME) DateValue " +
                    "	UNION ALL " +
                    "	SELECT DATEADD(DAY,1,DateValue) " +
                    "	FROM mycte " +
                    "	WHERE DATEADD(DAY,1,DateValue) <= @EndDate " +
                    ") " +
                    "SELECT " +

                    " ( SELECT P.Name FROM SdlProductTypes P WITH (NOLOCK) WHERE P.ProductTypeID= (SELECT P.ProductTypeID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductID=R.ProductID) )," +
                    " ( SELECT P.Name FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductID=R.ProductID ) , (SELECT ISNULL(FirstName,'') + ' ' + ISNULL(LastName,'') FROM SdContacts WITH (NOLOCK)  WHERE SdContacts.ContactID=X.ContactID), (SELECT Name FROM SdAccounts WITH (NOLOCK) WHERE SdAccounts.AccountID=R.Other_AccountID), R.DateArrival,R.DateDepart,R.UserField1,R.Remarks,(SELECT SdlReservationText3s.Name FROM SdlReservationText3s WITH (NOLOCK) WHERE SdlReservationText3s.ReservationText3ID=R.ReservationText3ID),(SELECT SlCountries.Name FROM SlCountries WITH (NOLOCK) WHERE SlCountries.CountryID=(SELECT SdContacts.CountryID FROM SdContacts WITH (NOLOCK) WHERE SdContacts.ContactID=X.ContactID)), DateValue,(CASE WHEN ((R.DateArrival <= DateValue) AND (R.DateDepart > DateValue)) THEN (SELECT (R.Adults + R.Child1 + R.Child2 + R.Child3)) ELSE (SELECT 0) END) " +
                    "FROM mycte " +
                    " LEFT OUTER JOIN SdReservations R ON R.DateArrival <= DateValue AND R.DateDepart > DateValue " +
                      "      INNER JOIN SxReservationContacts X ON X.ReservationID=R.ReservationID " +
                      "       WHERE R.IsActive=" + SdlDB.SQLBoolean(true) + " AND R.NoShow=" + SdlDB.SQLBoolean(false) +
                      " AND (SELECT P.ProductTypeID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductID=R.ProductID) IN (";

                // The product type IDs are written into the IN list as plain numbers separated by
                // commas, for example IDs 3 and 7 give "IN (3 , 7)".
                if (!SdlCache.ListIsNullOrEmpty(AccProductTypes.AccProductTypes))
                {
                    for (int i = 0; i < AccProductTypes.AccProductTypes.Count; i++)
                    {
                        if (i > 0)
                        {
                            xSql += " , ";
                        }
                        xSql += AccProductTypes.AccProductTypes[i].ToString();
                    }
                }

                // The ORDER BY closes the IN list and sorts by day and then product type, which
                // the sheet and heading breaks below rely on.
                xSql += ")  ORDER BY DateValue,(SELECT P.ProductTypeID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductID=R.ProductID)";
                DataTable datsetSummary = SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(xSql, xDBParam));

                string lastProdType;
                lastProdType = "";
                // Holds the day of the last written data row. Starting at DateTime.MinValue
                // guarantees that the first row opens the first sheet.
                var xLastRow = DateTime.MinValue;
                int xSheetCount;
                int xRowCount;
                // Despite its name, this sums guests rather than rows: column 11 adds adults and
                // the three child counts. For example, 2 adults and 1 child add 3.
                int xRowsPerDay;

                xSheetCount = 0;
                xRowCount = 0;
                xRowsPerDay = 0;

                foreach (DataRow xDataRow in datsetSummary.Rows)
                {
                    mCol = 1;
                    // A change of day starts a new sheet. xLastRow only advances when a data row
                    // is actually written at the bottom of the loop.
                    if (xLastRow != SdlDB.SQLGetDateTime(xDataRow[10]))
                    {
                        xSheetCount++;
                        // The first day reuses the workbook's existing active sheet by renaming
                        // it. Later days first store the finished day's total on the old sheet,
                        // then add and activate a sheet by its 1-based count.
                        if (xSheetCount == 1)
                        {
                            mExcelView.setActiveSheetName(SdlDB.SQLGetDateTime(xDataRow[10]).ToString("dd/MM/yyyy"));
                        }
                        else
                        {
                            //Adding Totals at the top of sheet
                            mExcelView.setCellValue(xRowCount, 2, xRowsPerDay);
                            xRowsPerDay = 0;
                            mExcelView.setCellAlignment(xRowCount, 2, HorizontalAlignment.Center);

                            // Sheet names use dd/MM/yyyy, so each day yields a distinct name
                            // within the 255-day cap.
                            mExcelView.addSheet(SdlDB.SQLGetDateTime(xDataRow[10]).ToString("dd/MM/yyyy"));
                            mExcelView.setActiveSheet(xSheetCount);
                        }
                        // Seeding the product type here stops the else branch from printing a
                        // second heading for the first product type of the day.
                        lastProdType = SdlDB.SQLGetString(xDataRow[0]);
                        mRow = 1;
                        mCol = 1;
                        printEstHeaderInfo();
                        printReportName("Activity Schedule for " + mStartDate.ToString("dd/MM/yyyy") + " to " + mEndDate.ToString("dd/MM/yyyy"));
                        mExcelView.setCellValue(mRow++, mCol, "This report selects all reservations that fall within the period selected and are related to reservations only. Both dates are inclusive.");
                        mExcelView.setCellValue(mRow++, mCol, "There will be a separate spread sheet for each day the report is generated for. Reservations will not display on their date of departure.");
                        mExcelView.setCellValue(mRow++, mCol, "Example: If a reservation arrives on 01-04-2020 and departs on the 04-06-2020, then the reservation will not show on the spreadsheet for 04-06-2020.");
                        mRow++;

                        // Each setColWidth and setColAlignment call comes after mCol++ has
                        // advanced past the heading just written, so it styles the column of the
                        // next heading. Column 1 is styled here, before the first heading.
                        mCol = 1;
                        mExcelView.setRowFontBold(mRow);
                        mExcelView.setColWidth(mCol, 19.71);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                        mExcelView.setCellValue(mRow, mCol, "TOTAL PAX IN-HOUSE");
                        // The total row is recorded before the blank row and the column heading
                        // row are added below it.
                        xRowCount = mRow;
                        mRow++;
                        mRow++;

                        mExcelView.setRowFontBold(mRow);

                        mExcelView.setCellValue(mRow, mCol++, "Tent #");
                        mExcelView.setColWidth(mCol, 16);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Guest Name");
                        mExcelView.setColWidth(mCol, 23);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Agent");
                        mExcelView.setColWidth(mCol, 9);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Date In");
                        mExcelView.setColWidth(mCol, 9);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Date Out");
                        mExcelView.setColWidth(mCol, 5);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Center);

                        mExcelView.setCellValue(mRow, mCol++, "Nights");
                        mExcelView.setColWidth(mCol, 20);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        // The headings for this column and the ReservationText3 column come from
                        // venue settings in SdlCache rather than fixed text.
                        mExcelView.setCellValue(mRow, mCol++, SdlCache.ActiveVenueReservationText2);
                        mExcelView.setColWidth(mCol, 25);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Notes");
                        mExcelView.setColWidth(mCol, 5);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Pickup");
                        mExcelView.setColWidth(mCol, 15);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, SdlCache.ActiveVenueReservationText3);
                        mExcelView.setColWidth(mCol, 10);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Nationality");
                        mExcelView.setColWidth(mCol, 5);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Menu");
                        mExcelView.setColWidth(mCol, 5);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Waiter");
                        mExcelView.setColWidth(mCol, 5);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Lunch");
                        mExcelView.setColWidth(mCol, 8);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Game Drive");
                        mExcelView.setColWidth(mCol, 8);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        mExcelView.setCellValue(mRow, mCol++, "Boat Cruise");
                        mExcelView.setColWidth(mCol, 8);
                        mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);

                        // This is the 17th heading. The data row below writes exactly 17 cells to
                        // match, with the last six left blank to be filled in by hand.
                        mExcelView.setCellValue(mRow, mCol++, "Game Walk");

                        mRow++;
                        mCol = 1;
                        mExcelView.setRowFontBold(mRow);
                        // The first product type heading of the day goes directly under the column
                        // headings, with no blank row before it.
                        mExcelView.setCellValue(mRow++, mCol, SdlDB.SQLGetString(xDataRow[0]));
                    }
                    else
                    {
                        // Within the same day, a new product type gets a blank row and then a bold
                        // heading row.
                        if (lastProdType != SdlDB.SQLGetString(xDataRow[0]))
                        {
                            mRow++;
                            mExcelView.setRowFontBold(mRow);
                            mExcelView.setCellValue(mRow++, mCol, SdlDB.SQLGetString(xDataRow[0]));
                        }
                    }

                    mCol = 1;
                    lastProdType = SdlDB.SQLGetString(xDataRow[0]);

                    // Rows with an empty product name write no cells and do not update xLastRow or
                    // the pax total. mRow still advances at the end of the loop.
                    if (!String.IsNullOrEmpty(SdlDB.SQLGetString(xDataRow[1])))
                    {
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xDataRow[1]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xDataRow[2]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xDataRow[3]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(xDataRow[4]).ToString("dd/MM/yyyy"));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(xDataRow[5]).ToString("dd/MM/yyyy"));
                        // Nights is the whole-day difference between departure and arrival, for
                        // example the 1st to the 4th gives 3.
                        mExcelView.setCellValue(mRow, mCol++, (SdlDB.SQLGetDateTime(xDataRow[5]) - SdlDB.SQLGetDateTime(xDataRow[4])).Days);
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xDataRow[6]));
                        // Wrapping is set on the Notes cell before its value is written, because
                        // mCol already points at that column.
                        mExcelView.setCellWrapText(mRow, mCol);
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xDataRow[7]));
                        // The blank cell fills the Pickup column, and the two values after it fill
                        // the ReservationText3 and Nationality columns.
                        mExcelView.setCellValue(mRow, mCol++, "");
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xDataRow[8]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xDataRow[9]));
                        mExcelView.setCellValue(mRow, mCol++, "");
                        mExcelView.setCellValue(mRow, mCol++, "");
                        mExcelView.setCellValue(mRow, mCol++, "");
                        mExcelView.setCellValue(mRow, mCol++, "");
                        mExcelView.setCellValue(mRow, mCol++, "");
                        mExcelView.setCellValue(mRow, mCol++, "");

                        xLastRow = SdlDB.SQLGetDateTime(xDataRow[10]);
                        xRowsPerDay += SdlDB.SQLGetZeroId(xDataRow[11]);
                    }

                    //Adding Totals at the top of sheet
                    mExcelView.setCellValue(xRowCount, 2, xRowsPerDay);
                    mExcelView.setCellAlignment(xRowCount, 2, HorizontalAlignment.Center);
                    mRow++;
                }
            }
            catch (Exception xEx)
            {
                SdlDB.WriteLog(xEx, SdlDB.LogType.Error);
            }
        }

        /// <summary>
        /// Writes one section of a management statistics report from a table, starting at the
        /// current mRow. A null table writes nothing.
        /// </summary>
        private void packManagementStatsData(DataTable pDataTable, ManagementStatsReportSections pSection)
        {
            if (pDataTable != null)
            {
                foreach (DataRow xRow in pDataTable.Rows)
                {
                    mCol = 1;
                    if (pSection == ManagementStatsReportSections.Stats)
                    {
                        mCol = 4;
                        // A Stats row steps the cursor back three rows and writes three values
                        // down column 4. This leaves mRow where it started, so every Stats row
                        // writes into those same three cells.
                        mRow = mRow - 3;
                        mExcelView.setCellValue(mRow++, mCol, SdlDB.SQLGetId(xRow[0]).ToString());
                        mExcelView.setCellValue(mRow++, mCol, SdlDB.SQLGetString(xRow[1]));
                        mExcelView.setCellValue(mRow++, mCol, SdlDB.SQLGetDecimal(xRow[2]));
                    }
                    else
                    {
                        // Column 7 picks the payment kind: CashPayments keeps only rows where it
                        // is 1, CreditCardPayments only rows where it is 2, and Invoices keeps
                        // every row.
                        if (pSection == ManagementStatsReportSections.CashPayments && SdlDB.SQLGetId(xRow[7]) != 1)
                        {
                            continue;
                        }
                        else if (pSection == ManagementStatsReportSections.CreditCardPayments && SdlDB.SQLGetId(xRow[7]) != 2)
                        {
                            continue;
                        }
                        // Non-Stats rows fill columns 1 to 7 from table columns 0 to 6 and then
                        // move down one row. Skipped rows do not advance the cursor.
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetId(xRow[0]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xRow[1]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xRow[2]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetString(xRow[3]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDateTime(xRow[4]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDecimal(xRow[5]));
                        mExcelView.setCellValue(mRow, mCol++, SdlDB.SQLGetDecimal(xRow[6]));
                        mRow++;
                    }
                }
            }
        }
#region Custom Reports

        /// <summary>
        /// Pairs a product ID with an amount.
        /// </summary>
        public struct HasProductAmounts
    {
        public int ProdID;
        public decimal Amount;
    }

    /// <summary>
    /// Pairs a product type ID with an amount.
    /// </summary>
    public struct HasProductTypeAmounts
    {
        public int ProdTypeID;
        public decimal Amount;
    }

    /// <summary>
    /// Pairs a generic type ID with an amount.
    /// </summary>
    public struct HasTypeAmounts
    {
        public int TypesID;
        public decimal Amount;
    }

    /// <summary>
    /// Holds one payment amount with its payment type ID. Several of these are stored in
    /// ReportRowStruct.Payments.
    /// </summary>
    [Serializable]
    private struct Payment
    {
        public int PaymentTypeID;
        public decimal Amount;
    }

    /// <summary>
    /// Holds one reservation line of a revenue style report, with booking parties, stay dates,
    /// occupancy counts, charge breakdowns, payments and the amount still outstanding.
    /// </summary>
    [Serializable]
    private struct ReportRowStruct
    {
        public String BookedBy;
        public String Guest;
        public String BookedByAgent;
        public DateTime DateArrival;
        public DateTime DateDepart;
        public int Pax;
        public int BedsSold;
        public int RoomsSold;
        public decimal AccomTotal;
        public decimal Rate;
        public String RateName;
        public String Invoice;
        public decimal Levies;
        public decimal VAT;
        public decimal SubStantialLevies;
        public decimal ExternalTransfers;
        public decimal Extras;
        public decimal Total;
        public String PaymentDate;

        /// <summary>
        /// The struct is a value type, but this list is a reference, so copies of the struct share
        /// the same list.
        /// </summary>
        public List<Payment> Payments;

        public decimal TotalOutstanding;
    }

    /// <summary>
    /// Selects which section packManagementStatsData writes and how it filters and lays out rows.
    /// </summary>
    private enum ManagementStatsReportSections
    {
        Invoices,
        CashPayments,
        CreditCardPayments,
        Stats
    }

    /// <summary>
    /// Holds per-operator figures for a top tour operators listing: pax, beds and rooms counts,
    /// revenue and yield.
    /// </summary>
    private struct TopTourOperatorStruct
    {
        public String CompanyName;

        public String AgentName;

        public int Pax;

        public int Beds;

        public int Rooms;

        public decimal Revenue;

        public decimal Yield;
    }

        /// <summary>
        /// Holds a quantity together with amounts excluding tax, including tax and the tax itself.
        /// </summary>
        public struct TaxAmountStruct {
            public int Quantity;
            public decimal ExclTax;
            public decimal InclTax;
            public decimal Tax;
        }

    /// <summary>
    /// Pairs a country ID with its display name.
    /// </summary>
    private struct CountryStruct
    {
        public int CountryID;
        public String CountryName;
    }

    /// <summary>
    /// Each report has a fixed integer value, so the number for a name stays the same regardless of
    /// where the member appears in the list.
    /// </summary>
    public enum ReportName : int
    {
        DepartmentalSumByProd = 0,
        DepartmentalSumByProdType = 1,
        DepartmentalPerDayByProduct = 2,
        DepartmentalPerDayByProductType = 3,
        DepartmentalPerYearByProduct = 4,
        DepartmentalPerYearByProductType = 5,
        KeyStatisticsCheckBox = 6,
        KeyStatisticsYearly = 7,
        DayEnd = 8,
        DepositsAppliedReceived = 9,
        Transactions = 10,
        CasualSales = 11,
        Covers = 216,
        ReversedTransactions = 12,
        TurnOver = 13,
        DepositsOutstanding = 14,
        AccomIncomePerProduct = 15,
        AccomIncomePerProductSum = 16,
        MonthlyDeposits = 17,
        AccountsPaymentsReceived = 18,
        CompaniesPaymentsReceived = 19,
        AccountDepositReceived = 20,
        CompanyDepositReceived = 21,
        AccountDepositApplied = 22,
        CompanyDepositApplied = 23,
        UninvoicedTransAll = 24,
        UninvoicedTransGuest = 25,
        UninvoicedTransAccount = 26,
        UninvoicedTransCompany = 27,
        TransByGLCode = 28,
        DepositsHeld = 29,
        KeyStatisticsOption = 30,
        ActiveOutUninvoicedTransactions = 31,
        RevenueByProd = 32,
        RevenueByProdType = 33,
        ResersTrial = 34,
        ResersTrailDept = 35,
        InhouseDebDetailed = 36,
        IncomeComparisonByProd = 37,
        IncomeComparisonByProdType = 38,
        MonthlyDepositsNoRefunds = 39,
        IncomeComparisonByProdTypeYearly = 40,
        KeyStatisticsYearlyPerMonth = 41,
        PostedToReservations = 42,
        PostedToAccounts = 43,
        PayPercentage = 44,
        ManagementStatistics = 45,
        IncomeComparisonByProdMonthly = 46,
        IncomeComparisonByProdTypeMonthly = 47,
        TopTourOperators = 48,
        /// <summary>
        /// This value corresponds to the ActivitySchedule report built in this file.
        /// </summary>
        ActivitySchedule = 49,
        ReservationsRevenueReport = 50,
    }
#endregion

}
}
