/*
 * Builds the settings object for one venue and provides two decisions that other code reads from
 * those settings. The constructor first gives a long list of fields a starting value. It then
 * takes one of two paths. For venue ID 0 it calls InitAll, which overwrites many of those values
 * and sets many more to the defaults of a new venue. For any other ID it calls Load with that ID.
 * AutomateTransactions combines a reservation's status and its existing accommodation charges with
 * the venue's two automation flags, and ShareContactDatabase compares the configured contact
 * database name with the current database. All members share the fields of the partial class, so
 * whatever the constructor or InitAll leaves in a field is what these two methods see.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using SBase;
using System.Drawing;
using System.Web;
using Newtonsoft.Json;
using SHDClasses;
using Newtonsoft.Json.Serialization;
using BelraBex.Enums;

namespace BelraBex
{
    public partial class SdlVenueInfo
    {
		/// <summary>
		/// A venue ID of 0 means a new venue and is handled by InitAll; any other value, including
		/// a negative one, goes to Load. The assignments before the branch run on both paths.
		/// InitAll does not touch some of these fields, for example the arrival and departure
		/// times, the deposit due values, the venue name and the Pastel GL codes, so those keep the
		/// value set here whenever pVenueID is 0.
		/// </summary>
		public SdlVenueInfo(int pVenueID)
        {
            // The same cast of SdlSerial.defaultApps is repeated in InitAll, so a new venue starts
            // with the same application set either way.
            mVenueApps = (ShAppTypes)SdlSerial.defaultApps;
			mIDPrefix = -1;
            mBOSinRES = true;
            mBOSinCMS = true;
            mSingleGroupContact = true;
			mVenueSupport = "00,";
            // This 1 is only the value before the branch. When pVenueID is 0, InitAll resets it to
            // 0, so a new venue ends up with ID 0, not 1.
            mVenueID = 1;
            // The image IDs start at -1 here, and InitAll gives them the same value, so the
            // new-venue path leaves them unchanged.
            mLogoImageID = -1;
            mBrochureImageID = -1;
            mMapImageID = -1;
            mWatermarkImageID = -1;
            mMainImageID = -1;
            mSmallImageID = -1;
            mRoomsImageID = -1;
            mFacilitiesImageID = -1;
            mServerNo = -1;
            // Times are kept as plain "HH:mm" text, not as TimeSpan or DateTime. InitAll does not
            // reset any of these five, so they hold on both paths unless Load replaces them.
            mTimeArrive = "12:00";
            mTimeDepart = "10:30";
            mTimeDayEnd = "08:00";
            mCMSTimeArrive = "07:00";
            mCMSTimeDepart = "20:00";
            // The deposit and conference due values are negative; InitAll does not reset
            // mDepositDue, mConfDepositDue or mConfPaymentDue.
            mDepositDue = -30;
            mDepositAccType = -1;
            mConfDepositPercentage = 15;
            mConfDepositDue = -30;
            mConfPaymentPercentage = 15;
            mConfPaymentDue = -30;
            mDefaultRateNameID = -1;
            mDefaultReservationRateNameID = -1;
            mDefaultConferenceRateNameID = -1;
            mTomsaDisplay = true;
            mRateIncludeTomsa = true;
            mInterfaceUserID = 1;
            mAllocDays = 7;
            mExportPath = "";
            mYearEnd = 2;
            mPrimaryTaxCode = 1;
            mLongStayTaxCode = 7;
            mStandardAccommodationTaxCode = 8;
            mBadDebtTaxCode = 4;
            mGDCCharacter = "D";
            mPastelDebtorControlAccount = "";
            mPastelGuestControlAccount = "";
            mPastelGLSupplierCode = "";
            mPastelExpensesCode = "";
            mPastelExpensesDescription = "";
            mPastelCOSCode = "";
            mPastelCOSDescription = "";
            mPastelGLSupplierDescription = "";
            mPastelGLDepositCode = "";
            mPastelGLDepositDescription = "";
            // On the new-venue path these starting values do not all survive. InitAll sets
            // mAccountingSystem from AccSystems.None and mPastelSupplierTaxID to 1000. The other
            // Pastel IDs keep -1, apart from mPastelCompanyID and mPastelGuestControlID, which
            // InitAll sets to -1 again.
            mAccountingSystem = -1;
            mPastelSupplierItemID = -1;
            mPastelSupplierTaxID = -1;
            mPastelCashSaleID = -1;
            mPastelCreateItemID = -1;
            mPastelCompanyID = -1;
            mPastelCustomerCatCash = -1;
            mPastelCustomerCatGuest = -1;
            mPastelCustomerCatCompany = -1;
            mPastelGuestControlID = -1;
            mPastelExcludePayments = true;
            mPermitInHouseCheckedOutOnly = true;
            mPermitActiveOutDayEnd = true;
            mKeyCardProviderID = 2;
            mWordTemplate = 1;
            mCRSTimerSpeed = 5;
            mSkinType = SkinTypes.Skin1;
            mChild1Text = "Child1";
            mChild2Text = "Child2";
            mChild3Text = "Child3";
            mReservationText1 = "ReservationText1";
            mReservationText2 = "ReservationText2";
            mReservationText3 = "ReservationText3";
            mReservationText4 = "ReservationText4";
            mContactText1 = "ContactText1";
            mContactText2 = "ContactText2";
            // The document texts start empty here. InitAll then fills the headers, the deposit and
            // waitlist messages and both cancellation policies, while the invoice, pro-forma and
            // quotation messages stay empty.
            mUseHTMLInvoices = true;
            mCancellationPolicy = "";
            mCancellationPolicyConference = "";
            mInvoiceMessage = "";
            mProFormaMessage = "";
            mDepositMessage = "";
            mWaitlistMessage = "";
            mQuotationMessage = "";
            mInvoiceHeader = "";
            mProFormaHeader = "";
            mDepositHeader = "";
            mWaitlistHeader = "";
            mQuotationHeader = "";
            mCalendarDisplay = "";
            mAllowCheckOutWithoutInvoice = true;
            mPrintStdHeader = true;
            // Both automation flags start true here. InitAll changes mAutomateTransactionsAtDayEnd
            // to false. Because AutomateTransactions checks mAutomateTransactions first, the
            // day-end flag only matters once the first flag is false.
            mAutomateTransactions = true;
            mAutomateTransactionsAtDayEnd = true;
            mPromptReason = true;
            mCancelReservationWithPayments = true;
            mAllowTransEditAny = true;
            mAllowTransReverseAny = true;
            mAllowInvoiceCancel = true;
            mUseProductTypeRate = true;
            mResetReserColor = true;
            mInvoiceDescAcc = "Accommodation";
            mInvoiceDescNonAcc = "Extras";
            mInvoiceSummarisePackages = true;
            mInvoiceSummarisePackagesByDay = true;
            mInvoiceDetailedAccConfDesc = true;
            // mInvoiceSummarisePackagesByReservation is set only here. InitAll leaves it at true.
            mInvoiceSummarisePackagesByReservation = true;
            mInvoiceSummariseAcc = 2;
            mInvoiceSummariseNonAcc = 2;
            mInvoiceSummarisePayExp = 2;
            mInvoiceDisplayAcc = 2;
            mInvoiceDisplayNonAcc = 2;
            mInvoiceDisplayPayExp = 1;
            // mName is not reset by InitAll, so a new venue keeps this name.
            mName = "Demonstration Lodge";
            mExpiryValue = "";
            mNumberOfRooms = 1;
            mSupportType = "";
            mVersion = "";
            mSupportRemarks = "";
            mForceRateAsk = true;
            mTentativeText = "Tentative";
            mResResponsibleText = "Responsible Employee";
            mCommAutomate = true;
            mCommOnInvoice = true;
            mCommOnAccomOnly = true;
            mSrvPortNo = 1500;
            mWebService = "";
            mTermsAndConditions = "";
            mWebPortNo = 8000;
            mWebCheckIPDelay = 5;
            mWebPingHostDelay = 1;
            // Guid.Empty marks both web GUIDs as not yet assigned. InitAll sets the same values.
            mWebHolderGUID = Guid.Empty;
            mWebVenueGUID = Guid.Empty;
            mWlistAsQuotes = true;
            mUseDebtors = true;
            mCRSAddress = "";
            // Each list gets a new empty instance, so the collections are never null after
            // construction. InitAll replaces them with fresh lists again.
            mLocation = new List<string>();
            mVenueType = "";
            mChildPolicy = "";
            mWebDescriptionShort = "";
            mAttractions = "";
            mEventsActivities = "";
            mFacilitiesProvided = new List<string>();
            mLanguagesSpoken = "";
            mDirections = "";
            mWebCancellationPolicy = "";
            mDistFromAirport = "";
            mAirportName = "";
            mExtWebsites = new List<string>();
            // tmpStr is only cleared here. InitAll does not reset it.
            tmpStr = "";
            mSecurityDepositCollectMethod = string.Empty;
            mSecurityDepositCollectWhen = string.Empty;
            mSecurityDepositCollectNumDays = -1;
            mSecurityDepositReturnMethod = string.Empty;
            mSecurityDepositReturnWhen = string.Empty;
            mWebCancellationPolicy2 = "";
            mPetsPolicy = "";
            mChildPolicy2 = "";
            mAirportCode = "";
            mJourneyTime = "";
            mTransportType = "";
            // Both renovation bounds take the same DateTime.Now instant, so they start out equal.
            // InitAll sets them again through the RenovationTo and RenovationFrom properties
            // rather than the fields, so any logic in those setters runs only on that path.
            mRenovationTo = DateTime.Now;
            mRenovationFrom = DateTime.Now;
            mRecordInternetPayments = true;
            mCMSStartMonday = true;
            mShowSummary = true;
            mInvoiceFormat = 4;
            mKeyCardHostName = "";
            mKeyCardPortNumber = 3015;
            mKeyCardUserGroup = "GUEST";
            mKeyCardUserType = "GUEST";
            mKeyCardLicenseCode = "<KEYCARD_LICENSE_CODE>";
            mKeyCardApplicationName = "Semper";
            mGenerateAllDays = true;
            mCMSAutomateAccomChg = true;
            mCMSAutomateConfChg = true;
            mDepositAccomOnly = true;
            mConfDepositAccomConfOnly = true;
            mGenAccommFromRates = true;
            mContactDatabaseServer = "";
            mContactDatabaseName = "";
            mAddressWorkAddress = "";
            mAddressWorkCity = "";
            mAddressWorkProv = "";
            mAddressWorkCode = "";
            mAddressWorkCntryID = -1;
            mAddressPostalAddress = "";
            mAddressPostalCity = "";
            mAddressPostalProv = "";
            mAddressPostalCode = "";
            mAddressPostalCntryID = -1;
            mCompanyRegNo = "";
            mVATRegNo = "";
            mTelBusiness = "";
            mTelAfterHours = "";
            mTelFax = "";
            mEmailManager = "";
            mAdminFirstName = "";
            mAdminLastName = "";
            mWebSite = "";
            mAccountID = -1;
            mCCardNumber = "";
            mCCardHolderName = "";
            mCCardCVVCode = "";
            // Here the expiry month starts at 1. InitAll sets it to -1 through the CCardExpMonth
            // property, so a new venue ends up with -1.
            mCCardExpMonth = 1;
            mCCardExpYear = 2004;
            mBankName = "";
            mBankBranchName = "";
            mBankBranchCode = "";
            mBankAccountHolder = "";
            mBankAccountNumber = "";
            mBankSwiftCode = "";
            mAccountNumber = "";
            mCompanyName = "";
            mMerchantNumber = "";
            mEnforceOnlineMobileNo = true;
            mEnforceOnlineAddress = true;
            mEnforceOnlineNationality = true;
            // mEnforceOnlineIDPassport is true here, but InitAll sets it to false.
            // mEnforceOnlineModeOfTravel, mEnforceOnlineBusinessSource and mEnforceOnlineTelNo are
            // assigned only in InitAll.
            mEnforceOnlineIDPassport = true;
            mShowOnlineModeOfTravel = true;
            mShowOnlineBusinessSource = true;
            mShowOnlineMobileNo = true;
            mShowOnlineTelNo = true;
            mShowOnlineAddress = true;
            mShowOnlineNationality = true;
            mShowOnlineIDPassport = true;
            mScaleEANCode = -1;
            mDefaultCountryID = 223;
            mDefaultTitleID = 1;
            mDayEndPaymentsByCaptureDate = true;
            mLevyHeading = "Levy";
            mSurveyEmailAddress = "";
            mEstID = -1;
            meGuestSurvUID = -1;
            meGuestSurvPDW = "";
            mRevinateUsername = "";
            mRevinatePassword = "";
            mEnforceOnCheckIn = true;
            mDrawStockFromMainStorage = true;
            mVenueBackupSetting = -1;
            // SqlDateTime.MinValue.Value is the earliest date a SQL Server datetime column
            // accepts. Unlike DateTime.MinValue, it can be stored in such a column without an
            // out-of-range error.
            mLastBackupDate = SqlDateTime.MinValue.Value;
            mInvoiceSummarisePOSTrans = true;
            mBirthdayMessage = "";
            mBirthdayEmailSubject = "";
            mAnniversaryMessage = "";
            mAnniversaryEmailSubject = "";
            mAutomatedEmailMessage = "";
            mEverlyticAPIKey = "";
            mEverlyticUserName = "";
            mPostSummary = true;
            // mPostSummaryTotals starts true here, but InitAll sets it to false.
            mPostSummaryTotals = true;
            mPayNowID = -1;
            mSageUserName = "";
            mSagePassword = "";
            mIndemnityText = "";
            mFixCommission = true;
            mGOAText = string.Empty;
            mGOSMsgCellNo = string.Empty;
            mLordalia_eGuestText = string.Empty;
            mReportServers = "";
            mDefaultCMSCalenderView = 1;
            mWordProformaTemplate = 1;
            mWordInvoiceTemplate = 1;
            mWordQuotationTemplate = 1;
            mWordDepositTemplate = 1;
            mWordWaitlistTemplate = 1;
            mProformaFormat = 4;
            mDepositFormat = 4;
            mQuotationFormat = 4;
            mWaitlistFormat = 4;
            mPastelDebtorControlGuid = Guid.Empty;
            mPastelCashSaleGuid = Guid.Empty;
            mPastelAccommodationTaxItemCode = string.Empty;
            mPastelSupplierItemGuid = Guid.Empty;
            mPastelCreateItemGuid = Guid.Empty;
            mBookingComVenueName = string.Empty;
            // The meal boundaries are full "HH:mm:ss" strings. Lunch ends at 17:59:59 and dinner
            // starts at 18:00:00, so the two periods meet with no gap and no overlap. InitAll
            // assigns the same four values.
            mBreakfastEndTime = "10:00:00";
            mLunchEndTime = "17:59:59";
            mDinnerStartTime = "18:00:00";
            mDinnerEndTime = "23:59:59";
            mEmployeeNotifyID = -1;
            mBookingcomMessage = "";
            mConfirmGuestDocumentID = -1;
            mConfirmCompanyDocumentID = -1;
            mConfirmGroupGuestDocumentID = -1;
            mConfirmGroupCompanyDocumentID = -1;
            mOnlineReservationText = "";
            mManualReservationText = "";
            mCheckInEmailSubject = "";
            mCheckInEmailSMSBody = "";
            mPreCheckInMessage = "";
            mEnforcePhotoMessage = "";
            mEnforceImageMessage = "";
            // The photo button texts start empty here. InitAll gives them "Take Photo" and "Attach
            // Image".
            mPhotoButtonText = "";
            mAttachPhotoButtonText = "";
            mCurrencyNumber = 710;
            // The currency symbol starts empty. InitAll sets it to "R" and keeps the same currency
            // number.
            mCurrencySymbol = "";
            mForeignCurrencyID = -1;
            mForeignCurrencyName = "";
            // This branch runs last, so anything InitAll or Load assigns overrides the values
            // above.
            if(pVenueID == 0)
            {
                InitAll();
            }
            else
            {
                Load(pVenueID);
            }

        }
		
		/// <summary>
		/// Chooses when charges are automated for a reservation. A reservation that is InHouse or
		/// Occupied always gets None. A reservation that already has an accommodation charge gets
		/// Always; for a charge master the charge is looked up by GroupReservationFolio, and
		/// otherwise by ReservationID. In every other case, including a null pRes, the venue flags
		/// decide. Example: a confirmed reservation with no charge, mAutomateTransactions false and
		/// mAutomateTransactionsAtDayEnd true, falls through to DayEnd.
		/// </summary>
		public AutomateTransConsts AutomateTransactions(SdhReservation pRes)
		{					
			
			// A null reservation skips every status and charge check and goes straight to the
			// venue flags.
			if(pRes != null)
			{
				// This status test comes before the charge lookups, so an in-house or occupied
				// reservation returns None even if charges already exist and even if the venue
				// automates.
				if(pRes.ReservationStatusID == (int)ResStatus.InHouse || pRes.ReservationStatusID == (int)ResStatus.Occupied)
				{
					return AutomateTransConsts.None;
				}
				else if(pRes.ChargeMaster)
				{
					// For a charge master, the existing charge is searched by
					// GroupReservationFolio, not by ReservationID. If none is found, control falls
					// through to the venue flags rather than returning here.
					if(SdhTransaction.AccomChargeExist(pRes.GroupReservationFolio))
					{
						return AutomateTransConsts.Always;
					}
				}
				else
				{
					// For a reservation that is not a charge master, its own ReservationID is
					// checked. An existing charge returns Always whatever the venue flags say.
					if(SdhTransaction.AccomChargeExist(pRes.ReservationID))
					{
						return AutomateTransConsts.Always;
					}
				}
			}
				
			// mAutomateTransactions takes precedence. When both flags are true the result is
			// Always, so DayEnd is reached only when this flag is false.
			if(mAutomateTransactions)
			{
				return AutomateTransConsts.Always;
			}
			else if(mAutomateTransactionsAtDayEnd)
			{
				return AutomateTransConsts.DayEnd;
			}

			// This is reached only when both venue flags are false and no earlier rule returned.
			return AutomateTransConsts.None;

		}

		/// <summary>
		/// Returns true only when a contact database name is configured and it differs from the
		/// database returned by Utils.DatabaseName(). The comparison uses string ==, which is
		/// ordinal and case-sensitive, so names that differ only in letter case count as different
		/// databases.
		/// </summary>
		public bool ShareContactDatabase()
		{
			// A name equal to the current database means contacts are in the same database, so the
			// result is false even though the name is not empty.
			if(mContactDatabaseName == Utils.DatabaseName())
			{
				return false;
			}
			else
			{
				// A null or empty name also gives false, so after either constructor path, where
				// mContactDatabaseName starts empty, the result is false until a name is set.
				return !string.IsNullOrEmpty(mContactDatabaseName);
			}
		}
        /// <summary>
        /// Resets the venue to new-venue defaults and sets mVenueID to 0. It assigns many fields
        /// the constructor leaves alone, such as the deposit percentage, the banking, cancel and
        /// package flags per document type, and the Zapper, PayGate and ESD settings. Some members
        /// are written through properties rather than fields (for example CCard*, Bank*, Review*
        /// and ESD*). It is public, so calling it on a loaded venue overwrites that venue's values
        /// in memory.
        /// </summary>
        public void InitAll()
        {
            // Setting 0 keeps the object consistent with the constructor path that called this
            // method for pVenueID 0.
            mVenueID = 0;
            mLogoImageID = -1;
            mBrochureImageID = -1;
            mMapImageID = -1;
            mWatermarkImageID = -1;
            mMainImageID = -1;
            mSmallImageID = -1;
            mRoomsImageID = -1;
            mFacilitiesImageID = -1;
            mServerNo = -1;
            // New venues start at a 50 percent deposit with deposits not forced. The conference
            // deposit and payment stay at 15 percent, as in the constructor.
            mDepositPercentage = 50;
            mForceDeposit = false;
            mForceDepositPayment = false;
            mDepositDateType = 0;
            mDepositAccType = -1;
            mDepositLessComm = false;
            mConfDepositPercentage = 15;
            mConfPaymentPercentage = 15;
            mAllocDays = 7;
            mTomsaPercentage = 0;
            mTomsaDisplay = true;
            mYearEnd = 2;
            // The Pastel category and accounting system are taken from enum members and cast to
            // int, while the constructor uses the raw value -1 for the accounting system.
            mPastelCategory = (int)AccountCategories.Health;
            mPrimaryTaxCode = 1;
            mLongStayTaxCode = 7;
            mZeroRatedTaxCode = 0;
            mStandardAccommodationTaxCode = 8;
            mBadDebtTaxCode = 4;
            mAccountingSystem = (int)AccSystems.None;
            mPastelSupplierTaxID = 1000;
            mGDCCharacter = "D";
            mWordTemplate = 1;
            mCRSTimerSpeed = 5;
            mCRSActive = false;
            mESDActive = false;
            mSkinType = SkinTypes.Skin1;
            mExportPath = "";
            mSrvPortNo = 1500;
            mWebService = "";
            mTermsAndConditions = "";
            mWebPortNo = 8000;
            mWebCheckIPDelay = 5;
            mWebPingHostDelay = 1;
            mWebHolderGUID = Guid.Empty;
            mWebVenueGUID = Guid.Empty;
            mInterfaceUserID = 1;
            mLatitude = 0;
            mLongitude = 0;
            mChild1Text = "Child1";
            mChild2Text = "Child2";
            mChild3Text = "Child3";
            mReservationText1 = "ReservationText1";
            mReservationText2 = "ReservationText2";
            mReservationText3 = "ReservationText3";
            mReservationText4 = "ReservationText4";
            mContactText1 = "ContactText1";
            mContactText2 = "ContactText2";
            mUseOLDDocs = false;
            mUseHTMLInvoices = true;
            // The chained assignment gives both the accommodation and the conference cancellation
            // policy the same text. That text has three tiers separated by "\n" line breaks.
            mCancellationPolicy = mCancellationPolicyConference = "In the event of cancellation, the following rules shall apply:" +
                                                                  "\nMore than 30 days prior to arrival : 0% cancellation fee" +
                                                                  "\nMore than 7 days prior to arrival : 50% cancellation fee" +
                                                                  "\nLess than 7 days prior to arrival : 100% cancellation fee";
            mInvoiceMessage = "";
            mProFormaMessage = "";
            // The #amount# and #date# tokens are stored as literal text. Nothing in this method
            // replaces them.
            mDepositMessage = "To secure your reservation, please ensure your deposit of #amount# is paid by #date#";
            mWaitlistMessage = "Your reservation has been waitlisted. We will contact you when space becomes available";
            mQuotationMessage = "";
            // Each document type gets its own default header. The matching messages stay empty
            // except for the deposit and waitlist messages set just above.
            mInvoiceHeader = "TAX INVOICE";
            mProFormaHeader = "PRO-FORMA INVOICE";
            mDepositHeader = "DEPOSIT INVOICE";
            mWaitlistHeader = "WAITLIST";
            mQuotationHeader = "QUOTATION";
            mCalendarDisplay = "";
            mInvoiceBanking = false;
            mProFormaBanking = false;
            mDepositBanking = false;
            mWaitlistBanking = false;
            mQuotationBanking = false;
            mInvoiceCancel = false;
            mProFormaCancel = false;
            mDepositCancel = false;
            mWaitlistCancel = false;
            mQuotationCancel = false;
            mInvoicePackage = false;
            mProFormaPackage = false;
            mDepositPackage = false;
            mWaitlistPackage = false;
            mQuotationPackage = false;
            mAllowCheckOutWithoutInvoice = true;
            mAllowSMSWebservice = false;
            mLinesToSkip = 0;
            mPrintStdHeader = true;
            mRoundAccAmnts = false;
            // With these two values, AutomateTransactions returns Always for any reservation that
            // is not in house or occupied and has no earlier match, so DayEnd is never chosen
            // until the first flag is cleared.
            mAutomateTransactions = true;
            mAutomateTransactionsAtDayEnd = false;
            mNumberOfRooms = 1;
            mNumberOfSites = 0;
            mNumberOfWorkstations = 0;
            mSupportType = "";
            mVersion = "";
            mIsRental = false;
            mAmountAcquired = 0;
            mSupportRemarks = "";
            mPromptReason = true;
            mCancelReservationWithPayments = true;
            mAllowTransEditAny = true;
            mAllowTransReverseAny = true;
            mAllowInvoiceCancel = true;
            mUseProductTypeRate = true;
            mPromptCashup = false;
            mProtectReports = false;
            mInvoiceDescAcc = "Accommodation";
            mInvoiceDescNonAcc = "Extras";
            mInvoiceSummarisePackages = true;
            mInvoiceExclLevyFromPackage = false;
            mInvoiceSummarisePackagesByDay = true;
            mInvoiceSummarisePackagesByPax = false;
            mInvoiceShowRateNameAcc = false;
            mInvoiceShowRateNameNonAcc = false;
            mInvoiceSummariseAcc = 2;
            mInvoiceSummariseNonAcc = 2;
            mInvoiceSummarisePayExp = 2;
            mInvoiceDisplayAcc = 2;
            mInvoiceDisplayNonAcc = 2;
            mInvoiceDisplayPayExp = 1;
            mInvoiceDetailedAccConfDesc = true;
            mTentativeText = "Tentative";
            mResResponsibleText = "Responsible Employee";
            mForceRateAsk = true;
            mActiveOutsInPOS = false;
            mSingleGroupContact = true;
            mPrintNotePad = false;
            mCommAutomate = true;
            mCommOnInvoice = true;
            mCommOnAccomOnly = true;
            mUseDebtors = true;
            mWlistAsQuotes = true;
            mVenueApps = (ShAppTypes)SdlSerial.defaultApps;
            mMaxGuests = 0;
            mLocation = new List<string>();
            mVenueType = "";
            mSinglesFrom = 0;
            mDormsFrom = 0;
            mSharingFrom = 0;
            mChildPolicy = "";
            mStarGrading = 0;
            mWebDescriptionShort = "";
            mAttractions = "";
            mEventsActivities = "";
            mFacilitiesProvided = new List<string>();
            mLanguagesSpoken = "";
            mDirections = "";
            mWebCancellationPolicy = "";
            mWebCancellationPolicy2 = "";
            mPetsPolicy = "";
            mChildPolicy2 = "";
            mGuestIdentification = false;
            mHasRestaurant = false;
            mTattooRestriction = false;
            // These go through the properties rather than mRenovationTo and mRenovationFrom, so
            // both bounds again receive the current time.
            RenovationTo = DateTime.Now;
            RenovationFrom = DateTime.Now;
            mInformArrivalTime = false;
            mRenovation = false;
            mPayBeforeStay = false;
            mSecurityDeposit = false;
            mSecurityDepositAmount = 0;
            mSecurityDepositCollectMethod = string.Empty;
            mSecurityDepositCollectWhen = string.Empty;
            mSecurityDepositCollectNumDays = -1;
            mSecurityDepositReturnMethod = string.Empty;
            mSecurityDepositReturnWhen = string.Empty;
            mAirportCode = "";
            mTransportPrice = 0;
            mBreakfastPrice = 0;
            mJourneyTime = "";
            mTransportArranged = false;
            mTransportType = "";
            mDistFromAirport = "";
            mAirportName = "";
            mExtWebsites = new List<string>();
            mRecordInternetPayments = true;
            mAllowCheckOutWithBalance = false;
            mManageByInvoiceControl = false;
            mCMSStartMonday = true;
            mInvoiceFormat = 4;
            mForceTaxSelection = false;
            mShowSubTotals = false;
            mShowCustomHeader = false;
            mShowSummary = true;
            mConvertCustomDocsPDF = false;
            mKeyCardHostName = "";
            mKeyCardPortNumber = 3015;
            mKeyCardUserGroup = "GUEST";
            mKeyCardUserType = "GUEST";
            mKeyCardLicenseCode = "<KEYCARD_LICENSE_CODE>";
            mKeyCardApplicationName = "Semper";
            // The key card provider comes from KeyCardProviders.Ving here, while the constructor
            // assigns the literal 2.
            mKeyCardProviderID = (int)KeyCardProviders.Ving;
            mGenerateAllDays = true;
            mCMSAutomateAccomChg = true;
            mCMSAutomateConfChg = true;
            mGenAccommFromRates = true;
            mContactDatabaseServer = "";
            mContactDatabaseName = "";
            mAddressWorkAddress = "";
            mAddressWorkCity = "";
            mAddressWorkProv = "";
            mAddressWorkCode = "";
            mAddressWorkCntryID = -1;
            mAddressPostalAddress = "";
            mAddressPostalCity = "";
            mAddressPostalProv = "";
            mAddressPostalCode = "";
            mAddressPostalCntryID = -1;
            mCompanyRegNo = "";
            mVATRegNo = "";
            mTelBusiness = "";
            mTelAfterHours = "";
            mTelFax = "";
            mEmailManager = "";
            mAdminFirstName = "";
            mAdminLastName = "";
            mWebSite = "";
            mAccountID = -1;
            // These card and bank values go through their properties, unlike the constructor,
            // which writes the m-prefixed fields directly. The expiry month becomes -1 here, while
            // the year stays 2004 on both paths.
            CCardTypeID = -1;
            CCardNumber = "";
            CCardHolderName = "";
            CCardCVVCode = "";
            CCardExpMonth = -1;
            CCardExpYear = 2004;
            BankAccountTypeID = -1;
            BankName = "";
            BankBranchName = "";
            BankBranchCode = "";
            BankAccountHolder = "";
            BankAccountNumber = "";
            BankSwiftCode = "";
            mBlockPos = false;
            mAccountNumber = "";
            mCompanyName = "";
            mMerchantNumber = "";
            mEnforceOnlineModeOfTravel = false;
            mEnforceOnlineBusinessSource = false;
            mEnforceOnlineMobileNo = true;
            mEnforceOnlineTelNo = false;
            mEnforceOnlineAddress = true;
            mEnforceOnlineNationality = true;
            mEnforceOnlineIDPassport = false;
            mShowOnlineModeOfTravel = true;
            mShowOnlineBusinessSource = true;
            mShowOnlineMobileNo = true;
            mShowOnlineTelNo = true;
            mShowOnlineAddress = true;
            mShowOnlineNationality = true;
            mShowOnlineIDPassport = true;
            mScaleEANCode = -1;
            // Review scores and related switches exist only in this method, so on the Load path
            // they are not assigned here.
            AllowDuplicateKeyCards = false;
            BDCReviewUserID = -1;
            ReviewTotalScore = 0;
            ReviewCleanScore = 0;
            ReviewLocationScore = 0;
            ReviewComfortScore = 0;
            ReviewValueScore = 0;
            ShowRatePDF = false;
            PreventNonZeroCutCard = false;
            mDefaultTitleID = 1;
            mDefaultCountryID = 223;
            mProtectInvoices = false;
            mForceCashupsBeforeDayEnd = false;
            mDayEndPaymentsByCaptureDate = true;
            mLevyHeading = "Levy";
            mSurveyEmailAddress = "";
            mEstID = -1;
            meGuestSurvUID = -1;
            meGuestSurvPDW = "";
            mRevinateUsername = "";
            mRevinatePassword = "";
            mSurveyActive = false;
            mSurveyManualControl = false;
            mEnforceOnCheckIn = true;
            mDrawStockFromMainStorage = true;
            mVenueBackupSetting = -1;
            // Same SQL-compatible minimum date as in the constructor, so the last-backup date
            // stays storable.
            mLastBackupDate = SqlDateTime.MinValue.Value;
            mSmallRemarksBox = false;
            mUsePastelLiveSystem = false;
            mPastelExludeSuppliersGRVs = false;
            mPastelCompanyID = -1;
            mAutomatedEmailMessage = "";
            mEverlyticAPIKey = "";
            mEverlyticUserName = "";
            mPostSummary = true;
            mPostSummaryTotals = false;
            ZapperMerchantID = -1;
            ZapperSiteID = -1;
            ZapperIP = string.Empty;
            ZapperPort = -1;
            ZapperToken = Guid.Empty;
            ZapperKey = Guid.Empty;
            ZapperCurrencyID = -1;
            AutoMoveTempBookings = false;
            mPayNowID = -1;
            mPastelGuestControlID = -1;
            mDisallowUpgrade = false;
            mRequestBackup = false;
            mSagePassword = "";
            mSageUserName = "";
            mPastelExcludePayments = true;
            mPermitInHouseCheckedOutOnly = true;
            mPermitActiveOutDayEnd = true;
            mForceDayEndDays = 0;
            mPastelExpensesCode = "";
            mPastelExpensesDescription = "";
            mPastelCOSCode = "";
            mPastelCOSDescription = "";
            mIndemnityText = "";
            mFixCommission = true;
            mGOSMsgCellNo = "";
            mDefaultCMSCalenderView = 1;
            // A new ConfInvoiceSetupClass instance is created on every call, which drops any
            // conference invoice setup held before.
            mConfInvoiceSetup = new ConfInvoiceSetupClass();
            // The POS remote-reservation setting starts with no IP address and with casual-sale
            // posting on. This object is created only here, not in the constructor.
            mPOSRemoteRes = new Structs.POSRemoteRes() { IPAddress = null, PostCasualSales = true };
            mPersonalInfoAuthText = string.Empty;
            mMarketingAuthText = string.Empty;
            mBreakfastEndTime = "10:00:00";
            mLunchEndTime = "17:59:59";
            mDinnerStartTime = "18:00:00";
            mDinnerEndTime = "23:59:59";
            mPastelDebtorControlGuid = Guid.Empty;
            mPastelCashSaleGuid = Guid.Empty;
            mPastelAccommodationTaxItemCode = string.Empty;
            mPastelSupplierItemGuid = Guid.Empty;
            mPastelCreateItemGuid = Guid.Empty;
            mBookingComVenueName = string.Empty;
            mPastelPayoutSuppAccountID = 0;
            PayGateCompanyID = -1;
            PayGatePassword = string.Empty;
            SaveCancelAsNoShow = false;
            mAllocateSupervisorPaymentsToWaiter = false;
            mEmployeeDoNotify = false;
            mEmployeeNotifyID = -1;
            mAutoSendAccomConfirmation = false;
            mAutoSendConfConfirmation = false;
            mAutoInvoiceBanking = false;
            mAutoInvoicePackage = false;
            mAutoInvoiceCancel = false;
            mBookingcomMessage = "";
            mConfirmGuestDocumentID = -1;
            mConfirmCompanyDocumentID = -1;
            mConfirmGroupGuestDocumentID = -1;
            mConfirmGroupCompanyDocumentID = -1;
            mDoAutoSendDocs = false;
            mOnlineReservationText = "";
            mManualReservationText = "";
            mCheckInEmailSubject = "";
            mCheckInEmailSMSBody = "";
            ESDDeviceID = -1;
            ESDTerminalID = "";
            ESDPort = 0;
            ESDHostName = string.Empty;
            ESDPosSerialNumber = string.Empty;
            ESDPosVendor = string.Empty;
            // ESDStartDate uses the same SqlDateTime minimum as the backup date, so an unset start
            // date can still be stored in a SQL datetime column.
            ESDStartDate = SqlDateTime.MinValue.Value;
            mPreOrderProductsOnCheckInApp = false;
            // The currency number is the same 710 as in the constructor, but only this path gives
            // the symbol a value.
            mCurrencySymbol = "R";
            mCurrencyNumber = 710;
            mActivateForeignCurrency = false;
            mForeignCurrencyName = string.Empty;
            mForeignCurrencyID = -1;
            mPreCheckInMessage = "";
            mEnforcePhotoMessage = "";
            mEnforceImageMessage = "";
            // Unlike the constructor, which leaves them empty, the photo button captions get
            // visible default texts.
            mPhotoButtonText = "Take Photo";
            mAttachPhotoButtonText = "Attach Image";
        }
    }
}
