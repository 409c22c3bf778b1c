/*
 * Extends the shared lookup cache with enums that rename expense type, product type and
 * reservation status codes, three more lazily loaded lists, and small lookups over the cached
 * lists. The three lists load through the same locked cached helper as the other lists, and
 * ResetAll clears them, so each is read again on its next use. The lookups search the cached lists
 * and give false or an empty name when an ID is not found. Two helpers also get extension-method
 * forms.
 */
using System;
using System.Collections.Generic;
using ExpenseTypeEnum = BelraBex.SdlExpenseType.ExpenseTypeEnum;
using ProductTypeType = BelraBex.Enums.ProductTypeType;
using ResStatus = BelraBex.Enums.ResStatus;

namespace BelraBex
{
    public partial class SdlCache
    {
        // The names ReservationByVoucher gives the codes of ReportCodes.cs.
        public enum ExpensesType_ExpenseTypeID
        {
            /// <summary>
            /// Each member takes the numeric value of the code it names, so casting between this
            /// enum and ExpenseTypeEnum keeps the number unchanged.
            /// </summary>
            Commission = ExpenseTypeEnum.Levy,
            PromotionsDiscount = ExpenseTypeEnum.Deposit,
            Promotional_Accommodation = ExpenseTypeEnum.PaymentAdjustment,
            Promotional_Conferencing = ExpenseTypeEnum.DepositAdjustment,
            Promotional_FoodAndBeverage = ExpenseTypeEnum.OutstandingAllocationAdjustment
        }

        public enum ProductType_ProductTypeCode
        {
            Accommodation = ProductTypeType.Room,
            Conference = ProductTypeType.Conference
        }

        public enum ReservationStatus
        {
            Provisional = ResStatus.Provisional,
            Confirmed = ResStatus.Confirmed,
            InHouse = ResStatus.InHouse,
            CheckedOut = ResStatus.CheckedOut,
            ActiveOut = ResStatus.ActiveOut,
            NONE = ResStatus.Cancelled
        }

        private static List<SdlMealCategory> mMealCategories;
        private static List<SdhReservationReason> mReservationReasons;
        private static List<SdhReservationStatus> mReservationStatuses;

        /// <summary>
        /// The first read loads the list under the cache lock. Later reads return the same list
        /// object until ResetAll sets the field back to null.
        /// </summary>
        public static List<SdlMealCategory> MealCategories { get { return cached(ref mMealCategories, SdlMealCategory.LoadAll); } }
        public static List<SdhReservationReason> ReservationReasons { get { return cached(ref mReservationReasons, SdhReservationReason.LoadAll); } }
        public static List<SdhReservationStatus> ReservationStatuses { get { return cached(ref mReservationStatuses, SdhReservationStatus.LoadAll); } }

        /// <summary>
        /// True for a product whose product type is accommodation (a room).
        /// </summary>
        public static bool IsAccommodation(int pProductID)
        {
            // For a product not in Products, GetProductTypeID gives -1, which is looked up like
            // any other type ID. If no type matches, the result is false.
            int lTypeID = GetProductTypeID(pProductID);
            SdhProductType lType = ProductTypes.Find(t => t.ProductTypeID == lTypeID);
            return lType != null && lType.IsAccommodation;
        }

        /// <summary>
        /// True for an amount that shows as zero with two decimals.
        /// </summary>
        public static bool IsZero(decimal pValue)
        {
            // Math.Round on a decimal rounds halves to even: 0.005 becomes 0.00 and counts as
            // zero, while 0.015 becomes 0.02 and does not. -0.004 also counts as zero.
            return Math.Round(pValue, 2) == 0;
        }

        /// <summary>
        /// The name of the payment type, or "" for one not in PaymentTypes.
        /// </summary>
        public static string GetPaymentTypeName(int pPaymentTypeID)
        {
            SdlPaymentType lType = PaymentTypes.Find(p => p.PaymentTypeID == pPaymentTypeID);
            return lType == null ? "" : lType.Name;
        }
    }

    /// <summary>
    /// SdlCache.ListIsNullOrEmpty and SdlCache.IsZero as extension methods.
    /// </summary>
    public static class SdlCacheExtensions
    {
        public static bool ListIsNullOrEmpty<T>(this List<T> pList)
        {
            // List<T> implements ICollection, so it reaches the non-generic overload, and both
            // forms share one rule.
            return SdlCache.ListIsNullOrEmpty(pList);
        }

        public static bool IsZero(this decimal pValue)
        {
            return SdlCache.IsZero(pValue);
        }
    }
}
