using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;

namespace BelraBex.Structs
{
    #region Accounting

    /// <summary>
    /// One transaction of a day-end, month-end or close-and-post report. The *DayEnd fields hold
    /// the SalesReconID of the closing that took the transaction into that ledger (0 while not).
    /// </summary>
    public struct AccountingTransStruct
    {
        public int TransactionID;
        public int ReconID;
        public int DebtorsDayEnd;
        public int InHouseDayEnd;
        public int AccountID;
        public int ReservationID;
        public int InvoiceID;
        public int ProductID;
        public int PaymentTypeID;
        public int ExpenseTypeID;
        public int LevyID;
        public DateTime InvoiceDate;
        public DateTime CreatedDate;
        public DateTime BankDate;
        public DateTime EffectiveDate;
        public string Description;
        public string CompanyName;
        public string GuestName;
        public string GLCode;
        public string GLDescription;
        public string PaymentTypeDescription;
        public decimal Amount;
        public decimal TaxAmount;
        public double TaxPercentage;
        public bool IsReversal;
        public bool IsReFund;
        public bool AdjustNegativeAmount;
        public bool ExcludeFromOthers;
    }

    public struct AccountingExportBalances
    {
        public DateTime PrevCloseDate;
        public DateTime CloseDate;
        public decimal OpeningBalance;
        public decimal ClosingBalance;
        public string Debtor;
    }

    public struct AccountingExportStruct
    {
        public List<AccountingTransStruct> Transactions;
        public List<AccountingGRVInvoices> GRVInvoices;
        public AccountingExportBalances Balances;
    }

    /// <summary>
    /// Ledger figures of one closing (SdSalesRecon) with its transactions.
    /// </summary>
    public struct AccountingReconStruct
    {
        public List<AccountingTransStruct> Transactions;
        public DateTime ReconDate;
        public DateTime PrevReconDate;
        public int MinReconID;
        public decimal OpeningBalance;
        public decimal DepositLedgerOpening;
        public decimal InHouseLedgerOpening;
        public decimal DebtorLedgerOpening;
        public decimal DebtorLedgerClosing;
    }

    /// <summary>
    /// A supplier invoice (goods received) with its lines.
    /// </summary>
    public struct AccountingGRVInvoices
    {
        public string SupplierName;
        public string Reference;
        public string OrderNumber;
        public DateTime InvoiceDate;
        public decimal Amount;
        public decimal TaxAmount;
        public decimal TaxPerc;
        public decimal Discount;
        public decimal DeliveryFee;
        public List<DetailsStruct> Details;
    }

    /// <summary>
    /// One goods-received line, matched to its invoice by OrderNumber.
    /// </summary>
    public struct DetailsStruct
    {
        public string OrderNumber;
        public int ProductID;
        public decimal UnitPrice;
        public decimal UnitsReceived;
        public decimal UnitsReturned;
        public decimal Discount;
        public double TaxPercentage;
    }

    public struct AccountingLineItem
    {
        public string GLCode;
        public int Pastel_InternalID;
        public Guid InternalGuid;
        public int ExpenseTypeID;
        public int TaxID;
        public int TaxTypeID;
        public string TaxTypeCode;
        public double TaxPerc;
        public decimal Amount;
        public decimal AmountExl;
        public decimal TaxAmount;
        public List<int> CredNoteTransIds;
    }

    public struct AccountingPostData
    {
        public int ExportID;
        public DateTime ExportDate;
        public List<AccountingLineItem> LineItems;
    }

    /// <summary>
    /// SdVenues.AccountingSystemType; system 2 keys its mappings by GUID.
    /// </summary>
    public enum AccountingSystems
    {
        Xero = 2
    }

    public enum GLTypes
    {
        Products,
        Levies,
        PayTypes,
        ExpenseTypes
    }

    #endregion

    #region Debtors

    public struct DebtorInvoice
    {
        public int mInvoiceID;
        public DateTime mDate;
        public string mDescription;
        public string mVoucher;
        public decimal mTotal;
        public decimal balance;
    }

    public struct DebtorTrans
    {
        public int mTransactionID;
        public int mInvoiceID;
        public DateTime mDate;
        public string mDescription;
        public decimal mAmount;
    }

    public struct DebtorCommTrans
    {
        public DateTime mDate;
        public DateTime mDatePaid;
        public string mDescription;
        public decimal mAmount;
        public bool mIsPaid;
    }

