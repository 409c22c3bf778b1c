/*
 * Holds one venue's settings as public properties, each backed by a private m-prefixed field and
 * tagged with the Version number at which it appears. Most properties return and store their field
 * unchanged. Some do more work: many string properties trim on read, and some trim on write as
 * well. CRSAddress and the two default rate IDs substitute a fallback value when their own field
 * is blank or not positive. AutomateTrans maps a pair of boolean fields to and from a single enum
 * value. The shared state to watch is mDefaultRateNameID, which three getters read, and the two
 * automation flags, which one setter always rewrites together.
 */
using System;
using System.Collections.Generic;
namespace BelraBex
{
	/// <summary>
	/// Information about a particular Venue
	/// </summary>
	public partial class SdlVenueInfo			// Version out of VersionsTable
	{

		/// <summary>
		/// Like most properties in this class, this one returns the backing field as is and stores
		/// whatever is assigned. No length, format or null check happens, so a null assigned here
		/// reads back as null.
		/// </summary>
		public string AddressWorkCode			// Version 15
		{
			get { return mAddressWorkCode; }
			set { mAddressWorkCode = value; }
		}

		/// <summary>
		/// The integer ID is stored exactly as given. Zero and negative values are accepted, and
		/// nothing in this property looks the value up anywhere.
		/// </summary>
		public int AddressWorkCntryID			// Version 05
		{
			get { return mAddressWorkCntryID; }
			set { mAddressWorkCntryID = value; }
		}

		/// <summary>
		/// The four postal address strings are independent of each other and of the work address.
		/// Setting one never changes another, and none of them is trimmed.
		/// </summary>
		public string AddressPostalAddress		// Version 15
		{
			get { return mAddressPostalAddress; }
			set { mAddressPostalAddress = value; }
		}

		public string AddressPostalCity			// Version 15
		{
			get { return mAddressPostalCity; }
			set { mAddressPostalCity = value; }
		}

		public string AddressPostalProv			// Version 15
		{
			get { return mAddressPostalProv; }
			set { mAddressPostalProv = value; }
		}

		public string AddressPostalCode			// Version 15
		{
			get { return mAddressPostalCode; }
			set { mAddressPostalCode = value; }
		}

		public int AddressPostalCntryID			// Version 05
		{
			get { return mAddressPostalCntryID; }
			set { mAddressPostalCntryID = value; }
		}

		public string ContactDatabaseName		// Version 15
		{
			get { return mContactDatabaseName; }
			set { mContactDatabaseName = value; }
		}

		/// <summary>
		/// Boolean settings like this one are reported exactly as stored. The only property in this
		/// class that derives its result from more than one flag is AutomateTrans, further down.
		/// </summary>
		public bool GenAccommFromRates			// Version 15
		{
			get { return mGenAccommFromRates; }
			set { mGenAccommFromRates = value; }
		}

		public bool DepositAccomOnly			// Version 15
		{
			get { return mDepositAccomOnly; }
			set { mDepositAccomOnly = value; }
		}

		/// <summary>
		/// This flag is stored separately from DepositAccomOnly. The two are not reconciled here,
		/// so both may be true at the same time.
		/// </summary>
		public bool ConfDepositAccomConfOnly		// Version 16
		{
			get { return mConfDepositAccomConfOnly; }
			set { mConfDepositAccomConfOnly = value; }
		}

		public bool GenerateAllDays			// Version 16
		{
			get { return mGenerateAllDays; }
			set { mGenerateAllDays = value; }
		}

		public bool CMSAutomateAccomChg			// Version 16
		{
			get { return mCMSAutomateAccomChg; }
			set { mCMSAutomateAccomChg = value; }
		}

		public bool CMSAutomateConfChg			// Version 16
		{
			get { return mCMSAutomateConfChg; }
			set { mCMSAutomateConfChg = value; }
		}

		public string KeyCardHostName			// Version 16
		{
			get { return mKeyCardHostName; }
			set { mKeyCardHostName = value; }
		}

		/// <summary>
		/// The port is kept apart from KeyCardHostName, and nothing here combines the two. Any int
		/// is stored, including zero or negative values, because this property does no range check.
		/// </summary>
		public int KeyCardPortNumber			// Version 16
		{
			get { return mKeyCardPortNumber; }
			set { mKeyCardPortNumber = value; }
		}

		public string KeyCardUserGroup			// Version 16
		{
			get { return mKeyCardUserGroup; }
			set { mKeyCardUserGroup = value; }
		}

		public string KeyCardUserType			// Version 16
		{
			get { return mKeyCardUserType; }
			set { mKeyCardUserType = value; }
		}

		public string KeyCardLicenseCode		// Version 16
		{
			get { return mKeyCardLicenseCode; }
			set { mKeyCardLicenseCode = value; }
		}

		public string KeyCardApplicationName		// Version 16
		{
			get { return mKeyCardApplicationName; }
			set { mKeyCardApplicationName = value; }
		}

		public bool ShowCustomHeader			// Version 17
		{
			get { return mShowCustomHeader; }
			set { mShowCustomHeader = value; }
		}

		public bool ShowSummary				// Version 18
		{
			get { return mShowSummary; }
			set { mShowSummary = value; }
		}

		public bool ConvertCustomDocsPDF		// Version 18
		{
			get { return mConvertCustomDocsPDF; }
			set { mConvertCustomDocsPDF = value; }
		}

		public bool ShowSubTotals			// Version 19
		{
			get { return mShowSubTotals; }
			set { mShowSubTotals = value; }
		}

		public bool ForceTaxSelection			// Version 20
		{
			get { return mForceTaxSelection; }
			set { mForceTaxSelection = value; }
		}

