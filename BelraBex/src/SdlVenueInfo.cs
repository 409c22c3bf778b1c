/*
 * Holds one venue's configuration as a serializable bag of state. Many private fields cover
 * arrival and departure times, deposit rules, tax codes, accounting-export identifiers, invoice
 * layout switches, mandatory-field flags, web listing text, key-card settings, and payment and
 * bank details. Many of them are exposed through properties that only read and write their backing
 * field. A few members compute their result instead: IDPrefix loads a number from a config file
 * the first time it is read while its field is negative. The three IsSymDS flags derive
 * replication roles from IDPrefix, so reading any of them can trigger that file load.
 * VenueBackupSetting translates between a stored integer code and an enum.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace BelraBex
{
    #region Venue Info Object
    //************************************
    //      VENUE INFO OBJECT
    //************************************
    [Serializable()]
    public partial class SdlVenueInfo
    {
        /// <summary>
        /// This is a public field rather than a property, so callers read and write it directly and
        /// no code runs on change. Renaming it touches every caller as well as the serialized
        /// member name.
        /// </summary>
        public Enums.ShAppTypes mVenueApps;

        /// <summary>
        /// This is the backing store for IDPrefix. A negative value marks it as not yet loaded, and
        /// the getter replaces it with 0 or the configured number on first read. Whether the result
        /// is 0, 1 or larger decides IsSymDSActive, IsSymDSMaster and IsSymDSSlave.
        /// </summary>
        int mIDPrefix;
        /// <summary>
        /// These are exposed unchanged by ReplicateOptionsMaster, ReplicateOptionsSlave1 and
        /// ReplicateOptionsSlave2. Those properties do not check them against IDPrefix, so slave
        /// options keep whatever value they hold even when this venue is the master.
        /// </summary>
        int mReplicateOptionsMaster;
        int mReplicateOptionsSlave1;
        int mReplicateOptionsSlave2;
        bool mIsLite;
        bool mIsTrail;
        bool mBOSinRES;
        bool mBOSinCMS;
        bool mActiveOutsInPOS;
        bool mSingleGroupContact;
        bool mPrintNotePad;
        /// <summary>
        /// This is read and written through the ESDActive property with no extra logic.
        /// </summary>
        bool mESDActive;
        string mVenueSupport;
        bool mHasSupport1;

        /// <summary>
        /// These are integer identifiers of images tied to the venue. Nothing in these declarations
        /// checks that an identifier refers to an existing image.
        /// </summary>
        int mVenueID;
        int mLogoImageID;
        int mBrochureImageID;
        int mMapImageID;
        int mWatermarkImageID;
        int mMainImageID;
        int mSmallImageID;
        int mRoomsImageID;
        int mFacilitiesImageID;
        int mServerNo;
        /// <summary>
        /// Times of day are kept as strings, not DateTime or TimeSpan, so parsing and format checks
        /// fall to whoever reads them. An empty or malformed value is stored as given.
        /// </summary>
        string mTimeArrive;
        string mTimeDepart;
        string mTimeDayEnd;
        string mCMSTimeArrive;
        string mCMSTimeDepart;
        /// <summary>
        /// Percentages are float, so fractional values such as 12.5 are allowed. Nothing here
        /// bounds them or fixes whether they are on a 0 to 100 or a 0 to 1 scale.
        /// </summary>
        float mDepositPercentage;
        int mDepositDue;
        int mDepositDateType;
        int mDepositAccType;
        bool mDepositLessComm;
        float mConfDepositPercentage;
        int mConfDepositDue;
        float mConfPaymentPercentage;
        int mConfPaymentDue;
        int mDefaultRateNameID;
        int mDefaultReservationRateNameID;
        int mDefaultConferenceRateNameID;
        float mTomsaPercentage;
        bool mTomsaDisplay;
        bool mRateIncludeTomsa;
        int mInterfaceUserID;
        /// <summary>
        /// Latitude and longitude are double with no range check, so out-of-range coordinates are
        /// stored as given.
        /// </summary>
        double mLatitude;
        double mLongitude;
        int mAllocDays;
        bool mForceDeposit;
        bool mForceDepositPayment;
        string mExportPath;
        int mYearEnd;
        int mPastelCategory;
        /// <summary>
        /// Tax codes are separate integers for the primary, long-stay, zero-rated, standard
        /// accommodation and bad-debt cases. Each must be set on its own, and none defaults to
        /// another.
        /// </summary>
        int mPrimaryTaxCode;
        int mLongStayTaxCode;
        int mZeroRatedTaxCode;
        int mStandardAccommodationTaxCode;
        int mBadDebtTaxCode;
        string mGDCCharacter;
        /// <summary>
        /// Accounting-export settings sharing one name prefix begin here. Ledger account codes and
        /// descriptions are strings, while the item, category and control identifiers that follow
        /// are integers.
        /// </summary>
        string mPastelDebtorControlAccount;
        string mPastelGuestControlAccount;
        string mPastelGLSupplierCode;
        string mPastelExpensesCode;
        string mPastelExpensesDescription;
        string mPastelCOSCode;
        string mPastelCOSDescription;
        string mPastelGLSupplierDescription;
        string mPastelGLDepositCode;
        string mPastelGLDepositDescription;
        int mAccountingSystem;
        int mPastelSupplierItemID;
        int mPastelZeroTaxItemID;
        int mPastelAccommodationTaxItemID;
        int mPastelSupplierTaxID;
        int mPastelCashSaleID;
        int mPastelCreateItemID;
        int mPastelCompanyID;
        int mPastelCustomerCatCash;
        int mPastelCustomerCatGuest;
        int mPastelCustomerCatCompany;
        int mPastelGuestControlID;
        bool mPastelExcludePayments;
        int mWordTemplate;
        int mCRSTimerSpeed;
        bool mCRSActive;
        /// <summary>
        /// The UI skin is held as an enum, so only values of Enums.SkinTypes, or numbers cast to
        /// it, can be stored.
        /// </summary>
        Enums.SkinTypes mSkinType;
        bool mAllowSMSWebservice;
        string mChild1Text;
        string mChild2Text;
        string mChild3Text;
        string mReservationText1;
        string mReservationText2;
        string mReservationText3;
        string mReservationText4;
        string mContactText1;
        string mContactText2;
        /// <summary>
        /// Each bool marks one reservation or contact field as mandatory. The flags are
        /// independent, so turning one on does not turn on any other.
        /// </summary>
        bool mEnforceContactText1;
        bool mEnforceContactText2;
        bool mEnforceBussinessSource;
        bool mEnforceCarReg1;
        bool mEnforceEmail;
        bool mEnforceFax;
        bool mEnforceFname;
        bool mEnforceLname;
        bool mEnforceMobile;
        bool mEnforceNationality;
        bool mEnforceReason;
        bool mEnforceReservationText1;
        bool mEnforceReservationText2;
        bool mEnforceReservationText3;
        bool mEnforceReservationText4;
        bool mEnforceType;
        bool mEnforceVoucherNumber;
        bool mEnforceTelNo;
        bool mUseOLDDocs;
        bool mUseHTMLInvoices;
        /// <summary>
        /// Five document kinds each get their own setting in every group that follows: a message, a
        /// header, and Banking, Cancel and Package switches. The kinds are invoice, pro forma,
        /// deposit, waitlist and quotation. Adding a document kind means adding a field to each of
        /// these groups.
        /// </summary>
        string mCancellationPolicy;
        string mCancellationPolicyConference;
        string mInvoiceMessage;
        string mProFormaMessage;
        string mDepositMessage;
        string mWaitlistMessage;
        string mQuotationMessage;
        string mInvoiceHeader;
        string mProFormaHeader;
        string mDepositHeader;
        string mWaitlistHeader;
        string mQuotationHeader;
        string mCalendarDisplay;
        bool mInvoiceBanking;
        bool mProFormaBanking;
        bool mDepositBanking;
        bool mWaitlistBanking;
        bool mQuotationBanking;
        bool mInvoiceCancel;
        bool mProFormaCancel;
        bool mDepositCancel;
        bool mWaitlistCancel;
        bool mQuotationCancel;
        bool mAllowCheckOutWithoutInvoice;
        bool mInvoicePackage;
        bool mProFormaPackage;
        bool mDepositPackage;
        bool mWaitlistPackage;
        bool mQuotationPackage;
        int mLinesToSkip;
        bool mPrintStdHeader;
        bool mAutomateTransactions;
        bool mAutomateTransactionsAtDayEnd;
        bool mRoundAccAmnts;
        bool mPromptReason;
        bool mCancelReservationWithPayments;
        bool mAllowTransEditAny;
        bool mAllowTransReverseAny;
        bool mAllowInvoiceCancel;
        bool mUseProductTypeRate;
        bool mShowUserTasks;
        bool mPromptCashup;
        bool mProtectReports;
        bool mResetReserColor;
        string mInvoiceDescAcc;
        string mInvoiceDescNonAcc;
        bool mInvoiceSummarisePackages;
        bool mInvoiceExclLevyFromPackage;
        bool mInvoiceSummarisePackagesByDay;
        bool mInvoiceShowRateNameAcc;
        bool mInvoiceShowRateNameNonAcc;
        bool mInvoiceDetailedAccConfDesc;
        bool mInvoiceSummarisePackagesByReservation;
        bool mInvoiceSummarisePackagesByPax;
        /// <summary>
        /// These summarise and display settings are integer codes rather than bools, so each of the
        /// three line categories can take more than two modes. The categories are accommodation,
        /// non-accommodation and payments or expenses.
        /// </summary>
        int mInvoiceSummariseAcc;
        int mInvoiceSummariseNonAcc;
        int mInvoiceSummarisePayExp;
        int mInvoiceDisplayAcc;
        int mInvoiceDisplayNonAcc;
        int mInvoiceDisplayPayExp;
        string mName;
        /// <summary>
        /// The expiry value is a string rather than a DateTime, so its format is whatever was
        /// stored. The room, site and workstation counts beside it are plain ints with no bounds.
        /// </summary>
        string mExpiryValue;
        int mNumberOfRooms;
        int mNumberOfSites;
        int mNumberOfWorkstations;
        string mSupportType;
        string mVersion;
        bool mIsRental;
        /// <summary>
        /// This amount and the other money values in the class use decimal, which avoids the binary
        /// rounding that the float percentages above are subject to.
        /// </summary>
        decimal mAmountAcquired;
        string mSupportRemarks;
        bool mForceRateAsk;
        string mTentativeText;
        string mResResponsibleText;
        bool mRoomDispChanged;
        bool mBookDispChanged;
        bool mCommAutomate;
        bool mCommOnInvoice;
        bool mCommOnAccomOnly;
        /// <summary>
        /// Port numbers are plain ints with no check against the 0 to 65535 port range. The two
        /// Guid fields hold identifiers for the web holder and the venue.
        /// </summary>
        int mSrvPortNo;
        string mWebService;
        string mTermsAndConditions;
        int mWebPortNo;
        int mWebCheckIPDelay;
        int mWebPingHostDelay;
        Guid mWebHolderGUID;
        Guid mWebVenueGUID;
        bool mWlistAsQuotes;
        bool mUseDebtors;
        string mCRSAddress;
        int mMaxGuests;
        /// <summary>
        /// Location, facilities and external websites are lists of strings. A null list and an
        /// empty list are different states, and a serialized venue carries the list contents with
        /// it.
        /// </summary>
        List<string> mLocation;
        string mVenueType;
        decimal mSinglesFrom;
        decimal mDormsFrom;
        decimal mSharingFrom;
        string mChildPolicy;
        int mStarGrading;
        string mWebDescriptionShort;
        string mAttractions;
        string mEventsActivities;
        List<string> mFacilitiesProvided;
        string mLanguagesSpoken;
        string mDirections;
        string mWebCancellationPolicy;
        string mDistFromAirport;
        string mAirportName;
        List<string> mExtWebsites;
        string tmpStr;
        /// <summary>
        /// Security deposit rules are split into an amount, collection and return methods as
        /// strings, collection timing, and a day count. Nothing ties the count to the When text.
        /// </summary>
        decimal mSecurityDepositAmount;
        string mSecurityDepositCollectMethod;
        string mSecurityDepositCollectWhen;
        int mSecurityDepositCollectNumDays;
        string mSecurityDepositReturnMethod;
        string mSecurityDepositReturnWhen;
        string mWebCancellationPolicy2;
        string mPetsPolicy;
        string mChildPolicy2;
        bool mHasRestaurant;
        bool mGuestIdentification;
        bool mTattooRestriction;
        bool mInformArrivalTime;
        bool mRenovation;
        bool mPayBeforeStay;
        bool mSecurityDeposit;
        string mAirportCode;
        decimal mTransportPrice;
        decimal mBreakfastPrice;
        string mJourneyTime;
        bool mTransportArranged;
        string mTransportType;
        /// <summary>
        /// The renovation window is two DateTime values with no check that From comes before To.
        /// </summary>
        DateTime mRenovationTo;
        DateTime mRenovationFrom;
        bool mRecordInternetPayments;
        bool mAllowCheckOutWithBalance;
        bool mManageByInvoiceControl;
        bool mCMSStartMonday;
        bool mShowSubTotals;
        bool mShowCustomHeader;
        bool mShowSummary;
        bool mConvertCustomDocsPDF;
        int mInvoiceFormat;
        bool mForceTaxSelection;
        string mKeyCardHostName;
        int mKeyCardPortNumber;
        string mKeyCardUserGroup;
        string mKeyCardUserType;
        string mKeyCardLicenseCode;
        string mKeyCardApplicationName;
        bool mGenerateAllDays;
        bool mCMSAutomateAccomChg;
        bool mCMSAutomateConfChg;
        bool mDepositAccomOnly;
        bool mConfDepositAccomConfOnly;
        bool mGenAccommFromRates;
        string mContactDatabaseServer;
        string mContactDatabaseName;

        /// <summary>
        /// Review scores are auto-properties, so their storage is a compiler-generated backing
        /// field whose serialized name differs from the property's. Converting one to a
        /// field-backed property, or back, changes what a serialized venue contains.
        /// </summary>
        public int BDCReviewUserID { get; set; }
        public float ReviewTotalScore { get; set; }
        public float ReviewCleanScore { get; set; }
        public float ReviewLocationScore { get; set; }
        public float ReviewComfortScore { get; set; }
        public float ReviewValueScore { get; set; }


        /// <summary>
        /// This is an auto-property like the review scores, and its value is stored as given.
        /// </summary>
        public bool AllowDuplicateKeyCards { get; set; }


        /// <summary>
        /// Both flags are auto-properties with compiler-generated backing fields and no logic.
        /// </summary>
        public bool ShowRatePDF { get; set; }
        public bool PreventNonZeroCutCard { get; set; }

        string mCheckInEmailSubject;
        /// <summary>
        /// The getter returns exactly what the setter last stored, with no trimming, null check or
        /// change notification. The string and bool properties that follow use the same
        /// pass-through pattern unless their own comment says otherwise.
        /// </summary>
        public string CheckInEmailSubject
        {
            get
            {
                return this.mCheckInEmailSubject;
            }
            set
            {
                this.mCheckInEmailSubject = value;
            }
        }

        string mPreCheckInMessage;
        /// <summary>
        /// The pre-check-in message is stored separately from the check-in email subject and body,
        /// so each text is edited on its own.
        /// </summary>
        public string PreCheckInMessage
        {
            get
            {
                return this.mPreCheckInMessage;
            }
            set
            {
                this.mPreCheckInMessage = value;
            }
        }

        string mEnforcePhotoMessage;
        public string EnforcePhotoMessage
        {
            get
            {
                return this.mEnforcePhotoMessage;
            }
            set
            {
                this.mEnforcePhotoMessage = value;
            }
        }
        string mEnforceImageMessage;
        /// <summary>
        /// Both enforce texts are plain strings held side by side. Setting one does not fill the
        /// other.
        /// </summary>
        public string EnforceImageMessage
        {
            get
            {
                return this.mEnforceImageMessage;
            }
            set
            {
                this.mEnforceImageMessage = value;
            }
        }

        string mPhotoButtonText;
        public string PhotoButtonText
        {
            get
            {
                return this.mPhotoButtonText;
            }
            set
            {
                this.mPhotoButtonText = value;
            }
        }
        string mAttachPhotoButtonText;
        public string AttachPhotoButtonText
        {
            get
            {
                return this.mAttachPhotoButtonText;
            }
            set
            {
                this.mAttachPhotoButtonText = value;
            }
        }

        string mCheckInEmailSMSBody;
        /// <summary>
        /// A single string holds the check-in body for both email and SMS, so both channels send
        /// the same text.
        /// </summary>
        public string CheckInEmailSMSBody
        {
            get
            {
                return this.mCheckInEmailSMSBody;
            }
            set
            {
                this.mCheckInEmailSMSBody = value;
            }
        }


        string mOnlineReservationText;
        /// <summary>
        /// Online and manual reservation texts are held apart, so each channel can carry different
        /// wording.
        /// </summary>
        public string OnlineReservationText
        {
            get
            {
                return this.mOnlineReservationText;
            }
            set
            {
                this.mOnlineReservationText = value;
            }
        }

        string mManualReservationText;
        public string ManualReservationText
        {
            get
            {
                return this.mManualReservationText;
            }
            set
            {
                this.mManualReservationText = value;
            }
        }


        bool mDoAutoSendDocs;
        /// <summary>
        /// This flag is stored as given. Nothing in the property checks that any document ID below
        /// is set when it is true.
        /// </summary>
        public bool DoAutoSendDocs
        {
            get
            {
                return this.mDoAutoSendDocs;
            }
            set
            {
                this.mDoAutoSendDocs = value;
            }
        }


        bool mPreOrderProductsOnCheckInApp;
        public bool PreOrderProductsOnCheckInApp
        {
            get
            {
                return this.mPreOrderProductsOnCheckInApp;
            }
            set
            {
                this.mPreOrderProductsOnCheckInApp = value;
            }
        }



        int mConfirmGuestDocumentID;
        /// <summary>
        /// Four document identifiers are chosen by booking kind, single or group, and recipient,
        /// guest or company. Each is an unchecked int, and a single-booking setting is not reused
        /// for the group case.
        /// </summary>
        public int ConfirmGuestDocumentID
        {
            get
            {
                return this.mConfirmGuestDocumentID;
            }
            set
            {
                this.mConfirmGuestDocumentID = value;
            }
        }

        int mConfirmCompanyDocumentID;
        public int ConfirmCompanyDocumentID
        {
            get
            {
                return this.mConfirmCompanyDocumentID;
            }
            set
            {
                this.mConfirmCompanyDocumentID = value;
            }
        }

        int mConfirmGroupGuestDocumentID;
        public int ConfirmGroupGuestDocumentID
        {
            get
            {
                return this.mConfirmGroupGuestDocumentID;
            }
            set
            {
                this.mConfirmGroupGuestDocumentID = value;
            }
        }


        int mConfirmGroupCompanyDocumentID;
        public int ConfirmGroupCompanyDocumentID
        {
            get
            {
                return this.mConfirmGroupCompanyDocumentID;
            }
            set
            {
                this.mConfirmGroupCompanyDocumentID = value;
            }
        }

        string mBookingcomMessage;
        public string BookingcomMessage
        {
            get
            {
                return this.mBookingcomMessage;
            }
            set
            {
                this.mBookingcomMessage = value;
            }
        }

        bool mAutoInvoiceBanking;
        /// <summary>
        /// The three AutoInvoice flags are separate from the Banking, Package and Cancel invoice
        /// fields declared earlier. Changing mInvoiceBanking does not change AutoInvoiceBanking,
        /// and the reverse holds too.
        /// </summary>
        public bool AutoInvoiceBanking
        {
            get
            {
                return this.mAutoInvoiceBanking;
            }
            set
            {
                this.mAutoInvoiceBanking = value;
            }
        }
        bool mAutoInvoicePackage;
        public bool AutoInvoicePackage
        {
            get
            {
                return this.mAutoInvoicePackage;
            }
            set
            {
                this.mAutoInvoicePackage = value;
            }
        }
        bool mAutoInvoiceCancel;
        public bool AutoInvoiceCancel
        {
            get
            {
                return this.mAutoInvoiceCancel;
            }
            set
            {
                this.mAutoInvoiceCancel = value;
            }
        }

        bool mAutoSendAccomConfirmation;
        /// <summary>
        /// Accommodation and conference confirmations each have their own auto-send switch.
        /// </summary>
        public bool AutoSendAccomConfirmation
        {
            get
            {
                return this.mAutoSendAccomConfirmation;
            }
            set
            {
                this.mAutoSendAccomConfirmation = value;
            }
        }

        bool mAutoSendConfConfirmation;
        public bool AutoSendConfConfirmation
        {
            get
            {
                return this.mAutoSendConfConfirmation;
            }
            set
            {
                this.mAutoSendConfConfirmation = value;
            }
        }


        bool mEmployeeDoNotify;
        /// <summary>
        /// The notify flag and the employee ID are independent values. The setters do not tie them,
        /// so the flag can be on while the ID holds any number.
        /// </summary>
        public bool EmployeeDoNotify
        {
            get
            {
                return this.mEmployeeDoNotify;
            }
            set
            {
                this.mEmployeeDoNotify = value;
            }
        }

        int mEmployeeNotifyID;
        public int EmployeeNotifyID
        {
            get
            {
                return this.mEmployeeNotifyID;
            }
            set
            {
                this.mEmployeeNotifyID = value;
            }
        }


        bool mAutoCancelReservations;
        /// <summary>
        /// This is stored as given, with no logic in the property beyond reading and writing the
        /// field.
        /// </summary>
        public bool AutoCancelReservations
        {
            get
            {
                return this.mAutoCancelReservations;
            }
            set
            {
                this.mAutoCancelReservations = value;
            }
        }

        string mPersonalInfoAuthText;
        /// <summary>
        /// The consent texts for personal information and for marketing are kept as two separate
        /// strings.
        /// </summary>
        public string PersonalInfoAuthText
        {
            get
            {
                return this.mPersonalInfoAuthText;
            }
            set
            {
                this.mPersonalInfoAuthText = value;
            }
        }
        string mMarketingAuthText;
        public string MarketingAuthText
        {
            get
            {
                return this.mMarketingAuthText;
            }
            set
            {
                this.mMarketingAuthText = value;
            }
        }
        Structs.POSRemoteRes mPOSRemoteRes;
        /// <summary>
        /// This exposes the stored Structs.POSRemoteRes value through a plain get and set with no
        /// validation.
        /// </summary>
        public Structs.POSRemoteRes POSRemoteRes
        {
            get
            {
                return this.mPOSRemoteRes;
            }
            set
            {
                this.mPOSRemoteRes = value;
            }
        }
        ConfInvoiceSetupClass mConfInvoiceSetup;
        /// <summary>
        /// This exposes the stored conference invoice setup object through a plain get and set.
        /// Nothing here checks it for null.
        /// </summary>
        public ConfInvoiceSetupClass ConfInvoiceSetup
        {
            get
            {
                return this.mConfInvoiceSetup;
            }
            set
            {
                this.mConfInvoiceSetup = value;
            }
        }

        //Accounting
        Guid mPastelDebtorControlGuid;
        /// <summary>
        /// These Guid identifiers sit beside the integer identifiers of the same accounting group
        /// declared earlier. Nothing here keeps the numeric and Guid forms in step.
        /// </summary>
        Guid mPastelCashSaleGuid;

        string mPastelAccommodationTaxItemCode;
        Guid mPastelSupplierItemGuid;
        Guid mPastelCreateItemGuid;


        string mBookingComVenueName;

        /// <summary>
        /// The payout supplier account is an integer identifier with no property in this part of
        /// the class.
        /// </summary>
        int mPastelPayoutSuppAccountID;

        int mDefaultCMSCalenderView;
        /// <summary>
        /// The default calendar view is an integer code, stored and returned as given.
        /// </summary>
        public int DefaultCMSCalenderView
        {
            get
            {
                return this.mDefaultCMSCalenderView;
            }
            set
            {
                this.mDefaultCMSCalenderView = value;
            }
        }

        //Symmetric DS
        public bool IsSymDSActive
        {
            // This is true for any positive IDPrefix, which covers both the master at 1 and every
            // slave from 2 up. With IDPrefix 0, all three replication flags are false.
            get
            {
                return IDPrefix > 0;
            }
            // The setter is empty, so an assignment compiles and is silently discarded. The flag
            // can only change through the ID prefix.
            set { }
        }
        public bool IsSymDSMaster
        {
            // Only the value 1 makes a master. For example, IDPrefix 1 gives Active true, Master
            // true and Slave false, while IDPrefix 3 gives Active true, Master false and Slave
            // true.
            get
            {
                return IDPrefix == 1;
            }
            set { }
        }
        public bool IsSymDSSlave
        {
            get
            {
                // Every prefix from 2 up is a slave, so several slaves can be told apart by their
                // prefix number.
                return IDPrefix > 1;
            }
            // This setter is also empty, so assignments are discarded, matching the other two
            // replication flags.
            set { }
        }


        //ESD
        public bool ESDActive
        {
            get { return this.mESDActive; }
            set { this.mESDActive = value; }
        }

        public int IDPrefix
        {
            get
            {
                // A negative field value means not loaded yet. A field at 0 or above is returned
                // without touching the file.
                if (this.mIDPrefix < 0)
                {
                    // The field is set to 0 before the file is read. If the file has no prefix, or
                    // the read or conversion throws, later reads then return 0 instead of trying
                    // the file again. The exception from the first failing read still reaches the
                    // caller.
                    this.mIDPrefix = 0;
                    SBase.Config clsConfig = new SBase.Config();
                    // The XML config is read from the application's base directory, so the result
                    // depends on where the executable runs from, not on the working directory.
                    clsConfig.ReadXml(AppDomain.CurrentDomain.BaseDirectory + "\\" + "Lordalia.config");
                    // Only the first AppSettings row is consulted. A null prefix there leaves the
                    // field at 0, meaning replication is off. Otherwise the value goes through
                    // Convert.ToInt32, so text that is not a whole number throws.
                    if (!clsConfig.AppSettings[0].IsIDPrefixNull())
                        this.mIDPrefix = Convert.ToInt32(clsConfig.AppSettings[0].IDPrefix);
                }

                return this.mIDPrefix;
            }
            // Assignments are ignored. The prefix can only come from the field's own value or from
            // the config file.
            set
            {
            }
        }
        public int ReplicateOptionsMaster
        {
            get
            {
                // This returns the stored master option as given. The slave options below follow
                // the same pattern.
                return this.mReplicateOptionsMaster;
            }
            set
            {
                this.mReplicateOptionsMaster = value;
            }
        }
        public int ReplicateOptionsSlave1
        {
            get
            {
                return this.mReplicateOptionsSlave1;
            }
            set
            {
                this.mReplicateOptionsSlave1 = value;
            }
        }
        public int ReplicateOptionsSlave2
        {
            get
            {
                return this.mReplicateOptionsSlave2;
            }
            set
            {
                this.mReplicateOptionsSlave2 = value;
            }
        }

        string mReportServers;

        /// <summary>
        /// This is a single string despite the plural name. How several servers are separated
        /// inside it is left to the code that reads it.
        /// </summary>
        public string ReportServers
        {
            get
            {
                return this.mReportServers;
            }
            set
            {
                this.mReportServers = value;
            }
        }



        bool mInvoiceSummarisePOSTrans;
        /// <summary>
        /// POS transaction summarising has its own flag, apart from the integer summarise codes for
        /// the other invoice line categories.
        /// </summary>
        public bool InvoiceSummarisePOSTrans
        {
            get
            {
                return this.mInvoiceSummarisePOSTrans;
            }
            set
            {
                this.mInvoiceSummarisePOSTrans = value;
            }
        }

        string mBirthdayMessage;
        /// <summary>
        /// Birthday and anniversary messages each have a body and an email subject stored
        /// separately, giving four independent strings.
        /// </summary>
        public string BirthdayMessage
        {
            get
            {
                return this.mBirthdayMessage;
            }
            set
            {
                this.mBirthdayMessage = value;
            }
        }
        string mBirthdayEmailSubject;
        public string BirthdayEmailSubject
        {
            get
            {
                return this.mBirthdayEmailSubject;
            }
            set
            {
                this.mBirthdayEmailSubject = value;
            }
        }

        string mAnniversaryMessage;
        public string AnniversaryMessage
        {
            get
            {
                return this.mAnniversaryMessage;
            }
            set
            {
                this.mAnniversaryMessage = value;
            }
        }

        string mAnniversaryEmailSubject;
        public string AnniversaryEmailSubject
        {
            get
            {
                return this.mAnniversaryEmailSubject;
            }
            set
            {
                this.mAnniversaryEmailSubject = value;
            }
        }

        bool mEnforceProvinceState;
        /// <summary>
        /// This is separate from the Enforce flags near the top of the class, so it is set and read
        /// on its own.
        /// </summary>
        public bool EnforceProvinceState
        {
            get
            {
                return this.mEnforceProvinceState;
            }
            set
            {
                this.mEnforceProvinceState = value;
            }
        }

        DateTime mLastBackupDate;
        /// <summary>
        /// The DateTime is stored as given, and its Kind and time zone are not normalised here.
        /// </summary>
        public DateTime LastBackupDate
        {
            get
            {
                return this.mLastBackupDate;
            }
            set
            {
                this.mLastBackupDate = value;
            }
        }

        bool mUsePastelLiveSystem;
        /// <summary>
        /// The property name differs from its backing field's name, so search for both when tracing
        /// where the value is used.
        /// </summary>
        public bool Pastel_UseLiveSystem
        {
            get
            {
                return this.mUsePastelLiveSystem;
            }
            set
            {
                this.mUsePastelLiveSystem = value;
            }
        }


        bool mPastelExludeSuppliersGRVs;
        /// <summary>
        /// This is a pass-through bool with its own backing field, unrelated to the other exclude
        /// setting declared with the accounting fields.
        /// </summary>
        public bool PastelExludeSuppliersGRVs
        {
            get { return this.mPastelExludeSuppliersGRVs; }
            set { this.mPastelExludeSuppliersGRVs = value; }
        }

        private bool mPermitInHouseCheckedOutOnly;
        /// <summary>
        /// These two day-end and check-out permissions are separate bools, and neither setter looks
        /// at the other.
        /// </summary>
        public bool PermitInHouseCheckedOutOnly
        {
            get { return this.mPermitInHouseCheckedOutOnly; }
            set { this.mPermitInHouseCheckedOutOnly = value; }
        }

        private bool mPermitActiveOutDayEnd;
        public bool PermitActiveOutDayEnd
        {
            get { return this.mPermitActiveOutDayEnd; }
            set { this.mPermitActiveOutDayEnd = value; }
        }

        private int mForceDayEndDays;
        /// <summary>
        /// There is no range check, so zero or negative day counts are stored as given.
        /// </summary>
        public int ForceDayEndDays
        {
            get
            {
                return this.mForceDayEndDays;
            }
            set
            {
                this.mForceDayEndDays = value;
            }
        }

        int mKeyCardProviderID;

        /// <summary>
        /// The property name drops the ID suffix of its field, but the value is still the integer
        /// provider identifier.
        /// </summary>
        public int KeyCardProvider
        {
            get
            {
                return this.mKeyCardProviderID;
            }
            set
            {
                this.mKeyCardProviderID = value;
            }
        }


        /// <summary>
        /// This is the integer code behind VenueBackupSetting. The values 1, 2 and 3 stand for the
        /// seven, fourteen and thirty day choices, and the setter writes -1 for None.
        /// </summary>
        int mVenueBackupSetting;
        public Enums.BackupSetting VenueBackupSetting
        {
            get
            {
                // The getter translates the stored code back to the enum one value at a time.
                switch (this.mVenueBackupSetting)
                {
                    case (1):
                        {
                            return Enums.BackupSetting.SevenDays;
                        }
                    case (2):
                        {
                            return Enums.BackupSetting.FourteenDays;
                        }
                    case (3):
                        {
                            return Enums.BackupSetting.ThirtyDays;
                        }
                    // This branch covers 0, -1 and any unexpected number, so an unset or unknown
                    // code reads as None instead of throwing.
                    default:
                        {
                            return Enums.BackupSetting.None;
                        }
                }
            }
            set
            {
                // The setter maps each enum value to its stored code. For example, setting
                // FourteenDays stores 2, and reading then returns FourteenDays.
                switch (value)
                {
                    case (Enums.BackupSetting.SevenDays):
                        {
                            this.mVenueBackupSetting = 1;
                            break;
                        }
                    case (Enums.BackupSetting.FourteenDays):
                        {
                            this.mVenueBackupSetting = 2;
                            break;
                        }
                    case (Enums.BackupSetting.ThirtyDays):
                        {
                            this.mVenueBackupSetting = 3;
                            break;
                        }
                    // None, and any enum value other than the three listed cases, is stored as -1.
                    // That code reads back as None through the getter's default branch.
                    default:
                        {
                            this.mVenueBackupSetting = -1;
                            break;
                        }
                }

            }
        }

        bool mEnforceOnCheckIn;

        /// <summary>
        /// This bool has no property in this part of the class and is kept only as a field.
        /// </summary>
        private bool mDrawStockFromMainStorage;

        public bool EnforceOnCheckIn
        {
            get
            {
                return this.mEnforceOnCheckIn;
            }
            set
            {
                this.mEnforceOnCheckIn = value;
            }
        }


        private bool mSurveyActive;
        /// <summary>
        /// Active and manual-control survey settings are separate flags, and neither setter checks
        /// the other.
        /// </summary>
        public bool SurveyActive
        {
            get
            {
                return this.mSurveyActive;
            }
            set
            {
                this.mSurveyActive = value;
            }
        }

        private bool mSurveyManualControl;
        public bool SurveyManualControl
        {
            get
            {
                return this.mSurveyManualControl;
            }
            set
            {
                this.mSurveyManualControl = value;
            }
        }

        private string mLevyHeading;
        /// <summary>
        /// The levy heading is a free-text string used as stored, with no length or content check.
        /// </summary>
        public string LevyHeading
        {
            get
            {
                return this.mLevyHeading;
            }
            set
            {
                this.mLevyHeading = value;
            }
        }

        bool mForceCashupsBeforeDayEnd;
        /// <summary>
        /// These two day-end settings are independent bools stored as given.
        /// </summary>
        public bool ForceCashupsBeforeDayEnd
        {
            get
            {
                return this.mForceCashupsBeforeDayEnd;
            }
            set
            {
                this.mForceCashupsBeforeDayEnd = value;
            }
        }

        bool mDayEndPaymentsByCaptureDate;
        public bool DayEndPaymentsByCaptureDate
        {
            get
            {
                return this.mDayEndPaymentsByCaptureDate;
            }
            set
            {
                this.mDayEndPaymentsByCaptureDate = value;
            }
        }

        private bool mProtectInvoices;
        /// <summary>
        /// This invoice protection flag is held apart from mProtectReports, so each is set on its
        /// own.
        /// </summary>
        public bool ProtectInvoices
        {
            get
            {
                return this.mProtectInvoices;
            }
            set
            {
                this.mProtectInvoices = value;
            }
        }

        int mDefaultCountryID;
        /// <summary>
        /// The default country and title are integer identifiers, stored unchecked.
        /// </summary>
        public int DefaultCountryID
        {
            get
            {
                return this.mDefaultCountryID;
            }
            set
            {
                this.mDefaultCountryID = value;
            }
        }

        int mDefaultTitleID;
        public int DefaultTitleID
        {
            get
            {
                return this.mDefaultTitleID;
            }
            set
            {
                this.mDefaultTitleID = value;
            }
        }

        bool mEnforceOnlineModeOfTravel;
        /// <summary>
        /// Seven Enforce flags here pair with the seven Show flags below, covering the same online
        /// fields. Those fields are mode of travel, business source, mobile, telephone, address,
        /// nationality and ID or passport. The properties do not link the pairs, so a field can be
        /// enforced while its Show flag is false.
        /// </summary>
        public bool EnforceOnlineModeOfTravel
        {
            get
            {
                return this.mEnforceOnlineModeOfTravel;
            }
            set
            {
                this.mEnforceOnlineModeOfTravel = value;
            }
        }

        bool mEnforceOnlineBusinessSource;
        public bool EnforceOnlineBusinessSource
        {
            get
            {
                return this.mEnforceOnlineBusinessSource;
            }
            set
            {
                this.mEnforceOnlineBusinessSource = value;
            }
        }

        bool mEnforceOnlineMobileNo;
        public bool EnforceOnlineMobileNo
        {
            get
            {
                return this.mEnforceOnlineMobileNo;
            }
            set
            {
                this.mEnforceOnlineMobileNo = value;
            }
        }

        bool mEnforceOnlineTelNo;
        public bool EnforceOnlineTelNo
        {
            get
            {
                return this.mEnforceOnlineTelNo;
            }
            set
            {
                this.mEnforceOnlineTelNo = value;
            }
        }

        bool mEnforceOnlineAddress;
        public bool EnforceOnlineAddress
        {
            get
            {
                return this.mEnforceOnlineAddress;
            }
            set
            {
                this.mEnforceOnlineAddress = value;
            }
        }

        bool mEnforceOnlineNationality;
        public bool EnforceOnlineNationality
        {
            get
            {
                return this.mEnforceOnlineNationality;
            }
            set
            {
                this.mEnforceOnlineNationality = value;
            }
        }

        bool mEnforceOnlineIDPassport;
        public bool EnforceOnlineIDPassport
        {
            get
            {
                return this.mEnforceOnlineIDPassport;
            }
            set
            {
                this.mEnforceOnlineIDPassport = value;
            }
        }

        bool mShowOnlineModeOfTravel;
        /// <summary>
        /// The Show flags are the display half of the online field pairs and are stored
        /// independently of the matching Enforce flags.
        /// </summary>
        public bool ShowOnlineModeOfTravel
        {
            get
            {
                return this.mShowOnlineModeOfTravel;
            }
            set
            {
                this.mShowOnlineModeOfTravel = value;
            }
        }

        bool mShowOnlineBusinessSource;
        public bool ShowOnlineBusinessSource
        {
            get
            {
                return this.mShowOnlineBusinessSource;
            }
            set
            {
                this.mShowOnlineBusinessSource = value;
            }
        }

        bool mShowOnlineMobileNo;
        public bool ShowOnlineMobileNo
        {
            get
            {
                return this.mShowOnlineMobileNo;
            }
            set
            {
                this.mShowOnlineMobileNo = value;
            }
        }

        bool mShowOnlineTelNo;
        public bool ShowOnlineTelNo
        {
            get
            {
                return this.mShowOnlineTelNo;
            }
            set
            {
                this.mShowOnlineTelNo = value;
            }
        }

        bool mShowOnlineAddress;
        public bool ShowOnlineAddress
        {
            get
            {
                return this.mShowOnlineAddress;
            }
            set
            {
                this.mShowOnlineAddress = value;
            }
        }

        bool mShowOnlineNationality;
        public bool ShowOnlineNationality
        {
            get
            {
                return this.mShowOnlineNationality;
            }
            set
            {
                this.mShowOnlineNationality = value;
            }
        }

        bool mShowOnlineIDPassport;
        public bool ShowOnlineIDPassport
        {
            get
            {
                return this.mShowOnlineIDPassport;
            }
            set
            {
                this.mShowOnlineIDPassport = value;
            }
        }

        int mScaleEANCode;
        /// <summary>
        /// The scale EAN code is an int, so any leading zeros in a code are not kept.
        /// </summary>
        public int ScaleEANCode
        {
            get
            {
                return this.mScaleEANCode;
            }
            set
            {
                this.mScaleEANCode = value;
            }
        }

        string mCompanyName;
        public string CompanyName
        {
            get
            {
                return this.mCompanyName;
            }
            set
            {
                this.mCompanyName = value;
            }
        }

        string mMerchantNumber;
        /// <summary>
        /// The merchant number is a string, so leading zeros and other characters survive
        /// unchanged.
        /// </summary>
        public string MerchantNumber
        {
            get
            {
                return this.mMerchantNumber;
            }
            set
            {
                this.mMerchantNumber = value;
            }
        }

        bool mBlockPos;
        /// <summary>
        /// This is stored as given, with no logic in the property beyond reading and writing the
        /// field.
        /// </summary>
        public bool BlockPos
        {
            get
            {
                return this.mBlockPos;
            }
            set
            {
                this.mBlockPos = value;
            }
        }

        string mAccountNumber;
        /// <summary>
        /// The account number is a string and keeps its exact characters, while AccountID below
        /// holds the numeric identifier separately.
        /// </summary>
        public string AccountNumber
        {
            get
            {
                return this.mAccountNumber;
            }
            set
            {
                this.mAccountNumber = value;
            }
        }

        int mAccountID;

        /// <summary>
        /// Card fields are returned unchanged by their properties. Expiry month and year are
        /// separate ints with no range check, so a month such as 0 or 13 is stored as given.
        /// </summary>
        int mCCardTypeID;
        string mCCardNumber;
        string mCCardHolderName;
        string mCCardCVVCode;
        int mCCardExpMonth;
        int mCCardExpYear;
        public int AccountID
        {
            get { return this.mAccountID; }
            set { this.mAccountID = value; }
        }

        public int CCardTypeID
        {
            get { return this.mCCardTypeID; }
            set { this.mCCardTypeID = value; }
        }
        public string CCardNumber
        {
            get { return this.mCCardNumber; }
            set { this.mCCardNumber = value; }
        }
        public string CCardHolderName
        {
            get { return this.mCCardHolderName; }
            set { this.mCCardHolderName = value; }
        }
        public string CCardCVVCode
        {
            get { return this.mCCardCVVCode; }
            set { this.mCCardCVVCode = value; }
        }
        public int CCardExpMonth
        {
            get { return this.mCCardExpMonth; }
            set { this.mCCardExpMonth = value; }
        }
        public int CCardExpYear
        {
            get { return this.mCCardExpYear; }
            set { this.mCCardExpYear = value; }
        }

        /// <summary>
        /// Bank details are strings, so branch codes and account numbers keep leading zeros and no
        /// format is checked. Only the account type is numeric.
        /// </summary>
        int mBankAccountTypeID;
        string mBankName;
        string mBankBranchName;
        string mBankBranchCode;
        string mBankAccountHolder;
        string mBankAccountNumber;
        string mBankSwiftCode;

        public int BankAccountTypeID
        {
            get { return this.mBankAccountTypeID; }
            set { this.mBankAccountTypeID = value; }
        }


        public string BankName
        {
            get { return this.mBankName; }
            set { this.mBankName = value; }
        }

        public string BankBranchName
        {
            get { return this.mBankBranchName; }
            set { this.mBankBranchName = value; }
        }

        public string BankBranchCode
        {
            get { return this.mBankBranchCode; }
            set { this.mBankBranchCode = value; }
        }

        public string BankAccountHolder
        {
            get { return this.mBankAccountHolder; }
            set { this.mBankAccountHolder = value; }
        }

        public string BankAccountNumber
        {
            get { return this.mBankAccountNumber; }
            set { this.mBankAccountNumber = value; }
        }

        public string BankSwiftCode
        {
            get { return this.mBankSwiftCode; }
            set { this.mBankSwiftCode = value; }
        }


        /// <summary>
        /// The work address is split into street, city, province and code strings plus a numeric
        /// country ID, and the postal address below has the same parts. Nothing copies one address
        /// into the other.
        /// </summary>
        string mAddressWorkAddress;
        string mAddressWorkCity;
        string mAddressWorkProv;

        public string AddressWorkAddress
        {
            get { return this.mAddressWorkAddress; }
            set { this.mAddressWorkAddress = value; }
        }


        public string AddressWorkCity
        {
            get { return this.mAddressWorkCity; }
            set { this.mAddressWorkCity = value; }
        }
        public string AddressWorkProv
        {
            get { return this.mAddressWorkProv; }
            set { this.mAddressWorkProv = value; }
        }
        string mAddressWorkCode;
        int mAddressWorkCntryID;
        string mAddressPostalAddress;
        string mAddressPostalCity;
        string mAddressPostalProv;
        string mAddressPostalCode;
        int mAddressPostalCntryID;
        /// <summary>
        /// The company and VAT registration numbers and the phone and email contacts are strings
        /// stored as given, with no format checks.
        /// </summary>
        string mCompanyRegNo;
        string mVATRegNo;
        string mTelBusiness;
        string mTelAfterHours;
        string mTelFax;
        string mEmailManager;

        string mAdminFirstName;
        string mAdminLastName;
        string mWebSite;

        /// <summary>
        /// Survey and messaging service settings begin here: an email address, numeric identifiers,
        /// and user names with passwords or keys, all kept as plain fields.
        /// </summary>
        string mSurveyEmailAddress;
        int mEstID;
        int meGuestSurvUID;
        string meGuestSurvPDW;
        string mRevinateUsername;
        string mRevinatePassword;
        bool mSmallRemarksBox;
        string mAutomatedEmailMessage;
        string mEverlyticAPIKey;
        string mEverlyticUserName;
        bool mPostSummary;
        bool mPostSummaryTotals;
        int mPayNowID;
        bool mDisallowUpgrade;
        bool mRequestBackup;
        string mSageUserName;
        string mSagePassword;
        string mIndemnityText;
        bool mFixCommission;
        string mGOAText;
        string mGOSMsgCellNo;
        string mLordalia_eGuestText;
        bool mIgnoreDatesOnCheckInAppSearch;
        /// <summary>
        /// These are per-document template IDs and format codes for the same five document kinds as
        /// the message and header fields. mWordTemplate near the top is a separate, single template
        /// setting.
        /// </summary>
        int mWordProformaTemplate;
        int mWordInvoiceTemplate;
        int mWordQuotationTemplate;
        int mWordDepositTemplate;
        int mWordWaitlistTemplate;
        int mProformaFormat;
        int mDepositFormat;
        int mQuotationFormat;
        int mWaitlistFormat;
        /// <summary>
        /// Meal times are strings like the arrival and departure times, so their format is not
        /// enforced here.
        /// </summary>
        string mBreakfastEndTime;
        string mLunchEndTime;
        string mDinnerStartTime;
        string mDinnerEndTime;
        bool mAllocateSupervisorPaymentsToWaiter;
        /// <summary>
        /// The local currency is kept as a number plus a symbol string. The foreign currency's ID,
        /// name and activation flag are separate, so the ID and name remain stored while the flag
        /// is off.
        /// </summary>
        int mCurrencyNumber;
        string mCurrencySymbol;
        int mForeignCurrencyID;
        bool mActivateForeignCurrency;
        string mForeignCurrencyName;
    }
    #endregion
}
