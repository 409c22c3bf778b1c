using System;

namespace BelraBex.Structs
{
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
