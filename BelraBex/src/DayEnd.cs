/*
 * Declares the data shapes that day-end and accounting reports fill in, plus two static helpers
 * that build SQL text. The ledger, export and trial-balance models pair a list of rows with a
 * label object, and four of the five also carry an error message. Each row holds a TagStruct of
 * IDs and flags plus a tranType kind, and row amounts and dates are kept as strings. One helper
 * adds an ID range filter for a deposits report type, and the other strips the time from a date
 * column. The struct models copy on assignment, while the debtor and export row and label classes
 * are shared by reference.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data.OleDb;
using SBase;
using System.Windows.Forms;
using System.Drawing.Printing;
using Newtonsoft.Json;

namespace BelraBex
{
    public partial class DayEndAnalysisClass
    {
        #region "Structures"

        /// <summary>
        /// One closed day as flat string values: balances, sales, expenses and payments, the
        /// TB-prefixed balance figures, and who created the record and when it was exported.
        /// Callers must parse these strings before doing arithmetic on them.
        /// </summary>
        public struct DayEndDataTableModel
        {
            public string ID { get; set; } //Model
            public string DateClosed { get; set; }
            public string OpeningBalance { get; set; }
            public string totalsales { get; set; }
            public string totalexpenses { get; set; }
            public string totalpayments { get; set; }
            public string dayendtotal { get; set; }
            public string closingbalance { get; set; }
            public string CreatedUser { get; set; }
            public string dateCreated { get; set; }
            public string dateExported { get; set; }
            public string StockClosed { get; set; }
            public string TBOpeningBalance { get; set; }
            public string Revenue { get; set; }
            public string NonRevenue { get; set; }
            public string DepositActivity { get; set; }
            public string TBClosingBalance { get; set; }
        }


        /// <summary>
        /// Rows and Labels are public fields, so a default-constructed model has Rows null until a
        /// list is assigned. ErrorMessage carries any error text alongside the rows.
        /// </summary>
        public struct DepositLedgerModel
        {
            public List<DepositLedgerRow> Rows; //Model
            public DepositLedgerLabel Labels; //Model
            ////Model END

            public string ErrorMessage { get; set; }
        }

        public struct DepositLedgerLabel
        {
            public string DpLabel { get; set; }
            public string Date { get; set; }
        }

        /// <summary>
        /// Holds both the opening DR/CR columns and the period DR/CR columns. Because it is a
        /// struct, a row read out of Rows is a copy, so any edit must be written back into the list
        /// to take effect.
        /// </summary>
        public struct DepositLedgerRow
        {
            public string DepLedgerLabel;
            public string DateLabel;
            public string Description;
            public string OBHeader;

            /// <summary>
            /// Unlike AccountingSummaryDepositsModel, where Tag is a plain string, this tag is the
            /// full TagStruct of IDs and flags.
            /// </summary>
            public TagStruct Tag;

            public string Folio;
            public string EffectiveDate;
            public string CaptureDate;
            public string DepositLedgerOpeningDR;
            public string DepositLedgerOpeningCR;
            public string DR;
            public string CR;
            public tranType TransTypeID { get; set; }
            public bool FontBold;

        }

        public struct GuestLedgerModel
        {
            public List<GuestLedgerRow> Rows { get; set; } //Model
            public GuestLedgerLabel Labels { get; set; }
            public string ErrorMessage { get; set; }
        }

        public struct GuestLedgerLabel
        {
            public string GuestLabel { get; set; }
            public string Date { get; set; }
        }

        /// <summary>
        /// A struct with properties, so the copy rule applies here as well. RowNumber and LoopRows
        /// start at 0 unless set.
        /// </summary>
        public struct GuestLedgerRow
        {
            public string Description { get; set; }

            public string Header { get; set; }

            public TagStruct Tag { get; set; }
            public string Folio { get; set; }

            public string EffectiveDate { get; set; }
            public string CaptureDate;

            public string DR { get; set; }

            public string CR { get; set; }

            public tranType TransTypeID { get; set; }

            public int RowNumber { get; set; }

            public int LoopRows { get; set; }
            public bool FontBold { get; set; }
        }

        public struct DebtorLedgerModel
        {
            public List<DebtorLedgerRow> Rows { get; set; } //Model
            public DebtorLedgerLabel Labels { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// DebtorLedgerLabel and DebtorLedgerRow are classes, unlike their guest counterparts. Rows
        /// held in a list can be edited in place, and the Labels of a default DebtorLedgerModel is
        /// null.
        /// </summary>
        public class DebtorLedgerLabel
        {
            public string GuestLabel { get; set; }
            public string Date { get; set; }
        }

        public class DebtorLedgerRow
        {
            public string Description { get; set; }
            public string Header { get; set; }

            public TagStruct Tag { get; set; }

            public string Folio { get; set; }

            public string EffectiveDate { get; set; }
            public string CaptureDate;

            public string DR { get; set; }

            public string CR { get; set; }

            public tranType TransTypeID { get; set; }

            public int RowNumber { get; set; }

            public int LoopRows { get; set; }
            public bool FontBold { get; set; }
        }


        public struct AccountingSummaryExportModel
        {
            public List<AccountingSummaryExportRow> Rows { get; set; } //Model
            public AccountingSummaryExportLabel Labels { get; set; }
            //Model END
        }


        /// <summary>
        /// Input to an accounting summary export: the report data together with the accounting type
        /// it should be produced for.
        /// </summary>
        public struct AccountingSummaryExportParams
        {
            ////Model START
            public Structs.AccountingExportStruct ReportData { get; set; }
            public Enums.ReportAccountingType AccountingType { get; set; }
        }


        public class AccountingSummaryExportRow
        {
            public string Debtor { get; set; }
            public string GLCode { get; set; }
            public string GLDescription { get; set; }
            public string Folio { get; set; }
            public string EffectiveDate { get; set; }
            public string BankDate { get; set; }
            public string CaptureDate { get; set; }
            public string ExclTax { get; set; }
            public string Tax { get; set; }
            public string InclTax { get; set; }
            public string TaxPercentage { get; set; }
            public string TotalCredit { get; set; }
            public TagStruct Tag { get; set; }

            public tranType TransTypeID { get; set; }
            public int RowNumber { get; set; }

            public int LoopRows { get; set; }
            public bool FontBold { get; set; }
        }

        public class AccountingSummaryExportLabel
        {
            public string OpenBalanceLabel { get; set; }
            public string CloseBalanceLabel { get; set; }
            public string CloseDateLabel { get; set; }
            public string CloseNoLabel { get; set; }
        }

        /// <summary>
        /// Unlike the other ledger models, this one also carries the report data its rows were
        /// built from.
        /// </summary>
        public struct TrailBalanceModel
        {
            public List<TrailBalanceRow> Rows { get; set; } //Model
            public TrailBalanceLabel Labels { get; set; }
            public Structs.AccountingExportStruct Reportdata { get; set; }
            ////Model END
            public string ErrorMessage { get; set; }
        }

        public struct TrailBalanceRow
        {
            public string Debtor;
            public string GLCode;
            public string GLDescription;

            public TagStruct Tag;

            public string Folio;
            public string EffectiveDate;
            public string CaptureDate;
            public string BankDate;
            public string ExclTax;
            public string Tax;
            public string InclTax;
            public string TaxPercentage;
            public string TrailBalanceDR;
            public string TrailBalanceCR;
            public tranType TransTypeID { get; set; }
            public bool FontBold;

        }

        public struct TrailBalanceLabel
        {
            public string Date { get; set; }
            public string CloseNumber { get; set; }
        }

        /// <summary>
        /// One flat deposit line, with the guest and company names and the amount held as strings.
        /// Tag is a string here, not a TagStruct.
        /// </summary>
        public struct AccountingSummaryDepositsModel
        {
            public string Folio;
            public string EffectiveDate;
            public string BankDate;
            public string CaptureDate;
            public string Tag;
            public string PaymentDescription;
            public string GuestName;
            public string CompanyName;
            public string Amount;
            public bool FontBold;
        }

        #endregion"Structures"

        #region "Enums"


        /// <summary>
        /// Only Applied and OnHandAll produce a filter in getExportIDString. OnHand and
        /// Historically yield an empty string there.
        /// </summary>
        public enum AccountingSummaryDepositsReportType
        {
            Applied, OnHand, OnHandAll, Historically
        }
        /// <summary>
        /// Pairs a list of debtor rows with a single row. Both are reference types, so each is null
        /// until it is assigned.
        /// </summary>
        public struct DebtorLedgerPrintReportSubItemsModel
        {
            public List<DebtorLedgerRow> Items;
            public DebtorLedgerRow Item;
        }


        #endregion"Enums"

    #region "Shared Functions

    /// <summary>
    /// Returns an SQL fragment that starts with AND, for appending to a WHERE clause. The field
    /// must be above 0 and, for Applied, below pReconID, or for OnHandAll, at most pReconID. With
    /// field X and pReconID 5, Applied gives " AND X &gt; 0 AND X&lt;5", and OnHandAll gives " AND
    /// X &gt; 0 AND X&lt;=5". pDBField is inserted as raw text, so it must be a column expression.
    /// </summary>
    private static string getExportIDString(string pDBField, AccountingSummaryDepositsReportType pReportType, int pReconID)
        {
            string results = string.Empty;

        results += " AND " + pDBField + " > 0";

            switch (pReportType)
            {
                case AccountingSummaryDepositsReportType.Applied:
                    results += " AND " + pDBField + "<"
                        + pReconID.ToString(); break;
                case AccountingSummaryDepositsReportType.OnHandAll:
                    results += " AND " + pDBField + "<="
                        + pReconID.ToString(); break;
                // Every other report type returns empty, which also drops the > 0 test built
                // above.
                default: return string.Empty;
            }

            return results;

        }
        /// <summary>
        /// Wraps a date column so SQL Server truncates it to midnight. DATEDIFF counts whole days
        /// from day zero and DATEADD adds them back, so a value at 14:35 becomes 00:00 of the same
        /// day, letting rows be compared by date alone.
        /// </summary>
        public static string SQLSetDateNoTimeStr(string pDBField)
        {
            return "DATEADD(dd, DATEDIFF(dd, 0, " + pDBField + "), 0)";
        }

    #endregion

    /// <summary>
    /// Members are numbered from 0 in declaration order, charges 0 through totalexpenses 10.
    /// Inserting a member in the middle renumbers every later one, which changes any value compared
    /// or saved as an int.
    /// </summary>
    public enum tranType
        {
            charges,
            levies,
            payments,
            expenses,
            forex,
            alteredtransactions,
            totalgratuities,
            totalpayments,
            totalalteredtransactions,
            totalsales,
            totalexpenses
        };

        /// <summary>
        /// An unset tag has every ID 0, every flag false, TaxPercentage 0 and the strings null.
        /// isPayment and IsPayment are separate fields because C# names are case-sensitive, so
        /// setting one leaves the other false.
        /// </summary>
        public struct TagStruct
        {
            public bool DepositsApplied;
            public bool DepositsReceived;
            public string Description;
            public int ReservationID;
            public int TransactionID;
            public int AccountID;
            public int PaymentTypeID;
            public bool IsExpense;
            public bool IsReversal;
            public bool IsDeposit;
            public bool isPayment;
            public int ReconID;
            public string GLCode;
            public double TaxPercentage;
            public string SupplierName;
            public string Parent;
            public bool IsSalesSection;
            public int InvoiceID;
            public bool IsPaymentMade;
            public bool IsInvoiced;
            public bool IsExpenseSection;
            public bool IsCreditNote;
            public bool ExcludeOthers;
            public bool IsPayment;
        }
        /// <summary>
        /// The flags default to false, and DayEndDate defaults to DateTime.MinValue when it is not
        /// assigned.
        /// </summary>
        public struct outputModel
        {
            public Boolean IncludeAccom;
            public Boolean doDayEnd;
            public Boolean DoClosingStock;
            public DateTime DayEndDate;
        }
    }
}
