/*
 * Defines many enums and constants that alias codes from three source enums. Each member takes its
 * value straight from a member of ResStatus, ProductTypeType or ExpenseTypeEnum, so casting it to
 * int gives that member's number. Members of different enums are distinct types, though. They
 * compare equal only after a cast to int or to the source enum. The Blocked and Complimentary
 * statuses are the only members given literal numbers. APIGlobal exposes the active venue's ID
 * from SdlCache.
 */
using ExpenseTypeEnum = BelraBex.SdlExpenseType.ExpenseTypeEnum;
using ProductTypeType = BelraBex.Enums.ProductTypeType;
using ResStatus = BelraBex.Enums.ResStatus;

// The reports name the same few codes under many names: reservation statuses (Enums.ResStatus),
// product type kinds (Enums.ProductTypeType) and expense types (SdlExpenseType.ExpenseTypeEnum).
// Each name below is the code that takes its place in the SQL the report builds; where a name
// reads otherwise, the place decides.

namespace BelraBex.Core
{
    /// <summary>
    /// Members cast to ProductTypeType or int give the Room and Conference codes the reports
    /// compare against.
    /// </summary>
    public enum eProductTypeType
    {
        ptAccomodation = ProductTypeType.Room,
        ptExtras = ProductTypeType.Extras,
        ptConference = ProductTypeType.Conference
    }

    public enum eReservationStatusID
    {
        rsTentative = ResStatus.Provisional
    }
}

namespace BelraBex
{
    public enum eProductTypeTypes
    {
        Accommodation = ProductTypeType.Room,
        Conference = ProductTypeType.Conference
    }

    public enum eReservationStatuses
    {
        /// <summary>
        /// eReservationStatuses, SdlReservationStatus, SdReservationStatus, DBConstants.ResStatuses
        /// and SdhValues.ReservationStatusEnum list the same six ResStatus members in the same
        /// order. Only the names differ.
        /// </summary>
        Enquiry = ResStatus.Provisional,
        Confirmed = ResStatus.Confirmed,
        InHouse = ResStatus.InHouse,
        CheckedOut = ResStatus.CheckedOut,
        ActiveOut = ResStatus.ActiveOut,
        CancelledPending = ResStatus.Cancelled
    }

    public enum eExpenseTypes
    {
        /// <summary>
        /// eExpenseTypes, ResExpenseTypes, ExpenseType and SdhValues.TransactionExpenseType take
        /// the ExpenseTypeEnum members in the same order. For example, eExpenseTypes.Refund,
        /// ResExpenseTypes.Expense and ExpenseType.Refund all cast to the Levy code. A shared name
        /// does not mean a shared code: ResExpenseTypes.Refund casts to Deposit.
        /// </summary>
        Refund = ExpenseTypeEnum.Levy,
        BillingInstruction = ExpenseTypeEnum.Deposit,
        NationalHolidayLevy = ExpenseTypeEnum.PaymentAdjustment,
        CreditCardCommission = ExpenseTypeEnum.DepositAdjustment,
        ProvincialHolidayLevy = ExpenseTypeEnum.OutstandingAllocationAdjustment,
        Discount = ExpenseTypeEnum.Discount
    }

    public enum ResExpenseTypes
    {
        Expense = ExpenseTypeEnum.Levy,
        Refund = ExpenseTypeEnum.Deposit,
        ServiceCharge = ExpenseTypeEnum.PaymentAdjustment,
        VatOnServiceCharge = ExpenseTypeEnum.DepositAdjustment,
        VatOnNonTaxable = ExpenseTypeEnum.OutstandingAllocationAdjustment,
        Discount = ExpenseTypeEnum.Discount
    }

    public enum ExpenseType
    {
        Refund = ExpenseTypeEnum.Levy,
        CommissionExpense = ExpenseTypeEnum.Deposit,
        ConferenceRoomRevenue = ExpenseTypeEnum.PaymentAdjustment,
        EventAccomRevenue = ExpenseTypeEnum.DepositAdjustment,
        EventRevenue = ExpenseTypeEnum.OutstandingAllocationAdjustment
    }

    public enum DiscountExpense
    {
        DiscountOnFolio = ExpenseTypeEnum.Discount
    }

    public enum SdlProductTypeType
    {
        PackageExtra = ProductTypeType.Room,
        Conferencing = ProductTypeType.Conference
    }

