/*
 * Exposes reporting, point-of-sale lookups, reservation lock and document tracking, HTML bookmark
 * filling, guest registration and online ordering setup, fiscal device signing and channel
 * management as Web API actions on one controller. Each action builds or calls a domain object and
 * hands its result back for serialization. Each action wraps its call in the same try/catch, which
 * turns an ApplicationException into a plain Exception with the same message; other exception
 * types pass through unchanged. Before any action runs, the ReloadCacheActionFilter on the
 * controller may pick a venue from an "x-VenueID" header, starts the database layer on first use,
 * may reset the database server cache on POST, PUT and DELETE, and clears SdlCache. Actions that
 * take object[] expect positional arguments whose text forms are JSON or numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.Controllers;
using TorteBex.FrontDesk;
using TorteBex.Reservations;
using BelraBex;
using Newtonsoft.Json;

namespace WEBHOST
{
  [Attributes.ReloadCacheActionFilter]
  public partial class WEBController : ApiController
  {

    #region Reports
    /// <summary>
    /// Web API binds the simple pStartDate, pEndDate and Boolean arguments from the query string
    /// and the complex ArrivalDepartStruct from the request body, so this action takes POST. A new
    /// ArrivalsAndDepartures is built on each call, so no report state is kept between requests.
    /// </summary>
    [HttpPost]
    public object GenerateArrivalsAndDeparturesReport(DateTime pStartDate, DateTime pEndDate, Boolean pArrival, Boolean pDeparture, Boolean pCheckResStatus, ArrivalDepartStruct pArrivalDepartStruct)
    {
      // Only ApplicationException is caught below; an exception of any other type thrown by the
      // report leaves the action unchanged and reaches the framework's own error handling.
      try
      {
        ArrivalsAndDepartures mArrivalDeparture = new ArrivalsAndDepartures();
        return mArrivalDeparture.ArrivalsAndDeparturesReport(pStartDate, pEndDate, pArrival, pDeparture, pCheckResStatus, pArrivalDepartStruct);
      }
      catch (ApplicationException _err)
      {
        // The new Exception gets the caught exception's message and its InnerException, not the
        // caught exception itself, so the ApplicationException's own stack trace is not attached.
        // The client sees the message and whatever deeper cause it wrapped. The same rethrow
        // appears in every action of this controller.
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// pVoucher comes from the query string and is passed as given, empty or not. pResVoucherStruct
    /// is read from the body, which is why the action is a POST.
    /// </summary>
    [HttpPost]
    public object GenerateReservationByVoucherReport(DateTime pStartDate, DateTime pEndDate, string pVoucher, ResVoucherStruct pResVoucherStruct)
    {
      try
      {
        // The report object is created per request, and its result goes back typed as object, so
        // the client receives whatever shape the report returns.
        ReservationByVoucher mResVoucherReport = new ReservationByVoucher();
        return mResVoucherReport.ReservationByVoucherReport(pStartDate, pEndDate, pVoucher, pResVoucherStruct);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The Boolean's query-string key is literally mInclConfRes, because Web API matches query keys
    /// to parameter names. It is passed third to ReservationByPayPercentageReport.
    /// </summary>
    [HttpGet]
    public object GenerateReservationByPayPercentageReport(DateTime pStartDate, DateTime pEndDate, Boolean mInclConfRes)
    {
      try
      {
        // Only the date range and this one flag reach the report; no status or column flags are
        // taken here, unlike the reservation list family below.
        ReservationByPayPercentage mResByPayPercentageReport = new ReservationByPayPercentage();
        return mResByPayPercentageReport.ReservationByPayPercentageReport(pStartDate, pEndDate, mInclConfRes);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Takes a date range plus twenty-four Booleans. None of them has a default value, so Web API
    /// action selection needs every one of them in the query string, and a request missing any flag
    /// will not match this action.
    /// </summary>
    [HttpGet]
    public object GenerateReservationListReport(DateTime pStartDate, DateTime pEndDate, 
                                                 Boolean mTentative,
                                                 Boolean mInHouse, 
                                                 Boolean mProvisional, 
                                                 Boolean mActiveOut, 
                                                 Boolean mConfirmed, 
                                                 Boolean mCheckedOut, 
                                                 Boolean mArrival, 
                                                 Boolean mArrivalAndStayOver, 
                                                 Boolean mCaptureDate, 
                                                 Boolean mDeparture, 
                                                 Boolean mNationality, 
                                                 Boolean mBusSource, 
                                                 Boolean mCarReg, 
                                                 Boolean mBookedBy, 
                                                 Boolean mResText1, 
                                                 Boolean mResType, 
                                                 Boolean mResText2, 
                                                 Boolean mRemarks, 
                                                 Boolean mEta, 
                                                 Boolean mEtd, 
                                                 Boolean mProvince, 
                                                 Boolean mPayResp, 
                                                 Boolean mDiscount, 
                                                 Boolean mResStatus)
    {
      try
      {
        // A fresh ReservationList is built per request, so flags from one call never leak into the
        // next.
        ReservationList mResList = new ReservationList();
        // Arguments are positional. Two Booleans swapped here would still compile and quietly
        // change the report, so this list must stay in the order of ReservationListReport's
        // signature.
        return mResList.ReservationListReport
              (pStartDate, 
               pEndDate, 
               mTentative, 
               mInHouse, 
               mProvisional, 
               mActiveOut, 
               mConfirmed, 
               mCheckedOut, 
               mArrival, 
               mArrivalAndStayOver, 
               mCaptureDate, 
               mDeparture, 
               mNationality, 
               mBusSource, 
               mCarReg, 
               mBookedBy, 
               mResText1, 
               mResType, 
               mResText2, 
               mRemarks, 
               mEta,
               mEtd,
               mProvince, 
               mPayResp, 
               mDiscount, 
               mResStatus);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Takes the same twenty-four flags, in the same order as GenerateReservationListReport,
    /// followed by the int mSelectedRate. All twenty-five must be in the query string for the
    /// action to match.
    /// </summary>
    [HttpGet]
    public object GenerateReservationByRateReport(DateTime pStartDate, DateTime pEndDate,
                                                   Boolean mTentative, 
                                                   Boolean mInHouse, 
                                                   Boolean mProvisional,
                                                   Boolean mActiveOut, 
                                                   Boolean mConfirmed, 
                                                   Boolean mCheckedOut, 
                                                   Boolean mArrival, 
                                                   Boolean mArrivalAndStayOver, 
                                                   Boolean mCaptureDate, 
                                                   Boolean mDeparture, 
                                                   Boolean mNationality, 
                                                   Boolean mBusSource, 
                                                   Boolean mCarReg, 
                                                   Boolean mBookedBy, 
                                                   Boolean mResText1, 
                                                   Boolean mResType, 
                                                   Boolean mResText2, 
                                                   Boolean mRemarks, 
                                                   Boolean mEta,
                                                   Boolean mEtd,
                                                   Boolean mProvince, 
                                                   Boolean mPayResp, 
                                                   Boolean mDiscount, 
                                                   Boolean mResStatus, 
                                                   int mSelectedRate)
    {
      try
      {
        // A new ReservationByRate is made for each call; the rate filter lives only in the
        // argument list, not in the object.
        ReservationByRate mResByRate = new ReservationByRate();
        // mSelectedRate goes last, after mResStatus, in the same position it has in this action's
        // own signature.
        return mResByRate.ReservationByRateReport
                 (pStartDate, 
                  pEndDate, 
                  mTentative, 
                  mInHouse, 
                  mProvisional,
                  mActiveOut, 
                  mConfirmed, 
                  mCheckedOut, 
                  mArrival, 
                  mArrivalAndStayOver, 
                  mCaptureDate, 
                  mDeparture, 
                  mNationality, 
                  mBusSource, 
                  mCarReg, 
                  mBookedBy, 
                  mResText1, 
                  mResType, 
                  mResText2, 
                  mRemarks,
                  mEta,
                  mEtd,
                  mProvince, 
                  mPayResp, 
                  mDiscount, 
                  mResStatus,
                  mSelectedRate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Takes the same flag set as the list and rate reports. The extra int is mResReason, which
    /// takes the place of the rate filter.
    /// </summary>
    [HttpGet]
    public object GenerateReservationByReasonReport(DateTime pStartDate, DateTime pEndDate,
                                                     Boolean mTentative, 
                                                     Boolean mInHouse, 
                                                     Boolean mProvisional, 
                                                     Boolean mActiveOut, 
                                                     Boolean mConfirmed, 
                                                     Boolean mCheckedOut, 
                                                     Boolean mArrival, 
                                                     Boolean mArrivalAndStayOver, 
                                                     Boolean mCaptureDate, 
                                                     Boolean mDeparture, 
                                                     Boolean mNationality, 
                                                     Boolean mBusSource, 
                                                     Boolean mCarReg, 
                                                     Boolean mBookedBy, 
                                                     Boolean mResText1, 
                                                     Boolean mResType, 
                                                     Boolean mResText2, 
                                                     Boolean mRemarks, 
                                                     Boolean mEta,
                                                     Boolean mEtd,
                                                     Boolean mProvince, 
                                                     Boolean mPayResp, 
                                                     Boolean mDiscount, 
                                                     Boolean mResStatus, 
                                                     int mResReason)
    {
      try
      {
        // The reason filter is passed through unchanged; this controller applies no check to it,
        // such as a range check.
        ReservationByReason mResByReason = new ReservationByReason();
        // mResReason is the twenty-seventh and last argument, matching its place in this action's
        // signature.
        return mResByReason.ReservationByReasonReport
                  (pStartDate, 
                   pEndDate, 
                   mTentative, 
                   mInHouse, 
                   mProvisional, 
                   mActiveOut, 
                   mConfirmed, 
                   mCheckedOut, 
                   mArrival, 
                   mArrivalAndStayOver, 
                   mCaptureDate, 
                   mDeparture, 
                   mNationality, 
                   mBusSource, 
                   mCarReg, 
                   mBookedBy, 
                   mResText1, 
                   mResType, 
                   mResText2, 
                   mRemarks, 
                   mEta,
                   mEtd,
                   mProvince, 
                   mPayResp, 
                   mDiscount, 
                   mResStatus, 
                   mResReason);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Takes the same twenty-four flags as the reservation list report and no extra filter. The
    /// query must still carry all of them for the action to match.
    /// </summary>
    [HttpGet]
    public object GenerateOwnWebsiteReport(DateTime pStartDate, DateTime pEndDate, 
                                            Boolean mTentative, 
                                            Boolean mInHouse, 
                                            Boolean mProvisional, 
                                            Boolean mActiveOut, 
                                            Boolean mConfirmed, 
                                            Boolean mCheckedOut, 
                                            Boolean mArrival, 
                                            Boolean mArrivalAndStayOver, 
                                            Boolean mCaptureDate, 
                                            Boolean mDeparture, 
                                            Boolean mNationality, 
                                            Boolean mBusSource, 
                                            Boolean mCarReg, 
                                            Boolean mBookedBy, 
                                            Boolean mResText1, 
                                            Boolean mResType, 
                                            Boolean mResText2, 
                                            Boolean mRemarks, 
                                            Boolean mEta,
                                            Boolean mEtd,
                                            Boolean mProvince, 
                                            Boolean mPayResp, 
                                            Boolean mDiscount, 
                                            Boolean mResStatus)
    {
      try
      {
        // A new OwnWebsite object serves each request; the flags are passed straight to
        // OwnWebsiteReport.
        OwnWebsite mOwnWebsite = new OwnWebsite();
        // The flags keep the declared order, ending with mProvince, mPayResp, mDiscount and
        // mResStatus.
        return mOwnWebsite.OwnWebsiteReport
                (pStartDate, 
                 pEndDate, 
                 mTentative, 
                 mInHouse, 
                 mProvisional, 
                 mActiveOut, 
                 mConfirmed, 
                 mCheckedOut, 
                 mArrival, 
                 mArrivalAndStayOver, 
                 mCaptureDate, 
                 mDeparture, 
                 mNationality, 
                 mBusSource, 
                 mCarReg, 
                 mBookedBy, 
                 mResText1, 
                 mResType, 
                 mResText2, 
                 mRemarks, 
                 mEta,
                 mEtd,
                 mProvince,
                 mPayResp,
                 mDiscount,
                 mResStatus);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// pEmployee comes from the query string. The struct is written with its full
    /// TorteBex.Reservations namespace and, being complex, is bound from the POST body.
    /// </summary>
    [HttpPost]
    public object GenerateReservationByEmployeeReport(DateTime pStartDate, DateTime pEndDate, int pEmployee, TorteBex.Reservations.ResEmployeeStruct pResEmployeeStruct)
    {
      try
      {
        // Both the employee id and the struct reach ReservationByEmployeeReport unchanged.
        ReservationByEmployee mResEmployee = new ReservationByEmployee();
        return mResEmployee.ReservationByEmployeeReport(pStartDate, pEndDate, pEmployee, pResEmployeeStruct);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// pFilter is a single Boolean passed third; its meaning rests with
    /// BookingsAndCancellationsReport.
    /// </summary>
    [HttpGet]
    public object GenerateBookingsAndCancellationsReport(DateTime pStartDate, DateTime pEndDate, Boolean pFilter)
    {
      try
      {
        BookingsAndCancellations mBookingsAndCancellations = new BookingsAndCancellations();
        return mBookingsAndCancellations.BookingsAndCancellationsReport(pStartDate, pEndDate, pFilter);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The type comes from TorteBex.Companies, and its entry point is named Generate rather than
    /// following the ...Report naming of the other reports.
    /// </summary>
    [HttpGet]
    public object GenerateActiveCompanyInvoicesReport(DateTime pStartDate, DateTime pEndDate, Boolean pByEffective)
    {
      try
      {
        TorteBex.Companies.ActiveCompanyInvoices mActiveCompanyInvoices = new TorteBex.Companies.ActiveCompanyInvoices();
        // pByEffective is passed as the third argument with the date range.
        return mActiveCompanyInvoices.Generate(pStartDate, pEndDate, pByEffective);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The order of the flags differs from GenerateArrivalsAndDeparturesReport: here the status
    /// flag comes first, then arrivals, then departures. Callers of both actions must not reuse one
    /// argument order for the other.
    /// </summary>
    [HttpGet]
    public object GenerateArrivalsDeparturesCustomReport(DateTime pStartDate, DateTime pEndDate, Boolean pResStatus, Boolean pArrivals, Boolean pDepartures)
    {
      try
      {
        ArrivalsDeparturesCustom mArrivalsDeparturesCustom = new ArrivalsDeparturesCustom();
        // The flags go to ArrivalsDeparturesCustomReport in the same order as this signature.
        return mArrivalsDeparturesCustom.ArrivalsDeparturesCustomReport(pStartDate, pEndDate, pResStatus, pArrivals, pDepartures);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Only a date range is taken; any further filtering happens inside CateringForecastReport.
    /// </summary>
    [HttpGet]
    public object GenerateCateringForecastReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        CateringForecast mCateringForecast = new CateringForecast();
        return mCateringForecast.CateringForecastReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// A date range is the only input to the group pax list.
    /// </summary>
    [HttpGet]
    public object GenerateGroupPaxListReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        GroupPaxList mGroupPaxList = new GroupPaxList();
        return mGroupPaxList.GroupPaxListReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Online guest comments are selected by the date range alone.
    /// </summary>
    [HttpGet]
    public object GenerateGuestOnlineCommentsReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        GuestOnlineComments mGuestOnlineComments = new GuestOnlineComments();
        return mGuestOnlineComments.GuestOnlineCommentsReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// pDetailed is the only switch the meal plan report receives besides the range.
    /// </summary>
    [HttpGet]
    public object GenerateMealPlanReport(DateTime pStartDate, DateTime pEndDate, Boolean pDetailed)
    {
      try
      {
        MealPlan mMealPlan = new MealPlan();
        return mMealPlan.MealPlanReport(pStartDate, pEndDate, pDetailed);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Quote emails are filtered by the date range alone.
    /// </summary>
    [HttpGet]
    public object GenerateQuoteEmailsReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        QuoteEmails mQuoteEmails = new QuoteEmails();
        return mQuoteEmails.QuoteEmailsReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// pInactive is passed third to QuotesReport along with the range.
    /// </summary>
    [HttpGet]
    public object GenerateQuotesReport(DateTime pStartDate, DateTime pEndDate, Boolean pInactive)
    {
      try
      {
        Quotes mQuotes = new Quotes();
        return mQuotes.QuotesReport(pStartDate, pEndDate, pInactive);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The SMS report takes only a range, and the result comes from the SMS object's QuotesReport
    /// method.
    /// </summary>
    [HttpGet]
    public object GenerateSMSReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        SMS mSMS = new SMS();
        return mSMS.QuotesReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The four user tracking actions share this shape of range plus pEmployeeID, each on its own
    /// report class. Each class is made new per request.
    /// </summary>
    [HttpGet]
    public object GenerateUserTrackingNewReservationsReport(DateTime pStartDate, DateTime pEndDate, int pEmployeeID)
    {
      try
      {
        UserTrackingNewReservations mUserTracking = new UserTrackingNewReservations();
        return mUserTracking.UserTrackingNewReservationsReport(pStartDate, pEndDate, pEmployeeID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The same range and employee arguments, sent to the cancelled reservations tracker.
    /// </summary>
    [HttpGet]
    public object GenerateUserTrackingCancelledReservationsReport(DateTime pStartDate, DateTime pEndDate, int pEmployeeID)
    {
      try
      {
        UserTrackingCancelledReservations mUserTracking = new UserTrackingCancelledReservations();
        return mUserTracking.UserTrackingCancelledReservationsReport(pStartDate, pEndDate, pEmployeeID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The same range and employee arguments, sent to the new transactions tracker.
    /// </summary>
    [HttpGet]
    public object GenerateUserTrackingNewTransactionsReport(DateTime pStartDate, DateTime pEndDate, int pEmployeeID)
    {
      try
      {
        UserTrackingNewTransactions mUserTracking = new UserTrackingNewTransactions();
        return mUserTracking.UserTrackingNewTransactionsReport(pStartDate, pEndDate, pEmployeeID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The same range and employee arguments, sent to the reversed transactions tracker.
    /// </summary>
    [HttpGet]
    public object GenerateUserTrackingReversedTransactionsReport(DateTime pStartDate, DateTime pEndDate, int pEmployeeID)
    {
      try
      {
        UserTrackingReversedTransactions mUserTracking = new UserTrackingReversedTransactions();
        return mUserTracking.UserTrackingReversedTransactionsReport(pStartDate, pEndDate, pEmployeeID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Active reservations are selected by the date range only.
    /// </summary>
    [HttpGet]
    public object GenerateActiveReservationsReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        ActiveReservations mActiveReservations = new ActiveReservations();
        return mActiveReservations.ActiveReservationsReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Unlike GenerateOutstandingBalancesReport, this action takes no dates; pReservationStatus is
    /// the whole filter.
    /// </summary>
    [HttpGet]
    public object GenerateAllOutstandingBalancesReport(int pReservationStatus)
    {
      try
      {
        AllOutstandingBalances mAllOutstandingBalances = new AllOutstandingBalances();
        return mAllOutstandingBalances.AllOutstandingBalancesReport(pReservationStatus);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The cancelled-percentage report receives only the date range.
    /// </summary>
    [HttpGet]
    public object GenerateCancelledPercentageReservationsReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        CancelledPercentageReservations mCancelledPercentage = new CancelledPercentageReservations();
        return mCancelledPercentage.CancelledPercentageReservationsReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The cancelled reservations report receives only the date range.
    /// </summary>
    [HttpGet]
    public object GenerateCancelledReservationsReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        CancelledReservations mCancelledReservations = new CancelledReservations();
        return mCancelledReservations.CancelledReservationsReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// mPayments and mExtras are query keys under those exact names and are passed in that order
    /// after the range.
    /// </summary>
    [HttpGet]
    public object GenerateCRSTransactionsReport(DateTime pStartDate, DateTime pEndDate, Boolean mPayments, Boolean mExtras)
    {
      try
      {
        CRSTransactions mCRSTransactions = new CRSTransactions();
        return mCRSTransactions.CRSTransactionsReport(pStartDate, pEndDate, mPayments, mExtras);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// History and forecast take a single date range.
    /// </summary>
    [HttpGet]
    public object GenerateHistoryAndForecastReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        HistoryAndForecast mHistoryAndForecast = new HistoryAndForecast();
        return mHistoryAndForecast.HistoryAndForecastReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Takes no parameters at all, so the report depends only on what InHouseGuestBalanceReport
    /// reads at the time of the call.
    /// </summary>
    [HttpGet]
    public object GenerateInHouseGuestBalanceReport()
    {
      try
      {
        InHouseGuestBalance mInHouseGuestBalance = new InHouseGuestBalance();
        return mInHouseGuestBalance.InHouseGuestBalanceReport();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Newly created records are filtered by the date range only.
    /// </summary>
    [HttpGet]
    public object GenerateNewlyCreatedReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        NewlyCreated mNewlyCreated = new NewlyCreated();
        return mNewlyCreated.NewlyCreatedReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// No-shows are filtered by the date range only.
    /// </summary>
    [HttpGet]
    public object GenerateNoShowsReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        NoShows mNoShows = new NoShows();
        return mNoShows.NoShowsReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Takes the same int status filter as GenerateAllOutstandingBalancesReport, plus the date
    /// range.
    /// </summary>
    [HttpGet]
    public object GenerateOutstandingBalancesReport(DateTime pStartDate, DateTime pEndDate, int pReservationStatus)
    {
      try
      {
        OutstandingBalances mOutstandingBalances = new OutstandingBalances();
        return mOutstandingBalances.OutstandingBalancesReport(pStartDate, pEndDate, pReservationStatus);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Reservation contacts are filtered by the date range only.
    /// </summary>
    [HttpGet]
    public object GenerateReservationContactReport(DateTime pStartDate, DateTime pEndDate)
    {
      try
      {
        ReservationContact mReservationContact = new ReservationContact();
        return mReservationContact.ReservationContactReport(pStartDate, pEndDate);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The int status comes from the query string and ResStatusStruct from the POST body, and both
    /// are passed straight through.
    /// </summary>
    [HttpPost]
    public object GenerateReservationByStatusReport(DateTime pStartDate, DateTime pEndDate, int pReservationStatus, ResStatusStruct pResStatusStruct)
    {
      try
      {
        ReservationByStatus mResByStatus = new ReservationByStatus();
        return mResByStatus.ReservationByStatusReport(pStartDate, pEndDate, pReservationStatus, pResStatusStruct);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// pProductTypeID narrows the revenue report; it goes third, after the range.
    /// </summary>
    [HttpGet]
    public object GenerateReservationsRevenueReport(DateTime pStartDate, DateTime pEndDate, int pProductTypeID)
    {
      try
      {
        ReservationsRevenue mReservationsRevenue = new ReservationsRevenue();
        return mReservationsRevenue.ReservationsRevenueReport(pStartDate, pEndDate, pProductTypeID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }
    #endregion


    #region LordaliaPOS

    /// <summary>
    /// The point-of-sale lookups call static StandalonePOS methods and return their lists directly.
    /// The same static class serves each of these actions.
    /// </summary>
    [HttpGet]
    public List<POSTerminal> GetPOSTerminals()
    {
      try
      {
        return StandalonePOS.GetPOSTerminals();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<POSRate> GetPOSRates()
    {
      try
      {
        return StandalonePOS.GetPOSRates();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Categories are the only point-of-sale lookup narrowed by a terminal id; the subcategory,
    /// product, modifier and user lists come back without any filter from this controller.
    /// </summary>
    [HttpGet]
    public List<POSCategory> GetPOSCategories(int pPOSTerminalID)
    {
      try
      {
        return StandalonePOS.GetPOSCategories(pPOSTerminalID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Subcategories are returned in full, not narrowed by the category list above.
    /// </summary>
    [HttpGet]
    public List<POSSubCategory> GetPOSSubCategories()
    {
      try
      {
        return StandalonePOS.GetPOSSubCategories();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Products are returned in full; the client relates them to categories itself.
    /// </summary>
    [HttpGet]
    public List<POSProduct> GetPOSProducts()
    {
      try
      {
        return StandalonePOS.GetPOSProducts();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Modifiers are returned as a full list.
    /// </summary>
    [HttpGet]
    public List<POSModifier> GetPOSModifiers()
    {
      try
      {
        return StandalonePOS.GetPOSModifiers();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// POS users are returned as a full list.
    /// </summary>
    [HttpGet]
    public List<POSUser> GetPOSUsers()
    {
      try
      {
        return StandalonePOS.GetPOSUsers();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    #endregion

    #region getclassfromJSon
    /// <summary>
    /// Deserializes JSON text into T with JavaScriptSerializer, and returns it typed as object, so
    /// callers must cast back to T. A null pJSon throws NullReferenceException at the Replace call,
    /// before any parsing.
    /// </summary>
    private object getClassFromJSon<T>(String pJSon)
    {
      // Rewrites each "[null]" anywhere in the text, including inside string values, to "[]". For
      // example {"Items":[null]} becomes {"Items":[]}, so a list holding one null becomes an empty
      // list.
      pJSon = pJSon.Replace(@"[null]", @"[]");
      // MaxJsonLength is raised to 50,000,000 characters; longer input makes Deserialize fail
      // instead of returning a partial object.
      return new System.Web.Script.Serialization.JavaScriptSerializer() { MaxJsonLength = 50000000 }.Deserialize<T>(pJSon);
    }
    #endregion

    #region Reservation soft-locks, documents, bookmarks, guest registration, online ordering areas, ESD
    /// <summary>
    /// pRes is bound from the body and the three simple values from the query string. The Boolean
    /// answer of GarletorOpenReservations.ReservationExist is returned as is. This URL is also on
    /// the ReloadCacheActionFilter's list of POSTs that should not reset the server cache.
    /// </summary>
    [HttpPost]
    public bool ReservationExist(SdhReservation pRes, int pUserID, Boolean pResetToActive, int pActiveUserID)
    {
      try
      {
        // The static tracker holds the open-reservation entries, so all requests share its state
        // rather than each controller instance having its own.
        return GarletorOpenReservations.ReservationExist(pRes, pUserID, pResetToActive, pActiveUserID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Returns the int the open-reservation tracker gives for the reservation or group reservation,
    /// with pActiveUserID passed as the third argument.
    /// </summary>
    [HttpGet]
    public int GetUserID(int pResID, int pGroupResID, int pActiveUserID)
    {
      try
      {
        return GarletorOpenReservations.GetUserID(pResID, pGroupResID, pActiveUserID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Answers from the same static tracker, by reservation id and group reservation id only, with
    /// no user argument.
    /// </summary>
    [HttpGet]
    public bool MayRightClickOnOpenRes(int pResID, int pGroupResID)
    {
      try
      {
        return GarletorOpenReservations.MayRightClickOnOpenRes(pResID, pGroupResID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The returned true is constant: success is only implied by reaching the return, and a failure
    /// shows up only as an error response.
    /// </summary>
    [HttpPost]
    public bool RemoveReservation(int pResID, int pUserID)
    {
      try
      {
        // The entry is removed by reservation id together with the user id; the filter lists this
        // URL among POSTs that skip the server cache reset.
        GarletorOpenReservations.RemoveReservation(pResID, pUserID);
        return true;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Clears every tracked entry for pActiveUserID in the static tracker, then answers with a
    /// constant true.
    /// </summary>
    [HttpPost]
    public bool RemoveUserReservations(int pActiveUserID)
    {
      try
      {
        GarletorOpenReservations.RemoveUserReservations(pActiveUserID);
        return true;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Takes no arguments and clears the whole tracker for all users; the true answer is constant.
    /// </summary>
    [HttpPost]
    public bool RemoveAllReservations()
    {
      try
      {
        GarletorOpenReservations.RemoveAllReservations();
        return true;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Unlike the Remove actions, this one returns the Boolean that
    /// GarletorChangedRooms.AddChangedRoom reports.
    /// </summary>
    [HttpPost]
    public bool AddChangedRoom(int pReservationID, int pOldProductID, int pNewProductID)
    {
      try
      {
        return GarletorChangedRooms.AddChangedRoom(pReservationID, pOldProductID, pNewProductID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The ReservationDocuments constructor takes the id and is expected to fill the object. The
    /// constructed instance itself is serialized back to the client.
    /// </summary>
    [HttpGet]
    public ReservationDocuments LoadReservationDocuments(int pReservationID)
    {
      try
      {
        return new ReservationDocuments(pReservationID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// The posted object is bound from the body, and its own Save call decides the Boolean result.
    /// </summary>
    [HttpPost]
    public bool SaveReservationDocuments(ReservationDocuments pReservationDocuments)
    {
      try
      {
        return pReservationDocuments.Save();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Static helper on ReservationDocuments, keyed by reservation id; the answer is always true
    /// once the call returns.
    /// </summary>
    [HttpPost]
    public bool SetEGuestSent(int pReservationID)
    {
      try
      {
        ReservationDocuments.SetEGuestSent(pReservationID);
        return true;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Keyed by reservation id like SetEGuestSent; the true answer carries no information beyond
    /// success.
    /// </summary>
    [HttpPost]
    public bool SetEGuestRecieved(int pReservationID)
    {
      try
      {
        ReservationDocuments.SetEGuestRecieved(pReservationID);
        return true;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Calls ReservationDocuments.SetAutoCancelSent and answers true when it returns without
    /// throwing.
    /// </summary>
    [HttpPost]
    public bool SetAutoCancelSent(int pReservationID)
    {
      try
      {
        ReservationDocuments.SetAutoCancelSent(pReservationID);
        return true;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// Calls ReservationDocuments.SetDepositInvoiceSent and answers true when it returns without
    /// throwing.
    /// </summary>
    [HttpPost]
    public bool SetDepositInvoiceSent(int pReservationID)
    {
      try
      {
        ReservationDocuments.SetDepositInvoiceSent(pReservationID);
        return true;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    /// <summary>
    /// pSent is optional: when the query omits it, true is used, so a caller must send pSent=false
    /// explicitly to pass false.
    /// </summary>
    [HttpPost]
    public bool SetConfirmationSent(int pReservationID, Boolean pSent = true)
    {
      try
      {
        ReservationDocuments.SetConfirmationSent(pReservationID, pSent);
        return true;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    // pObject: the HTML text, Enums.HTMLDocType, the SdhReservation, the SdhTransaction.sTransDispInfo lines, pAccID, pCntID, pInvoiceID
    [HttpPost]
    public string LoadHTMLDocWithVariables(object[] pObject)
    {
      try
      {
        // Positions 0, 2 and 3 are read through ToString, and 2 and 3 then go to Newtonsoft, so
        // their text must be JSON. Positions 1, 4, 5 and 6 go through Convert.ToInt32, which turns
        // a null element into 0. The enum cast does not check that the number is a defined
        // HTMLDocType. An array shorter than seven throws IndexOutOfRangeException, which the
        // ApplicationException handler does not catch.
        return new BookmarkClass().DoBookmarks(pObject[0].ToString(), (BelraBex.Enums.HTMLDocType)Convert.ToInt32(pObject[1]),
                                               JsonConvert.DeserializeObject<SdhReservation>(pObject[2].ToString()),
                                               JsonConvert.DeserializeObject<List<SdhTransaction.sTransDispInfo>>(pObject[3].ToString()),
                                               Convert.ToInt32(pObject[4]), Convert.ToInt32(pObject[5]), Convert.ToInt32(pObject[6]));
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    // pObject: the HTML text, Enums.HTMLDocType, the SdhReservation, the SdhTransaction.sTransDispInfo lines, pBalance, pUnAllocated, the SdhDebtor, pStartDate, pEndDate, SdhHTMLDoc.StatementType
    [HttpPost]
    public string DoStatementBookmarks(object[] pObject)
    {
      try
      {
        // Ten positions are read. Positions 4 and 5 become decimals. Positions 7 and 8 go through
        // Convert.ToDateTime, which parses string text with the server's current culture. Position
        // 9 is cast to StatementType after Convert.ToInt32. Positions 2, 3 and 6 must hold JSON
        // text for SdhReservation, the transaction lines and SdhDebtor.
        return new BookmarkClass().DoStatementBookmarks(pObject[0].ToString(), (BelraBex.Enums.HTMLDocType)Convert.ToInt32(pObject[1]),
                                                        JsonConvert.DeserializeObject<SdhReservation>(pObject[2].ToString()),
                                                        JsonConvert.DeserializeObject<List<SdhTransaction.sTransDispInfo>>(pObject[3].ToString()),
                                                        Convert.ToDecimal(pObject[4]), Convert.ToDecimal(pObject[5]),
                                                        JsonConvert.DeserializeObject<SdhDebtor>(pObject[6].ToString()),
                                                        Convert.ToDateTime(pObject[7]), Convert.ToDateTime(pObject[8]), (SdhHTMLDoc.StatementType)Convert.ToInt32(pObject[9]));
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    // pObject: the HTML text. Answers each tag parsed: its name with its attributes, and the tag rebuilt.
    [HttpPost]
    public List<KeyValuePair<BaseClasses.AttributeList, string>> ParseHTMLTags(object[] pObject)
    {
      try
      {
        // Collects one pair per tag: the key is the parser's GetTag() result and the value is
        // BuildTag()'s rebuilt text.
        List<KeyValuePair<BaseClasses.AttributeList, string>> lTags = new List<KeyValuePair<BaseClasses.AttributeList, string>>();
        ParseHTML lParse = new ParseHTML();
        // Only pObject[0] is used; further elements are ignored. A null first element throws
        // NullReferenceException before parsing starts.
        lParse.Source = pObject[0].ToString();
        // The loop ends only when Eof() reports true, so it relies on each Parse() call moving the
        // parser forward.
        while (!lParse.Eof())
        {
          // Only iterations where Parse() returns the null character add an entry; any other
          // returned character is skipped, and no text between tags is kept.
          if (lParse.Parse() == '\0')
          {
            lTags.Add(new KeyValuePair<BaseClasses.AttributeList, string>(lParse.GetTag(), lParse.BuildTag()));
          }
        }
        return lTags;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public SPMS2CRS.GuestRegistrationSetup LoadGuestRegistrationSetup()
    {
      try
      {
        // A new GuestRegistrationSetup is built, and only its RegistrationSetupInfo property, of
        // type SPMS2CRS.GuestRegistrationSetup, is returned.
        return new GuestRegistrationSetup().RegistrationSetupInfo;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool SaveSetupInfo(SPMS2CRS.GuestRegistrationSetup pRegistrationSetupInfo)
    {
      try
      {
        // Saving is static on GuestRegistrationSetup and takes the posted info; its Boolean goes
        // back unchanged.
        return GuestRegistrationSetup.SaveSetupInfo(pRegistrationSetupInfo);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public OnlineOrderingSupportedAreas LoadOnlineOrderingSupportedAreas()
    {
      try
      {
        // Load() must run before the object is returned; without it the client would receive the
        // object as the constructor left it.
        OnlineOrderingSupportedAreas mAreas = new OnlineOrderingSupportedAreas();
        mAreas.Load();
        return mAreas;
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool SaveOnlineOrderingSupportedAreas(OnlineOrderingSupportedAreas pAreas)
    {
      try
      {
        // The posted areas object saves itself, and Save's Boolean is the answer.
        return pAreas.Save();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    // Signs the invoice on the venue's ESD device (pExpTransID above 0: as a credit note) and returns it as stored afterwards.
    [HttpPost]
    public SdhInvoice SignInvoice(int pInvoiceID, int pExpTransID)
    {
      try
      {
        // The invoice is loaded by id and signed against SdlCache.ActiveVenue, with null as the
        // third argument. ActiveVenue is read after the filter's SdlCache.ResetAll for this
        // request.
        InspurESDInterface.SignInvoice(new SdhInvoice(pInvoiceID), pExpTransID, null, SdlCache.ActiveVenue);
        // Loads the invoice again by id, so the response shows what the signing stored instead of
        // the instance passed to SignInvoice.
        return new SdhInvoice(pInvoiceID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public BelraBex.Structs.ResponseStruct CheckESDStatus()
    {
      try
      {
        string mMessage;
        // The device status comes back as a Boolean, with the detail text in the out message. Both
        // are packed into one ResponseStruct, so the client gets the text even when the result is
        // false.
        Boolean mResult = InspurESDInterface.CheckESDStatus(SdlCache.ActiveVenue, out mMessage);
        return new BelraBex.Structs.ResponseStruct() { Result = mResult, MessageText = mMessage };
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }
    #endregion

    #region Channel management: channel property, channel rates, rooms and the own channel (006)
    [HttpGet]
    public ChannelManagement.ChannelManagementStructs.ChannelsStruct PullBookingComHotel(int pVenueID, int pChannelPropertyID, string pHotelCode)
    {
      try
      {
        string mMessage;
        // The out message is read into a local and dropped; the client gets only the returned
        // ChannelsStruct.
        return ChannelManagement.ChannelProperty.PullBookingComHotel(pVenueID, pChannelPropertyID, pHotelCode, out mMessage);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    // Answers with the property as kept: its id in ID.
    [HttpPost]
    public BelraBex.Structs.ResponseStruct UploadBookingComVenueInfo(ChannelManagement.Classes.ChannelProperty pChannelProperty, string pGeneralFirstname, string pGeneralLastname, [FromUri] List<string> pPaymentTypes, int pActiveUserID)
    {
      try
      {
        string mMessage;
        // The property is passed by ref, so UploadBookingComVenueInfo may change it or replace it.
        // pPaymentTypes is bound from the query string through [FromUri], while the property comes
        // from the body.
        Boolean mResult = ChannelManagement.ChannelProperty.UploadBookingComVenueInfo(ref pChannelProperty, pGeneralFirstname, pGeneralLastname, pPaymentTypes, pActiveUserID, out mMessage);
        // ChannelPropertyID is read after the call, so ID carries the value the upload left on the
        // property.
        return new BelraBex.Structs.ResponseStruct() { Result = mResult, MessageText = mMessage, ID = pChannelProperty.ChannelPropertyID };
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool UploadGalleryImages(List<SdlImage> pImages, int pVenueID, int pChannelPropertyID)
    {
      try
      {
        // Uploads a whole image list for one venue and channel property, returning the channel
        // layer's Boolean.
        return ChannelManagement.ChannelProperty.UploadGalleryImages(pImages, pVenueID, pChannelPropertyID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool DeleteGalleryImages(int pVenueID, int pChannelPropertyID)
    {
      try
      {
        // Deletes the gallery for the venue and channel property pair; no image ids are taken, so
        // the call is not narrowed to single images.
        return ChannelManagement.ChannelProperty.DeleteGalleryImages(pVenueID, pChannelPropertyID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool UploadGalleryImage(SdlImage pImage, int pVenueID, int pChannelPropertyID)
    {
      try
      {
        // Single-image form of UploadGalleryImages, with the same venue and property keys.
        return ChannelManagement.ChannelProperty.UploadGalleryImage(pImage, pVenueID, pChannelPropertyID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool UploadRoomTypeImage(SdlImage pImage, int pVenueID, int pProductTypeID, string pImageFieldName)
    {
      try
      {
        // pImageFieldName is passed through untouched to pick the room type's image field; no
        // check is done here.
        return ChannelManagement.ChannelProperty.UploadRoomTypeImage(pImage, pVenueID, pProductTypeID, pImageFieldName);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<SdlImage> LoadGalleryImages(int pVenueID, int pChannelPropertyID)
    {
      try
      {
        // Returns the gallery images stored for the venue and channel property pair.
        return ChannelManagement.ChannelProperty.LoadGalleryImages(pVenueID, pChannelPropertyID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    // Answers with the id of the property kept in ID.
    [HttpPost]
    public BelraBex.Structs.ResponseStruct SaveChannelPropertyInfo(ChannelManagement.Classes.ChannelProperty pChannelProperty)
    {
      try
      {
        string mMessage;
        int mChannelPropertyID;
        // Both the message and the new or existing property id come back through out parameters
        // and are copied into the ResponseStruct, with the id in ID.
        Boolean mResult = ChannelManagement.ChannelProperty.SaveChannelPropertyInfo(pChannelProperty, out mMessage, out mChannelPropertyID);
        return new BelraBex.Structs.ResponseStruct() { Result = mResult, MessageText = mMessage, ID = mChannelPropertyID };
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool SaveVenueAttractions(List<SdlAttractions> pAttractions)
    {
      try
      {
        // Attractions arrive as a list in the body; no venue id is passed separately.
        return ChannelManagement.ChannelProperty.SaveVenueAttractions(pAttractions);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool SaveVenueRestaurant(SdlRestaurant pRestaurant, int pVenueID)
    {
      try
      {
        // The restaurant comes from the body and the venue id from the query string.
        return ChannelManagement.ChannelProperty.SaveVenueRestaurant(pRestaurant, pVenueID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public BelraBex.Structs.ResponseStruct RemoveRoomTypeFromProperty(int pChannelPropertyID, int pProductTypeID)
    {
      try
      {
        string mMessage;
        // The message explains the Boolean result and goes back beside it.
        Boolean mResult = ChannelManagement.ChannelProperty.RemoveRoomTypeFromProperty(pChannelPropertyID, pProductTypeID, out mMessage);
        return new BelraBex.Structs.ResponseStruct() { Result = mResult, MessageText = mMessage };
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    // pObject: the ChannelManagement.Classes.WebRoomType, its BelraBex.Structs.RoomTypeImageStruct
    [HttpPost]
    public BelraBex.Structs.ResponseStruct UploadRoomTypeInfo(object[] pObject)
    {
      try
      {
        string mMessage;
        // Position 0 must hold WebRoomType JSON and position 1 RoomTypeImageStruct JSON, each read
        // through ToString. A missing position throws IndexOutOfRangeException, which is not
        // wrapped.
        Boolean mResult = ChannelManagement.ChannelProperty.UploadRoomTypeInfo(JsonConvert.DeserializeObject<ChannelManagement.Classes.WebRoomType>(pObject[0].ToString()),
                                                                  JsonConvert.DeserializeObject<BelraBex.Structs.RoomTypeImageStruct>(pObject[1].ToString()), out mMessage);
        return new BelraBex.Structs.ResponseStruct() { Result = mResult, MessageText = mMessage };
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool RemoveChannelProperty(int pChannelPropertyID, int pVenueID, string pPropertyName, int pActiveUserID)
    {
      try
      {
        // Property name and acting user are passed along with the ids; the Boolean comes straight
        // from the channel layer.
        return ChannelManagement.ChannelProperty.RemoveChannelProperty(pChannelPropertyID, pVenueID, pPropertyName, pActiveUserID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool UpdatePropertyHotelcode(int pChannelPropertyID, int pVenueID, string pPropertyName, string pOldHotelCode, string pHotelCode, int pActiveUserID)
    {
      try
      {
        // Both the old and new hotel codes are passed, leaving
        // ChannelProperty.UpdatePropertyHotelcode to act on the change between them.
        return ChannelManagement.ChannelProperty.UpdatePropertyHotelcode(pChannelPropertyID, pVenueID, pPropertyName, pOldHotelCode, pHotelCode, pActiveUserID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<BelraBex.Structs.ComboStruct> GetChannelRateSelection(int pVenueID, int pChannelID)
    {
      try
      {
        // Each Rates action builds a new ChannelManagement.Rates from the venue, the channel and
        // the constant -1 as third argument, then calls one method on it.
        return new ChannelManagement.Rates(pVenueID, pChannelID, -1).GetChannelRateSelection();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<BelraBex.Structs.RatesSetup> GetVenueChannelRates(int pVenueID, int pChannelID)
    {
      try
      {
        // Same construction as GetChannelRateSelection; this call returns RatesSetup entries
        // instead of combo items.
        return new ChannelManagement.Rates(pVenueID, pChannelID, -1).GetVenueChannelRates();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public bool UploadRateInfo(int pVenueID, int pChannelID, int pRateNameID, Boolean pOwnWebsiteChannel, int pActiveUserID)
    {
      try
      {
        // pOwnWebsiteChannel and the acting user go to UploadRateInfo together with the rate name
        // id.
        return new ChannelManagement.Rates(pVenueID, pChannelID, -1).UploadRateInfo(pRateNameID, pOwnWebsiteChannel, pActiveUserID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<ChannelManagement.Rates.UploadedRateRule> GetUploadedRateRules(int pProductTypeID, int pPublicRateID, int pVenueID, int pChannelID)
    {
      try
      {
        // A static lookup that needs all four keys: room type, public rate, venue and channel.
        return ChannelManagement.Rates.GetUploadedRateRules(pProductTypeID, pPublicRateID, pVenueID, pChannelID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpPost]
    public BelraBex.Structs.ResponseStruct UploadPolicySetups(List<ChannelManagement.Classes.WebRoomType.PolicySetup> pPolicies, Boolean pToBookingCom, int pVenueID, int pChannelPropertyID)
    {
      try
      {
        string mMessage;
        // pToBookingCom goes with the policies, and the message returns next to the Boolean
        // result.
        Boolean mResult = ChannelManagement.Rooms.UploadPolicySetups(pPolicies, pToBookingCom, pVenueID, pChannelPropertyID, out mMessage);
        return new BelraBex.Structs.ResponseStruct() { Result = mResult, MessageText = mMessage };
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<SPMS2CRS.SdlRoomType.RoomTypeFacility> GetAllRoomTypeFacilities()
    {
      try
      {
        // A static list of all room type facilities, taking no venue.
        return ChannelManagement.Rooms.GetAllRoomTypeFacilities();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public ChannelManagement.ChannelManagementStructs.InternetRoomTypeDetails GetInternetRoomTypeDetails(int pVenueID, int pProductTypeID)
    {
      try
      {
        // A static lookup by venue and product type.
        return ChannelManagement.Rooms.GetInternetRoomTypeDetails(pVenueID, pProductTypeID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<ChannelManagement.ChannelManagementStructs.RoomsSetup> GetVenueChannelRooms(int pVenueID, int pChannelID)
    {
      try
      {
        // Rooms is built per call from venue and channel before listing its channel rooms.
        return new ChannelManagement.Rooms(pVenueID, pChannelID).GetVenueChannelRooms();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<SdlAgent> GetLordaliaChannelAgents(int pVenueID, int pChannelID)
    {
      try
      {
        // Agents need a Lordalia instance built with venue and channel; the other Lordalia lookups
        // below are static and keyed by venue alone.
        return new ChannelManagement.Channels.Lordalia(pVenueID, pChannelID).GetAgents();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<ChannelManagement.Channels.Lordalia.RoomTypeDetails> GetLordaliaChannelRoomTypes(int pVenueID)
    {
      try
      {
        // A static room type list for the venue.
        return ChannelManagement.Channels.Lordalia.GetRoomTypes(pVenueID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<ChannelManagement.Channels.Lordalia.ExtraProductDetails> GetLordaliaChannelExtraProducts(int pVenueID)
    {
      try
      {
        // A static list of extra products for the venue.
        return ChannelManagement.Channels.Lordalia.GetExtraProducts(pVenueID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public ChannelManagement.Channels.Lordalia.LordaliaChannelImages GetLordaliaChannelImages(int pVenueID)
    {
      try
      {
        // A single image set object for the venue, not a list.
        return ChannelManagement.Channels.Lordalia.GetImages(pVenueID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<BelraBex.Structs.SemperSpecial> GetLordaliaChannelAllSpecials(int pVenueID)
    {
      try
      {
        // All specials for the venue, as SemperSpecial structs.
        return ChannelManagement.Channels.Lordalia.GetAllSpecials(pVenueID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<ChannelManagement.Classes.SdlChannelVenueSpecial> GetLordaliaChannelWebSpecials(int pVenueID)
    {
      try
      {
        // Web specials for the venue, as SdlChannelVenueSpecial entries.
        return ChannelManagement.Channels.Lordalia.GetWebSpecials(pVenueID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<ChannelManagement.Classes.WebRoomType.RoomTypeFacility> GetLordaliaChannelRoomTypeFacilities()
    {
      try
      {
        // Facility list with no venue argument, typed as WebRoomType.RoomTypeFacility, unlike
        // GetAllRoomTypeFacilities above.
        return ChannelManagement.Channels.Lordalia.GetAllRoomTypeFacilities();
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<ChannelManagement.Channels.Lordalia.LordaliaActiveSpecial> GetLordaliaChannelActiveSpecials(int pVenueID)
    {
      try
      {
        // Active specials for the venue.
        return ChannelManagement.Channels.Lordalia.GetActiveSpecials(pVenueID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }

    [HttpGet]
    public List<ChannelManagement.Classes.WebRoomType.PolicySetup> GetLordaliaChannelPolicySetups(int pVenueID, int pChannelPropertyID)
    {
      try
      {
        // Policy setups keyed by venue and channel property, the same type that UploadPolicySetups
        // accepts.
        return ChannelManagement.Channels.Lordalia.GetPolicySetups(pVenueID, pChannelPropertyID);
      }
      catch (ApplicationException _err)
      {
        throw new Exception(_err.Message, _err.InnerException);
      }
    }
    #endregion
  }
}

namespace WEBHOST.Attributes
{
  public class TrustRequestActionFilter : ActionFilterAttribute
  {
    public override void OnActionExecuting(HttpActionContext pActionContext)
    {
      // Setting Response inside OnActionExecuting makes Web API skip the action and send this 401
      // instead; nothing is set when the request passes.
      if (!TrustRequestActionFilterEvents.TrustedUserRequest(pActionContext.Request))
      {
        pActionContext.Response = new HttpResponseMessage(HttpStatusCode.Unauthorized);
      }
    }
  }

  public class TrustRequestActionFilterEvents
  {
    public static bool TrustedUserRequest(HttpRequestMessage pRequest)
    {
      try
      {
        // The checks run unless SdlCache reports a development PC, except for the one named
        // machine, where they run anyway. On any other development PC the method falls through to
        // false.
        if (!SdlCache.IsLordaliaDevelopmentPC() || System.Environment.MachineName.ToUpper() == "DEVBOX-PC")
        {
          #region Locations
          // A request with no Origin header never reaches the URL comparison, so it cannot be
          // trusted.
          if (pRequest.Headers.Contains("Origin"))
          {
            // Origin values are only logged; the decision below uses the request's own URI, not
            // the Origin.
            foreach (string mLocation in pRequest.Headers.GetValues("Origin"))
            {
              SBase.Utils.WriteLog("PATH - " + mLocation, SBase.Utils.LogType.LordaliaWEB);
            }

            // Uri.Authority includes a non-default port. For example, host "example:8080" with
            // path "/App/web/X" gives "example:8080/App/web/X", which would not match an entry
            // written without the port.
            String mURL = pRequest.RequestUri.Authority + pRequest.RequestUri.AbsolutePath;
            if (string.IsNullOrEmpty(mURL))
            {
              return false;
            }
            // Each entry is a host-and-path prefix without a scheme, in the same form as mURL.
            String[] mTrustedURL = {//*****DONT DELETE ANY TRUSTED URL*****
                                  //LORDALIA WEBSERVICES
                                  "services.reservations.example/LordaliaWEB/",
                                  //BACKUP URL
                                  "192.168.0.227/LordaliaWEBDebug/",

                                  //DEMO URL
                                  "192.168.0.227/LordaliaWEBDemo/",

                                  //DYNAMIC URL
                                   "dynamic.reservations.example/LordaliaWEBDebug/",
                                   "dynamic.reservations.example/LordaliaWEBDemo/"
              
              };
            List<String> mTrustedList = new List<string>();
            foreach (String mTrustedUrlString in mTrustedURL)
            {
              // Entries are lowered here and mURL is lowered in the test, so case in either never
              // decides a match.
              mTrustedList.Add(mTrustedUrlString.ToLower());
            }

            // A prefix match with StartsWith. For example,
            // "services.reservations.example/lordaliaweb/getposusers" is trusted through the first
            // entry, while the same path under another host matches nothing and returns false.
            return mTrustedList.Exists(t => mURL.ToLower().StartsWith(t));
          }
          else
          {
            // Only logs; control continues to the final return false.
            SBase.Utils.WriteLog("No Origin", SBase.Utils.LogType.LordaliaWEB);
          }
          #endregion
        }
      }
      catch (Exception err)
      {
        // Any failure during the check is logged and treated as untrusted, because control reaches
        // the final false.
        SBase.Utils.WriteLog("Failed to Check Trusted URL", SBase.Utils.LogType.LordaliaWEB);
        SBase.Utils.WriteLog(err, SBase.Utils.LogType.LordaliaWEB);
      }
      // Reached when the checks are skipped on a development PC, when there is no Origin header,
      // or after an exception.
      return false;
    }
  }

  public class ReloadCacheActionFilter : ActionFilterAttribute
  {
    public override void OnActionExecuting(HttpActionContext pActionContext)
    {
      // Runs before every action of a controller marked with this attribute, which WEBController
      // is, so each of its requests pays for the cache work below.
      ReloadCacheActionFilterEvents.ReloadCache(pActionContext.Request);
    }
  }

  public class ReloadCacheActionFilterEvents
  {
    public static void ReloadCache(HttpRequestMessage pRequest)
    {
      try
      {
        // -1 means no venue header was accepted; only positive ids change DatabaseHandler.VenueID.
        Int32 mVenueID = -1;
        // The header is honoured only when SBase.Utils.IsSharedServer() is true; on other servers
        // the header is ignored.
        if (pRequest.Headers.Contains("x-VenueID") && SBase.Utils.IsSharedServer())
        {
          // Finds the entry with a case-insensitive name match, like Headers.Contains, so First
          // cannot miss once Contains has passed.
          KeyValuePair<string, IEnumerable<string>> mHeader = pRequest.Headers.First(delegate(KeyValuePair<string, IEnumerable<string>> header)
          {
            return string.Equals(header.Key, "x-VenueID", StringComparison.OrdinalIgnoreCase);
          });
          if (mHeader.Value.Count() > 0)
          {
            // Convert.ToInt16 gives 12 for "12". Text above 32767, such as "40000", or text that
            // is not a number throws, the outer catch logs it, and the rest of this method,
            // including SdlCache.ResetAll, is skipped for that request.
            mVenueID = Convert.ToInt16(mHeader.Value.FirstOrDefault());
          }

          if (mVenueID > 0)
          {
            // The id is assigned on the DatabaseHandler type rather than on an instance, and stays
            // set after this request unless another header changes it.
            DatabaseHandlers.DatabaseHandler.VenueID = mVenueID;
          }
        }

        // Uses the same development-PC test as TrustedUserRequest: the database start and cache
        // reset run only outside development PCs, or on the one named machine.
        if (!SdlCache.IsLordaliaDevelopmentPC() || System.Environment.MachineName.ToUpper() == "DEVBOX-PC")
        {
          String mURL = pRequest.RequestUri.AbsoluteUri;
          String mAction = pRequest.Method.Method.ToUpper();
          // Extra logging is turned on for URLs that contain the Debug or Demo paths or point at
          // localhost with a port.
          Boolean mDebugMessage = (mURL.Contains("/LordaliaWEBDebug/") || mURL.Contains("/LordaliaWEBDemo/") || mURL.Contains("/localhost:"));
          if (mDebugMessage)
          {
            SBase.Utils.WriteLog("Attempting Cache Reload", SBase.Utils.LogType.LordaliaWEB);
            SBase.Utils.WriteLog(mAction + " - " + mURL, SBase.Utils.LogType.LordaliaWEB);
          }
          // On the first request where SdlDB.Active is false, the database layer is built for the
          // web app type.
          if (!SdlBase.SdlDB.Active)
          {
            SdlBase.SdlDB.WriteLog("Server Started", SdlBase.SdlDB.LogType.LordaliaWEB);
            new SdlBase.SdlDB(SdlBase.LordaliaWCF.Enums.ShAppTypes.LordaliaWeb);
            // Active is set only after the constructor returns, so if the constructor throws, the
            // flag stays false and the next request tries again.
            SdlBase.SdlDB.Active = true;
          }
          
          // GET and other verbs never reset the database server cache here; only POST, PUT and
          // DELETE can.
          if (mAction == "POST" || mAction == "PUT" || mAction == "DELETE")
          {
            // Paths whose POST, PUT or DELETE calls are meant to leave the database server cache
            // intact. The trailing comma after the last entry is allowed by C# array initializers.
            String[] mNoReloadCache = {
              //Reservation
              "/LordaliaServer/web/SaveReservation", "/LordaliaServer/web/SaveReservationTransaction", 
              "/LordaliaServer/web/RemoveReservation", "/LordaliaServer/web/SaveWizardReservation", 
              "/LordaliaServer/web/ReservationExist",
              //Invoice
              "/LordaliaServer/web/SaveInvoice",
              //Document
              "/LordaliaServer/web/SaveHTMLDoc", "/LordaliaServer/web/LoadHTMLDocWithVariables",
              //User
              "/LordaliaServer/web/UserExist",
              //Send Email
              "/LordaliaServer/web/SendEmail", 
              //Contact
              "/LordaliaServer/web/SaveContact","/LordaliaServer/web/SearchContact","/LordaliaServer/web/ContactSearchSave", 
            };
            List<String> mNoReloadCacheList = new List<string>();
            foreach (String mNoReloadCacheString in mNoReloadCache)
            {
              mNoReloadCacheList.Add(mNoReloadCacheString.ToLower());
            }

            // The lowercased absolute URI is tested for exact equality with each entry, not a
            // prefix match. The server cache reset runs whenever no entry is equal to it.
            if (!mNoReloadCacheList.Contains(mURL.ToLower()))
            {
              if (mDebugMessage)
              {
                SdlBase.SdlDB.WriteLog("Cache Reloaded - " + mURL, SdlBase.SdlDB.LogType.LordaliaWEB);
              }
              // Resets the cache held by SdlDB.DBServer; the SdlCache reset below is separate and
              // applies to every request.
              SdlBase.SdlDB.DBServer.ResetCache();
            }
          }
        }
        // Runs for each request that gets this far, whatever the verb, so anything read from
        // SdlCache during the action is loaded fresh.
        SdlCache.ResetAll();
      }
      catch (Exception err)
      {
        // Failures are logged and swallowed, so the action still runs even if the venue, database
        // start or cache steps failed.
        SBase.Utils.WriteLog("Failed to Reload Cache", SBase.Utils.LogType.LordaliaWEB);
        SBase.Utils.WriteLog(err, SBase.Utils.LogType.LordaliaWEB);
      }
    }
  }
}