		/// <summary>
		/// The five format values and the five Word template values after them are plain ints.
		/// Their meaning is decided by whatever code reads them, and this class accepts any number.
		/// </summary>
		public int InvoiceFormat			// Version 20
		{
			get { return mInvoiceFormat; }
			set { mInvoiceFormat = value; }
		}

		public int ProformaFormat			// Version 20
		{
			get { return mProformaFormat; }
			set { mProformaFormat = value; }
		}

		public int QuotationFormat			// Version 20
		{
			get { return mQuotationFormat; }
			set { mQuotationFormat = value; }
		}

		public int DepositFormat			// Version 20
		{
			get { return mDepositFormat; }
			set { mDepositFormat = value; }
		}

		public int WaitlistFormat			// Version 20
		{
			get { return mWaitlistFormat; }
			set { mWaitlistFormat = value; }
		}

		public int WordProformaTemplate			// Version 20
		{
			get { return mWordProformaTemplate; }
			set { mWordProformaTemplate = value; }
		}

		public int WordDepositTemplate			// Version 20
		{
			get { return mWordDepositTemplate; }
			set { mWordDepositTemplate = value; }
		}

		public int WordQuotationTemplate		// Version 20
		{
			get { return mWordQuotationTemplate; }
			set { mWordQuotationTemplate = value; }
		}

		public int WordWaitlistTemplate			// Version 20
		{
			get { return mWordWaitlistTemplate; }
			set { mWordWaitlistTemplate = value; }
		}

		public int WordInvoiceTemplate			// Version 20
		{
			get { return mWordInvoiceTemplate; }
			set { mWordInvoiceTemplate = value; }
		}

		public bool CMSStartMonday			// Version 21
		{
			get { return mCMSStartMonday; }
			set { mCMSStartMonday = value; }
		}

		public bool AllowCheckOutWithBalance		// Version 21
		{
			get { return mAllowCheckOutWithBalance; }
			set { mAllowCheckOutWithBalance = value; }
		}

		public bool ManageByInvoiceControl		// Version 22
		{
			get { return mManageByInvoiceControl; }
			set { mManageByInvoiceControl = value; }
		}

		public bool InvoiceDetailedAccConfDesc		// Version 23
		{
			/// <summary>
			/// When this is true, the invoice will show detailled Accommodation or conference front-end description
			/// </summary>
			get { return mInvoiceDetailedAccConfDesc; }
			set { mInvoiceDetailedAccConfDesc = value; }
		}

		/// <summary>
		/// Although the name suggests a yes/no choice, this is an int rather than a bool, so
		/// callers compare it against whatever codes the reading code uses. The value is not
		/// limited to 0 and 1 here.
		/// </summary>
		public int InvoiceDisplayPayExp			// Version 24
		{
			get { return mInvoiceDisplayPayExp; }
			set { mInvoiceDisplayPayExp = value; }
		}

		public int InvoiceSummarisePayExp		// Version 24
		{
			get { return mInvoiceSummarisePayExp; }
			set { mInvoiceSummarisePayExp = value; }
		}

		/// <summary>
		/// Unlike the document messages and headers further down, these two description strings are
		/// neither trimmed on write nor on read. Leading and trailing spaces survive a round trip.
		/// </summary>
		public string InvoiceDescAcc			// Version 25
		{
			get { return mInvoiceDescAcc; }
			set { mInvoiceDescAcc = value; }
		}

		public string InvoiceDescNonAcc			// Version 25
		{
			get { return mInvoiceDescNonAcc; }
			set { mInvoiceDescNonAcc = value; }
		}

		/// <summary>
		/// The three By flags that follow are separate booleans. This class does not require this
		/// flag to be true for them to be set, nor does it keep only one grouping active.
		/// </summary>
		public bool InvoiceSummarisePackages		// Version 26
		{
			get { return mInvoiceSummarisePackages; }
			set { mInvoiceSummarisePackages = value; }
		}

		public bool InvoiceExclLevyFromPackage		// Version 26
		{
			get { return mInvoiceExclLevyFromPackage; }
			set { mInvoiceExclLevyFromPackage = value; }
		}

		public bool InvoiceSummarisePackagesByDay	// Version 26
		{
			get { return mInvoiceSummarisePackagesByDay; }
			set { mInvoiceSummarisePackagesByDay = value; }
		}

		public bool InvoiceSummarisePackagesByReservation	// Version 26
		{
			get { return mInvoiceSummarisePackagesByReservation; }
			set { mInvoiceSummarisePackagesByReservation = value; }
		}

		public bool InvoiceSummarisePackagesByPax	// Version 26
		{
			get { return mInvoiceSummarisePackagesByPax; }
			set { mInvoiceSummarisePackagesByPax = value; }
		}

		public bool InvoiceShowRateNameAcc		// Version 28
		{
			get { return mInvoiceShowRateNameAcc; }
			set { mInvoiceShowRateNameAcc = value; }
		}

		public bool InvoiceShowRateNameNonAcc		// Version 28
		{
			get { return mInvoiceShowRateNameNonAcc; }
			set { mInvoiceShowRateNameNonAcc = value; }
		}

		/// <summary>
		/// The summarise and display settings for accommodation and non-accommodation lines are
		/// four separate ints. Each is stored unchecked and changing one leaves the others alone.
		/// </summary>
		public int InvoiceSummariseAcc			// Version 28
		{
			get { return mInvoiceSummariseAcc; }
			set { mInvoiceSummariseAcc = value; }
		}

		public int InvoiceSummariseNonAcc		// Version 28
		{
			get { return mInvoiceSummariseNonAcc; }
			set { mInvoiceSummariseNonAcc = value; }
		}

		public int InvoiceDisplayAcc			// Version 28
		{
			get { return mInvoiceDisplayAcc; }
			set { mInvoiceDisplayAcc = value; }
		}

		public int InvoiceDisplayNonAcc			// Version 28
		{
			get { return mInvoiceDisplayNonAcc; }
			set { mInvoiceDisplayNonAcc = value; }
		}