    public enum SdlReservationStatus
    {
        ReservationStatusProvisional = ResStatus.Provisional,
        ReservationStatusConfirmed = ResStatus.Confirmed,
        ReservationStatusInHouse = ResStatus.InHouse,
        ReservationStatusCheckedOut = ResStatus.CheckedOut,
        ReservationStatusActiveOut = ResStatus.ActiveOut,
        ReservationStatusCancelled = ResStatus.Cancelled
    }

    public enum SdReservationStatus
    {
        Provisional = ResStatus.Provisional,
        Confirmed = ResStatus.Confirmed,
        Inhouse = ResStatus.InHouse,
        CheckedOut = ResStatus.CheckedOut,
        ActiveOut = ResStatus.ActiveOut,
        /// <summary>
        /// Quote carries the Cancelled code, as does SdlGlobals.ReservationStatusTypes.Quote.
        /// </summary>
        Quote = ResStatus.Cancelled
    }

    /// <summary>
    /// The statuses HistoryForecastReport takes: provisional reservations are not sold rooms;
    /// blocked rooms (out of service) and complimentary stays have codes of their own, past the
    /// reservation statuses.
    /// </summary>
    public enum RESERVATION_RECORD_STATUS_ENUM
    {
        Provisional = ResStatus.Provisional,
        /// <summary>
        /// These two values are literals, not taken from ResStatus, so they stay 6 and 7 whatever
        /// ResStatus holds.
        /// </summary>
        Blocked = 6,
        Complimentary = 7
    }

    public class ProductType
    {
        /// <summary>
        /// These constants are typed ProductTypeType, not int, so they can be compared with that
        /// enum without a cast. Miscellaneous holds the Conference code.
        /// </summary>
        public const ProductTypeType Accommodation = ProductTypeType.Room;
        public const ProductTypeType Miscellaneous = ProductTypeType.Conference;

        public enum Types
        {
            Accommodation = ProductTypeType.Room
        }
    }

    public class ReservationStatusObj
    {
        public enum ReservationStatusEnum
        {
            CRSNotConfirmed = ResStatus.Provisional
        }
    }

    public class DBConstants
    {
        public enum ResStatuses
        {
            Provisional = ResStatus.Provisional,
            Confirmed = ResStatus.Confirmed,
            InHouse = ResStatus.InHouse,
            Departed = ResStatus.CheckedOut,
            ActiveOut = ResStatus.ActiveOut,
            Archived = ResStatus.Cancelled
        }

        public enum ProductInternalTypes
        {
            AccPackage = ProductTypeType.Room,
            Accommodation = ProductTypeType.Conference
        }
    }

    public class SdhValues
    {
        public enum ProductType
        {
            Accommodation = ProductTypeType.Room,
            ConferenceRoom = ProductTypeType.Conference
        }

        public enum ReservationStatusEnum
        {
            Provisional = ResStatus.Provisional,
            Confirmed = ResStatus.Confirmed,
            In = ResStatus.InHouse,
            Out = ResStatus.CheckedOut,
            Active = ResStatus.ActiveOut,
            Cancelled = ResStatus.Cancelled
        }

        public enum TransactionExpenseType
        {
            Commission = ExpenseTypeEnum.Levy,
            DepositReceived = ExpenseTypeEnum.Deposit,
            BankTax = ExpenseTypeEnum.PaymentAdjustment,
            VATTax = ExpenseTypeEnum.DepositAdjustment,
            Refund = ExpenseTypeEnum.OutstandingAllocationAdjustment,
            Discount = ExpenseTypeEnum.Discount
        }
    }

    public class SdlGlobals
    {
        public enum ReservationStatusTypes
        {
            Quote = ResStatus.Cancelled
        }
    }

    public class SdlProductTypes
    {
        public enum ProductTypeTypeEnum
        {
            RoomRate = ProductTypeType.Room,
            Conference = ProductTypeType.Conference
        }
    }

    /// <summary>
    /// The venue the program serves.
    /// </summary>
    public class APIGlobal
    {
        /// <summary>
        /// The property reads SdlCache.ActiveVenue on every get and stores nothing, so it follows
        /// any change of the active venue.
        /// </summary>
        public static int LoggedInVenueID
        {
            get { return SdlCache.ActiveVenue.VenueID; }
        }
    }
}
