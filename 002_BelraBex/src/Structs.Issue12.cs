using System;
using System.Collections.Generic;

namespace BelraBex.Structs
{
    /// <summary>
    /// The list items (Type) whose IDs are set active or inactive together.
    /// </summary>
    public struct ActivateDataTableItem
    {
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
}