		/// <summary>
		/// Any int is stored, including zero or a negative number. Any upper-limit logic belongs to
		/// the callers that read this value.
		/// </summary>
		public int MaxGuests				// Version 30
		{
			get { return mMaxGuests; }
			set { mMaxGuests = value; }
		}

		/// <summary>
		/// The getter hands back the stored List itself, not a copy. A caller that adds to or
		/// clears the returned list changes this venue's list directly, and the setter keeps the
		/// reference it is given.
		/// </summary>
		public List<string> Location			// Version 31
		{
			get { return mLocation; }
			set { mLocation = value; }
		}

		public string VenueType				// Version 31
		{
			get { return mVenueType; }
			set { mVenueType = value; }
		}

		/// <summary>
		/// The from-prices are independent decimals with no sign or ordering check. For example,
		/// SinglesFrom may be lower than SharingFrom or be negative.
		/// </summary>
		public decimal SinglesFrom			// Version 31
		{
			get { return mSinglesFrom; }
			set { mSinglesFrom = value; }
		}

		public decimal DormsFrom			// Version 31
		{
			get { return mDormsFrom; }
			set { mDormsFrom = value; }
		}

		public decimal SharingFrom			// Version 31
		{
			get { return mSharingFrom; }
			set { mSharingFrom = value; }
		}

		public string ChildPolicy			// Version 31
		{
			get { return mChildPolicy; }
			set { mChildPolicy = value; }
		}

		/// <summary>
		/// The grading is a plain int with no range applied here, so a value such as 0 or 9 is
		/// stored as given.
		/// </summary>
		public int StarGrading				// Version 31
		{
			get { return mStarGrading; }
			set { mStarGrading = value; }
		}

		public string WebDescriptionShort		// Version 32
		{
			get { return mWebDescriptionShort; }
			set { mWebDescriptionShort = value; }
		}

		public string Attractions			// Version 32
		{
			get { return mAttractions; }
			set { mAttractions = value; }
		}

		public string EventsActivities			// Version 32
		{
			get { return mEventsActivities; }
			set { mEventsActivities = value; }
		}

		/// <summary>
		/// As with Location, the list reference is shared with the caller in both directions.
		/// Assigning null stores null, and reading it back then returns null.
		/// </summary>
		public List<string> FacilitiesProvided		// Version 32
		{
			get { return mFacilitiesProvided; }
			set { mFacilitiesProvided = value; }
		}

		public string LanguagesSpoken			// Version 32
		{
			get { return mLanguagesSpoken; }
			set { mLanguagesSpoken = value; }
		}

		public string Directions			// Version 32
		{
			get { return mDirections; }
			set { mDirections = value; }
		}

		public string WebCancellationPolicy		// Version 32
		{
			get { return mWebCancellationPolicy; }
			set { mWebCancellationPolicy = value; }
		}

		public string WebCancellationPolicy2		// Version 32
		{
			get { return mWebCancellationPolicy2; }
			set { mWebCancellationPolicy2 = value; }
		}

		public string PetsPolicy			// Version 32
		{
			get { return mPetsPolicy; }
			set { mPetsPolicy = value; }
		}

		public string ChildPolicy2			// Version 32
		{
			get { return mChildPolicy2; }
			set { mChildPolicy2 = value; }
		}

		/// <summary>
		/// The amount is kept apart from the SecurityDeposit flag further down. Setting a non-zero
		/// amount does not switch that flag on, and clearing the flag leaves the amount in place.
		/// </summary>
		public decimal SecurityDepositAmount		// Version 32
		{
			get { return mSecurityDepositAmount; }
			set { mSecurityDepositAmount = value; }
		}

		public string SecurityDepositCollectMethod	// Version 32
		{
			get { return mSecurityDepositCollectMethod; }
			set { mSecurityDepositCollectMethod = value; }
		}

		public string SecurityDepositCollectWhen	// Version 32
		{
			get { return mSecurityDepositCollectWhen; }
			set { mSecurityDepositCollectWhen = value; }
		}

		/// <summary>
		/// The number of days is stored as any int. How it combines with SecurityDepositCollectWhen
		/// is left to the reading code.
		/// </summary>
		public int SecurityDepositCollectNumDays	// Version 32
		{
			get { return mSecurityDepositCollectNumDays; }
			set { mSecurityDepositCollectNumDays = value; }
		}

		public string SecurityDepositReturnMethod	// Version 32
		{
			get { return mSecurityDepositReturnMethod; }
			set { mSecurityDepositReturnMethod = value; }
		}

		public string SecurityDepositReturnWhen		// Version 32
		{
			get { return mSecurityDepositReturnWhen; }
			set { mSecurityDepositReturnWhen = value; }
		}

		public bool HasRestaurant			// Version 32
		{
			get { return mHasRestaurant; }
			set { mHasRestaurant = value; }
		}

		public bool TattooRestriction			// Version 32
		{
			get { return mTattooRestriction; }
			set { mTattooRestriction = value; }
		}

		public bool GuestIdentification			// Version 32
		{
			get { return mGuestIdentification; }
			set { mGuestIdentification = value; }
		}

		/// <summary>
		/// RenovationTo and RenovationFrom are stored independently, and the setters do not compare
		/// them. A To date earlier than the From date is accepted, and neither date is tied to the
		/// Renovation flag.
		/// </summary>
		public DateTime RenovationTo			// Version 32
		{
			get { return mRenovationTo; }
			set { mRenovationTo = value; }
		}

		public DateTime RenovationFrom			// Version 32
		{
			get { return mRenovationFrom; }
			set { mRenovationFrom = value; }
		}

		public bool InformArrivalTime			// Version 32
		{
			get { return mInformArrivalTime; }
			set { mInformArrivalTime = value; }
		}

