using System;
using System.Collections.Generic;

namespace BelraBex.Structs
{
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
        public decimal Score;
        public string Comments;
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
}
