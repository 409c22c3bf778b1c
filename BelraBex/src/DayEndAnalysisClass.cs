/*
 * Reads day-end reconciliation records from SdSalesRecon and shapes them into display rows, with
 * every amount turned into a US-style "N" string by formatStringForDayEnd. Other methods return
 * the newest day-end date and the ledger opening figures for one reconciliation, and raise charges
 * on active reservations that have fewer qualifying transactions than nights. The deposit ledger
 * report is built in two steps. DepositLedgerPrintReport sums an AccountingReconStruct into five
 * summary rows, classifying transactions with TransIsDepositReceived and TransIsDepositApplied.
 * DepositLedgerPrintReportSubItems expands one summary row into transaction rows, keyed by the Tag
 * flags that step set.
 */
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    public partial class DayEndAnalysisClass
    {
        private const string mSuppliersGLCode = "Suppliers";

        /// <summary>
        /// Formats an amount with the "N" format under the en-US culture, which gives a comma as
        /// thousands separator, a period as decimal point and two decimals: 1234.5 becomes
        /// "1,234.50" and -20 becomes "-20.00". A failure is rethrown with the original exception
        /// as the inner exception.
        /// </summary>
        public static string formatStringForDayEnd(decimal pInput)
        {
            try
            {
                return pInput.ToString("N", new System.Globalization.CultureInfo("en-US"));
            }
            catch (System.Exception exception)
            {
                throw new System.Exception("Could not format string", exception);
            }
        }

        /// <summary>
        /// Returns day-end rows newest first, with each amount pre-formatted as a string. A
        /// negative pFrom returns every row; otherwise it returns one page of up to 30 rows,
        /// counted by descending SalesReconID. Any failure is wrapped as "Could not load Day Ends".
        /// </summary>
        public static System.Collections.Generic.List<DayEndAnalysisClass.DayEndDataTableModel> loadDayEnds(int pFrom, string pSpecialText)
        {
            System.Collections.Generic.List<DayEndAnalysisClass.DayEndDataTableModel> list = new System.Collections.Generic.List<DayEndAnalysisClass.DayEndDataTableModel>();
            try
            {
                // The SELECT list is shared by both FROM variants, and the reader below reads it
                // by position (0 to 16), so adding or reordering a column means changing every
                // index. Column 8 is the creator's first and last name joined by a space. Column
                // 10 is 'X' when SdClosingStock has a row for this day-end.
                string commandText = "SELECT SalesReconID,SalesReconDate,OpeningBalance,ClosingBalance,TotalExpenses,TotalSales,TotalPayments,DayEndTotal,(SELECT (SdUsers.Username + ' ' +  SdUsers.Lastname) FROM SdUsers WHERE SdUsers.UserID=DayEnds.CreatedUserID),CreatedDate,(SELECT CASE WHEN EXISTS (SELECT DayEndID FROM SdClosingStock WHERE DayEndID = DayEnds.SalesReconID) THEN 'X' END),TB_Opening,TB_Revenue,TB_NonRevenue,TB_Deposit,TB_Closing,DateExported";
                if (pFrom >= 0)
                {
                    // ROW_NUMBER starts at 1, so pFrom = 1 gives rows 1 to 30 and pFrom = 31 gives
                    // rows 31 to 60; pFrom = 0 gives only rows 1 to 29, because RowNum >= 0 and
                    // RowNum < 30. The outer ORDER BY RowNum keeps the page newest first.
                    commandText = commandText + " FROM(SELECT ROW_NUMBER() OVER(ORDER BY SalesReconID DESC) AS RowNum, * FROM SdSalesRecon) AS DayEnds WHERE RowNum >= " + pFrom.ToString() + " AND RowNum < " + (pFrom + 30).ToString() + " ORDER BY RowNum";
                }
                else
                {
                    // Unpaged branch, used for any negative pFrom: all day-ends, ordered by
                    // descending ID to match the paged order.
                    commandText += " FROM SdSalesRecon AS DayEnds ORDER BY SalesReconID DESC";
                }
                using (IDatabase idatabase = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    idatabase.CreateCommand(commandText, null);
                    // The reader is disposed in the finally block below, inside the handler's
                    // using, so it is closed before the handler is disposed, even when a row fails
                    // to map.
                    System.Data.Common.DbDataReader dbDataReader = idatabase.ExecuteReader();
                    try
                    {
                        while (dbDataReader.Read())
                        {

                            DayEndAnalysisClass.DayEndDataTableModel item = default(DayEndAnalysisClass.DayEndDataTableModel);
                            int num = idatabase.SQLGetId(dbDataReader, 0);
                            // Rows whose ID reads as negative are left out of the result.
                            if (num >= 0)
                            {
                                // The 'X' marker from the SdClosingStock test is swapped for the
                                // caller's pSpecialText; any other value of column 10 is passed
                                // through unchanged into StockClosed.
                                string str = idatabase.SQLGetString(dbDataReader, 10);
                                if (!string.IsNullOrEmpty(str) && str.ToLower().Trim() == "x")
                                {
                                    str = pSpecialText;
                                }
                                // Column 9 is CreatedDate and column 16 is DateExported; both are
                                // shown as an empty string when they equal SqlDateTime.MinValue,
                                // below.
                                System.DateTime dateTime = idatabase.SQLGetDateTime(dbDataReader, 9);
                                System.DateTime dateTime2 = idatabase.SQLGetDateTime(dbDataReader, 16);
                                item.ID = num.ToString();
                                System.DateTime dateTime3 = idatabase.SQLGetDateTime(dbDataReader, 1);
                                // DateClosed and the two dates below use DateTime.ToString(), so
                                // their text follows the current thread culture, not the en-US
                                // culture used for amounts.
                                item.DateClosed = dateTime3.ToString();
                                item.OpeningBalance = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 2));
                                item.totalsales = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 5));
                                item.totalexpenses = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 4));
                                item.totalpayments = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 6));
                                item.dayendtotal = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 7));
                                item.closingbalance = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 3));
                                item.CreatedUser = idatabase.SQLGetString(dbDataReader, 8);
                                string dateCreated;
                                // A date equal to SqlDateTime.MinValue is treated as "not set" and
                                // shown as an empty string instead of that minimum date.
                                if (dateTime == System.Data.SqlTypes.SqlDateTime.MinValue)
                                {
                                    dateCreated = "";
                                }
                                else
                                {
                                    dateCreated = dateTime.ToString();
                                }
                                item.dateCreated = dateCreated;
                                string dateExported;
                                if (dateTime2 == System.Data.SqlTypes.SqlDateTime.MinValue)
                                {
                                    dateExported = "";
                                }
                                else
                                {
                                    dateExported = dateTime2.ToString();
                                }
                                item.dateExported = dateExported;
                                item.StockClosed = str;
                                item.TBOpeningBalance = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 11));
                                item.Revenue = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 12));
                                item.NonRevenue = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 13));
                                item.DepositActivity = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 14));
                                item.TBClosingBalance = DayEndAnalysisClass.formatStringForDayEnd(idatabase.SQLGetDecimal(dbDataReader, 15));
                                list.Add(item);
                            }
                        }
                    }
                    finally
                    {
                        if (dbDataReader != null)
                        {
                            ((System.IDisposable)dbDataReader).Dispose();
                        }
                    }
                }
                return list;
            }
            catch (System.Exception exception)
            {
                throw new System.Exception("Could not load Day Ends", exception);
            }
        }

        /// <summary>
        /// Returns SalesReconDate of the row with the highest SalesReconID. When the table is empty
        /// it returns SqlDateTime.MinValue.Value, which callers can compare against to detect that
        /// no day-end exists.
        /// </summary>
        public static System.DateTime getLastDayEndDate()
        {
            System.DateTime result = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
            try
            {
                // Every row is selected, but only the first one is read, so the ORDER BY is what
                // picks the newest day-end.
                string commandText = "SELECT SalesReconDate FROM SdSalesRecon ORDER BY SalesReconID DESC";
                using (IDatabase databaseHandler = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    databaseHandler.CreateCommand(commandText, null);
                    using (System.Data.Common.DbDataReader dbDataReader = databaseHandler.ExecuteReader())
                    {
                        if (dbDataReader.Read())
                        {
                            result = databaseHandler.SQLGetDateTime(dbDataReader, 0);
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw new System.Exception("Could not load Month End Date", exception);
            }
            return result;
        }

        /// <summary>
        /// Unlike the other loaders, this does not throw: any failure is written to the log and the
        /// default struct is returned, with every balance at zero. A missing reconciliation ID
        /// gives the same zeros.
        /// </summary>
        public static Structs.AccountingReconStruct GetAccountingLedgerBalances(int pAccountingLedgerReconID)
        {
            Structs.AccountingReconStruct result = default(Structs.AccountingReconStruct);
            try
            {
                // The deposit and in-house openings are the DepositLedger_Closing and
                // InHouseLedger_Closing of the nearest lower SalesReconID, not of ID - 1. For
                // example, with ID 42 requested and 41 absent, the closings of 40 are used. The
                // debtor values and OpeningBalance come from the requested row itself. NOLOCK
                // reads without taking shared locks, so the values can include uncommitted
                // changes.
                string text = "SELECT (SELECT DepositLedger_Closing FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = (SELECT TOP 1 (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R2 (NOLOCK) WHERE R2.SalesReconID < " + pAccountingLedgerReconID.ToString() + " ORDER BY R2.SalesReconID DESC)), (SELECT InHouseLedger_Closing FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = (SELECT TOP 1 (SalesReconID) FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " R2 (NOLOCK) WHERE R2.SalesReconID < " + pAccountingLedgerReconID.ToString() + " ORDER BY R2.SalesReconID DESC)), DebtorLedger_Opening, DebtorLedger_Closing, OpeningBalance FROM " + SdlCache.GetSharedTableName("SdSalesRecon") + " (NOLOCK) WHERE SalesReconID = " + pAccountingLedgerReconID.ToString();
                using (IDatabase databaseHandler = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    databaseHandler.CreateCommand(text, null);
                    using (System.Data.Common.DbDataReader dbDataReader = databaseHandler.ExecuteReader())
                    {
                        if (dbDataReader.Read())
                        {
                            // Index order follows the SELECT: 0 and 1 are the previous
                            // reconciliation's closings, used as this reconciliation's openings.
                            result.DepositLedgerOpening = databaseHandler.SQLGetDecimal(dbDataReader, 0);
                            result.InHouseLedgerOpening = databaseHandler.SQLGetDecimal(dbDataReader, 1);
                            result.DebtorLedgerOpening = databaseHandler.SQLGetDecimal(dbDataReader, 2);
                            result.DebtorLedgerClosing = databaseHandler.SQLGetDecimal(dbDataReader, 3);
                            result.OpeningBalance = databaseHandler.SQLGetDecimal(dbDataReader, 4);
                        }
                    }
                }
            }
            catch (System.Exception pException)
            {
                // The exception is swallowed after logging, so a caller cannot tell a failed query
                // from a reconciliation with zero balances.
                Utils.WriteLog(pException, Utils.LogType.Error);
            }
            return result;
        }

        /// <summary>
        /// Raises charges through SdhTransactionGenerate for each active reservation that has
        /// arrived by today, whose status is neither 3 nor 4, and whose stay length in days is
        /// greater than its count of matching transactions. It returns true once at least one
        /// reservation has been charged, and false when none qualified. Failures are wrapped as
        /// "Could not generate transactions".
        /// </summary>
        public static bool DayEndGenTransButton(int pActiveUserID)
        {
            bool result = false;
            SdlVenueInfo activeVenue = SdlCache.ActiveVenue;
            try
            {
                // The subquery counts non-cancelled, non-zero transactions of product type 0 that
                // carry TransferedFrom_ReservationID equal to this reservation. The comparison
                // with DATEDIFF in days makes a reservation qualify only while that count is below
                // its number of nights. For example, a 3-night stay with 2 such transactions is
                // selected, and with 3 it is not.
                string pCommandText = "SELECT ProductID,RateNameID,Adults,Child1,Child2,Child3,Conf_ReservationID,CustomRateID,DateArrival,DateDepart,IsConfRoom,ReservationID,Group_ReservationID,ChargeMaster,(SELECT G.Agent_AccountID FROM SdReservations G WHERE G.ReservationID=SdReservations.Group_ReservationID),Agent_AccountID,TempStorage FROM SdReservations WHERE SdReservations.IsActive=" + DatabaseHandlers.DatabaseHandler.SQLBoolean(true) + " AND SdReservations.DateArrival<=@DateArrival AND SdReservations.ReservationStatusID<>" + 4.ToString() + " AND SdReservations.ReservationStatusID<>" + 3.ToString() + " AND (DATEDIFF(dd, SdReservations.DateArrival, SdReservations.DateDepart) > (SELECT COUNT(*) FROM SdTransactions INNER JOIN SdlProducts ON SdTransactions.ProductID=SdlProducts.ProductID INNER JOIN SdlProductTypes ON SdlProducts.ProductTypeID=SdlProductTypes.ProductTypeID WHERE SdlProductTypes.ProductTypeType=" + 0.ToString() + " AND SdTransactions.Amount<>0 AND SdTransactions.Cancel_TransactionID IS NULL AND SdTransactions.TransferedFrom_ReservationID=SdReservations.ReservationID))";
                System.Collections.Generic.List<Structs.ChargeInfo> list = new System.Collections.Generic.List<Structs.ChargeInfo>();
                SdhTransactionGenerate transactionGenerate = new SdhTransactionGenerate(true);
                using (IDatabase databaseHandler = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler(""))
                {
                    databaseHandler.CreateCommand(pCommandText, null);
                    // Today's date at midnight, so every reservation arriving on or before today
                    // is included, whatever its arrival time.
                    databaseHandler.AddParameter("@DateArrival", System.Data.DbType.DateTime, System.DateTime.Today.Date, System.Data.ParameterDirection.Input);
                    using (System.Data.Common.DbDataReader dbDataReader = databaseHandler.ExecuteReader())
                    {
                        while (dbDataReader.Read())
                        {
                            Structs.ChargeInfo item = default(Structs.ChargeInfo);
                            item.ProductID = databaseHandler.SQLGetId(dbDataReader, 0);
                            item.RateNameID = databaseHandler.SQLGetId(dbDataReader, 1);
                            item.Adults = System.Convert.ToInt16(dbDataReader[2]);
                            item.Child1 = System.Convert.ToInt16(dbDataReader[3]);
                            item.Child2 = System.Convert.ToInt16(dbDataReader[4]);
                            item.Child3 = System.Convert.ToInt16(dbDataReader[5]);
                            item.ConfResID = databaseHandler.SQLGetId(dbDataReader, 6);
                            item.CustomRateID = databaseHandler.SQLGetId(dbDataReader, 7);
                            item.DateArrival = databaseHandler.SQLGetDateTime(dbDataReader, 8);
                            item.DateDeparture = databaseHandler.SQLGetDateTime(dbDataReader, 9);
                            item.IsConfRoom = System.Convert.ToBoolean(dbDataReader[10]);
                            item.Original_ReservationID = databaseHandler.SQLGetId(dbDataReader, 11);
                            int num = databaseHandler.SQLGetId(dbDataReader, 12);
                            // A reservation in a group whose ChargeMaster flag is set is billed to
                            // the group reservation and to the group's agent account (column 14).
                            // Otherwise it is billed to itself and to its own Agent_AccountID
                            // (column 15). Original_ReservationID stays the reservation's own ID
                            // in both cases.
                            if (num > 0 && System.Convert.ToBoolean(dbDataReader[13]))
                            {
                                item.ChargeTo_ReservationID = num;
                                item.ChargeTo_AccountID = databaseHandler.SQLGetId(dbDataReader, 14);
                            }
                            else
                            {
                                item.ChargeTo_ReservationID = item.Original_ReservationID;
                                item.ChargeTo_AccountID = databaseHandler.SQLGetId(dbDataReader, 15);
                            }
                            item.DoSave = true;
                            item.IsQuote = false;
                            item.IsTempStorage = System.Convert.ToBoolean(dbDataReader[16]);
                            // A reservation with no rate name falls back to the active venue's
                            // default reservation rate name.
                            if (item.RateNameID <= 0)
                            {
                                item.RateNameID = activeVenue.DefaultReservationRateNameID;
                            }
                            list.Add(item);
                        }
                    }
                }
                // Charging starts only after the reader and its database handler have been
                // disposed, so no charge runs while the query's connection is still open. If one
                // charge throws, the reservations before it are already charged and the rest are
                // not.
                foreach (Structs.ChargeInfo pInfo in list)
                {
                    transactionGenerate.ChargeReservation(pInfo, pActiveUserID, true, false);
                    result = true;
                }
            }
            catch (System.Exception exception)
            {
                throw new System.Exception("Could not generate transactions", exception);
            }
            return result;
        }


        /// <summary>
        /// A deposit counts as received in reconciliation pReconID when the transaction belongs to
        /// it and is tied to a reservation. Its effective date must be after pReconDate and its
        /// creation date after pPrevReconDate, so the payment is for a future stay and was captured
        /// in this period. Transactions that IsFromDepositsLedger matches are excluded.
        /// </summary>
        public static bool TransIsDepositReceived(Structs.AccountingTransStruct pTran, int pReconID, System.DateTime pReconDate, System.DateTime pPrevReconDate)
        {
            return pTran.ReconID == pReconID && !DayEndAnalysisClass.IsFromDepositsLedger(pTran, pReconID) && pTran.ReservationID > 0 && pTran.EffectiveDate > pReconDate && pTran.CreatedDate > pPrevReconDate;
        }
        /// <summary>
        /// Matches payments on a reservation that were reconciled in an earlier day-end and whose
        /// debtors day-end is pReconID. The in-house day-end must be unset (0) or equal to
        /// pReconID.
        /// </summary>
        public static bool IsFromDepositsLedger(Structs.AccountingTransStruct pTran, int pReconID)
        {
            return pTran.PaymentTypeID > 0 && pTran.ReservationID > 0 && pTran.ReconID < pReconID && pTran.DebtorsDayEnd == pReconID && (pTran.InHouseDayEnd == 0 || pTran.InHouseDayEnd == pReconID);
        }

        /// <summary>
        /// A deposit counts as applied when the transaction is from another reconciliation and was
        /// created on or before the previous reconciliation date. Its effective date must fall in
        /// the window (pPrevReconDate, pReconDate], and it must not be a reversal. In other words,
        /// it is an earlier deposit whose stay date arrived during this period.
        /// </summary>
        public static bool TransIsDepositApplied(Structs.AccountingTransStruct pTran, int pReconID, System.DateTime pReconDate, System.DateTime pPrevReconDate)
        {
            return pTran.ReconID != pReconID && pTran.EffectiveDate <= pReconDate && pTran.EffectiveDate > pPrevReconDate && pTran.CreatedDate <= pPrevReconDate && !pTran.IsReversal;
        }
        /// <summary>
        /// Builds the deposit ledger summary for pReconID: the rows Opening Balance, Deposits
        /// Received, Deposits Applied, Movement and Closing Balance, in that order. When pReconID
        /// is before the first reconciliation that has opening balances, or opening balances are
        /// missing, it returns no rows with an explanatory ErrorMessage. Labels are filled in every
        /// case.
        /// </summary>
        public static DayEndAnalysisClass.DepositLedgerModel DepositLedgerPrintReport(Structs.AccountingReconStruct pReportData, int pReconID)
        {
            System.Collections.Generic.List<DayEndAnalysisClass.DepositLedgerRow> list = new System.Collections.Generic.List<DayEndAnalysisClass.DepositLedgerRow>();
            int minReconID = pReportData.MinReconID;
            DayEndAnalysisClass.DepositLedgerLabel labels = default(DayEndAnalysisClass.DepositLedgerLabel);
            labels.Date = pReportData.ReconDate.ToShortDateString();
            labels.DpLabel = pReconID.ToString();

            try
            {
                // Rows are built only when pReconID is at or after MinReconID and is not -1. For
                // example, MinReconID = 10 with pReconID = 12 builds the report, while pReconID =
                // 5 falls through to the message branches.
                if (minReconID <= pReconID && pReconID != -1)
                {
                    DayEndAnalysisClass.DepositLedgerRow item = default(DayEndAnalysisClass.DepositLedgerRow);
                    item.OBHeader = "Opening Balance";
                    item.Tag = new DayEndAnalysisClass.TagStruct
                    {
                        Description = "Opening Balance"
                    };
                    item.FontBold = true;
                    item.Folio = string.Empty;
                    item.EffectiveDate = string.Empty;
                    item.CaptureDate = string.Empty;
                    // Only a strictly positive opening balance goes to the CR column. Zero and
                    // negative openings go to DR, and CR is left at its default in that case.
                    if (pReportData.DepositLedgerOpening > 0m)
                    {
                        item.DR = string.Empty;
                        item.CR = DayEndAnalysisClass.formatStringForDayEnd(pReportData.DepositLedgerOpening);
                    }
                    else
                    {
                        item.DR = DayEndAnalysisClass.formatStringForDayEnd(pReportData.DepositLedgerOpening);
                    }
                    list.Add(item);
                    DayEndAnalysisClass.DepositLedgerRow item2 = default(DayEndAnalysisClass.DepositLedgerRow);
                    decimal d = 0m;
                    decimal d2 = 0m;
                    if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                    {
                        for (int i = 0; i < pReportData.Transactions.Count; i++)
                        {
                            // The received total adds one test to TransIsDepositReceived: the
                            // transaction must have a PaymentTypeID above zero.
                            if (pReportData.Transactions[i].PaymentTypeID > 0 && DayEndAnalysisClass.TransIsDepositReceived(pReportData.Transactions[i], pReconID, pReportData.ReconDate, pReportData.PrevReconDate))
                            {
                                d += pReportData.Transactions[i].Amount;
                            }
                        }
                    }
                    item2.OBHeader = "Deposits Received";
                    item2.Tag = new DayEndAnalysisClass.TagStruct
                    {
                        Description = "Deposits Received",
                        DepositsReceived = true
                    };
                    item2.FontBold = false;
                    item2.Folio = string.Empty;
                    item2.EffectiveDate = string.Empty;
                    item2.CaptureDate = string.Empty;
                    // Deposits received are shown in the DR column, deposits applied in the CR
                    // column below, while Movement and Closing add both sums to the opening as
                    // signed amounts.
                    item2.DR = DayEndAnalysisClass.formatStringForDayEnd(d);
                    list.Add(item2);
                    DayEndAnalysisClass.DepositLedgerRow item3 = default(DayEndAnalysisClass.DepositLedgerRow);
                    if (pReportData.Transactions != null && pReportData.Transactions.Count > 0)
                    {
                        for (int j = 0; j < pReportData.Transactions.Count; j++)
                        {
                            if (pReportData.Transactions[j].PaymentTypeID > 0 && DayEndAnalysisClass.TransIsDepositApplied(pReportData.Transactions[j], pReconID, pReportData.ReconDate, pReportData.PrevReconDate))
                            {
                                d2 += pReportData.Transactions[j].Amount;
                            }
                        }
                    }
                    item3.OBHeader = "Deposits Applied";
                    item3.Tag = new DayEndAnalysisClass.TagStruct
                    {
                        Description = "Deposits Applied",
                        DepositsApplied = true
                    };
                    item3.Folio = string.Empty;
                    item3.EffectiveDate = string.Empty;
                    item3.CaptureDate = string.Empty;
                    item3.FontBold = false;
                    item3.DR = string.Empty;
                    // The Tag flags DepositsReceived and DepositsApplied set on these two rows are
                    // what DepositLedgerPrintReportSubItems reads to decide which transactions to
                    // list when a row is expanded.
                    item3.CR = DayEndAnalysisClass.formatStringForDayEnd(d2);
                    list.Add(item3);
                    DayEndAnalysisClass.DepositLedgerRow item4 = default(DayEndAnalysisClass.DepositLedgerRow);
                    item4.OBHeader = "Movement";
                    item4.Tag = new DayEndAnalysisClass.TagStruct
                    {
                        Description = "Movement"
                    };
                    item4.FontBold = true;
                    item4.Folio = string.Empty;
                    item4.CaptureDate = string.Empty;
                    item4.EffectiveDate = string.Empty;
                    // Movement is the signed sum of both totals. For example, received 50 and
                    // applied -30 give 20 in CR, while received 10 and applied -40 give -30 in DR,
                    // printed with its minus sign.
                    if (d + d2 >= 0m)
                    {
                        item4.DR = string.Empty;
                        item4.CR = DayEndAnalysisClass.formatStringForDayEnd(d + d2);
                    }
                    else
                    {
                        item4.DR = DayEndAnalysisClass.formatStringForDayEnd(d + d2);
                    }
                    list.Add(item4);
                    DayEndAnalysisClass.DepositLedgerRow item5 = default(DayEndAnalysisClass.DepositLedgerRow);
                    item5.OBHeader = "Closing Balance";
                    item5.Tag = new DayEndAnalysisClass.TagStruct
                    {
                        Description = "Closing Balance"
                    };
                    item5.FontBold = true;
                    item5.Folio = string.Empty;
                    item5.CaptureDate = string.Empty;
                    item5.EffectiveDate = string.Empty;
                    // Closing equals opening plus movement. For example, opening 100 with movement
                    // 20 gives 120 in CR, and a negative result goes to DR. Unlike the opening
                    // row, zero counts as CR here.
                    if (pReportData.DepositLedgerOpening + d + d2 >= 0m)
                    {
                        item5.DR = string.Empty;
                        item5.CR = DayEndAnalysisClass.formatStringForDayEnd(pReportData.DepositLedgerOpening + d + d2);
                    }
                    else
                    {
                        item5.DR = DayEndAnalysisClass.formatStringForDayEnd(pReportData.DepositLedgerOpening + d + d2);
                    }
                    list.Add(item5);
                    return new DayEndAnalysisClass.DepositLedgerModel
                    {
                        Labels = labels,
                        Rows = list,
                        ErrorMessage = string.Empty
                    };
                }
                // A positive MinReconID here means pReconID is before the first reconciliation
                // with opening balances. For example, MinReconID 10 and pReconID 5 give "...start
                // on day-end number 10".
                if (minReconID > 0)
                {
                    return new DayEndAnalysisClass.DepositLedgerModel
                    {
                        Labels = labels,
                        Rows = list,
                        ErrorMessage = "No information for this day-end. opening balances start on day-end number " + minReconID.ToString()
                    };
                }
                // MinReconID of -1 marks that no opening balance has been set at all.
                if (minReconID == -1)
                {
                    return new DayEndAnalysisClass.DepositLedgerModel
                    {
                        Labels = labels,
                        Rows = list,
                        ErrorMessage = "No opening balance is set"
                    };
                }
                // Reached when MinReconID is 0 and pReconID is -1, or MinReconID is below -1. The
                // result has no rows and an empty message.
                return new DayEndAnalysisClass.DepositLedgerModel
                {
                    Labels = labels,
                    Rows = list,
                    ErrorMessage = string.Empty
                };
            }
            catch (System.Exception exception)
            {
                throw new System.Exception("Could not get data for the deposit ledgers", exception);
            }
        }

        /// <summary>
        /// Expands one summary row from DepositLedgerPrintReport into one row per matching
        /// transaction, returning an empty list for rows whose Tag has neither DepositsReceived nor
        /// DepositsApplied set. That covers Opening Balance, Movement and Closing Balance.
        /// </summary>
        public static System.Collections.Generic.List<DayEndAnalysisClass.DepositLedgerRow> DepositLedgerPrintReportSubItems(DayEndAnalysisClass.DepositLedgerRow pItem, int pReconID)
        {
            System.Collections.Generic.List<DayEndAnalysisClass.DepositLedgerRow> list = new System.Collections.Generic.List<DayEndAnalysisClass.DepositLedgerRow>();
            DayEndAnalysisClass.DepositLedgerRow item;
            // The transactions are fetched again through SdlMonthEnds.GetDepositLedgerReportData,
            // so the listed rows reflect the data at expansion time, not the struct the summary
            // was built from.
            Structs.AccountingReconStruct depositLedgerReportData = SdlMonthEnds.GetDepositLedgerReportData(pReconID);
            DayEndAnalysisClass.TagStruct tag = pItem.Tag;
            if (pItem.Tag.Description == tag.Description && depositLedgerReportData.Transactions != null && depositLedgerReportData.Transactions.Count > 0)
            {
                for (int i = 0; i < depositLedgerReportData.Transactions.Count; i++)
                {
                    // Each transaction is tested with the same predicate the summary row used,
                    // chosen by the row's Tag flag. No PaymentTypeID test is made here.
                    if ((tag.DepositsReceived && DayEndAnalysisClass.TransIsDepositReceived(depositLedgerReportData.Transactions[i], pReconID, depositLedgerReportData.ReconDate, depositLedgerReportData.PrevReconDate)) || (tag.DepositsApplied && DayEndAnalysisClass.TransIsDepositApplied(depositLedgerReportData.Transactions[i], pReconID, depositLedgerReportData.ReconDate, depositLedgerReportData.PrevReconDate)))
                    {
                        item = default(DayEndAnalysisClass.DepositLedgerRow);
                        item.Description = "  " + depositLedgerReportData.Transactions[i].Description;
                        DayEndAnalysisClass.TagStruct tag2 = default(DayEndAnalysisClass.TagStruct);
                        // The child tag keeps the parent's flags and appends the transaction ID,
                        // for example "Deposits Applied - 1234", so each sub-row's tag text is
                        // unique within the list.
                        tag2.Description = tag.Description + " - " + depositLedgerReportData.Transactions[i].TransactionID.ToString();
                        tag2.DepositsApplied = tag.DepositsApplied;
                        tag2.DepositsReceived = tag.DepositsReceived;
                        tag2.ReservationID = depositLedgerReportData.Transactions[i].ReservationID;
                        tag2.AccountID = depositLedgerReportData.Transactions[i].AccountID;
                        item.Tag = tag2;
                        string folio = string.Empty;
                        // Folio shows the reservation ID, and stays empty when the transaction has
                        // no reservation (ID 0 or below).
                        if (depositLedgerReportData.Transactions[i].ReservationID > 0)
                        {
                            folio = depositLedgerReportData.Transactions[i].ReservationID.ToString();
                        }
                        item.Folio = folio;
                        item.CaptureDate = depositLedgerReportData.Transactions[i].CreatedDate.ToShortDateString();
                        item.EffectiveDate = depositLedgerReportData.Transactions[i].EffectiveDate.ToShortDateString();
                        // Applied amounts are shown in CR and received amounts in DR, matching the
                        // column each total uses in the summary rows.
                        if (tag.DepositsApplied)
                        {
                            item.DR = string.Empty;
                            item.CR = DayEndAnalysisClass.formatStringForDayEnd(depositLedgerReportData.Transactions[i].Amount);
                        }
                        else
                        {
                            item.DR = DayEndAnalysisClass.formatStringForDayEnd(depositLedgerReportData.Transactions[i].Amount);
                        }
                        // Every sub-row is typed as a payment, whichever summary row it came from.
                        item.TransTypeID = DayEndAnalysisClass.tranType.payments;
                        list.Add(item);
                    }
                }
            }
            return list;
        }
    }
}