		/// <summary>
		/// This flag is set on its own and is not derived from the renovation dates above.
		/// </summary>
		public bool Renovation				// Version 32
		{
			get { return mRenovation; }
			set { mRenovation = value; }
		}

		public bool PayBeforeStay			// Version 32
		{
			get { return mPayBeforeStay; }
			set { mPayBeforeStay = value; }
		}

		public bool SecurityDeposit			// Version 32
		{
			get { return mSecurityDeposit; }
			set { mSecurityDeposit = value; }
		}

		public string AirportCode			// Version 32
		{
			get { return mAirportCode; }
			set { mAirportCode = value; }
		}

		/// <summary>
		/// The transport and breakfast prices are decimals accepted without any check on sign or
		/// scale.
		/// </summary>
		public decimal TransportPrice			// Version 32
		{
			get { return mTransportPrice; }
			set { mTransportPrice = value; }
		}

		public decimal BreakfastPrice			// Version 32
		{
			get { return mBreakfastPrice; }
			set { mBreakfastPrice = value; }
		}

		public string JourneyTime			// Version 32
		{
			get { return mJourneyTime; }
			set { mJourneyTime = value; }
		}

		public bool TransportArranged			// Version 32
		{
			get { return mTransportArranged; }
			set { mTransportArranged = value; }
		}

		public string TransportType			// Version 32
		{
			get { return mTransportType; }
			set { mTransportType = value; }
		}

		public string DistFromAirport			// Version 32
		{
			get { return mDistFromAirport; }
			set { mDistFromAirport = value; }
		}

		public string AirportName			// Version 32
		{
			get { return mAirportName; }
			set { mAirportName = value; }
		}

		/// <summary>
		/// Like the other list properties, the website list is returned and stored by reference, so
		/// edits through the getter change the venue's state.
		/// </summary>
		public List<string> ExtWebsites			// Version 32
		{
			get { return mExtWebsites; }
			set { mExtWebsites = value; }
		}

		/// <summary>
		/// This is the only string property here whose getter substitutes a fixed endpoint when
		/// nothing usable is stored. The setter still records exactly what is assigned, so blank
		/// input is kept in the field and resolved on every read.
		/// </summary>
		public string CRSAddress			// Version 32
		{
			get
			{
				// Null, an empty string and a whitespace-only string such as three spaces all
				// trigger the fallback. Trim is applied only for this test; a non-blank address
				// like " x " is returned with its spaces.
				if (mCRSAddress == null || mCRSAddress.Trim() == "")
					return "https://services.example/crs/pms2web.asmx";
				else
				return mCRSAddress;
			}
			// Assigning null or blank does not clear the address in practice, since the getter
			// then reports the default endpoint.
			set { mCRSAddress = value; }
		}

		/// <summary>
		/// This is a plain stored flag. No other property in this class reads it.
		/// </summary>
		public bool IsLite				// Version 32
		{
			get { return mIsLite; }
			set { mIsLite = value; }
		}

		#region Reservation enforce fields

		/// <summary>
		/// Determines if user must enter Contact Text1 on reservation screen
		/// </summary>
		public bool EnforceContactText1			// Version 32
		{
			// Each Enforce flag in this region only reports the stored setting. The property does
			// not inspect any screen field itself.
			get { return mEnforceContactText1; }
			set { mEnforceContactText1 = value; }
		}

		/// <summary>
		/// Determines if user must enter Contact Text2 on reservation screen
		/// </summary>
		public bool EnforceContactText2			// Version 32
		{
			get { return mEnforceContactText2; }
			set { mEnforceContactText2 = value; }
		}

		/// <summary>
		/// Determines if user must enter Businesss Source on reservation screen
		/// </summary>
		public bool EnforceBussinessSource		// Version 32
		{
			get { return mEnforceBussinessSource; }
			set { mEnforceBussinessSource = value; }
		}

		/// <summary>
		/// Determines if user must enter Car REG number on reservation screen
		/// </summary>
		public bool EnforceCarReg1			// Version 32
		{
			get { return mEnforceCarReg1; }
			set { mEnforceCarReg1 = value; }
		}

		/// <summary>
		/// Determines if user must enter email address on reservation screen
		/// </summary>
		public bool EnforceEmail			// Version 32
		{
			get { return mEnforceEmail; }
			set { mEnforceEmail = value; }
		}

		/// <summary>
		/// Determines if user must enter Fax number on reservation screen
		/// </summary>
		public bool EnforceFax				// Version 32
		{
			get { return mEnforceFax; }
			set { mEnforceFax = value; }
		}

		/// <summary>
		/// Determines if user must enter First Name on reservation screen
		/// </summary>
		public bool EnforceFname			// Version 32
		{
			get { return mEnforceFname; }
			set { mEnforceFname = value; }
		}

		/// <summary>
		/// Determines if user must enter Last Name on reservation screen
		/// </summary>
		public bool EnforceLname			// Version 32
		{
			get { return mEnforceLname; }
			set { mEnforceLname = value; }
		}

		/// <summary>
		/// Determines if user must enter Mobile number on reservation screen
		/// </summary>
		public bool EnforceMobile			// Version 32
		{
			get { return mEnforceMobile; }
			set { mEnforceMobile = value; }
		}

		/// <summary>
		/// Determines if user must enter Nationality on reservation screen
		/// </summary>
		public bool EnforceNationality			// Version 32
		{
			get { return mEnforceNationality; }
			set { mEnforceNationality = value; }
		}

		/// <summary>
		/// Determines if user must enter Reason on reservation screen
		/// </summary>
		public bool EnforceReason			// Version 32
		{
			get { return mEnforceReason; }
			set { mEnforceReason = value; }
		}

