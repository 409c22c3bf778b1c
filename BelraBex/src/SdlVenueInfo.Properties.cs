/*
 * Holds venue-wide settings as one mutable object whose properties mostly pass values straight to
 * and from m-prefixed backing fields; a later group is auto-implemented and has no named field. A
 * few properties add behaviour: the manager email and admin names are trimmed both when set and
 * when read, CurrencyNumber refreshes a cached currency symbol through SdlCache.CurrencyCodes, and
 * ForeignCurrencyID refreshes a cached currency name through SdhCurrencies. CurrencySymbol can
 * only be changed through CurrencyNumber, because its own setter discards the value. The
 * constructor writes defaults into the backing fields directly and calls InitAll only after every
 * default is in place.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using Shadows = BelraBex;

namespace BelraBex
{
  public partial class SdlVenueInfo
  {
    /// <summary>
    /// Like most flags on this class, a plain pass-through with no validation or change
    /// notification, so a read returns exactly what was last stored. The constructor starts it at
    /// true.
    /// </summary>
    public bool AllowCheckOutWithoutInvoice
    {
      get
      {
        return this.mAllowCheckOutWithoutInvoice;
      }
      set
      {
        this.mAllowCheckOutWithoutInvoice = value;
      }
    }

    /// <summary>
    /// One of five document-type flags that are independent booleans; nothing here stops several
    /// from being true at once. None of the five appears in the constructor's own assignments, so
    /// each starts at false unless InitAll sets it.
    /// </summary>
    public bool InvoicePackage
    {
      get
      {
        return this.mInvoicePackage;
      }
      set
      {
        this.mInvoicePackage = value;
      }
    }

    public bool ProFormaPackage
    {
      get
      {
        return this.mProFormaPackage;
      }
      set
      {
        this.mProFormaPackage = value;
      }
    }

    public bool DepositPackage
    {
      get
      {
        return this.mDepositPackage;
      }
      set
      {
        this.mDepositPackage = value;
      }
    }

    public bool WaitlistPackage
    {
      get
      {
        return this.mWaitlistPackage;
      }
      set
      {
        this.mWaitlistPackage = value;
      }
    }

    public bool QuotationPackage
    {
      get
      {
        return this.mQuotationPackage;
      }
      set
      {
        this.mQuotationPackage = value;
      }
    }

    /// <summary>
    /// A float stored as given, with no range check. The constructor's own assignments skip it,
    /// while the display and rate-include flags that follow both start at true.
    /// </summary>
    public float TomsaPercentage
    {
      get
      {
        return this.mTomsaPercentage;
      }
      set
      {
        this.mTomsaPercentage = value;
      }
    }

    public bool TomsaDisplay
    {
      get
      {
        return this.mTomsaDisplay;
      }
      set
      {
        this.mTomsaDisplay = value;
      }
    }

    public bool RateIncludeTomsa
    {
      get
      {
        return this.mRateIncludeTomsa;
      }
      set
      {
        this.mRateIncludeTomsa = value;
      }
    }

    /// <summary>
    /// Stored as given, with no trimming or path check; the constructor starts it at an empty
    /// string rather than null.
    /// </summary>
    public string ExportPath
    {
      get
      {
        return this.mExportPath;
      }
      set
      {
        this.mExportPath = value;
      }
    }

    /// <summary>
    /// Backed by mRoundAccAmnts. The property and field names differ, so search for both when
    /// tracing uses.
    /// </summary>
    public bool RoundAccommAmounts
    {
      get
      {
        return this.mRoundAccAmnts;
      }
      set
      {
        this.mRoundAccAmnts = value;
      }
    }

    public bool PrintStdHeader
    {
      get
      {
        return this.mPrintStdHeader;
      }
      set
      {
        this.mPrintStdHeader = value;
      }
    }

    /// <summary>
    /// Backed by mCompanyRegNo. The constructor starts this and every contact string down to
    /// WebSite at an empty string, so none of them is null after construction.
    /// </summary>
    public string CompanyRegNumber
    {
      get
      {
        return this.mCompanyRegNo;
      }
      set
      {
        this.mCompanyRegNo = value;
      }
    }

    public string VATRegNo
    {
      get
      {
        return this.mVATRegNo;
      }
      set
      {
        this.mVATRegNo = value;
      }
    }

    public string TelBusiness
    {
      get
      {
        return this.mTelBusiness;
      }
      set
      {
        this.mTelBusiness = value;
      }
    }

    public string TelAfterHours
    {
      get
      {
        return this.mTelAfterHours;
      }
      set
      {
        this.mTelAfterHours = value;
      }
    }

    public string TelFax
    {
      get
      {
        return this.mTelFax;
      }
      set
      {
        this.mTelFax = value;
      }
    }

    /// <summary>
    /// Trimmed on the way in and again on the way out, so setting "  ab  " stores and returns "ab",
    /// and a field written by other code is still trimmed when read. Assigning null throws
    /// NullReferenceException, because Trim is called on the value. A read would throw the same way
    /// on a null field, which the constructor's empty-string default prevents.
    /// </summary>
    public string EmailManager
    {
      get
      {
        return this.mEmailManager.Trim();
      }
      set
      {
        this.mEmailManager = value.Trim();
      }
    }

    /// <summary>
    /// Follows the same trim-on-set and trim-on-get rule as EmailManager, with the same exception
    /// on null.
    /// </summary>
    public string AdminFirstName
    {
      get
      {
        return this.mAdminFirstName.Trim();
      }
      set
      {
        this.mAdminFirstName = value.Trim();
      }
    }

    /// <summary>
    /// Follows the same trimming rule as AdminFirstName.
    /// </summary>
    public string AdminLastName
    {
      get
      {
        return this.mAdminLastName.Trim();
      }
      set
      {
        this.mAdminLastName = value.Trim();
      }
    }

    public string WebSite
    {
      get
      {
        return this.mWebSite;
      }
      set
      {
        this.mWebSite = value;
      }
    }

    /// <summary>
    /// A float with no bounds check. The constructor's own assignments skip this field, while
    /// ConfDepositPercentage starts at 15.
    /// </summary>
    public float DepositPercentage
    {
      get
      {
        return this.mDepositPercentage;
      }
      set
      {
        this.mDepositPercentage = value;
      }
    }

    /// <summary>
    /// An int code that is stored unchecked; this class gives it no meaning and no default of its
    /// own.
    /// </summary>
    public int DepositDateType
    {
      get
      {
        return this.mDepositDateType;
      }
      set
      {
        this.mDepositDateType = value;
      }
    }

    public bool DepositLessComm
    {
      get
      {
        return this.mDepositLessComm;
      }
      set
      {
        this.mDepositLessComm = value;
      }
    }

    /// <summary>
    /// Starts at -30, as does ConfDepositDue. The sign is kept as given and no range is enforced.
    /// </summary>
    public int DepositDue
    {
      get
      {
        return this.mDepositDue;
      }
      set
      {
        this.mDepositDue = value;
      }
    }

    public float ConfDepositPercentage
    {
      get
      {
        return this.mConfDepositPercentage;
      }
      set
      {
        this.mConfDepositPercentage = value;
      }
    }

    public int ConfDepositDue
    {
      get
      {
        return this.mConfDepositDue;
      }
      set
      {
        this.mConfDepositDue = value;
      }
    }

    /// <summary>
    /// Times are kept as strings and are never parsed here. The arrive and depart defaults use
    /// hours and minutes, such as "07:00", while the meal boundaries further down also carry
    /// seconds, so code that compares them has to allow for both shapes.
    /// </summary>
    public string CMSTimeArrive
    {
      get
      {
        return this.mCMSTimeArrive;
      }
      set
      {
        this.mCMSTimeArrive = value;
      }
    }

    public string CMSTimeDepart
    {
      get
      {
        return this.mCMSTimeDepart;
      }
      set
      {
        this.mCMSTimeDepart = value;
      }
    }

    /// <summary>
    /// Starts at "12:00", and TimeDepart at "10:30". Both are stored exactly as given.
    /// </summary>
    public string TimeArrive
    {
      get
      {
        return this.mTimeArrive;
      }
      set
      {
        this.mTimeArrive = value;
      }
    }

    /// <summary>
    /// Backed by mBreakfastEndTime, whose casing and suffix differ from the property name. It
    /// starts at "10:00:00".
    /// </summary>
    public string BreakFastEnd
    {
      get
      {
        return this.mBreakfastEndTime;
      }
      set
      {
        this.mBreakfastEndTime = value;
      }
    }

    public string LunchEnd
    {
      get
      {
        return this.mLunchEndTime;
      }
      set
      {
        this.mLunchEndTime = value;
      }
    }

    /// <summary>
    /// The defaults leave no gap between meal periods. LunchEnd is "17:59:59" and DinnerStart is
    /// "18:00:00", and DinnerEnd at "23:59:59" runs to the last second of the day.
    /// </summary>
    public string DinnerStart
    {
      get
      {
        return this.mDinnerStartTime;
      }
      set
      {
        this.mDinnerStartTime = value;
      }
    }

    public string DinnerEnd
    {
      get
      {
        return this.mDinnerEndTime;
      }
      set
      {
        this.mDinnerEndTime = value;
      }
    }

    /// <summary>
    /// Starts as the literal "00," and is stored exactly as given.
    /// </summary>
    public string VenueSupport
    {
      get
      {
        return this.mVenueSupport;
      }
      set
      {
        this.mVenueSupport = value;
      }
    }

    public string TimeDepart
    {
      get
      {
        return this.mTimeDepart;
      }
      set
      {
        this.mTimeDepart = value;
      }
    }

    /// <summary>
    /// A plain int with no lower bound, as is NumberOfWorkstations.
    /// </summary>
    public int NumberOfSites
    {
      get
      {
        return this.mNumberOfSites;
      }
      set
      {
        this.mNumberOfSites = value;
      }
    }

    public int NumberOfWorkstations
    {
      get
      {
        return this.mNumberOfWorkstations;
      }
      set
      {
        this.mNumberOfWorkstations = value;
      }
    }

    public string SupportType
    {
      get
      {
        return this.mSupportType;
      }
      set
      {
        this.mSupportType = value;
      }
    }

    public string Version
    {
      get
      {
        return this.mVersion;
      }
      set
      {
        this.mVersion = value;
      }
    }

    public bool IsRental
    {
      get
      {
        return this.mIsRental;
      }
      set
      {
        this.mIsRental = value;
      }
    }

    /// <summary>
    /// Uses decimal rather than the float used by the percentage settings, so the amount is held
    /// exactly to its decimal digits.
    /// </summary>
    public decimal AmountAcquired
    {
      get
      {
        return this.mAmountAcquired;
      }
      set
      {
        this.mAmountAcquired = value;
      }
    }

    public string SupportRemarks
    {
      get
      {
        return this.mSupportRemarks;
      }
      set
      {
        this.mSupportRemarks = value;
      }
    }

    /// <summary>
    /// One of several permission and prompt flags that the constructor starts at true. These
    /// include the cancel-with-payments flag, the two edit and reverse flags, the invoice-cancel
    /// flag, the product-type-rate flag and ForceRateAsk.
    /// </summary>
    public bool PromptReason
    {
      get
      {
        return this.mPromptReason;
      }
      set
      {
        this.mPromptReason = value;
      }
    }

    public bool CancelReservationWithPayments
    {
      get
      {
        return this.mCancelReservationWithPayments;
      }
      set
      {
        this.mCancelReservationWithPayments = value;
      }
    }

    public bool AllowTransEditAny
    {
      get
      {
        return this.mAllowTransEditAny;
      }
      set
      {
        this.mAllowTransEditAny = value;
      }
    }

    public bool AllowTransReverseAny
    {
      get
      {
        return this.mAllowTransReverseAny;
      }
      set
      {
        this.mAllowTransReverseAny = value;
      }
    }

    public bool AllowInvoiceCancel
    {
      get
      {
        return this.mAllowInvoiceCancel;
      }
      set
      {
        this.mAllowInvoiceCancel = value;
      }
    }

    public bool UseProductTypeRate
    {
      get
      {
        return this.mUseProductTypeRate;
      }
      set
      {
        this.mUseProductTypeRate = value;
      }
    }

    public bool PromptCashup
    {
      get
      {
        return this.mPromptCashup;
      }
      set
      {
        this.mPromptCashup = value;
      }
    }

    public bool ProtectReports
    {
      get
      {
        return this.mProtectReports;
      }
      set
      {
        this.mProtectReports = value;
      }
    }

    public bool ForceRateAsk
    {
      get
      {
        return this.mForceRateAsk;
      }
      set
      {
        this.mForceRateAsk = value;
      }
    }

    /// <summary>
    /// Starts at "Tentative", and ResResponsibleText at "Responsible Employee". Both are stored
    /// exactly as given.
    /// </summary>
    public string TentativeText
    {
      get
      {
        return this.mTentativeText;
      }
      set
      {
        this.mTentativeText = value;
      }
    }

    public string ResResponsibleText
    {
      get
      {
        return this.mResResponsibleText;
      }
      set
      {
        this.mResResponsibleText = value;
      }
    }

    public bool ShowUserTasks
    {
      get
      {
        return this.mShowUserTasks;
      }
      set
      {
        this.mShowUserTasks = value;
      }
    }

    public bool ResetReserColor
    {
      get
      {
        return this.mResetReserColor;
      }
      set
      {
        this.mResetReserColor = value;
      }
    }

    /// <summary>
    /// Starts at 1500, and WebPortNo at 8000. Each setter stores any int exactly as given.
    /// </summary>
    public int SrvPortNo
    {
      get
      {
        return this.mSrvPortNo;
      }
      set
      {
        this.mSrvPortNo = value;
      }
    }

    public string WebService
    {
      get
      {
        return this.mWebService;
      }
      set
      {
        this.mWebService = value;
      }
    }

    public string TermsAndConditions
    {
      get
      {
        return this.mTermsAndConditions;
      }
      set
      {
        this.mTermsAndConditions = value;
      }
    }

    public int WebPortNo
    {
      get
      {
        return this.mWebPortNo;
      }
      set
      {
        this.mWebPortNo = value;
      }
    }

    /// <summary>
    /// Starts at 5, and WebPingHostDelay at 1. This class does not fix the unit of either value.
    /// </summary>
    public int WebCheckIPDelay
    {
      get
      {
        return this.mWebCheckIPDelay;
      }
      set
      {
        this.mWebCheckIPDelay = value;
      }
    }

    public int WebPingHostDelay
    {
      get
      {
        return this.mWebPingHostDelay;
      }
      set
      {
        this.mWebPingHostDelay = value;
      }
    }

    /// <summary>
    /// Starts as Guid.Empty, as does WebHolderGUID.
    /// </summary>
    public Guid WebVenueGUID
    {
      get
      {
        return this.mWebVenueGUID;
      }
      set
      {
        this.mWebVenueGUID = value;
      }
    }

    public Guid WebHolderGUID
    {
      get
      {
        return this.mWebHolderGUID;
      }
      set
      {
        this.mWebHolderGUID = value;
      }
    }

    /// <summary>
    /// Starts at -1, as do eGuestSurvUID and PayNowID, while the related string settings start
    /// empty.
    /// </summary>
    public int EstID
    {
      get
      {
        return this.mEstID;
      }
      set
      {
        this.mEstID = value;
      }
    }

    public int eGuestSurvUID
    {
      get
      {
        return this.meGuestSurvUID;
      }
      set
      {
        this.meGuestSurvUID = value;
      }
    }

    public string eGuestSurvPDW
    {
      get
      {
        return this.meGuestSurvPDW;
      }
      set
      {
        this.meGuestSurvPDW = value;
      }
    }

    public string SurveyEmailAddress
    {
      get
      {
        return this.mSurveyEmailAddress;
      }
      set
      {
        this.mSurveyEmailAddress = value;
      }
    }

   public string RevinateUsername
   {
     get
     {
       return this.mRevinateUsername;
     }
     set
     {
       this.mRevinateUsername = value;
     }
   }

    public string RevinatePassword
    {
      get
      {
        return this.mRevinatePassword;
      }
      set
      {
        this.mRevinatePassword = value;
      }
    }

    public bool SmallRemarksBox
    {
      get
      {
        return this.mSmallRemarksBox;
      }
      set
      {
        this.mSmallRemarksBox = value;
      }
    }

    public string AutomatedEmailMessage
    {
      get
      {
        return this.mAutomatedEmailMessage;
      }
      set
      {
        this.mAutomatedEmailMessage = value;
      }
    }

    public string EverlyticAPIKey
    {
      get
      {
        return this.mEverlyticAPIKey;
      }
      set
      {
        this.mEverlyticAPIKey = value;
      }
    }

    public string EverlyticUserName
    {
      get
      {
        return this.mEverlyticUserName;
      }
      set
      {
        this.mEverlyticUserName = value;
      }
    }

    /// <summary>
    /// Starts at true, as does PostSummaryTotals. The two flags are stored independently of each
    /// other.
    /// </summary>
    public bool PostSummary
    {
      get
      {
        return this.mPostSummary;
      }
      set
      {
        this.mPostSummary = value;
      }
    }

    public bool PostSummaryTotals
    {
      get
      {
        return this.mPostSummaryTotals;
      }
      set
      {
        this.mPostSummaryTotals = value;
      }
    }

    public bool DisallowUpgrade
    {
      get
      {
        return this.mDisallowUpgrade;
      }
      set
      {
        this.mDisallowUpgrade = value;
      }
    }

    public int PayNowID
    {
      get
      {
        return this.mPayNowID;
      }
      set
      {
        this.mPayNowID = value;
      }
    }

    public string SageUserName
    {
      get
      {
        return this.mSageUserName;
      }
      set
      {
        this.mSageUserName = value;
      }
    }

    public string SagePassword
    {
      get
      {
        return this.mSagePassword;
      }
      set
      {
        this.mSagePassword = value;
      }
    }

    public string IndemnityText
    {
      get
      {
        return this.mIndemnityText;
      }
      set
      {
        this.mIndemnityText = value;
      }
    }

    /// <summary>
    /// The constructor starts this flag at true.
    /// </summary>
    public bool FixCommission
    {
      get
      {
        return this.mFixCommission;
      }
      set
      {
        this.mFixCommission = value;
      }
    }
    /// <summary>
    /// The setter writes the field without the this. prefix used elsewhere, which has the same
    /// effect. The field starts as string.Empty.
    /// </summary>
    public string GOAText
    {
      get
      {
        return this.mGOAText;
      }
      set
      {
        mGOAText = value;
      }
    }

    /// <summary>
    /// Stored exactly as given; the constructor starts it as string.Empty.
    /// </summary>
    public string GOSMsgCellNo
    {
      get
      {
        return this.mGOSMsgCellNo;
      }
      set
      {
        mGOSMsgCellNo = value;
      }
    }

    /// <summary>
    /// Backed by a field whose name does not match the property, so search for the field
    /// separately. It starts as string.Empty.
    /// </summary>
    public string eGuestTextSemper
    {
      get
      {
        return this.mLordalia_eGuestText;
      }
      set
      {
        mLordalia_eGuestText = value;
      }
    }

    /// <summary>
    /// Not among the constructor's own assignments, so it starts at false unless InitAll sets it.
    /// </summary>
    public bool IgnoreDatesOnCheckInAppSearch
    {
      get
      {
        return this.mIgnoreDatesOnCheckInAppSearch;
      }
      set
      {
        this.mIgnoreDatesOnCheckInAppSearch = value;
      }
    }

    /// <summary>
    /// This Guid and the next three all start as Guid.Empty in the constructor.
    /// </summary>
    public Guid PastelDebtorControlGuid
    {
      get
      {
        return this.mPastelDebtorControlGuid;
      }
      set
      {
        this.mPastelDebtorControlGuid = value;
      }
    }

    public Guid PastelCashSaleGuid
    {
      get
      {
        return this.mPastelCashSaleGuid;
      }
      set
      {
        this.mPastelCashSaleGuid = value;
      }
    }

    public Guid PastelSupplierItemGuid
    {
      get
      {
        return this.mPastelSupplierItemGuid;
      }
      set
      {
        this.mPastelSupplierItemGuid = value;
      }
    }

    public Guid PastelCreateItemGuid
    {
      get
      {
        return this.mPastelCreateItemGuid;
      }
      set
      {
        this.mPastelCreateItemGuid = value;
      }
    }

    /// <summary>
    /// Starts as string.Empty rather than null, as does BookingComVenueName.
    /// </summary>
    public string PastelAccommodationTaxItemCode
    {
      get
      {
        return this.mPastelAccommodationTaxItemCode;
      }
      set
      {
        this.mPastelAccommodationTaxItemCode = value;
      }
    }

    public string BookingComVenueName
    {
      get
      {
        return this.mBookingComVenueName;
      }
      set
      {
        this.mBookingComVenueName = value;
      }
    }

    /// <summary>
    /// Skipped by the constructor's own assignments, so it starts at 0, unlike the many id fields
    /// that the constructor sets to -1.
    /// </summary>
    public int PastelPayoutSuppAccountID
    {
      get
      {
        return this.mPastelPayoutSuppAccountID;
      }
      set
      {
        this.mPastelPayoutSuppAccountID = value;
      }
    }

    /// <summary>
    /// Auto-implemented, like every property from here to AutoMoveTempBookings and those in the
    /// device-settings region. None of them has an m-prefixed field, the constructor's own
    /// assignments skip them, and each starts at its type default: 0, null, false or Guid.Empty.
    /// </summary>
    public long PayGateCompanyID { get; set; }

    public string PayGatePassword { get; set; }

    public bool SaveCancelAsNoShow { get; set; }

    public string PayGateCompanyToken { get; set; }

    public long ZapperMerchantID { get; set; }

    public long ZapperSiteID { get; set; }

    public string ZapperIP { get; set; }

    public int ZapperPort { get; set; }

    /// <summary>
    /// The token and the key are both Guids, so an unset one reads as Guid.Empty.
    /// </summary>
    public Guid ZapperToken { get; set; }

    public Guid ZapperKey { get; set; }

    public int ZapperCurrencyID { get; set; }

    public bool AutoMoveTempBookings { get; set; }

    /// <summary>
    /// A field-backed property placed among auto-properties. The getter reads the field without
    /// this., which has the same effect, and the constructor does not set the field.
    /// </summary>
    public bool AllocateSupervisorPaymentsToWaiter
    {
      get
      {
        return mAllocateSupervisorPaymentsToWaiter;
      }
      set
      {
        this.mAllocateSupervisorPaymentsToWaiter = value;
      }
    }
    #region Semper - Eft Device Settings
    /// <summary>
    /// These auto-properties start at their type defaults. ESDStartDate therefore reads
    /// DateTime.MinValue until it is set, which lies below the range that SqlDateTime accepts,
    /// unlike the SqlDateTime.MinValue.Value the constructor gives mLastBackupDate.
    /// </summary>
    public int ESDDeviceID { get; set; }
    
    public string ESDTerminalID { get; set; }

    public int ESDPort { get; set; }

    public string ESDHostName { get; set; }

    public string ESDPosSerialNumber { get; set; }
    
    public string ESDPosVendor { get; set; }

    public DateTime ESDStartDate { get; set; }
    #endregion

    /// <summary>
    /// Setting the number also refreshes the cached symbol from SdlCache.CurrencyCodes.GetSymbol.
    /// The else branch runs only when the stored number already equals value, so both branches look
    /// up the same number: setting 710 while 710 is stored still re-reads its symbol. The symbol is
    /// fetched before the number is stored, so if GetSymbol throws, neither field changes.
    /// </summary>
    public int CurrencyNumber
    {
      get
      {
        return this.mCurrencyNumber;
      }
      set
      {
        if (this.mCurrencyNumber != value)
          this.mCurrencySymbol = SdlCache.CurrencyCodes.GetSymbol(value);
        else
          this.mCurrencySymbol = SdlCache.CurrencyCodes.GetSymbol(this.mCurrencyNumber);
        this.mCurrencyNumber = value;
      }
    }

    /// <summary>
    /// Derived from CurrencyNumber. The setter ignores its value, so assignments have no effect.
    /// The getter trims, and it would throw on a null field, which the constructor's empty-string
    /// default prevents.
    /// </summary>
    public string CurrencySymbol
    {
      get
      {
        return this.mCurrencySymbol.Trim();
      }
      set
      {
      }
    }

    public bool ActivateForeignCurrency
    {
      get
      {
        return this.mActivateForeignCurrency;
      }
      set
      {
        this.mActivateForeignCurrency = value;
      }
    }

    /// <summary>
    /// Storing the id also refreshes the cached name. Ids above zero are looked up through
    /// SdhCurrencies.GetCurrencyName, while zero and negative ids, such as the default -1, clear
    /// the name to string.Empty.
    /// </summary>
    public int ForeignCurrencyID
    {
      get
      {
        return this.mForeignCurrencyID;
      }
      set
      {
        this.mForeignCurrencyID = value;
        // The id is stored before the lookup. If GetCurrencyName throws, the new id is kept but
        // the name still belongs to the previous id.
        if (this.mForeignCurrencyID > 0)
          this.mForeignCurrencyName = Shadows.SdhCurrencies.GetCurrencyName(this.mForeignCurrencyID);
        else
          this.mForeignCurrencyName = string.Empty;
      }
    }

    /// <summary>
    /// Writes every default straight into the backing fields and never goes through a property
    /// setter, so no trimming, symbol lookup or name lookup runs during construction.
    /// </summary>
    public SdlVenueInfo()
    {
      // Converts the serial class's default application set to the enum type held in mVenueApps.
      this.mVenueApps = (Enums.ShAppTypes) SHDClasses.SdlSerial.defaultApps;
      this.mIDPrefix = -1;
      this.mBOSinRES = true;
      this.mBOSinCMS = true;
      this.mSingleGroupContact = true;
      this.mVenueSupport = "00,";
      this.mVenueID = 1;
      // Every image id from here to mFacilitiesImageID starts at -1, and so does mServerNo on the
      // line after them.
      this.mLogoImageID = -1;
      this.mBrochureImageID = -1;
      this.mMapImageID = -1;
      this.mWatermarkImageID = -1;
      this.mMainImageID = -1;
      this.mSmallImageID = -1;
      this.mRoomsImageID = -1;
      this.mFacilitiesImageID = -1;
      this.mServerNo = -1;
      // The hotel and CMS arrive, depart and day-end defaults use hours and minutes without
      // seconds.
      this.mTimeArrive = "12:00";
      this.mTimeDepart = "10:30";
      this.mTimeDayEnd = "08:00";
      this.mCMSTimeArrive = "07:00";
      this.mCMSTimeDepart = "20:00";
      // The deposit due offsets are negative, -30 for both standard and conference deposits.
      // Conference payments follow the same pattern, 15 percent and -30.
      this.mDepositDue = -30;
      this.mDepositAccType = -1;
      this.mConfDepositPercentage = 15f;
      this.mConfDepositDue = -30;
      this.mConfPaymentPercentage = 15f;
      this.mConfPaymentDue = -30;
      this.mDefaultRateNameID = -1;
      this.mDefaultReservationRateNameID = -1;
      this.mDefaultConferenceRateNameID = -1;
      this.mTomsaDisplay = true;
      this.mRateIncludeTomsa = true;
      this.mInterfaceUserID = 1;
      this.mAllocDays = 7;
      this.mExportPath = "";
      this.mYearEnd = 2;
      this.mPrimaryTaxCode = 1;
      this.mLongStayTaxCode = 7;
      this.mStandardAccommodationTaxCode = 8;
      this.mBadDebtTaxCode = 4;
      this.mGDCCharacter = "D";
      // The accounting codes and descriptions start as empty strings rather than null, so string
      // methods called on them do not throw before they are set.
      this.mPastelDebtorControlAccount = "";
      this.mPastelGuestControlAccount = "";
      this.mPastelGLSupplierCode = "";
      this.mPastelExpensesCode = "";
      this.mPastelExpensesDescription = "";
      this.mPastelCOSCode = "";
      this.mPastelCOSDescription = "";
      this.mPastelGLSupplierDescription = "";
      this.mPastelGLDepositCode = "";
      this.mPastelGLDepositDescription = "";
      // The accounting system selector and the accounting ids that follow all start at -1.
      this.mAccountingSystem = -1;
      this.mPastelSupplierItemID = -1;
      this.mPastelSupplierTaxID = -1;
      this.mPastelCashSaleID = -1;
      this.mPastelCreateItemID = -1;
      this.mPastelCompanyID = -1;
      this.mPastelCustomerCatCash = -1;
      this.mPastelCustomerCatGuest = -1;
      this.mPastelCustomerCatCompany = -1;
      this.mPastelGuestControlID = -1;
      this.mPastelExcludePayments = true;
      this.mPermitInHouseCheckedOutOnly = true;
      this.mPermitActiveOutDayEnd = true;
      this.mKeyCardProviderID = 2;
      this.mWordTemplate = 1;
      this.mCRSTimerSpeed = 5;
      this.mSkinType = Enums.SkinTypes.Skin1;
      this.mChild1Text = "Child1";
      this.mChild2Text = "Child2";
      this.mChild3Text = "Child3";
      this.mReservationText1 = "ReservationText1";
      this.mReservationText2 = "ReservationText2";
      this.mReservationText3 = "ReservationText3";
      this.mReservationText4 = "ReservationText4";
      this.mContactText1 = "ContactText1";
      this.mContactText2 = "ContactText2";
      this.mUseHTMLInvoices = true;
      this.mCancellationPolicy = "";
      this.mCancellationPolicyConference = "";
      this.mInvoiceMessage = "";
      this.mProFormaMessage = "";
      this.mDepositMessage = "";
      this.mWaitlistMessage = "";
      this.mQuotationMessage = "";
      this.mInvoiceHeader = "";
      this.mProFormaHeader = "";
      this.mDepositHeader = "";
      this.mWaitlistHeader = "";
      this.mQuotationHeader = "";
      this.mCalendarDisplay = "";
      this.mAllowCheckOutWithoutInvoice = true;
      this.mPrintStdHeader = true;
      this.mAutomateTransactions = true;
      this.mAutomateTransactionsAtDayEnd = true;
      this.mPromptReason = true;
      this.mCancelReservationWithPayments = true;
      this.mAllowTransEditAny = true;
      this.mAllowTransReverseAny = true;
      this.mAllowInvoiceCancel = true;
      this.mUseProductTypeRate = true;
      this.mResetReserColor = true;
      this.mInvoiceDescAcc = "Accommodation";
      this.mInvoiceDescNonAcc = "Extras";
      this.mInvoiceSummarisePackages = true;
      this.mInvoiceSummarisePackagesByDay = true;
      this.mInvoiceDetailedAccConfDesc = true;
      this.mInvoiceSummarisePackagesByReservation = true;
      // The invoice summarise and display levels are ints, and all of them start at 2 except
      // mInvoiceDisplayPayExp, which starts at 1.
      this.mInvoiceSummariseAcc = 2;
      this.mInvoiceSummariseNonAcc = 2;
      this.mInvoiceSummarisePayExp = 2;
      this.mInvoiceDisplayAcc = 2;
      this.mInvoiceDisplayNonAcc = 2;
      this.mInvoiceDisplayPayExp = 1;
      // This venue name is what a newly built object reports until another name is assigned.
      this.mName = "Demonstration Lodge";
      this.mExpiryValue = "";
      this.mNumberOfRooms = 1;
      this.mSupportType = "";
      this.mVersion = "";
      this.mSupportRemarks = "";
      this.mForceRateAsk = true;
      this.mTentativeText = "Tentative";
      this.mResResponsibleText = "Responsible Employee";
      this.mCommAutomate = true;
      this.mCommOnInvoice = true;
      this.mCommOnAccomOnly = true;
      this.mSrvPortNo = 1500;
      this.mWebService = "";
      this.mTermsAndConditions = "";
      this.mWebPortNo = 8000;
      this.mWebCheckIPDelay = 5;
      this.mWebPingHostDelay = 1;
      this.mWebHolderGUID = Guid.Empty;
      this.mWebVenueGUID = Guid.Empty;
      this.mWlistAsQuotes = true;
      this.mUseDebtors = true;
      this.mCRSAddress = "";
      // The location list, the facilities list and the external websites list each start as a new
      // empty list rather than null.
      this.mLocation = new List<string>();
      this.mVenueType = "";
      this.mChildPolicy = "";
      this.mWebDescriptionShort = "";
      this.mAttractions = "";
      this.mEventsActivities = "";
      this.mFacilitiesProvided = new List<string>();
      this.mLanguagesSpoken = "";
      this.mDirections = "";
      this.mWebCancellationPolicy = "";
      this.mDistFromAirport = "";
      this.mAirportName = "";
      this.mExtWebsites = new List<string>();
      this.tmpStr = "";
      this.mSecurityDepositCollectMethod = string.Empty;
      this.mSecurityDepositCollectWhen = string.Empty;
      // The collect-days count starts at -1, while the strings for collection and return method
      // and timing start empty.
      this.mSecurityDepositCollectNumDays = -1;
      this.mSecurityDepositReturnMethod = string.Empty;
      this.mSecurityDepositReturnWhen = string.Empty;
      this.mWebCancellationPolicy2 = "";
      this.mPetsPolicy = "";
      this.mChildPolicy2 = "";
      this.mAirportCode = "";
      this.mJourneyTime = "";
      this.mTransportType = "";
      // Both renovation bounds are set to the current time at construction, through two separate
      // DateTime.Now calls.
      this.mRenovationTo = DateTime.Now;
      this.mRenovationFrom = DateTime.Now;
      this.mRecordInternetPayments = true;
      this.mCMSStartMonday = true;
      this.mShowSummary = true;
      this.mInvoiceFormat = 4;
      this.mKeyCardHostName = "";
      this.mKeyCardPortNumber = 3015;
      this.mKeyCardUserGroup = "GUEST";
      this.mKeyCardUserType = "GUEST";
      this.mKeyCardLicenseCode = "<KEYCARD_LICENSE_CODE>";
      this.mKeyCardApplicationName = "Semper";
      this.mGenerateAllDays = true;
      this.mCMSAutomateAccomChg = true;
      this.mCMSAutomateConfChg = true;
      this.mDepositAccomOnly = true;
      this.mConfDepositAccomConfOnly = true;
      this.mGenAccommFromRates = true;
      this.mContactDatabaseServer = "";
      this.mContactDatabaseName = "";
      this.mAddressWorkAddress = "";
      this.mAddressWorkCity = "";
      this.mAddressWorkProv = "";
      this.mAddressWorkCode = "";
      // The work and postal country ids start at -1, while every other address part starts as an
      // empty string.
      this.mAddressWorkCntryID = -1;
      this.mAddressPostalAddress = "";
      this.mAddressPostalCity = "";
      this.mAddressPostalProv = "";
      this.mAddressPostalCode = "";
      this.mAddressPostalCntryID = -1;
      this.mCompanyRegNo = "";
      this.mVATRegNo = "";
      this.mTelBusiness = "";
      this.mTelAfterHours = "";
      this.mTelFax = "";
      this.mEmailManager = "";
      this.mAdminFirstName = "";
      this.mAdminLastName = "";
      this.mWebSite = "";
      this.mAccountID = -1;
      this.mCCardNumber = "";
      this.mCCardHolderName = "";
      this.mCCardCVVCode = "";
      this.mCCardExpMonth = 1;
      this.mCCardExpYear = 2004;
      this.mBankName = "";
      this.mBankBranchName = "";
      this.mBankBranchCode = "";
      this.mBankAccountHolder = "";
      this.mBankAccountNumber = "";
      this.mBankSwiftCode = "";
      this.mAccountNumber = "";
      this.mCompanyName = "";
      this.mMerchantNumber = "";
      this.mEnforceOnlineMobileNo = true;
      this.mEnforceOnlineAddress = true;
      this.mEnforceOnlineNationality = true;
      this.mEnforceOnlineIDPassport = true;
      this.mShowOnlineModeOfTravel = true;
      this.mShowOnlineBusinessSource = true;
      this.mShowOnlineMobileNo = true;
      this.mShowOnlineTelNo = true;
      this.mShowOnlineAddress = true;
      this.mShowOnlineNationality = true;
      this.mShowOnlineIDPassport = true;
      this.mScaleEANCode = -1;
      this.mDefaultCountryID = 223;
      this.mDefaultTitleID = 1;
      this.mDayEndPaymentsByCaptureDate = true;
      this.mLevyHeading = "Levy";
      this.mSurveyEmailAddress = "";
      this.mEstID = -1;
      this.meGuestSurvUID = -1;
      this.meGuestSurvPDW = "";
      this.mRevinateUsername = "";
      this.mRevinatePassword = "";
      this.mEnforceOnCheckIn = true;
      this.mDrawStockFromMainStorage = true;
      this.mVenueBackupSetting = -1;
      // SqlDateTime.MinValue.Value is the earliest moment a SQL Server datetime can hold, so this
      // default fits such a column, which DateTime.MinValue would not.
      this.mLastBackupDate = SqlDateTime.MinValue.Value;
      this.mInvoiceSummarisePOSTrans = true;
      this.mBirthdayMessage = "";
      this.mBirthdayEmailSubject = "";
      this.mAnniversaryMessage = "";
      this.mAnniversaryEmailSubject = "";
      this.mAutomatedEmailMessage = "";
      this.mEverlyticAPIKey = "";
      this.mEverlyticUserName = "";
      this.mPostSummary = true;
      this.mPostSummaryTotals = true;
      this.mPayNowID = -1;
      this.mSageUserName = "";
      this.mSagePassword = "";
      this.mIndemnityText = "";
      this.mFixCommission = true;
      this.mGOAText = string.Empty;
      this.mGOSMsgCellNo = string.Empty;
      this.mLordalia_eGuestText = string.Empty;
      this.mReportServers = "";
      this.mDefaultCMSCalenderView = 1;
      // Each document type has its own template number, all 1, and its own format, all 4. These
      // match the shared mWordTemplate of 1 and mInvoiceFormat of 4 set earlier.
      this.mWordProformaTemplate = 1;
      this.mWordInvoiceTemplate = 1;
      this.mWordQuotationTemplate = 1;
      this.mWordDepositTemplate = 1;
      this.mWordWaitlistTemplate = 1;
      this.mProformaFormat = 4;
      this.mDepositFormat = 4;
      this.mQuotationFormat = 4;
      this.mWaitlistFormat = 4;
      this.mPastelDebtorControlGuid = Guid.Empty;
      this.mPastelCashSaleGuid = Guid.Empty;
      this.mPastelAccommodationTaxItemCode = string.Empty;
      this.mPastelSupplierItemGuid = Guid.Empty;
      this.mPastelCreateItemGuid = Guid.Empty;
      this.mBookingComVenueName = string.Empty;
      // These meal times are written straight into the fields, so BreakFastEnd, LunchEnd,
      // DinnerStart and DinnerEnd return these exact strings, seconds included, until they are
      // changed.
      this.mBreakfastEndTime = "10:00:00";
      this.mLunchEndTime = "17:59:59";
      this.mDinnerStartTime = "18:00:00";
      this.mDinnerEndTime = "23:59:59";
      this.mEmployeeNotifyID = -1;
      this.mBookingcomMessage = "";
      // All four confirmation document ids start at -1.
      this.mConfirmGuestDocumentID = -1;
      this.mConfirmCompanyDocumentID = -1;
      this.mConfirmGroupGuestDocumentID = -1;
      this.mConfirmGroupCompanyDocumentID = -1;
      this.mOnlineReservationText = "";
      this.mManualReservationText = "";
      this.mCheckInEmailSubject = "";
      this.mCheckInEmailSMSBody = "";
      this.mPreCheckInMessage = "";
      this.mEnforcePhotoMessage = "";
      this.mEnforceImageMessage = "";
      this.mPhotoButtonText = "";
      this.mAttachPhotoButtonText = "";
      // The number goes straight into the field and skips the CurrencyNumber setter, so no symbol
      // lookup runs here. The next line leaves the symbol empty, and a later assignment through
      // CurrencyNumber fills it.
      this.mCurrencyNumber = 710;
      this.mCurrencySymbol = "";
      // The id of -1 and the empty name match what the ForeignCurrencyID setter would produce for
      // a non-positive id, without calling the lookup.
      this.mForeignCurrencyID = -1;
      this.mForeignCurrencyName = "";
      // Runs after every default above, so anything InitAll reads or overwrites already holds
      // these values.
      this.InitAll();
    }
  }
}
