/*
 * Builds a three-sheet Excel report that ranks booking companies by bed nights, revenue and yield
 * for the period from mStartDate to mEndDate. printTopTourOperators runs one SQL query over active
 * reservations that overlap that period. It then folds the result rows into one
 * TopTourOperatorStruct per company. The same list is re-sorted and written out once per sheet
 * through mExcelView, with mRow and mCol used as the shared write cursor.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SdlBase;
using ShMSOffice;

namespace ZenviDex
{
    public partial class SolberexExcelForm : FormTemplate
    {
        /// <summary>
        /// Each reservation row counts as one room, so Rooms is a count of reservations rather than
        /// of physical rooms.
        /// </summary>
        private void printTopTourOperators()
        {

            List<TopTourOperatorStruct> list = new List<TopTourOperatorStruct>();
            StringBuilder sb = new StringBuilder();
            // Columns by index: 0 company name; 1 agent; 2 pax (adults plus three child fields); 3
            // revenue; 4 bed nights. Agent is the account's own contact when ContactID is above
            // zero, otherwise the first contact linked to the reservation.
            sb.Append("SELECT A.Name," +
                       "(case when (A.ContactID > 0) then  " +
                       "(SELECT ISNULL(Firstname,'') + ' ' + ISNULL(Lastname,'') from SdContacts WITH (NOLOCK) WHERE SdContacts.ContactID=A.ContactID) " +
                       "else (SELECT ISNULL(Firstname,'') + ' ' + ISNULL(Lastname,'') from SdContacts WITH (NOLOCK) WHERE SdContacts.ContactID=(SELECT TOP 1 (ContactID) FROM SxReservationContacts X WITH (NOLOCK) WHERE X.ReservationID = R.ReservationID )) " +
                       "end) AS Agent,(R.Adults + R.Child1 + R.Child2 + R.Child3) " +
                       ",(SELECT SUM(Amount) FROM SdTransactions T WITH (NOLOCK) WHERE T.ReservationID = R.ReservationID " +
                       "AND T.Cancel_TransactionID IS NULL " +
                       "AND T.ProductID IN " +
                       "(SELECT P.ProductID FROM SdlProducts P WITH (NOLOCK) WHERE P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WITH (NOLOCK) WHERE PT.ProductTypeType <> ");
            // Revenue sums only non-cancelled transactions whose product type's ProductTypeType
            // differs from this value.
            sb.Append(1);
            // Bed nights are pax times the whole stay length, not clipped to the period, so 2
            // guests staying three nights give 6 even if one night falls outside. The overlap test
            // keeps any stay arriving by the end date and departing after the start date. ORDER BY
            // A.Name keeps each company's rows together, which the grouping loop below depends on.
            sb.Append(")))," +
                       "((R.Adults + R.Child1 + R.Child2 + R.Child3) * DATEDIFF(DAY,R.DateArrival,R.DateDepart)) " +
                       "FROM SdReservations R WITH (NOLOCK) INNER JOIN SdAccounts A WITH (NOLOCK) on A.AccountID = R.Other_AccountID " +
                       "WHERE R.DateArrival <= @EndDate AND R.DateDepart > @StartDate AND R.IsActive = " + SdlDB.SQLBoolean(true) +
                       " ORDER BY A.Name,Agent");

            List<SdlBase.LordaliaWCF.Structs.DBParam> dbParams = new List<SdlBase.LordaliaWCF.Structs.DBParam>();
            SdlBase.LordaliaWCF.Structs.DBParam dbParam = new SdlBase.LordaliaWCF.Structs.DBParam();
            dbParam.Name = "@StartDate";
            dbParam.DBType = DbType.DateTime;
            // Only the date part is passed, so any time of day on the form's dates is dropped.
            dbParam.Value = mStartDate.Date;
            dbParams.Add(dbParam);
            dbParam = new SdlBase.LordaliaWCF.Structs.DBParam();
            dbParam.Name = "@EndDate";
            dbParam.DBType = DbType.DateTime;
            dbParam.Value = mEndDate.Date;
            dbParams.Add(dbParam);
            DataTable dataTable = SdlBase.SdlDB.GetDataSetTable(SdlDB.DBServer.GetDataSet2(sb.ToString(), dbParams));
            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                // oldTourOperator stays empty until the first row is read, which stops the first
                // row from pushing an empty company.
                string oldTourOperator = string.Empty;
                string oldAgent = string.Empty;
                int pax = 0;
                int beds = 0;
                int rooms = 0;
                decimal revenue = 0;
                foreach (DataRow row in dataTable.Rows)
                {
                    // A change of name closes the previous company's group. For rows A, A, B, the
                    // B row pushes A with rooms 2 before B's values are added.
                    if (!String.IsNullOrEmpty(oldTourOperator) && oldTourOperator != SdlDB.SQLGetString(row[0]))
                    {
                        list.Add(new TopTourOperatorStruct()
                        {
                            CompanyName = oldTourOperator,
                            Pax = pax,
                            Beds = beds,
                            Rooms = rooms,
                            Revenue = revenue,
                            Yield = beds == 0 ? beds : revenue / beds,    //Int/Int = Int, Decimal/Int = Decimal, Decimal/decimal = Decimal
                        });
                        // Totals are reset only after the finished group is stored, so the current
                        // row's values start the new group.
                        pax = rooms = beds = 0;
                        revenue = 0;
                    }
                    beds += SdlDB.SQLGetId(row[4]);
                    oldTourOperator = SdlDB.SQLGetString(row[0]);
                    oldAgent = SdlDB.SQLGetString(row[1]);
                    pax += SdlDB.SQLGetId(row[2]);
                    revenue += SdlDB.SQLGetDecimal(row[3]);
                    rooms++;
                }
                // The last company is pushed after the loop, like the companies pushed inside the
                // loop, whatever its bed nights or revenue.
                if (rooms != 0)
                {
                    list.Add(new TopTourOperatorStruct()
                    {
                        AgentName = oldAgent,
                        CompanyName = oldTourOperator,
                        Pax = pax,
                        Beds = beds,
                        Yield = beds == 0 ? beds : revenue / beds,    //Int/Int = Int, Decimal/Int = Decimal, Decimal/decimal = Decimal
                        Rooms = rooms,
                        Revenue = revenue,
                    });
                }
            }

            // BEGIN CREATE EXCEL
            if (!SdlCache.ListIsNullOrEmpty(list))
            {

                // One pass per sheet. Each pass re-sorts the same list with a stable
                // OrderByDescending, so ties keep the order left by the previous pass's sort.
                for (int i = 0; i < 3; i++)
                {
                    // x is overwritten with the revenue column inside the row loop. The list is
                    // known to be non-empty here, so the average row always uses 5.
                    int x = 7;
                    switch (i)
                    {
                        case 0:
                            list = list.OrderByDescending(D => D.Beds).ToList();
                            // The first sheet reuses the active sheet by renaming it, while later
                            // passes add a sheet and switch to it by its 1-based position.
                            mExcelView.setActiveSheetName("TOP BEDNIGHT PERFORMING TOUR OPERATOR");
                            break;
                        case 1:
                            list = list.OrderByDescending(D => D.Revenue).ToList();
                            mExcelView.addSheet("TOP REVENUE PERFORMING TOUR OPERATOR");
                            mExcelView.setActiveSheet(2);
                            break;
                        case 2:    //Achieved Rate
                            list = list.OrderByDescending(D => D.Yield).ToList();
                            mExcelView.addSheet("TOP YIELD PERFORMING TOUR OPERATOR");
                            mExcelView.setActiveSheet(3);
                            break;
                    }
                    // The cursor is reset per sheet so each sheet's layout starts at A1.
                    mRow = 1;
                    mCol = 1;
                    printEstHeaderInfo();
                    printReportName("Top Tour Operators for " + mStartDate.ToString("dd/MM/yyyy") + " to " + mEndDate.ToString("dd/MM/yyyy"));
                    mExcelView.setCellValue(mRow, mCol, "This report displays a total of all accommodation income for a selected period for selected criteria based on the Booked By company and works out the contribution of each company’s value to the total. As an example, you can now measure the effect a certain Booked By company has on your overall income over a period of time.");
                    mRow++;
                    mRow++;
                    mCol = 1;
                    mExcelView.setRowFontSize(mRow, 12);
                    mExcelView.setRowHeight(mRow, 30);
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setColWidth(mCol, 39.5);
                    mExcelView.setCellValue(mRow, mCol, "BOOKING COMPANY");
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Left);
                    mCol++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setColWidth(mCol, 13.5);
                    mExcelView.setCellValue(mRow, mCol, "PAX");
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                    mCol++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setColWidth(mCol, 16.33);
                    mExcelView.setCellValue(mRow, mCol, "BEDS SOLD");
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                    mCol++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setColWidth(mCol, 16.5);
                    mExcelView.setCellValue(mRow, mCol, "ROOMS SOLD");
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                    mCol++;
                    mExcelView.setRowFontBold(mRow);
                    // Column formats are set on whole columns, so the currency format also covers
                    // the data rows written later.
                    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setColWidth(mCol, 27.33);
                    mExcelView.setCellValue(mRow, mCol, "TOTAL REVENUE");
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                    mCol++;
                    mExcelView.setRowFontBold(mRow);
                    mExcelView.setColWidth(mCol, 21.83);
                    mExcelView.setCellValue(mRow, mCol, "YIELD / ACHIEVED RATE PER PERSON");
                    mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
                    mExcelView.setColAlignment(mCol, HorizontalAlignment.Right);
                    mExcelView.setCellWrapText(mRow, mCol);
                    // The grey fill and borders cover columns 1 to 6, the same columns as the
                    // header row.
                    mExcelView.setRangeRowColor(mRow, 1, mCol, Color.FromArgb(216, 216, 216));
                    mExcelView.setBordersThin(mRow, 1, mRow, mCol, Color.Black, ClosedXML.BorderSide.All);
                    mExcelView.setBorderOutside(mRow, 1, mRow, mCol, Color.Black);
                    mCol++;
                    // mRow still points at the header here, so data starts on the next row.
                    int startRow = mRow + 1;   //Skip header row
                    for (int j = 0; j < list.Count; j++)    //Remainder of the rows
                    {

                        mRow++;
                        mCol = 1;
                        mExcelView.setRowHeight(mRow, 15.75);
                        mExcelView.setRowFontSize(mRow, 12);
                        mExcelView.setCellValue(mRow, mCol++, list[j].CompanyName);
                        mExcelView.setCellValue(mRow, mCol++, list[j].Pax);
                        mExcelView.setCellValue(mRow, mCol++, list[j].Beds);
                        mExcelView.setCellValue(mRow, mCol++, list[j].Rooms);
                        // Captures the revenue column (5) for the average-rate row after the loop.
                        x = mCol;
                        mExcelView.setCellValue(mRow, mCol++, list[j].Revenue.ToString("0.00"));

                        // The first company in the current sort order is the top performer. Its
                        // row is shaded from Pax to Yield, columns 2 to 6, because mCol has
                        // already moved past Revenue.
                        if (j == 0)
                        {
                            mExcelView.setRangeRowColor(mRow, 2, mCol, Color.FromArgb(197, 224, 178));
                        }

                        mExcelView.setCellValue(mRow, mCol++, list[j].Yield.ToString("0.00"));
                    }
                    // After the loop mCol is 7, so mCol - 1 is the last data column.
                    int endRow = mRow;
                    mExcelView.setBordersThin(startRow, 1, endRow, mCol - 1, Color.Black, ClosedXML.BorderSide.All);
                    mExcelView.setBorderOutside(startRow, 1, endRow, mCol - 1, Color.Black);

                    // The column the sheet is sorted by is shaded: beds (3), revenue (5) or yield
                    // (6).
                    switch (i)
                    {
                        case 0:
                            mExcelView.setRangeColColor(3, startRow, endRow, Color.FromArgb(197, 224, 178));
                            break;
                        case 1:
                            mExcelView.setRangeColColor(5, startRow, endRow, Color.FromArgb(197, 224, 178));
                            break;
                        case 2:
                            mExcelView.setRangeColColor(6, startRow, endRow, Color.FromArgb(197, 224, 178));
                            break;
                    }

                    mRow++;
                    mCol = 2;
                    mExcelView.setRowHeight(mRow, 15.75);
                    mExcelView.setRowFontSize(mRow, 12);
                    // This totals-row cell in column 2 holds the pax total, which the average-rate
                    // formula later divides by.
                    String containCellName = mExcelView.getCellName(mRow, mCol);
                    // C# evaluates arguments left to right, so mCol is read for the target and
                    // range before the final mCol++ advances it. The four calls total Pax, Beds,
                    // Rooms and Revenue.
                    mExcelView.setCellSumFormula(mRow, mCol, startRow, mCol, endRow, mCol++, 0);
                    mExcelView.setCellSumFormula(mRow, mCol, startRow, mCol, endRow, mCol++, 0);
                    mExcelView.setCellSumFormula(mRow, mCol, startRow, mCol, endRow, mCol++, 0);
                    mExcelView.setCellSumFormula(mRow, mCol, startRow, mCol, endRow, mCol++, 0);
                    mExcelView.setBordersThin(mRow, 2, mRow, mCol - 1, Color.Black, ClosedXML.BorderSide.All);
                    mExcelView.setBorderOutside(mRow, 2, mRow, mCol - 1, Color.Black);

                    // One blank row is left between the totals row and the average row.
                    mRow++;
                    mRow++;
                    mExcelView.setRowHeight(mRow, 15.75);
                    mExcelView.setRowFontSize(mRow, 12);
                    mExcelView.setCellFontBold(mRow, x);
                    mExcelView.setCellValue(mRow, x, "Average Rate p/p");
                    // x is the Revenue column. So the average row sums every company's revenue and
                    // divides by total Pax. For example, revenues of 100 and 50 with 10 pax give 15.
                    String cellName1 = mExcelView.getCellName(startRow, x);
                    String cellName2 = mExcelView.getCellName(endRow, x);
                    // The divisor is a cell reference, so the average follows any edit to the pax
                    // total in the sheet.
                    mExcelView.setCellFormula1(mRow, x + 1, "=SUM(" + cellName1 + ":" + cellName2 + ")/" + containCellName);
                    mExcelView.setBordersThin(mRow, x, mRow, x + 1, Color.Black, ClosedXML.BorderSide.All);
                    mExcelView.setBorderOutside(mRow, x, mRow, x + 1, Color.Black);
                }
            }

        }
    }
}