		/// <summary>
		/// Determines if user must enter ReservationText1 on reservation screen
		/// </summary>
		public bool EnforceReservationText1		// Version 32
		{
			get { return mEnforceReservationText1; }
			set { mEnforceReservationText1 = value; }
		}


		/// <summary>
		/// Determines if user must enter ReservationText2 on reservation screen
		/// </summary>
		public bool EnforceReservationText2		// Version 32
		{
			get { return mEnforceReservationText2; }
			set { mEnforceReservationText2 = value; }
		}

		/// <summary>
		/// Determines if user must enter ReservationText3 on reservation screen
		/// </summary>
		public bool EnforceReservationText3		// Version 32
		{
			get { return mEnforceReservationText3; }
			set { mEnforceReservationText3 = value; }
		}

		/// <summary>
		/// Determines if user must enter ReservationText4 on reservation screen
		/// </summary>
		public bool EnforceReservationText4		// Version 32
		{
			get { return mEnforceReservationText4; }
			set { mEnforceReservationText4 = value; }
		}

		/// <summary>
		/// Determines if user must enter Voucher number on reservation screen
		/// </summary>
		public bool EnforceVoucherNumber		// Version 32
		{
			get { return mEnforceVoucherNumber; }
			set { mEnforceVoucherNumber = value; }
		}

		/// <summary>
		/// Determines if user must enter Telephone number on reservation screen
		/// </summary>
		public bool EnforceTelNo			// Version 32
		{
			get { return mEnforceTelNo; }
			set { mEnforceTelNo = value; }
		}
		#endregion

		/// <summary>
		/// This is a plain changed-marker flag, paired with BookDispChanged below. Neither property
		/// resets itself, so whoever sets one is responsible for clearing it.
		/// </summary>
		public bool RoomDispChanged			// Version 32
		{
			get { return mRoomDispChanged; }
			set { mRoomDispChanged = value; }
		}

		public bool BookDispChanged			// Version 32
		{
			get { return mBookDispChanged; }
			set { mBookDispChanged = value; }
		}

		/// <summary>
		/// The user ID is stored as given, and no lookup or positive check happens here.
		/// </summary>
		public int InterfaceUserID			// Version 32
		{
			get { return mInterfaceUserID; }
			set { mInterfaceUserID = value; }
		}

		/// <summary>
		/// Latitude and Longitude are doubles with no range check. A value such as 200 is stored
		/// without complaint.
		/// </summary>
		public double Latitude				// Version 32
		{
			get { return mLatitude; }
			set { mLatitude = value; }
		}

		public double Longitude				// Version 32
		{
			get { return mLongitude; }
			set { mLongitude = value; }
		}

		/// <summary>
		/// BOSinRES and BOSinCMS are separate flags. Setting one leaves the other unchanged.
		/// </summary>
		public bool BOSinRES				// Version 32
		{
			get { return mBOSinRES; }
			set { mBOSinRES = value; }
		}

		public bool BOSinCMS				// Version 32
		{
			get { return mBOSinCMS; }
			set { mBOSinCMS = value; }
		}

		public bool ActiveOutsInPOS			// Version 32
		{
			get { return mActiveOutsInPOS; }
			set { mActiveOutsInPOS = value; }
		}

		public bool SingleGroupContact			// Version 32
		{
			get { return mSingleGroupContact; }
			set { mSingleGroupContact = value; }
		}

		public bool PrintNotePad			// Version 32
		{
			get { return mPrintNotePad; }
			set { mPrintNotePad = value; }
		}

		public bool IsTrail				// Version 32
		{
			get { return mIsTrail; }
			set { mIsTrail = value; }
		}

		/// <summary>
		/// The VenueID of the venue being read
		/// </summary>
		public int VenueID					// Version 01
		{
			// The ID is stored as assigned. Zero or negative values are not rejected here.
			get { return mVenueID; }
			set { mVenueID = value; }
		}

		/// <summary>
		/// The ID of the default rate name for the venue
		/// </summary>
		public int DefaultRateNameID				// Version 08
		{
			// This ID is also the fallback for DefaultReservationRateNameID and
			// DefaultConferenceRateNameID. Changing it changes what those two getters report
			// whenever their own stored value is zero or negative.
			get { return mDefaultRateNameID; }
			set { mDefaultRateNameID = value; }
		}

		/// <summary>
		/// The ID of the default reservation rate name for the venue
		/// </summary>
		public int DefaultReservationRateNameID			// Version 16
		{
			get
			{
				// A stored value of zero or below means the ID was not set. For example, a stored
				// 0 with DefaultRateNameID set to 7 makes this getter return 7, while a stored 12
				// returns 12.
				if (mDefaultReservationRateNameID <= 0)
					return mDefaultRateNameID;
				else
					return mDefaultReservationRateNameID;
			}
			// The setter stores the raw value, so assigning 0 or -1 makes later reads follow
			// DefaultRateNameID again.
			set { mDefaultReservationRateNameID = value; }
		}

		/// <summary>
		/// The ID of the default conference rate name for the venue
		/// </summary>
		public int DefaultConferenceRateNameID			// Version 16
		{
			get
			{
				// This uses the same fallback rule as the reservation rate ID. A stored -3 with
				// DefaultRateNameID set to 5 reads as 5.
				if (mDefaultConferenceRateNameID <= 0)
					return mDefaultRateNameID;
				else
					return mDefaultConferenceRateNameID;
			}
			set { mDefaultConferenceRateNameID = value; }
		}

		public string PastelDebtorControlAccount	// Version 01
		{
			// Reading calls Trim on the backing field, so the field must not be null at that
			// point. The setter stores the value untrimmed, so the trimmed string is rebuilt on
			// every read.
			get { return (mPastelDebtorControlAccount.Trim()); }
			set { mPastelDebtorControlAccount = value; }
		}