    public struct ResExchangeCurrencyInfo
    {
        public int CurrencyNumber;
        public string CurrencySymbol;
        public decimal CurrencyRate;
    }

    #endregion

    #region Reservations and products

    /// <summary>
    /// What one reservation is charged for one night.
    /// </summary>
    public struct ChargeInfo
    {
        public int Original_ReservationID;
        public int ChargeTo_ReservationID;
        public int ChargeTo_AccountID;
        public int ConfResID;
        public int ProductID;
        public int RateNameID;
        public int CustomRateID;
        public short Adults;
        public short Child1;
        public short Child2;
        public short Child3;
        public DateTime DateArrival;
        public DateTime DateDeparture;
        public bool IsConfRoom;
        public bool IsQuote;
        public bool IsTempStorage;
        public bool DoSave;
    }

    /// <summary>
    /// Rooms of one product type: their IDs and names, and how many.
    /// </summary>
    public struct AvailableProductType
    {
        public int ProductTypeID;
        public List<int> ProductID;
        public List<string> Rooms;
        public int Count;
        public string Description;
    }

    public struct AllAvailableRooms
    {
        public int ProductID;
        public string Rooms;
        public int Count;
        public string Description;
    }

    public struct AllAvailableWizardRooms
    {
        public int ProductID;
        public int ProductTypeID;
        public string Rooms;
        public int Count;
        public string Description;
    }

    /// <summary>
    /// SdlProductTypes.ProductTypeType; bedrooms are 0, conference rooms 2.
    /// </summary>
    public enum ProductTypeTypes
    {
        Bedroom = 0,
        Classroom = 2
    }

    public struct RoomStatusStruct
    {
        public int ProductID;
        public string ProductName;
        public string ProductDescription;
        public int ProductStatusID;
        public Color ProductStatusBackColor;
        public Color ProductStatusForeColor;
    }

    public struct LevyInfo
    {
        public int mLevyID;
        public string mName;
        public string mDescription;
        public double mAmount;
        public Enums.LevyAmountTypes mAmountType;
        public bool mIsActive;
        public bool mTransExist;
    }

    #endregion

    #region Queries

    /// <summary>
    /// One parameter of a query: its name as the SQL text writes it ("@StartDate"), type and value.
    /// </summary>
    public struct DBParam
    {
        public string Name;
        public System.Data.DbType DBType;
        public object Value;
    }

    /// <summary>
    /// A reservation with its guest and company balances (SdhReservation.GetOutstandingBalanceReportData).
    /// </summary>
    public struct OutstandingBalanceReportData
    {
        public int ReservationID;
        public string ProductName;
        public DateTime DateArrival;
        public DateTime DateDepart;
        public string GuestName;
        public string Company;
        public decimal BalanceGuest;
        public decimal BalanceCompany;
    }

    #endregion

    #region Venue and POS

    public struct VenueDepositDetails
    {
        public float DepositPercentage;
        public int DepositDue;
        public int DepositDateType;
        public int DepositAccType;
        public bool ForceDeposit;
        public bool ForceDepositPayment;
        public bool DepositLessComm;
        public bool DepositBanking;
        public bool DepositCancel;
        public bool DepositAccomOnly;
        public bool DepositPackage;
        public string DepositMessage;
        public string DepositHeader;
        public int DepositFormat;
        public int WordDepositTemplate;
        public float ConfDepositPercentage;
        public int ConfDepositDue;
        public bool ConfDepositAccomConfOnly;
        public string PastelDepositCode;
        public string PastelDepositDescription;
        public bool SecurityDeposit;
        public decimal SecurityDepositAmount;
        public string SecurityDepositCollectMethod;
        public string SecurityDepositCollectWhen;
        public int SecurityDepositCollectNumDays;
        public string SecurityDepositReturnMethod;
        public string SecurityDepositReturnWhen;
    }

    /// <summary>
    /// Where the POS posts remote reservation sales, and whether casual sales go too.
    /// </summary>
    public struct POSRemoteRes
    {
        public IPAddress IPAddress;
        public bool PostCasualSales;
    }

    public struct POSItem
    {
        public int ID;
        public string Name;
    }

    /// <summary>
    /// Outcome of a check or an update, with the caption and text to show.
    /// </summary>
    public struct ResponseStruct
    {
        public int ID;
        public bool Result;
        public string CaptionText;
        public string MessageText;
    }

    #endregion
}
