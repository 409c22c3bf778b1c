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
        /// <summary>
        /// A default instance has every ID at 0, every date at DateTime.MinValue and every string
        /// null. So a 0 in DebtorsDayEnd or InHouseDayEnd reads the same as "not yet taken into
        /// that ledger".
        /// </summary>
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
        /// <summary>
        /// Amount and TaxAmount are decimal but TaxPercentage is double. C# has no implicit
        /// conversion between the two, so any arithmetic mixing them needs an explicit cast.
        /// </summary>
        public decimal Amount;
        public decimal TaxAmount;
        public double TaxPercentage;
        public bool IsReversal;
        public bool IsReFund;
        public bool AdjustNegativeAmount;
        public bool ExcludeFromOthers;
    }

    /// <summary>
    /// DateTime is a value type, so an unset PrevCloseDate or CloseDate holds DateTime.MinValue
    /// rather than null.
    /// </summary>
    public struct AccountingExportBalances
    {
        public DateTime PrevCloseDate;
        public DateTime CloseDate;
        public decimal OpeningBalance;
        public decimal ClosingBalance;
        public string Debtor;
    }

    /// <summary>
    /// Both lists are null in a default instance and must be assigned before items are added.
    /// Balances is a struct, so it is copied whole with this value, while copies share the two
    /// lists.
    /// </summary>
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
        /// <summary>
        /// Transactions is null until assigned. The dates and balances are copied with the struct,
        /// but copies share one Transactions list, so adding through one copy shows in all.
        /// </summary>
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
        /// <summary>
        /// TaxPerc is decimal here, while DetailsStruct.TaxPercentage is double, so moving a rate
        /// between them needs an explicit cast.
        /// </summary>
        public string SupplierName;
        public string Reference;
        public string OrderNumber;
        public DateTime InvoiceDate;
        public decimal Amount;
        public decimal TaxAmount;
        public decimal TaxPerc;
        public decimal Discount;
        public decimal DeliveryFee;
        /// <summary>
        /// Null until assigned. Lines are tied to this invoice by OrderNumber, not by position.
        /// </summary>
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

    /// <summary>
    /// A default instance has InternalGuid equal to Guid.Empty, Pastel_InternalID 0 and
    /// CredNoteTransIds null.
    /// </summary>
    public struct AccountingLineItem
    {
        public string GLCode;
        public int Pastel_InternalID;
        public Guid InternalGuid;
        public int ExpenseTypeID;
        public int TaxID;
        public int TaxTypeID;
        public string TaxTypeCode;
        /// <summary>
        /// TaxPerc is double while the three amounts are decimal, so combining them needs an
        /// explicit cast.
        /// </summary>
        public double TaxPerc;
        public decimal Amount;
        public decimal AmountExl;
        public decimal TaxAmount;
        public List<int> CredNoteTransIds;
    }

    /// <summary>
    /// LineItems is null until assigned. Copies of this struct share the same list.
    /// </summary>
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
        /// <summary>
        /// Only 2 has a name. Any other int still casts to this enum without error, but matches no
        /// member.
        /// </summary>
        Xero = 2
    }

    /// <summary>
    /// The values are positional: Products is 0 and ExpenseTypes is 3. Inserting or reordering
    /// members renumbers every member after the change.
    /// </summary>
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
        /// <summary>
        /// mDatePaid cannot be null. While mIsPaid is false it still holds a date,
        /// DateTime.MinValue when never set.
        /// </summary>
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
        /// <summary>
        /// Count is a separate field. It is not kept in step with the ProductID and Rooms lists,
        /// which are both null in a default instance.
        /// </summary>
        public int ProductTypeID;
        public List<int> ProductID;
        public List<string> Rooms;
        public int Count;
        public string Description;
    }

    public struct AllAvailableRooms
    {
        public int ProductID;
        /// <summary>
        /// Rooms is a single string here, unlike the list of names in AvailableProductType.
        /// </summary>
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
        /// <summary>
        /// Value 1 has no member. This enum is a different type from
        /// BelraBex.Enums.ProductTypeTypes, which Rooms.cs uses for Accommodation; comparing the
        /// two needs a cast through int.
        /// </summary>
        Bedroom = 0,
        Classroom = 2
    }

    public struct RoomStatusStruct
    {
        public int ProductID;
        public string ProductName;
        public string ProductDescription;
        public int ProductStatusID;
        /// <summary>
        /// Color is a struct, so a default instance has both colors equal to Color.Empty.
        /// </summary>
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
        /// <summary>
        /// Must match the placeholder in the SQL text exactly, "@" included.
        /// </summary>
        public string Name;
        /// <summary>
        /// Carried separately because Value, typed object, says nothing of the intended database
        /// type when it holds null.
        /// </summary>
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
        /// <summary>
        /// DepositPercentage and ConfDepositPercentage are float, while SecurityDepositAmount is
        /// decimal. Applying a percentage to a decimal amount needs an explicit cast.
        /// </summary>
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
        /// <summary>
        /// IPAddress is a reference type, so a default instance has it null.
        /// </summary>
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
        /// <summary>
        /// A default instance has Result false and reads as a failure. The uploads in Rooms.cs
        /// therefore start with Result = true set explicitly.
        /// </summary>
        public int ID;
        public bool Result;
        public string CaptionText;
        public string MessageText;
    }

    #endregion

    /// <summary>
    /// The list items (Type) whose IDs are set active or inactive together.
    /// </summary>
    public struct ActivateDataTableItem
    {
        /// <summary>
        /// Nested in the struct, so it is named ActivateDataTableItem.ItemTypes. The values are
        /// positional from PaymentTypes = 0, so reordering them renumbers the types.
        /// </summary>
        public enum ItemTypes
        {
            PaymentTypes,
            ExpenseTypes,
            ProductTypes,
            Products,
            RateNames,
            Users,
            ReservationStatuses,
            Levies,
            HousekeepingLocations,
            POSRevenueCentres
        }

        public ItemTypes Type;
        /// <summary>
        /// Null in a default instance. IsActive applies to every ID in the list alike.
        /// </summary>
        public List<int> IDs;
        public bool IsActive;
    }

    /// <summary>
    /// A sales category as a POS terminal's printer list shows it: Selected when the terminal sells it.
    /// </summary>
    public struct CategoryStoragePrinter
    {
        public int CategoryID;
        public string Name;
        public bool Selected;
    }

    /// <summary>
    /// The question put before a cash-up: what the users to cash up took.
    /// </summary>
    public struct CashUpResponseStruct
    {
        /// <summary>
        /// Result defaults to false, as in ResponseStruct.
        /// </summary>
        public bool Result;
        public bool SingleUser;
        public decimal Total;
        public string CaptionText;
        public string MessageText;
    }

    /// <summary>
    /// One line of an invoice's transaction view: a transaction of the invoice or a payment
    /// allocated to it (IsAllocation).
    /// </summary>
    public struct AllocInvoiceTransDetail
    {
        public int InvoiceID;
        public int TransactionID;
        public DateTime DateEffective;
        public string Description;
        public decimal Amount;
        /// <summary>
        /// False for the invoice's own transactions, and true for payments allocated to it.
        /// </summary>
        public bool IsAllocation;
    }

    public struct UpdateInvoiceTransactionDate
    {
        public int InvoiceID;
        public int TransactionID;
        public DateTime NewDate;
    }

    /// <summary>
    /// The outcome of cancelling a reservation's transactions: those cancelled and those left.
    /// </summary>
    public struct ReservationTransCanceledStruct
    {
        public bool Result;
        /// <summary>
        /// Both lists are null until assigned.
        /// </summary>
        public List<int> Cancelled;
        public List<int> NotCancelled;
        public string MessageText;
    }

    /// <summary>
    /// A reservation of a group and the guest it holds after the contact move.
    /// </summary>
    public struct ReservationMoveDetail
    {
        public int ReservationID;
        public int ContactID;
        public string GuestName;
        /// <summary>
        /// False when the reservation's guest was left as it was.
        /// </summary>
        public bool Moved;
    }

    /// <summary>
    /// The stay a reservation is copied onto, and the room type to offer rooms of (-1: all).
    /// </summary>
    public struct ReservationCopyloadParams
    {
        public DateTime DateArrival;
        public DateTime DateDeparture;
        public int ProductTypeID;
    }

    public struct LoadRoomsDataTable
    {
        public int ProductID;
        public int ProductTypeID;
        public string Name;
        public string Description;
        public string ProductTypeName;
    }

    /// <summary>
    /// Which online reservations to list: arriving (or, without ByArrivalDate, made) from DateFrom
    /// to DateTo, of a channel (-1: all), cancelled ones only with ShowCancelled.
    /// </summary>
    public struct ReservationManagementFilterStruct
    {
        public DateTime DateFrom;
        public DateTime DateTo;
        public bool ByArrivalDate;
        public int ChannelID;
        public bool ShowCancelled;
    }

    public struct ReservationManagementStruct
    {
        public int ReservationID;
        public string WebResNumber;
        public int ChannelID;
        public string ChannelName;
        public string GuestName;
        public DateTime DateArrival;
        public DateTime DateDepart;
        public DateTime DateCreated;
        public int ReservationStatusID;
    }

    /// <summary>
    /// A room taken out of use from DateFrom to DateTo (a reservation of the room, BlockedRoomID its number).
    /// </summary>
    public struct BlockedReservation
    {
        public int BlockedRoomID;
        public int ProductID;
        public DateTime DateFrom;
        public DateTime DateTo;
        public string Reason;
    }

    /// <summary>
    /// Transactions (TransactionIDs) of the reservation ReservationID to move to To_ReservationID.
    /// </summary>
    public struct SplitTransData
    {
        /// <summary>
        /// TransactionIDs is null in a default instance. Moving transactions from a reservation to
        /// itself is not excluded by this type.
        /// </summary>
        public int ReservationID;
        public int To_ReservationID;
        public List<int> TransactionIDs;
    }

    /// <summary>
    /// Transactions (TransactionIDs) to move to the reservation ReservationID.
    /// </summary>
    public struct ReAllocateTransData
    {
        public int ReservationID;
        public List<int> TransactionIDs;
    }

    /// <summary>
    /// A transaction carrying a tip, with the user who took it.
    /// </summary>
    public struct TipInfo
    {
        public int TransactionID;
        public int ReservationID;
        public int UserID;
        public string UserName;
        public DateTime DateEffective;
        public decimal TipAmount;
        public bool TipPaid;
    }

    /// <summary>
    /// A line of the room rates or product rates list: a rate name and the rule linking it to another rate.
    /// </summary>
    public struct RoomRatesListItemStruct
    {
        public int RateNameID;
        public string Name;
        public string Description;
        public bool IsActive;
        public bool IsPackage;
        public bool IsMonthRate;
        public int LinkedRuleID;
        public string LinkedRule;
    }

    public struct ProductsRatesListItemStruct
    {
        public int RateNameID;
        public string Name;
        public string Description;
        public bool IsActive;
        public int LinkedRuleID;
        public string LinkedRule;
    }

    /// <summary>
    /// A group reservation with the number of rooms booked under it.
    /// </summary>
    public struct ManageGroupRow
    {
        public int ReservationID;
        public string GroupName;
        public string GuestName;
        public DateTime DateArrival;
        public DateTime DateDeparture;
        public int Rooms;
    }

    public struct SurveyAnswer
    {
        public string Question;
        public int Score;
    }

    /// <summary>
    /// A guest survey or review with its answers.
    /// </summary>
    public struct Survey
    {
        public int SurveyID;
        public string BDCReviewID;
        public int ReservationID;
        public int ContactID;
        public string GuestName;
        public DateTime DateCreated;
        /// <summary>
        /// Score is decimal here while each SurveyAnswer.Score is int.
        /// </summary>
        public decimal Score;
        public string Comments;
        /// <summary>
        /// Null until assigned. Copies of a Survey share this list.
        /// </summary>
        public List<SurveyAnswer> Answers;
    }

    /// <summary>
    /// A tax and whether it applies (to the product type, or to the reservation where it has its own selection).
    /// </summary>
    public struct TaxInfo
    {
        public int TaxID;
        public string Name;
        public bool IsDefault;
        public bool Selected;
    }

    public struct ProductTypeInfo
    {
        public int ProductTypeID;
        public string Name;
        /// <summary>
        /// This is stored as int, not as the ProductTypeTypes enum. Compare it against
        /// (int)ProductTypeTypes.Bedroom, for example.
        /// </summary>
        public int ProductTypeType;
        public bool IsActive;
        public int Products;
    }

    /// <summary>
    /// A line of an invoices view: the invoice and the total of its transactions.
    /// </summary>
    public struct InvoiceViewStruct
    {
        public int InvoiceID;
        public DateTime IssueDate;
        public int AccountID;
        public int ReservationID;
        public bool IsCancelled;
        public bool IsProforma;
        public decimal Amount;
        public string Comments;
    }

    /// <summary>
    /// A conference reservation that has not ended.
    /// </summary>
    public struct ConfListStruct
    {
        public int ReservationID;
        public string Name;
        public string ProductName;
        public DateTime DateArrival;
        public DateTime DateDeparture;
    }

    /// <summary>
    /// A deleted (inactive) product, product type (category) or sub-category; Type names which.
    /// </summary>
    public struct DeletedProductsList
    {
        public int ID;
        public string Name;
        public string Type;
    }

    /// <summary>
    /// A product as the back office lists it, with its category (product type) and sub-category.
    /// </summary>
    public struct ProductsList
    {
        public int ProductID;
        public string Name;
        public string Description;
        public int CategoryID;
        public string CategoryName;
        public int SubCategoryID;
        public decimal Price;
        public bool StockItem;
        public bool IsSmallerUnit;
        public bool IsActive;
    }

    /// <summary>
    /// An accounting export (GarletorAccountingExports) with its balances and dates.
    /// </summary>
    public struct AccountingExportData
    {
        public int AccountingExportID;
        public DateTime DateCreated;
        /// <summary>
        /// DateClosed and DateExported cannot be null. A "not set" state has to be a sentinel date
        /// such as DateTime.MinValue.
        /// </summary>
        public DateTime DateClosed;
        public DateTime DateExported;
        public decimal OpenBalance;
        public decimal CloseBalance;
    }

    /// <summary>
    /// A reservation whose guest paid more than was charged, or was refunded.
    /// </summary>
    public struct RefundReservations
    {
        public int ReservationID;
        public string GuestName;
        public DateTime DateArrival;
        public DateTime DateDeparture;
        public decimal Balance;
        public bool Processed;
    }

    public struct RefundTransactions
    {
        public int TransactionID;
        public DateTime DateEffective;
        public string Comments;
        public decimal Amount;
    }

    public struct BirthdaysStruct
    {
        public int ContactID;
        public string Name;
        public DateTime Birthday;
    }

    public struct AnniversariesStruct
    {
        public int ContactID;
        public string Name;
        public DateTime Anniversary;
    }

    public struct CancelledReservations
    {
        public int ReservationID;
        public string GuestName;
        public DateTime DateArrival;
        public DateTime DateDeparture;
        public DateTime CancelDate;
        public string CancelReason;
        public int RestoredID;
    }

    public struct NoShowReservations
    {
        public int ReservationID;
        public string GuestName;
        public string ProductName;
        public DateTime DateArrival;
        public DateTime DateDeparture;
        public decimal Balance;
    }

    public struct ReadyForCheckInReservations
    {
        public int ReservationID;
        public string GuestName;
        public string ProductName;
        public DateTime DateArrival;
        public DateTime DateDeparture;
        public int ReservationStatusID;
        public int Guests;
    }

    public struct ReadyForCheckOutReservations
    {
        public int ReservationID;
        public string GuestName;
        public string ProductName;
        public DateTime DateDeparture;
        public decimal Balance;
    }

    /// <summary>
    /// A charge (revenue transaction) with its product, quantity, price and tax.
    /// </summary>
    public struct RevenueDetails
    {
        public int TransactionID;
        public int ProductID;
        public string ProductName;
        public int Quantity;
        public decimal UnitPrice;
        public decimal Amount;
        public decimal Tax;
        public DateTime DateEffective;
    }

    public struct ProductDisplaySequence
    {
        public int ProductID;
        public int ProductTypeID;
        public string Name;
        public int DisplaySequence;
    }
}