		public string PastelGuestControlAccount		// Version 04
		{
			get { return mPastelGuestControlAccount.Trim(); }
			set { mPastelGuestControlAccount = value; }
		}

		public string PastelSupplierCode		// Version 05
		{
			// The public name drops the GL part used in the backing field name. The getter trims,
			// and the setter stores the value raw.
			get { return mPastelGLSupplierCode.Trim(); }
			set { mPastelGLSupplierCode = value; }
		}

		/// <summary>
		/// The Pastel expenses code to use (is used for contras)
		/// </summary>
		public string PastelExpensesCode		// Version 20
		{
			// As with the other Pastel strings, a value set with spaces, such as " 1000 ", reads
			// back as "1000", while the field keeps the spaces.
			get { return mPastelExpensesCode.Trim(); }
			set { mPastelExpensesCode = value; }
		}

		public string PastelExpensesDescription		// Version 20
		{
			get { return mPastelExpensesDescription.Trim(); }
			set { mPastelExpensesDescription = value; }
		}

		public string PastelCOSCode			// Version 20
		{
			get { return mPastelCOSCode.Trim(); }
			set { mPastelCOSCode = value; }
		}

		public string PastelCOSDescription		// Version 20
		{
			get { return mPastelCOSDescription.Trim(); }
			set { mPastelCOSDescription = value; }
		}

		public string PastelSupplierDescription		// Version 06
		{
			get { return mPastelGLSupplierDescription.Trim(); }
			set { mPastelGLSupplierDescription = value; }
		}

		public string PastelDepositCode			// Version 07
		{
			get { return mPastelGLDepositCode.Trim(); }
			set { mPastelGLDepositCode = value; }
		}

		public string PastelDepositDescription		// Version 08
		{
			get { return mPastelGLDepositDescription.Trim(); }
			set { mPastelGLDepositDescription = value; }
		}

		/// <summary>
		/// The Pastel item, tax, sale, category and company IDs from here on are plain ints.
		/// Nothing here checks them against each other or against the tax code properties further
		/// down.
		/// </summary>
		public int PastelSupplierItemID			// Version 15
		{
			get { return mPastelSupplierItemID; }
			set { mPastelSupplierItemID = value; }
		}

		public int PastelZeroTaxItemID			// Version 15
		{
			get { return mPastelZeroTaxItemID; }
			set { mPastelZeroTaxItemID = value; }
		}

		public int PastelAccommodationTaxItemID		// Version 15
		{
			get { return mPastelAccommodationTaxItemID; }
			set { mPastelAccommodationTaxItemID = value; }
		}

		public int PastelSupplierTaxID			// Version 15
		{
			get { return mPastelSupplierTaxID; }
			set { mPastelSupplierTaxID = value; }
		}

		public int PastelCashSaleID			// Version 15
		{
			get { return mPastelCashSaleID; }
			set { mPastelCashSaleID = value; }
		}

		public int PastelCustomerCatCash		// Version 15
		{
			get { return mPastelCustomerCatCash; }
			set { mPastelCustomerCatCash = value; }
		}

		/// <summary>
		/// This is the only boolean among the Pastel settings, and it is stored and returned as is.
		/// </summary>
		public bool PastelExcludePayments		// Version 16
		{
			get { return mPastelExcludePayments; }
			set { mPastelExcludePayments = value; }
		}

		public int PastelCustomerCatGuest		// Version 15
		{
			get { return mPastelCustomerCatGuest; }
			set { mPastelCustomerCatGuest = value; }
		}

		public int PastelCustomerCatCompany		// Version 15
		{
			get { return mPastelCustomerCatCompany; }
			set { mPastelCustomerCatCompany = value; }
		}

		public int PastelGuestControlID			// Version 15
		{
			get { return mPastelGuestControlID; }
			set { mPastelGuestControlID = value; }
		}

		public int PastelCreateItemID			// Version 15
		{
			get { return mPastelCreateItemID; }
			set { mPastelCreateItemID = value; }
		}

		public int PastelCompanyID			// Version 16
		{
			get { return mPastelCompanyID; }
			set { mPastelCompanyID = value; }
		}
		#region Image Access Variables

		/// <summary>
		/// The image IDs are plain ints. A value of 0 is stored like any other, and nothing here
		/// loads or checks an image.
		/// </summary>
		public int LogoImageID		// Version 01
		{
			get { return mLogoImageID; }
			set { mLogoImageID = value; }
		}

		public int BrochureImageID	// Version 01
		{
			get { return mBrochureImageID; }
			set { mBrochureImageID = value; }
		}

		public int WatermarkImageID	// Version 01
		{
			get { return mWatermarkImageID; }
			set { mWatermarkImageID = value; }
		}

		public int MapImageID		// Version 32
		{
			get { return mMapImageID; }
			set { mMapImageID = value; }
		}

		public int MainImageID		// Version 32
		{
			get { return mMainImageID; }
			set { mMainImageID = value; }
		}

		public int SmallImageID		// Version 32
		{
			get { return mSmallImageID; }
			set { mSmallImageID = value; }
		}

		public int RoomsImageID		// Version 32
		{
			get { return mRoomsImageID; }
			set { mRoomsImageID = value; }
		}

		public int FacilitiesImageID	// Version 32
		{
			get { return mFacilitiesImageID; }
			set { mFacilitiesImageID = value; }
		}
		#endregion

		/// <summary>
		/// The number is stored unchecked, so zero and negative values are accepted.
		/// </summary>
		public int ServerNo				// Version 06
		{
			get { return mServerNo; }
			set { mServerNo = value; }
		}

		public string ExpireValue			// Version 09
		{
			// This property's name differs from its backing field, mExpiryValue. Reading trims and
			// so needs that field to be non-null, while writing stores the value untrimmed.
			get { return mExpiryValue.Trim(); }
			set { mExpiryValue = value; }
		}

		public string Name							// Version 10
		{
			get { return mName; }
			set { mName = value; }
		}

		public bool CommOnAccomOnly					// Version 10
		{
			get { return mCommOnAccomOnly; }
			set { mCommOnAccomOnly = value; }
		}

		public bool CommAutomate					// Version 10
		{
			get { return mCommAutomate; }
			set { mCommAutomate = value; }
		}

		/// <summary>
		/// The year-end is stored as a raw int. No range, such as a month number, is enforced here.
		/// </summary>
		public int YearEnd						// Version 11
		{
			get { return mYearEnd; }
			set { mYearEnd = value; }
		}

		public int PastelCategory					// Version 13
		{
			get { return mPastelCategory; }
			set { mPastelCategory = value; }
		}

		/// <summary>
		/// The system selector is an int, not an enum, so any value is accepted. Its meaning
		/// depends on the code that reads it.
		/// </summary>
		public int AccountingSystem					// Version 13
		{
			get { return mAccountingSystem; }
			set { mAccountingSystem = value; }
		}

		#region Tax codes
		/// <summary>
		/// The five tax codes in this region are independent ints. Setting one never adjusts
		/// another, so values such as the zero-rated code and the primary code may even be equal.
		/// </summary>
		public int PrimaryTaxCode
		{
			get { return mPrimaryTaxCode; }
			set { mPrimaryTaxCode = value; }
		}

		public int ZeroRatedTaxCode
		{
			get { return mZeroRatedTaxCode; }
			set { mZeroRatedTaxCode = value; }
		}

		public int StandardAccommodationTaxCode
		{
			get { return mStandardAccommodationTaxCode; }
			set { mStandardAccommodationTaxCode = value; }
		}

		public int BadDebtTaxCode
		{
			get { return mBadDebtTaxCode; }
			set { mBadDebtTaxCode = value; }
		}

		public int LongStayTaxCode
		{
			get { return mLongStayTaxCode; }
			set { mLongStayTaxCode = value; }
		}
		#endregion

		/// <summary>
		/// The string is stored and returned exactly, with no trim and no check that it holds a
		/// single character.
		/// </summary>
		public string GDCCharacter			// Version 14
		{
			get { return mGDCCharacter; }
			set { mGDCCharacter = value; }
		}

		/// <summary>
		/// The speed is stored as given, with no unit or minimum applied. Whatever consumes it must
		/// handle zero or negative values.
		/// </summary>
		public int CRSTimerSpeed
		{
			get { return mCRSTimerSpeed; }
			set { mCRSTimerSpeed = value; }
		}

		public bool CRSActive
		{
			get { return mCRSActive; }
			set { mCRSActive = value; }
		}

		/// <summary>
		/// The enum value is stored directly. An int cast to Enums.SkinTypes that matches no named
		/// member is still accepted.
		/// </summary>
		public Enums.SkinTypes SkinType			// Version 15
		{
			get { return mSkinType; }
			set { mSkinType = value; }
		}

		public int LinesToSkip				// Version 15
		{
			get { return mLinesToSkip; }
			set { mLinesToSkip = value; }
		}

		/// <summary>
		/// The public name differs from the backing field, mAllocDays. The value is a plain int
		/// with no range check.
		/// </summary>
		public int AllocationDays			// Version 16
		{
			get { return mAllocDays; }
			set { mAllocDays = value; }
		}

		public bool ForceDeposit			// Version 16
		{
			get { return mForceDeposit; }
			set { mForceDeposit = value; }
		}

		public bool ForceDepositPayment			// Version 16
		{
			get { return mForceDepositPayment; }
			set { mForceDepositPayment = value; }
		}

		/// <summary>
		/// Two boolean fields are exposed as one enum. The getter decides the result from their
		/// current values, and the setter rewrites both, so at most one of them is true after any
		/// assignment through this property.
		/// </summary>
		public Enums.AutomateTransConsts AutomateTrans		// Version 20
		{
			get
			{
				// The check order gives Always precedence. If both fields were somehow true, the
				// result would be Always, not DayEnd; with both false the result is None.
				if (mAutomateTransactions)
					return Enums.AutomateTransConsts.Always;
				else if (mAutomateTransactionsAtDayEnd)
					return Enums.AutomateTransConsts.DayEnd;
				else
					return Enums.AutomateTransConsts.None;
			}
			set
			{
				// Both flags are cleared first so that a previous Always does not survive when
				// DayEnd is assigned. Without this step, a later read could still return Always.
				mAutomateTransactions = mAutomateTransactionsAtDayEnd = false;
				switch (value)
				{
					case Enums.AutomateTransConsts.Always:
						mAutomateTransactions = true;
						break;
					case Enums.AutomateTransConsts.DayEnd:
						mAutomateTransactionsAtDayEnd = true;
						break;
					// None and any value outside the named cases fall here. Both flags stay false,
					// so a later read returns None.
					default:
						break;
				}
			}
		}
		#region Child Descriptions variables

		/// <summary>
		/// Despite its placement in this region, this is a plain stored flag and is unrelated to
		/// the child text values.
		/// </summary>
		public bool AllowSMSWebservice			// Version 22
		{
			get { return mAllowSMSWebservice; }
			set { mAllowSMSWebservice = value; }
		}
		/// <summary>
		/// When a guest registers, child 1 can be classified as.
		/// </summary>
		public string Child1Text			// Version 17
		{
			// The child text is trimmed both when stored and when read. A null assignment throws
			// in the setter, and a field that was never set makes the getter throw, because Trim
			// is called in both places.
			get { return mChild1Text.Trim(); }
			set { mChild1Text = value.Trim(); }
		}

		/// <summary>
		/// When a guest registers, child 2 can be classified as.
		/// </summary>
		public string Child2Text			// Version 17
		{
			get { return mChild2Text.Trim(); }
			set { mChild2Text = value.Trim(); }
		}

		/// <summary>
		/// When a guest registers, child 3 can be classified as.
		/// </summary>
		public string Child3Text			// Version 17
		{
			get { return mChild3Text.Trim(); }
			set { mChild3Text = value.Trim(); }
		}
		#endregion

		#region Reservation Screen Options

		/// <summary>
		/// The reservation and contact labels follow the same trim-on-write and trim-on-read rule
		/// as the child text. Assigning "  Ref  " stores and returns "Ref", and null cannot be
		/// assigned.
		/// </summary>
		public string ReservationText1		// Version 21
		{
			get { return mReservationText1.Trim(); }
			set { mReservationText1 = value.Trim(); }
		}

		public string ReservationText2		// Version 21
		{
			get { return mReservationText2.Trim(); }
			set { mReservationText2 = value.Trim(); }
		}

		public string ReservationText3		// Version 21
		{
			get { return mReservationText3.Trim(); }
			set { mReservationText3 = value.Trim(); }
		}

		public string ReservationText4		// Version 21
		{
			get { return mReservationText4.Trim(); }
			set { mReservationText4 = value.Trim(); }
		}

		public string ContactText1			// Version 21
		{
			get { return mContactText1.Trim(); }
			set { mContactText1 = value.Trim(); }
		}

		public string ContactText2			// Version 21
		{
			get { return mContactText2.Trim(); }
			set { mContactText2 = value.Trim(); }
		}

		#endregion

		#region Document Setup
		/// <summary>
		/// Gets and sets the Cancellation policy
		/// </summary>
		public string CancellationPolicy
		{
			// Both cancellation policies trim on write and on read. Blank input becomes an empty
			// string rather than null.
			get { return mCancellationPolicy.Trim(); }
			set { mCancellationPolicy = value.Trim(); }
		}

		/// <summary>
		/// Gets and sets the Conference/Function cancellation policy
		/// </summary>
		public string CancellationPolicyConference
		{
			get { return mCancellationPolicyConference.Trim(); }
			set { mCancellationPolicyConference = value.Trim(); }
		}

		#region Invoice, Proforma, Deposit General

		/// <summary>
		/// The messages and headers for each document type trim on both write and read. The trim on
		/// read still matters when the field was filled directly rather than through the setter.
		/// </summary>
		public string InvoiceMessage
		{
			get { return mInvoiceMessage.Trim(); }
			set { mInvoiceMessage = value.Trim(); }
		}

		public string ProFormaMessage
		{
			get { return mProFormaMessage.Trim(); }
			set { mProFormaMessage = value.Trim(); }
		}

		public string DepositMessage
		{
			get { return mDepositMessage.Trim(); }
			set { mDepositMessage = value.Trim(); }
		}

		public string WaitlistMessage			// Version 32
		{
			get { return mWaitlistMessage.Trim(); }
			set { mWaitlistMessage = value.Trim(); }
		}

		public string QuotationMessage
		{
			get { return mQuotationMessage.Trim(); }
			set { mQuotationMessage = value.Trim(); }
		}

		public string InvoiceHeader
		{
			get { return mInvoiceHeader.Trim(); }
			set { mInvoiceHeader = value.Trim(); }
		}

		public string ProFormaHeader
		{
			get { return mProFormaHeader.Trim(); }
			set { mProFormaHeader = value.Trim(); }
		}

		public string DepositHeader
		{
			get { return mDepositHeader.Trim(); }
			set { mDepositHeader = value.Trim(); }
		}

		public string WaitlistHeader			// Version 32
		{
			get { return mWaitlistHeader.Trim(); }
			set { mWaitlistHeader = value.Trim(); }
		}

		public string QuotationHeader
		{
			get { return mQuotationHeader.Trim(); }
			set { mQuotationHeader = value.Trim(); }
		}

		/// <summary>
		/// This string follows the same trimming rule as the document texts around it, even though
		/// it sits among them only by region.
		/// </summary>
		public string CalendarDisplay			// Version 20
		{
			get { return mCalendarDisplay.Trim(); }
			set { mCalendarDisplay = value.Trim(); }
		}
		#endregion

		/// <summary>
		/// The banking flags are kept per document type. Setting one, for example for invoices,
		/// leaves the proforma, deposit, waitlist and quotation flags unchanged.
		/// </summary>
		public bool InvoiceBanking
		{
			get { return mInvoiceBanking; }
			set { mInvoiceBanking = value; }
		}

		public bool ProFormaBanking
		{
			get { return mProFormaBanking; }
			set { mProFormaBanking = value; }
		}

		public bool DepositBanking
		{
			get { return mDepositBanking; }
			set { mDepositBanking = value; }
		}

		public bool WaitlistBanking			// Version 32
		{
			get { return mWaitlistBanking; }
			set { mWaitlistBanking = value; }
		}

		public bool QuotationBanking
		{
			get { return mQuotationBanking; }
			set { mQuotationBanking = value; }
		}

		/// <summary>
		/// The cancel flags mirror the banking flags above: there is one independent bool per
		/// document type, stored and returned without any derivation.
		/// </summary>
		public bool InvoiceCancel
		{
			get { return mInvoiceCancel; }
			set { mInvoiceCancel = value; }
		}

		public bool ProFormaCancel
		{
			get { return mProFormaCancel; }
			set { mProFormaCancel = value; }
		}

		public bool DepositCancel
		{
			get { return mDepositCancel; }
			set { mDepositCancel = value; }
		}

		public bool WaitlistCancel			// Version 32
		{
			get { return mWaitlistCancel; }
			set { mWaitlistCancel = value; }
		}

		public bool QuotationCancel
		{
			get { return mQuotationCancel; }
			set { mQuotationCancel = value; }
		}
		#endregion Document Setup
	}
}
