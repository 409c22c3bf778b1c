/*
 * Saves one venue's whole settings row in SdVenues by building one large SQL statement as text.
 * The statement is either an INSERT, whose column list and VALUES list match only by position, or
 * an UPDATE, whose SET pairs match by name. Most values are formatted straight into the text
 * through helper calls. Dates, trimmed time and text fields, the currency fields, the remote IP
 * and three comma-joined lists are bound afterwards as named parameters on the same command. One
 * connection then runs the venue statement, the shared contact-label update when contacts are
 * shared, and the shared account update, each replacing the previous command. The only field of
 * this instance the method itself assigns is mVenueID, on an insert.
 */
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;
using System;

namespace BelraBex
{
    public partial class SdlVenueInfo
    {
        /// <summary>
        /// Writes this venue to SdVenues: an INSERT when isNew is true, otherwise an UPDATE keyed
        /// on mVenueID. It returns true only when the venue statement affects exactly one row. The
        /// linked document setup is saved only in that case. The shared contact labels and the
        /// account row are updated either way, and failures in those two steps are ignored. Any
        /// other failure is logged and rethrown wrapped, with the VenueID in the message.
        /// </summary>
        private bool doSave(int venueID, bool isNew)
        {
            // Starts false and is assigned once, from the row count the venue statement reports.
            // Every exception inside the try block is rethrown, so a false value at the final
            // return means the statement ran but did not report exactly one affected row. The
            // early exit for a non-positive new ID returns false directly and never uses this
            // variable. The later contact and account updates never touch it, so their outcome has
            // no effect on what the caller receives.
            bool result = false;
            // Holds the text of whichever statement is about to run. It is first built here as the
            // venue INSERT or UPDATE. Inside the connection block it is overwritten twice, first
            // with the shared contact-label update and then with the account update. Only the
            // first version carries the @ names bound below. The account version has its own @Name
            // and @AccountNumber, and the contact version has none.
            string sql;
            // Scratch buffer for the three comma joins: locations, facilities and external
            // websites. It is reset to "" before each join and copied into its own variable right
            // after, because the next join reuses it. Reading tmpStr after the branch instead of
            // the saved copies would bind the text of the last list built, the external websites,
            // to every list parameter.
            string tmpStr;
            // Carries the joined mLocation text out of whichever branch ran to the @Location
            // binding after the if/else. Both branches assign it before any parameter is added.
            // The only path that skips the assignment is the early return for a bad new ID, which
            // never reaches the binding, so this "" start value is never what gets stored.
            string locationStr = "";
            // Same role for mFacilitiesProvided and @FacilitiesProvided. The insert and update
            // branches fill it with identical join code, so a list {"Pool","Spa"} reaches the
            // parameter as "Pool,Spa" whether the venue is new or existing.
            string facilitiesStr = "";
            // Same role for mExtWebsites and @ExtWebsites. All three carriers are plain strings
            // bound with DbType.String, so the stored columns only ever receive text. The list
            // structure survives only as the commas placed between elements.
            string extWebsitesStr = "";
            // The statement kind is chosen by this flag alone. The code does not look up whether a
            // row with the ID already exists. The venueID argument is read only on this path. On
            // the update path it is ignored and the WHERE clause uses mVenueID, so that field must
            // already hold the stored row's ID before the call.
            if (isNew)
            {
                // A new venue needs a positive ID supplied by the caller. With zero or a negative
                // value the method returns false before touching the database, and mVenueID is
                // left unchanged.
                if (venueID <= 0)
                    return false;
                // The ID is stored before the statement is built because the VALUES list below
                // reads mVenueID rather than the parameter.
                this.mVenueID = venueID;
                // The INSERT column list is built in several pieces. The VALUES list from line 468
                // onward must follow exactly the same order and count. Adding, removing or moving
                // a column here without the matching change there misaligns every value after it,
                // or makes the statement fail on a count mismatch.
                sql = "INSERT INTO SdVenues (" +
                    "VenueID," +
                    "AccountID," +
                    "TimeArrive," +
                    "TimeDepart," +
                    "DepositPercentage," +
                    "DepositDays," +
                    "RoundAccAmnts," +
                    "ExpiryValue," +
                    "MayRun," +
                    "CurrencySymbol," +
                    "NumberOfRooms," +
                    "NumberOfSites," +
                    "NumberOfWorkstations," +
                    "SupportType," +
                    "Version," +
                    "IsRental," +
                    "AmountAcquired," +
                    "SupportRemarks," +
                    "AllocationDays," +
                    "ForceDeposit," +
                    "ForceDepositPayment," +
                    "CommAutomate," +
                    "CommOnInvoice," +
                    "CommOnAccomOnly," +
                    "TomsaPercentage," +
                    "TomsaDisplay," +
                    "YearEnd," +
                    "PastelCatagory";
                // ReserSkin is listed only for Skin1. The value at line 494 is added under the
                // same condition, so the column and value counts stay equal. Both checks must be
                // changed together.
                if (this.mSkinType == Enums.SkinTypes.Skin1)
                    sql += ",ReserSkin";
                // The leading comma joins this piece onto whatever column came last before it, the
                // end of the first piece or the optional ReserSkin, so it works with or without
                // the Skin1 column. The value side does the same, since its matching piece also
                // opens with a comma before @ExportPath. Several columns here take a field with a
                // different name: WebDescription receives mTermsAndConditions, SuppOpt1 receives
                // mHasSupport1, Int_UserID receives mInterfaceUserID, RateNameID receives
                // mDefaultRateNameID and CheckOutWithoutInvoice receives
                // mAllowCheckOutWithoutInvoice. Matching a value to its column means counting
                // positions, not comparing names.
                sql += "," +
                    "ExportPath," +
                    "Child1Text," +
                    "Child2Text," +
                    "Child3Text," +
                    "UserLabel," +
                    "UserField1Label," +
                    "UserField2Label," +
                    "UserField3Label," +
                    "ContactText1," +
                    "ContactText2," +
                    "LinesToSkip," +
                    "PrintStdHeader," +
                    "AutomateTransactions," +
                    "RateIncludeTomsa," +
                    "Logo_ImageID," +
                    "Brochure_ImageID," +
                    "Map_ImageID," +
                    "Watermark_ImageID," +
                    "PromptReason," +
                    "CancelResWithPayments," +
                    "AllowTransEditAny," +
                    "AllowTransReverseAny," +
                    "AllowInvoiceCancel," +
                    "UseProductTypeRate," +
                    "PromptCashup," +
                    "ProtectReports," +
                    "InvoiceExclLevyFromPackage," +
                    "InvoiceSummariseAcc," +
                    "InvoiceShowRateNameAcc," +
                    "RateNameID," +
                    "Reservation_RateNameID," +
                    "PastelDebtorControlAccount," +
                    "PastelGuestControlAccount," +
                    "WebService," +
                    "WebPortNo," +
                    "WebCheckIPDelay," +
                    "WebPingHostDelay," +
                    "WebCGUIDno," +
                    "WebVGUIDno," +
                    "WebDescription," +
                    "TimeDayEnd," +
                    "ShowUserTasks," +
                    "IsLite," +
                    "BOSinRES," +
                    "ResetReserColor," +
                    "ConfDepositPercentage," +
                    "ConfDepositDays," +
                    "ConfPaymentPercentage," +
                    "ConfPaymentDays," +
                    "SrvPortNo," +
                    "Latitude," +
                    "Longitude," +
                    "InvoiceShowRateNameNonAcc," +
                    "IsTrail," +
                    "BOSinCMS," +
                    "SuppOpt1," +
                    "Int_UserID," +
                    "TentativeText," +
                    "ResResponsibleText," +
                    "ForceRateAsk," +
                    "ActiveOutsInPOS," +
                    "PrintNotePad," +
                    "UseDebtors," +
                    "WlistAsQuotes," +
                    "DepositDateType," +
                    "DepositAccType," +
                    "DepositLessComm," +
                    "VenueSupport," +
                    "UseOLDDocs," +
                    "UseHTMLInvoices," +
                    "CancellationPolicy," +
                    "InvoiceMessage," +
                    "ProFormaMessage," +
                    "DepositMessage," +
                    "WaitlistMessage," +
                    "QuotationMessage," +
                    "InvoiceHeader," +
                    "ProFormaHeader," +
                    "DepositHeader," +
                    "WaitlistHeader," +
                    "QuotationHeader," +
                    "InvoiceBanking," +
                    "ProFormaBanking," +
                    "DepositBanking," +
                    "WaitlistBanking," +
                    "QuotationBanking," +
                    "InvoiceCancel," +
                    "ProFormaCancel," +
                    "DepositCancel," +
                    "WaitlistCancel," +
                    "QuotationCancel," +
                    "CheckOutWithoutInvoice," +
                    "AllowSMSWebservice," +
                    "InvoiceSummariseNonAcc," +
                    "InvoiceDisplayAcc," +
                    "WordTemplate," +
                    "CRSTimerSpeed," +
                    "CRSActive," +
                    "EnforceContactText1," +
                    "EnforceContactText2," +
                    "EnforceBussinessSource," +
                    "EnforceCarReg1," +
                    "EnforceEmail," +
                    "EnforceFax," +
                    "EnforceFname," +
                    "EnforceLname," +
                    "EnforceMobile," +
                    "EnforceNationality," +
                    "EnforceReason," +
                    "EnforceReservationText1," +
                    "EnforceReservationText2," +
                    "EnforceReservationText3," +
                    "EnforceReservationText4," +
                    "EnforceType," +
                    "EnforceVoucherNumber," +
                    "EnforceTelNo," +
                    "InvoiceDisplayNonAcc," +
                    "InvoiceDescAcc," +
                    "InvoiceDescNonAcc," +
                    "CRSAddress," +
                    "MaxGuests";
                // These columns pair with the values appended from line 622, including the
                // @Location and @FacilitiesProvided parameters.
                sql +=
                    "," +
                    "Location," +
                    "VenueType," +
                    "SinglesFrom," +
                    "DormsFrom," +
                    "SharingFrom," +
                    "ChildPolicy," +
                    "StarGrading," +
                    "WebDescriptionShort," +
                    "Attractions," +
                    "EventsActivities," +
                    "FacilitiesProvided," +
                    "LanguagesSpoken," +
                    "Directions," +
                    "WebCancellationPolicy," +
                    "DistFromAirport," +
                    "AirportName";
                // These columns pair with the values appended from line 653 onward. The address,
                // contact, banking and integration columns continue from line 237 in the same
                // order as their values.
                sql +=
                    "," +
                    "ExtWebsites," +
                    "Main_ImageID," +
                    "Small_ImageID," +
                    "Rooms_ImageID," +
                    "Facilities_ImageID," +
                    "PrimaryTaxCode," +
                    "LongStayTaxCode," +
                    "GDCCharacter," +
                    "InvoiceSummarisePackages," +
                    "InvoiceDisplayPayExp," +
                    "InvoiceSummarisePayExp," +
                    "RecordInternetPayments," +
                    "AllowCheckOutWithoutPayments," +
                    "CMSTimeArrive," +
                    "CMSTimeDepart," +
                    "InvoiceDetailedConfAccDesc," +
                    "CMSStartMonday," +
                    "InvoiceFormat," +
                    "ForceTaxSelection," +
                    "ShowSubTotals," +
                    "ShowCustomHeader," +
                    "KeyCardHostName," +
                    "KeyCardPortNumber," +
                    "KeyCardUserGroup," +
                    "KeyCardUserType," +
                    "KeyCardLicenseCode," +
                    "KeyCardApplicationName," +
                    "AutomateTransactionsAtDayEnd," +
                    "GenerateAllDays," +
                    "DepositAccomOnly," +
                    "ConfDepositAccomConfOnly," +
                    "InvoiceSummarisePackagesByDay," +
                    "GenAccommFromRates," +
                    "ContactDatabaseServer," +
                    "ContactDatabaseName";

                // This last column piece closes the list with ") VALUES (", so the text appended
                // next opens the value list. Renamed fields pair by position here too:
                // BackupSetting takes mVenueBackupSetting, SmallRemarks takes mSmallRemarksBox,
                // AccountingSystemType takes mAccountingSystem, KeyCardProvider takes
                // mKeyCardProviderID, AlternativeCurrencyName takes mForeignCurrencyName and
                // Conference_RateNameID takes mDefaultConferenceRateNameID. Some names carry a
                // trailing space, such as "EnforceOnlineTelNo ". That only puts whitespace before
                // the next comma in the SQL text. The blank line inside the concatenation is
                // layout only, and the + chain continues across it.
                sql +=
                    "," +
                    "AddressWorkAddress," +
                    "AddressWorkCity," +
                    "AddressWorkProv," +
                    "AddressWorkCode," +
                    "AddressWorkCntryID," +
                    "AddressPostalAddress," +
                    "AddressPostalCity," +
                    "AddressPostalProv," +
                    "AddressPostalCode," +
                    "AddressPostalCntryID," +
                    "CompanyRegNo," +
                    "VATRegNo," +
                    "TelBusiness," +
                    "TelAfterHours," +
                    "TelFax," +
                    "EmailManager," +
                    "WebSite," +
                    "CCardTypeID," +
                    "CCardNumber," +
                    "CCardHolderName," +
                    "CCardCVVCode," +
                    "CCardExpMonth," +
                    "CCardExpYear," +
                    "BankAccountTypeID," +
                    "BankName," +
                    "BankBranchName," +
                    "BankBranchCode," +
                    "BankAccountHolder," +
                    "BankAccountNumber," +
                    "BankSwiftCode," +
                    "AccountNumber," +
                    "CompanyName," +
                    "MerchantNumber," +
                    "EnforceOnlineModeOfTravel," +
                    "EnforceOnlineBusinessSource," +
                    "DefaultCountryID," +
                    "DefaultTitleID," +
                    "ProtectInvoices," +
                    "ForceCashupsBeforeDayEnd," +
                    "DayEndPaymentsByCaptureDate," +
                    "ShowSummary," +
                    "LevyHeading," +
                    "SurveyEmailAddress," +
                    "SurveyActive," +
                    "SurveyManualControl," +
                    "EnforceOnCheckIn," +
                    "DrawStockFromMainStorage," +
                    "BackupSetting," +
                    "LastBackupDate," +
                    "EnforceProvinceState," +
                    "InvSummarisePackagesByReservation," +
                    "InvoiceSummarisePOSTrans," +
                    "BirthdayMessage," +
                    "BirthdayEmailSubject," +
                    "AnniversaryMessage," +
                    "AnniversaryEmailSubject," +
                    "SmallRemarks," +
                    "ConvertCustomDocsPDF," +
                    "EstID," +
                    "eGuestSurvUID," +
                    "eGuestSurvPDW" +
                    ",Name" +
                    ",ManageByInvoiceControl,ZeroRatedTaxCode,StandardAccommodationTaxCode,BadDebtTaxCode" +
                    ",AccountingSystemType,Pastel_Live" +
                    ",PastelGLSupplierCode" +
                    ",PastelGLSupplierDescription" +
                    ",PastelGLDepositCode" +
                    ",PastelGLDepositDescription" +
                    ",PastelSupplierTaxID" +
                    ",PastelCompanyID" +
                    ",AutomatedEmailMessage" +
                    ",PastelExludeSuppliersGRVs" +
                    ",RevinateUsername,RevinatePassword" +
                    ",EverlyticAPIKey,EverlyticUserName" +
                    ",PostSummary" +
                    ",PayNowID" +
                    ",DisallowUpgrade,SageUserName,SagePassword" +
                    ",PastelExcludePayments" +
                    ",PermitInHouseCheckedOutOnly" +
                    ",KeyCardProvider" +
                    ",IndemnityText" +
                    ",CMSAutomateAccomChg" +
                    ",CMSAutomateConfChg" +
                    ",RequestBackup" +
                    ",ActivateForeignCurrency" +
                    ",AlternativeCurrencyName" +
                    ",FixCommission" +
                    ",InvoicePackage" +
                    ",ProFormaPackage" +
                    ",DepositPackage" +
                    ",WaitlistPackage" +
                    ",QuotationPackage" +
                    ",ReplicateOptionsMaster" +
                    ",ReplicateOptionsSlave1" +
                    ",ReplicateOptionsSlave2" +
                    ",CancellationPolicyConference" +
                    ",AdminFirstName" +
                    ",AdminLastName" +
                    ",WebCancellationPolicy2" +
                    ",PetsPolicy" +
                    ",ChildPolicy2" +
                    ",GuestIdentification" +
                    ",InformArrivalTime" +
                    ",Renovation" +
                    ",PayBeforeStay" +
                    ",SecurityDeposit" +
                    ",SecurityDepositAmount" +
                    ",AirportCode" +
                    ",TransportPrice" +
                    ",JourneyTime" +
                    ",TransportArranged" +
                    ",TransportType" +
                    ",TattooRestriction" +
                    ",RenovationFrom" +
                    ",RenovationTo" +
                    ",HasRestaurant" +
                    ",BreakfastPrice" +
                    ",ReportServers" +
                    ",Conference_RateNameID" +
                    ",DefaultCMSCalenderView" +
                    ",EnforceOnlineMobileNo" +
                    ",EnforceOnlineTelNo " +
                    ",EnforceOnlineAddress " +
                    ",EnforceOnlineNationality " +
                    ",ShowOnlineModeOfTravel" +
                    ",ShowOnlineBusinessSource" +
                    ",ShowOnlineMobileNo" +
                    ",ShowOnlineTelNo " +
                    ",ShowOnlineAddress " +
                    ",ShowOnlineNationality " +
                    ",Scale_EAN_Code" +
                    ",ESDActive" +
                    ",ProformaFormat" +
                    ",QuotationFormat" +
                    ",WaitlistFormat" +
                    ",DepositFormat" +
                    ",WordInvoiceTemplate" +
                    ",WordProformaTemplate" +
                    ",WordDepositTemplate" +
                    ",WordQuotationTemplate" +
                    ",WordWaitlistTemplate" +
                    ",CalendarDisplay" +
                    ",ServerNo" +
                    ",SingleGroupContact" +
                    ",PastelExpensesCode" +
                    ",PermitActiveOutDayEnd" +
                    ",ForceDayEndDays" +
                    ",PastelExpensesDescription" +
                    ",PastelCOSCode" +
                    ",PastelCOSDescription" +
                    ",POSRemoteResIP" +
                    ",POSRemoteResPostCasualSales" +
                    ",PersonalInfoAuthText" +
                    ",MarketingAuthText" +
                    ",InvoiceSummarisePackagesByPax" +
                    ",AutoCancelReservations" +
                    ",BreakfastEndTime" +
                    ",LunchEndTime" +
                    ",DinnerStartTime" +
                    ",DinnerEndTime " +
                    ",PostSummaryTotals" +
                    ",PastelDebtorControlGuid,PastelCashSaleGuid" +
                    ",PastelAccommodationTaxItemCode" +
                    ",PastelSupplierItemGuid,PastelCreateItemGuid" +
                    ",BookingComVenueName" +
                    ",SecurityDepositCollectMethod" +
                    ",SecurityDepositCollectWhen" +
                    ",SecurityDepositCollectNumDays" +
                    ",SecurityDepositReturnMethod" +
                    ",SecurityDepositReturnWhen" +
                    ",EnforceOnlineIDPassport" +
                    ",ShowOnlineIDPassport" +
                    ",PastelPayoutSuppAccountID" +
                    ",AllowDuplicateKeyCards" +
                    ",ShowRatePDF" +
                    ",PayGateCompanyID" +
                    ",PayGatePassword" +
                    ",ZapperMerchantID" +
                    ",ZapperIP" +
                    ",ZapperPort" +
                    ",ZapperToken" +
                    ",ZapperKey" +
                    ",ZapperCurrencyID" +
                    ",ZapperSiteID" +
                    ",AutoMoveTempBookings" +
                    ",AllocateSupervisorPaymentsToWaiter" +
                    ",BDCReviewUserID" +
                    ",ReviewTotalScore" +
                    ",ReviewCleanScore" +
                    ",ReviewLocationScore" +
                    ",ReviewComfortScore" +
                    ",ReviewValueScore" +

                    ",PreventNonZeroCutCard" +
                    ",EmployeeDoNotify" +
                    ",EmployeeNotifyID" +
                    ",AutoSendAccomConfirmation" +
                    ",AutoSendConfConfirmation" +
                    ",AutoInvoiceBanking" +
                    ",AutoInvoicePackage" +
                    ",AutoInvoiceCancel" +
                    ",BookingcomMessage" +
                    ",ConfirmGuestDocumentID" +
                    ",ConfirmCompanyDocumentID" +
                    ",ConfirmGroupGuestDocumentID" +
                    ",ConfirmGroupCompanyDocumentID" +
                    ",DoAutoSendDocs" +
                    ",OnlineReservationText" +
                    ",ManualReservationText" +
                    ",SaveCancelAsNoShow" +
                    ",ESDDeviceID" +
                    ",ESDHostName" +
                    ",ESDPort" +
                    ",ESDPosSerialNumber" +
                    ",ESDPosVendor" +
                    ",ESDStartDate" +
                    ",ESDTerminalID" +
                    ",CheckInEmailSubject" +
                    ",CheckInEmailSMSBody" +
                    ",CurrencyNumber" +
                    ",ForeignCurrencyID" +
                    ",PreOrderProductsOnCheckInApp" +
                    ",PreCheckInMessage" +
                    ",EnforcePhotoMessage" +
                    ",EnforceImageMessage" +
                    ",PhotoButtonText" +
                    ",AttachPhotoButtonText" +
                    ") VALUES (";

                // The values start here, in the same order as the column list above. Some text
                // settings are bound as @ parameters further down. The rest are written into the
                // SQL text through the SQLString, SQLSetIdStr and SQLBoolean helpers. The first
                // value is the mVenueID set at line 27.
                sql += SBase.Utils.SQLSetIdStr(this.mVenueID) + "," +
                    SBase.Utils.SQLSetIdStr(this.mAccountID) + "," +
                    "@TimeArrive,@TimeDepart," +
                    this.mDepositPercentage.ToString() + "," +
                    this.mDepositDue.ToString() + "," +
                    DatabaseHandler.SQLBoolean(this.mRoundAccAmnts) + "," +
                    "@ExpiryValue," +
                    ((int)this.mVenueApps).ToString() + "," +
                    "@CurrencySymbol," +
                    this.mNumberOfRooms.ToString() + "," +
                    this.mNumberOfSites.ToString() + "," +
                    this.mNumberOfWorkstations.ToString() + "," +
                    "@SupportType,@Version," +
                    DatabaseHandler.SQLBoolean(this.IsRental) + "," +
                    this.mAmountAcquired.ToString() + "," +
                    "@SupportRemarks," +
                    this.mAllocDays.ToString() + "," +
                    DatabaseHandler.SQLBoolean(this.mForceDeposit) + "," +
                    DatabaseHandler.SQLBoolean(this.mForceDepositPayment) + "," +
                    DatabaseHandler.SQLBoolean(this.mCommAutomate) + "," +
                    DatabaseHandler.SQLBoolean(this.mCommOnInvoice) + "," +
                    DatabaseHandler.SQLBoolean(this.mCommOnAccomOnly) + "," +
                    this.mTomsaPercentage.ToString() + "," +
                    DatabaseHandler.SQLBoolean(this.mTomsaDisplay) + "," +
                    this.mYearEnd.ToString() + "," +
                    this.mPastelCategory.ToString();
                // This is the value for the conditional ReserSkin column. It is always 1 when
                // present, and it is present only under the same Skin1 test as line 57.
                if (this.mSkinType == Enums.SkinTypes.Skin1)
                    sql += "," + ((byte)1).ToString();
                // The four mReservationText fields fill the UserLabel and UserField1Label to
                // UserField3Label columns, in that order. A shift here would move each label into
                // its neighbour's column.
                sql +=
                    ",@ExportPath,@Child1Text,@Child2Text,@Child3Text," +
                    SBase.Utils.SQLString(this.mReservationText1, false) + "," +
                    SBase.Utils.SQLString(this.mReservationText2, false) + "," +
                    SBase.Utils.SQLString(this.mReservationText3, false) + "," +
                    SBase.Utils.SQLString(this.mReservationText4, false) + "," +
                    SBase.Utils.SQLString(this.mContactText1, false) + "," +
                    SBase.Utils.SQLString(this.mContactText2, false) + "," +
                    this.mLinesToSkip.ToString() + "," +
                    DatabaseHandler.SQLBoolean(this.mPrintStdHeader) + "," +
                    DatabaseHandler.SQLBoolean(this.mAutomateTransactions) + "," +
                    DatabaseHandler.SQLBoolean(this.mRateIncludeTomsa) + "," +
                    SBase.Utils.SQLSetIdStr(this.mLogoImageID) + "," +
                    SBase.Utils.SQLSetIdStr(this.mBrochureImageID) + "," +
                    SBase.Utils.SQLSetIdStr(this.mMapImageID) + "," +
                    SBase.Utils.SQLSetIdStr(this.mWatermarkImageID) + "," +
                    DatabaseHandler.SQLBoolean(this.mPromptReason) + "," +
                    DatabaseHandler.SQLBoolean(this.mCancelReservationWithPayments) + "," +
                    DatabaseHandler.SQLBoolean(this.mAllowTransEditAny) + "," +
                    DatabaseHandler.SQLBoolean(this.mAllowTransReverseAny) + "," +
                    DatabaseHandler.SQLBoolean(this.mAllowInvoiceCancel) + "," +
                    DatabaseHandler.SQLBoolean(this.mUseProductTypeRate) + "," +
                    DatabaseHandler.SQLBoolean(this.mPromptCashup) + "," +
                    DatabaseHandler.SQLBoolean(this.mProtectReports) + "," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceExclLevyFromPackage) + "," +
                    this.mInvoiceSummariseAcc.ToString() + "," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceShowRateNameAcc) + "," +
                    SBase.Utils.SQLSetIdStr(this.mDefaultRateNameID) + "," +
                    SBase.Utils.SQLSetIdStr(this.mDefaultReservationRateNameID) + "," +
                    SBase.Utils.SQLString(this.mPastelDebtorControlAccount, true) + "," +
                    SBase.Utils.SQLString(this.mPastelGuestControlAccount, true) + "," +
                    SBase.Utils.SQLString(this.mWebService, true) + "," +
                    SBase.Utils.SQLSetIdStr(this.mWebPortNo) + "," +
                    SBase.Utils.SQLSetIdStr(this.mWebCheckIPDelay) + "," +
                    SBase.Utils.SQLSetIdStr(this.mWebPingHostDelay) + ",'" +
                    this.mWebHolderGUID.ToString() + "','" +
                    this.mWebVenueGUID.ToString() + "'," +
                    SBase.Utils.SQLString(this.mTermsAndConditions, true) + "," +
                    SBase.Utils.SQLString(this.mTimeDayEnd, true) + "," +
                    DatabaseHandler.SQLBoolean(this.mShowUserTasks) + "," +
                    DatabaseHandler.SQLBoolean(this.mIsLite) + "," +
                    DatabaseHandler.SQLBoolean(this.mBOSinRES) + "," +
                    DatabaseHandler.SQLBoolean(this.mResetReserColor) + "," +
                    this.mConfDepositPercentage.ToString() + "," +
                    this.mConfDepositDue.ToString() + "," +
                    this.mConfPaymentPercentage.ToString() + "," +
                    this.mConfPaymentDue.ToString() + "," +
                    this.mSrvPortNo.ToString() + "," +
                    this.mLatitude.ToString() + "," +
                    this.mLongitude.ToString() + "," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceShowRateNameNonAcc) + "," +
                    DatabaseHandler.SQLBoolean(this.mIsTrail) + "," +
                    DatabaseHandler.SQLBoolean(this.mBOSinCMS) + "," +
                    DatabaseHandler.SQLBoolean(this.mHasSupport1) + "," +
                    SBase.Utils.SQLSetIdStr(this.mInterfaceUserID) + "," +
                    SBase.Utils.SQLString(this.mTentativeText, true) + "," +
                    SBase.Utils.SQLString(this.mResResponsibleText, true) + "," +
                    DatabaseHandler.SQLBoolean(this.mForceRateAsk) + "," +
                    DatabaseHandler.SQLBoolean(this.mActiveOutsInPOS) + "," +
                    DatabaseHandler.SQLBoolean(this.mPrintNotePad) + "," +
                    DatabaseHandler.SQLBoolean(this.mUseDebtors) + "," +
                    DatabaseHandler.SQLBoolean(this.mWlistAsQuotes) + "," +
                    this.mDepositDateType.ToString() + "," +
                    this.mDepositAccType.ToString() + "," +
                    DatabaseHandler.SQLBoolean(this.mDepositLessComm) + "," +
                    SBase.Utils.SQLString(mVenueSupport, true) + "," +
                    DatabaseHandler.SQLBoolean(this.mUseOLDDocs) + "," +
                    DatabaseHandler.SQLBoolean(this.mUseHTMLInvoices) + "," +
                    Tables.SQLString("SdVenues", "CancellationPolicy", this.mCancellationPolicy, true) + "," +
                    Tables.SQLString("SdVenues", "InvoiceMessage", this.mInvoiceMessage, true) + "," +
                    Tables.SQLString("SdVenues", "ProFormaMessage", this.mProFormaMessage, true) + "," +
                    Tables.SQLString("SdVenues", "DepositMessage", this.mDepositMessage, true) + "," +
                    Tables.SQLString("SdVenues", "WaitlistMessage", this.mWaitlistMessage, true) + "," +
                    Tables.SQLString("SdVenues", "QuotationMessage", this.mQuotationMessage, true) + "," +
                    Tables.SQLString("SdVenues", "InvoiceHeader", this.mInvoiceHeader, true) + "," +
                    Tables.SQLString("SdVenues", "ProFormaHeader", this.mProFormaHeader, true) + "," +
                    Tables.SQLString("SdVenues", "DepositHeader", this.mDepositHeader, true) + "," +
                    Tables.SQLString("SdVenues", "WaitlistHeader", this.mWaitlistHeader, true) + "," +
                    Tables.SQLString("SdVenues", "QuotationHeader", this.mQuotationHeader, true) + "," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceBanking) + "," +
                    DatabaseHandler.SQLBoolean(this.mProFormaBanking) + "," +
                    DatabaseHandler.SQLBoolean(this.mDepositBanking) + "," +
                    DatabaseHandler.SQLBoolean(this.mWaitlistBanking) + "," +
                    DatabaseHandler.SQLBoolean(this.mQuotationBanking) + "," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceCancel) + "," +
                    DatabaseHandler.SQLBoolean(this.mProFormaCancel) + "," +
                    DatabaseHandler.SQLBoolean(this.mDepositCancel) + "," +
                    DatabaseHandler.SQLBoolean(this.mWaitlistCancel) + "," +
                    DatabaseHandler.SQLBoolean(this.mQuotationCancel) + "," +
                    DatabaseHandler.SQLBoolean(this.mAllowCheckOutWithoutInvoice) + "," +
                    DatabaseHandler.SQLBoolean(this.mAllowSMSWebservice) + "," +
                    this.mInvoiceSummariseNonAcc.ToString() + "," +
                    this.mInvoiceDisplayAcc.ToString() + "," +
                    SBase.Utils.SQLSetIdStr(this.mWordTemplate) + "," +
                    SBase.Utils.SQLSetIdStr(this.mCRSTimerSpeed) + "," +
                    DatabaseHandler.SQLBoolean(this.mCRSActive) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceContactText1) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceContactText2) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceBussinessSource) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceCarReg1) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceEmail) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceFax) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceFname) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceLname) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceMobile) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceNationality) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceReason) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceReservationText1) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceReservationText2) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceReservationText3) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceReservationText4) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceType) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceVoucherNumber) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceTelNo) + "," +
                    this.mInvoiceDisplayNonAcc.ToString() + "," +
                    SBase.Utils.SQLString(this.mInvoiceDescAcc, true) + "," +
                    SBase.Utils.SQLString(this.mInvoiceDescNonAcc, true) + "," +
                    Tables.SQLString("SdVenues", "CRSAddress", this.mCRSAddress, true) + "," +
                    SBase.Utils.SQLSetIdStr(this.mMaxGuests);

                // mLocation is joined into one comma-separated string and bound as @Location. For
                // example, {"Coast","Garden Route"} becomes "Coast,Garden Route". An empty list
                // gives "". foreach over a null list throws, and that exception is caught below
                // and rethrown wrapped.
                tmpStr = "";
                // Elements are appended exactly as they are, with no trimming and no escaping. A
                // null element adds only the separator, so {"Coast",null,"Bay"} builds
                // "Coast,,Bay," before the trailing comma is cut. An element that itself contains
                // a comma looks the same in the joined text as two separate elements.
                foreach (string item in this.mLocation)
                    tmpStr += item + ",";
                // This drops the trailing comma left by the loop. The length check keeps Substring
                // from being called with -1 when the list was empty.
                if (tmpStr.Length >= 1)
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                // The joined text is kept outside the branch because the parameter is added after
                // the if/else, at line 1396.
                locationStr = tmpStr;
                // These values fill Location through EventsActivities, in the order of the third
                // column piece. @Location is the only name left for binding here.
                // WebDescriptionShort is read through the WebDescriptionShort member in this
                // branch, while the UPDATE reads the mWebDescriptionShort field into the same
                // column. In each Tables.SQLString call the second argument names the column the
                // value fills. Keep that argument in step with the column when moving a value.
                sql += ",@Location," +
                    Tables.SQLString("SdVenues", "VenueType", this.mVenueType, true) + "," +
                    this.mSinglesFrom.ToString() + "," +
                    this.mDormsFrom.ToString() + "," +
                    this.mSharingFrom.ToString() + "," +
                    Tables.SQLString("SdVenues", "ChildPolicy", this.mChildPolicy, true) + "," +
                    SBase.Utils.SQLSetIdStr(mStarGrading) + "," +
                    Tables.SQLString("SdVenues", "WebDescriptionShort", this.WebDescriptionShort, true) + "," +
                    Tables.SQLString("SdVenues", "Attractions", this.mAttractions, true) + "," +
                    Tables.SQLString("SdVenues", "EventsActivities", this.mEventsActivities, true);

                // mFacilitiesProvided is joined the same way as mLocation, for example
                // {"Pool","Spa"} becomes "Pool,Spa". An empty list gives "".
                tmpStr = "";
                // Joins the facilities by the same rules as the location loop. There is no
                // trimming, and a null element contributes just a comma, so {"Pool",null} builds
                // "Pool,," and becomes "Pool," after the cut. The field is read without this., but
                // it is the same mFacilitiesProvided the update branch uses.
                foreach (string item in mFacilitiesProvided)
                    tmpStr += item + ",";
                // Cuts one trailing character, which after a non-empty loop is always the
                // separator. For example, "Pool,Spa," has length 9, so Substring(0, 8) keeps
                // "Pool,Spa". A list holding one empty string builds "," of length 1, which is cut
                // to "". That is the same text an empty list produces, so the two cases cannot be
                // told apart in the stored column.
                if (tmpStr.Length >= 1)
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);

                // This is bound later as @FacilitiesProvided, at line 1397.
                facilitiesStr = tmpStr;
                // Supplies FacilitiesProvided through AirportName, matching the tail of the third
                // column piece. @FacilitiesProvided is left for binding. The five text values
                // after it are read from fields without this. and each goes through
                // Tables.SQLString with SdVenues and its own column name.
                sql += ",@FacilitiesProvided," +
                    Tables.SQLString("SdVenues", "LanguagesSpoken", mLanguagesSpoken, true) + "," +
                    Tables.SQLString("SdVenues", "Directions", mDirections, true) + "," +
                    Tables.SQLString("SdVenues", "WebCancellationPolicy", mWebCancellationPolicy, true) + "," +
                    Tables.SQLString("SdVenues", "DistFromAirport", mDistFromAirport, true) + "," +
                    Tables.SQLString("SdVenues", "AirportName", mAirportName, true);

                // mExtWebsites is joined with commas the same way. The result is bound as
                // @ExtWebsites at line 1398, and an empty list gives "".
                tmpStr = "";
                // The third join, for external website entries, follows the same rules, so
                // {"SiteA",null} ends as "SiteA," after the cut. It is the last use of tmpStr in
                // this branch, so its result only has to be copied out once the trailing comma is
                // removed.
                foreach (string item in this.mExtWebsites)
                    tmpStr += item + ",";
                // Removes the separator after the last site. The entries "SiteA" and "SiteB" build
                // "SiteA,SiteB," of length 12, and Substring(0, 11) leaves "SiteA,SiteB".
                if (tmpStr.Length >= 1)
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                // Copied out so that the @ExtWebsites binding after the if/else receives this
                // list's text. In the value expression that follows, some positions pair fields
                // whose names differ from their columns. AllowCheckOutWithoutPayments takes
                // mAllowCheckOutWithBalance, and InvoiceDetailedConfAccDesc takes
                // mInvoiceDetailedAccConfDesc.
                extWebsitesStr = tmpStr;
                // From here the values run from ExtWebsites through the contact database settings.
                // They then continue without a break into the address, banking and integration
                // values, matching the column piece that starts at line 237.
                sql += ",@ExtWebsites," +
                    SBase.Utils.SQLSetIdStr(this.mMainImageID) + "," +
                    SBase.Utils.SQLSetIdStr(this.mSmallImageID) + "," +
                    SBase.Utils.SQLSetIdStr(this.mRoomsImageID) + "," +
                    SBase.Utils.SQLSetIdStr(this.mFacilitiesImageID) + "," +
                    this.mPrimaryTaxCode.ToString() + "," +
                    this.mLongStayTaxCode.ToString() + "," +
                    Tables.SQLString("SdVenues", "GDCCharacter", GDCCharacter, false) + "," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePackages) + "," +
                    this.mInvoiceDisplayPayExp.ToString() + "," +
                    this.mInvoiceSummarisePayExp.ToString() + "," +
                    DatabaseHandler.SQLBoolean(this.mRecordInternetPayments) + "," +
                    DatabaseHandler.SQLBoolean(this.mAllowCheckOutWithBalance) + "," +
                    "@CMSTimeArrive,@CMSTimeDepart," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceDetailedAccConfDesc) + "," +
                    DatabaseHandler.SQLBoolean(this.mCMSStartMonday) + "," +
                    SBase.Utils.SQLSetIdStr(mInvoiceFormat) + "," +
                    DatabaseHandler.SQLBoolean(this.mForceTaxSelection) + "," +
                    DatabaseHandler.SQLBoolean(this.mShowSubTotals) + "," +
                    DatabaseHandler.SQLBoolean(this.mShowCustomHeader) + "," +
                    Tables.SQLString("SdVenues", "KeyCardHostName", this.mKeyCardHostName, true) + "," +
                    SBase.Utils.SQLSetIdStr(this.mKeyCardPortNumber) + "," +
                    Tables.SQLString("SdVenues", "KeyCardUserGroup", this.mKeyCardUserGroup, true) + "," +
                    Tables.SQLString("SdVenues", "KeyCardUserType", this.mKeyCardUserType, true) + "," +
                    Tables.SQLString("SdVenues", "KeyCardLicenseCode", this.mKeyCardLicenseCode, true) + "," +
                    Tables.SQLString("SdVenues", "KeyCardApplicationName", this.mKeyCardApplicationName, true) + "," +
                    DatabaseHandler.SQLBoolean(mAutomateTransactionsAtDayEnd) + "," +
                    DatabaseHandler.SQLBoolean(this.mGenerateAllDays) + "," +
                    DatabaseHandler.SQLBoolean(this.mDepositAccomOnly) + "," +
                    DatabaseHandler.SQLBoolean(this.mConfDepositAccomConfOnly) + "," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePackagesByDay) + "," +
                    DatabaseHandler.SQLBoolean(this.mGenAccommFromRates) + "," +
                    Tables.SQLString("SdVenues", "ContactDatabaseServer", this.mContactDatabaseServer, true) + "," +
                    Tables.SQLString("SdVenues", "ContactDatabaseName", this.mContactDatabaseName, true) + "," +

                "" + Tables.SQLString("SdVenues", "AddressWorkAddress", this.mAddressWorkAddress, true) + "," +
                    Tables.SQLString("SdVenues", "AddressWorkCity", this.mAddressWorkCity, true) + "," +
                    Tables.SQLString("SdVenues", "AddressWorkProv", this.mAddressWorkProv, true) + "," +
                    Tables.SQLString("SdVenues", "AddressWorkCode", this.mAddressWorkCode, true) + "," +
                    SBase.Utils.SQLSetIdStr(this.mAddressWorkCntryID) + "," +
                    Tables.SQLString("SdVenues", "AddressPostalAddress", this.mAddressPostalAddress, true) + "," +
                    Tables.SQLString("SdVenues", "AddressPostalCity", this.mAddressPostalCity, true) + "," +
                    Tables.SQLString("SdVenues", "AddressPostalProv", this.mAddressPostalProv, true) + "," +
                    Tables.SQLString("SdVenues", "AddressPostalCode", this.mAddressPostalCode, true) + "," +
                    SBase.Utils.SQLSetIdStr(this.mAddressPostalCntryID) + "," +
                    Tables.SQLString("SdVenues", "CompanyRegNo", this.mCompanyRegNo, true) + "," +
                    Tables.SQLString("SdVenues", "VATRegNo", this.mVATRegNo, true) + "," +
                    Tables.SQLString("SdVenues", "TelBusiness", this.mTelBusiness, true) + "," +
                    Tables.SQLString("SdVenues", "TelAfterHours", this.mTelAfterHours, true) + "," +
                    Tables.SQLString("SdVenues", "TelFax", this.mTelFax, true) + "," +
                    Tables.SQLString("SdVenues", "EmailManager", this.mEmailManager, true) + "," +
                    Tables.SQLString("SdVenues", "WebSite", this.mWebSite, true) + "," +
                    SBase.Utils.SQLSetIdStr(this.mCCardTypeID) + "," +
                    Tables.SQLString("SdVenues", "CCardNumber", this.mCCardNumber, true) + "," +
                    Tables.SQLString("SdVenues", "CCardHolderName", this.mCCardHolderName, true) + "," +
                    Tables.SQLString("SdVenues", "CCardCVVCode", this.mCCardCVVCode, true) + "," +
                    SBase.Utils.SQLSetIdStr(this.mCCardExpMonth) + "," +
                    SBase.Utils.SQLSetIdStr(this.mCCardExpYear) + "," +
                    SBase.Utils.SQLSetIdStr(this.mBankAccountTypeID) + "," +
                    Tables.SQLString("SdVenues", "BankName", this.mBankName, true) + "," +
                    Tables.SQLString("SdVenues", "BankBranchName", this.mBankBranchName, true) + "," +
                    Tables.SQLString("SdVenues", "BankBranchCode", this.mBankBranchCode, true) + "," +
                    Tables.SQLString("SdVenues", "BankAccountHolder", this.mBankAccountHolder, true) + "," +
                    Tables.SQLString("SdVenues", "BankAccountNumber", this.mBankAccountNumber, true) + "," +
                    Tables.SQLString("SdVenues", "BankSwiftCode", this.mBankSwiftCode, true) + "," +
                    Tables.SQLString("SdVenues", "AccountNumber", this.mAccountNumber, true) + "," +
                    Tables.SQLString("SdVenues", "CompanyName", this.mCompanyName, true) + "," +
                    Tables.SQLString("SdVenues", "MerchantNumber", this.mMerchantNumber, true) + "," +
                    DatabaseHandler.SQLBoolean(mEnforceOnlineModeOfTravel) + "," +
                    DatabaseHandler.SQLBoolean(mEnforceOnlineBusinessSource) + "," +
                    SBase.Utils.SQLSetIdStr(this.mDefaultCountryID) + "," +
                    SBase.Utils.SQLSetIdStr(this.mDefaultTitleID) + "," +
                    DatabaseHandler.SQLBoolean(this.mProtectInvoices) + "," +
                    DatabaseHandler.SQLBoolean(mForceCashupsBeforeDayEnd) + "," +
                    DatabaseHandler.SQLBoolean(this.mDayEndPaymentsByCaptureDate) + "," +
                    DatabaseHandler.SQLBoolean(mShowSummary) + "," +
                    Tables.SQLString("SdVenues", "LevyHeading", this.mLevyHeading, false) + "," +
                    Tables.SQLString("SdVenues", "SurveyEmailAddress", this.mSurveyEmailAddress, true) + "," +
                    DatabaseHandler.SQLBoolean(this.mSurveyActive) + "," +
                    DatabaseHandler.SQLBoolean(this.mSurveyManualControl) + "," +
                    DatabaseHandler.SQLBoolean(this.mEnforceOnCheckIn) + "," +
                    DatabaseHandler.SQLBoolean(this.mDrawStockFromMainStorage) + "," +
                    SBase.Utils.SQLSetIdStr(this.mVenueBackupSetting) + ",@LastBackupDate," +
                    DatabaseHandler.SQLBoolean(this.mEnforceProvinceState) + "," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePackagesByReservation) + "," +
                    DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePOSTrans) + "," +
                    Tables.SQLString("SdVenues", "BirthdayMessage", this.mBirthdayMessage, true) + "," +
                    Tables.SQLString("SdVenues", "BirthdayEmailSubject", this.mBirthdayEmailSubject, true) + "," +
                    Tables.SQLString("SdVenues", "AnniversaryMessage", this.mAnniversaryMessage, true) + "," +
                    Tables.SQLString("SdVenues", "AnniversaryEmailSubject", this.mAnniversaryEmailSubject, true) + "," +
                    DatabaseHandler.SQLBoolean(this.mSmallRemarksBox) + "," +
                    DatabaseHandler.SQLBoolean(this.mConvertCustomDocsPDF) + "," +
                    SBase.Utils.SQLSetIdStr(this.mEstID) + "," +
                    SBase.Utils.SQLSetIdStr(this.meGuestSurvUID) + "," +
                    Tables.SQLString("SdVenues", "eGuestSurvPDW", this.meGuestSurvPDW, true) +
                    "," + Tables.SQLString("SdVenues", "Name", this.mName, true) +
                    "," + DatabaseHandler.SQLBoolean(this.mManageByInvoiceControl) +
                    "," + this.mZeroRatedTaxCode.ToString() +
                    "," + this.mStandardAccommodationTaxCode.ToString() +
                    "," + this.mBadDebtTaxCode.ToString() +
                    "," + SBase.Utils.SQLSetIdStr(this.mAccountingSystem) +
                    "," + DatabaseHandler.SQLBoolean(this.mUsePastelLiveSystem) +
                    "," + SBase.Utils.SQLString(this.mPastelGLSupplierCode, true) +
                    "," + SBase.Utils.SQLString(this.mPastelGLSupplierDescription, true) +
                    "," + SBase.Utils.SQLString(this.mPastelGLDepositCode, true) +
                    "," + SBase.Utils.SQLString(this.mPastelGLDepositDescription, true) +
                    "," + SBase.Utils.SQLSetIdStr(this.mPastelSupplierTaxID) +
                    "," + SBase.Utils.SQLSetIdStr(this.mPastelCompanyID) +
                    "," + Tables.SQLString("SdVenues", "AutomatedEmailMessage", this.mAutomatedEmailMessage, true) +
                    "," + DatabaseHandler.SQLBoolean(mPastelExludeSuppliersGRVs) +
                    "," + SBase.Utils.SQLString(this.mRevinateUsername, true) + "," + SBase.Utils.SQLString(this.mRevinatePassword, true) +
                        "," + Tables.SQLString("SdVenues", "EverlyticAPIKey", this.mEverlyticAPIKey, true) + "," + Tables.SQLString("SdVenues", "EverlyticUserName", this.mEverlyticUserName, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mPostSummary) +
                        "," + SBase.Utils.SQLSetIdStr(this.mPayNowID) +
                        "," + DatabaseHandler.SQLBoolean(this.mDisallowUpgrade) + "," + Tables.SQLString("SdVenues", "SageUserName", this.mSageUserName, true) + "," + Tables.SQLString("SdVenues", "SagePassword", this.mSagePassword, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mPastelExcludePayments) +
                        "," + DatabaseHandler.SQLBoolean(this.mPermitInHouseCheckedOutOnly) +
                        "," + SBase.Utils.SQLSetIdStr(this.mKeyCardProviderID) +
                        "," + SBase.Utils.SQLString(this.mIndemnityText, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mCMSAutomateAccomChg) +
                        "," + DatabaseHandler.SQLBoolean(this.mCMSAutomateConfChg) +
                        "," + DatabaseHandler.SQLBoolean(this.mRequestBackup) +
                        "," + DatabaseHandler.SQLBoolean(this.mActivateForeignCurrency) +
                        "," + SBase.Utils.SQLString(this.mForeignCurrencyName, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mFixCommission) +
                        "," + DatabaseHandler.SQLBoolean(this.mInvoicePackage) +
                        "," + DatabaseHandler.SQLBoolean(this.mProFormaPackage) +
                        "," + DatabaseHandler.SQLBoolean(this.mDepositPackage) +
                        "," + DatabaseHandler.SQLBoolean(this.mWaitlistPackage) +
                        "," + DatabaseHandler.SQLBoolean(this.mQuotationPackage) +
                        "," + this.mReplicateOptionsMaster.ToString() +
                        "," + this.mReplicateOptionsSlave1.ToString() +
                        "," + this.mReplicateOptionsSlave2.ToString() +
                        "," + Tables.SQLString("SdVenues", "CancellationPolicyConference", this.mCancellationPolicyConference, true) +
                        "," + Tables.SQLString("SdVenues", "AdminFirstName", this.mAdminFirstName, true) +
                        "," + Tables.SQLString("SdVenues", "AdminLastName", this.mAdminLastName, true) +
                        "," + Tables.SQLString("SdVenues", "WebCancellationPolicy2", this.mWebCancellationPolicy2, true) +
                        "," + Tables.SQLString("SdVenues", "PetsPolicy", this.mPetsPolicy, true) +
                        "," + Tables.SQLString("SdVenues", "ChildPolicy2", this.mChildPolicy2, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mGuestIdentification) +
                        "," + DatabaseHandler.SQLBoolean(this.mInformArrivalTime) +
                        "," + DatabaseHandler.SQLBoolean(this.mRenovation) +
                        "," + DatabaseHandler.SQLBoolean(this.mPayBeforeStay) +
                        "," + DatabaseHandler.SQLBoolean(this.mSecurityDeposit) +
                        "," + this.mSecurityDepositAmount.ToString() +
                        "," + Tables.SQLString("SdVenues", "AirportCode", this.mAirportCode, true) +
                        "," + this.mTransportPrice.ToString() +
                        "," + Tables.SQLString("SdVenues", "JourneyTime", this.mJourneyTime, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mTransportArranged) +
                        "," + Tables.SQLString("SdVenues", "TransportType", this.mTransportType, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mTattooRestriction) +
                        ",@RenovationFrom,@RenovationTo," + DatabaseHandler.SQLBoolean(this.mHasRestaurant) +
                        "," + this.mBreakfastPrice.ToString() +
                        "," + Tables.SQLString("SdVenues", "ReportServers", this.mReportServers, true) +
                        "," + SBase.Utils.SQLSetIdStr(this.mDefaultConferenceRateNameID) +
                        "," + SBase.Utils.SQLSetIdStr(this.mDefaultCMSCalenderView) +
                        "," + DatabaseHandler.SQLBoolean(this.mEnforceOnlineMobileNo) +
                        "," + DatabaseHandler.SQLBoolean(this.mEnforceOnlineTelNo) +
                        "," + DatabaseHandler.SQLBoolean(this.mEnforceOnlineAddress) +
                        "," + DatabaseHandler.SQLBoolean(this.mEnforceOnlineNationality) +
                        "," + DatabaseHandler.SQLBoolean(this.mShowOnlineModeOfTravel) +
                        "," + DatabaseHandler.SQLBoolean(this.mShowOnlineBusinessSource) +
                        "," + DatabaseHandler.SQLBoolean(this.mShowOnlineMobileNo) +
                        "," + DatabaseHandler.SQLBoolean(this.mShowOnlineTelNo) +
                        "," + DatabaseHandler.SQLBoolean(this.mShowOnlineAddress) +
                        "," + DatabaseHandler.SQLBoolean(this.mShowOnlineNationality) +
                        "," + SBase.Utils.SQLSetIdStr(this.mScaleEANCode) +
                        "," + DatabaseHandler.SQLBoolean(this.mESDActive) +
                        "," + SBase.Utils.SQLSetIdStr(this.mProformaFormat) +
                        "," + SBase.Utils.SQLSetIdStr(this.mQuotationFormat) +
                        "," + SBase.Utils.SQLSetIdStr(this.mWaitlistFormat) +
                        "," + SBase.Utils.SQLSetIdStr(this.mDepositFormat) +
                        "," + SBase.Utils.SQLSetIdStr(this.mWordInvoiceTemplate) +
                        "," + SBase.Utils.SQLSetIdStr(this.mWordProformaTemplate) +
                        "," + SBase.Utils.SQLSetIdStr(this.mWordDepositTemplate) +
                        "," + SBase.Utils.SQLSetIdStr(this.mWordQuotationTemplate) +
                        "," + SBase.Utils.SQLSetIdStr(this.mWordWaitlistTemplate) +
                        "," + SBase.Utils.SQLString(this.mCalendarDisplay, true) +
                        "," + SBase.Utils.SQLSetIdStr(mServerNo) +
                        "," + DatabaseHandler.SQLBoolean(this.mSingleGroupContact) +
                        "," + SBase.Utils.SQLString(this.mPastelExpensesCode, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mPermitActiveOutDayEnd) +
                        "," + SBase.Utils.SQLSetIdStr(this.mForceDayEndDays) +
                        "," + SBase.Utils.SQLString(this.mPastelExpensesDescription, true) +
                        "," + SBase.Utils.SQLString(this.mPastelCOSCode, true) +
                        "," + SBase.Utils.SQLString(this.mPastelCOSDescription, true) +
                        ",@POSRemoteResIP" +
                        "," + DatabaseHandler.SQLBoolean(this.mPOSRemoteRes.PostCasualSales) +
                        "," + SBase.Utils.SQLString(this.mPersonalInfoAuthText, true) +
                        "," + SBase.Utils.SQLString(this.mMarketingAuthText, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePackagesByPax) +
                        "," + DatabaseHandler.SQLBoolean(this.mAutoCancelReservations) +
                        "," + SBase.Utils.SQLString(this.mBreakfastEndTime, false) +
                        "," + SBase.Utils.SQLString(this.mLunchEndTime, false) +
                        "," + SBase.Utils.SQLString(this.mDinnerStartTime, false) +
                        "," + SBase.Utils.SQLString(this.mDinnerEndTime, false) +
                        "," + DatabaseHandler.SQLBoolean(mPostSummaryTotals) +
                        ",'" + this.mPastelDebtorControlGuid.ToString() + "','" + this.mPastelCashSaleGuid.ToString() + "'" +
                        "," + SBase.Utils.SQLString(this.mPastelAccommodationTaxItemCode, true) +
                        ",'" + this.mPastelSupplierItemGuid.ToString() + "','" + this.mPastelCreateItemGuid.ToString() + "'" +
                        "," + SBase.Utils.SQLString(this.mBookingComVenueName, true) +
                        "," + SBase.Utils.SQLString(this.mSecurityDepositCollectMethod, true) +
                        "," + SBase.Utils.SQLString(this.mSecurityDepositCollectWhen, true) +
                        "," + SBase.Utils.SQLSetIdStr(this.mSecurityDepositCollectNumDays) +
                        "," + SBase.Utils.SQLString(this.mSecurityDepositReturnMethod, true) +
                        "," + SBase.Utils.SQLString(this.mSecurityDepositReturnWhen, true) +
                        "," + DatabaseHandler.SQLBoolean(this.mEnforceOnlineIDPassport) +
                        "," + DatabaseHandler.SQLBoolean(this.mShowOnlineIDPassport) +
                        "," + SBase.Utils.SQLSetIdStr(this.mPastelPayoutSuppAccountID) +
                        "," + DatabaseHandler.SQLBoolean(this.AllowDuplicateKeyCards) +
                        "," + DatabaseHandler.SQLBoolean(this.ShowRatePDF) +
                        "," + (this.PayGateCompanyID <= 0 ? "NULL" : this.PayGateCompanyID.ToString()) +
                        "," + SBase.Utils.SQLString(this.PayGatePassword, true) +
                        "," + SBase.Utils.SQLSetIDLongStr(this.ZapperMerchantID) +
                        "," + SBase.Utils.SQLString(this.ZapperIP, true) +
                        "," + SBase.Utils.SQLSetIdStr(this.ZapperPort) +
                        ",'" + this.ZapperToken.ToString() + "'" +
                        ",'" + this.ZapperKey.ToString() + "'" +
                        "," + SBase.Utils.SQLSetIdStr(this.ZapperCurrencyID) +
                        "," + SBase.Utils.SQLSetIDLongStr(this.ZapperSiteID) +
                        "," + DatabaseHandler.SQLBoolean(this.AutoMoveTempBookings) +
                        "," + DatabaseHandler.SQLBoolean(this.mAllocateSupervisorPaymentsToWaiter) +
                        "," + SBase.Utils.SQLSetIdStr(this.BDCReviewUserID) +
                        "," + this.ReviewTotalScore.ToString() +
                        "," + this.ReviewCleanScore.ToString() +
                        "," + this.ReviewLocationScore.ToString() +
                        "," + this.ReviewComfortScore.ToString() +
                        "," + this.ReviewValueScore.ToString() +
                        "," + DatabaseHandler.SQLBoolean(this.PreventNonZeroCutCard) +
                        "," + DatabaseHandler.SQLBoolean(this.mEmployeeDoNotify) +
                        "," + SBase.Utils.SQLSetIdStr(this.mEmployeeNotifyID) +
                        "," + DatabaseHandler.SQLBoolean(this.mAutoSendAccomConfirmation) +
                        "," + DatabaseHandler.SQLBoolean(this.mAutoSendConfConfirmation) +
                        "," + DatabaseHandler.SQLBoolean(this.mAutoInvoiceBanking) +
                        "," + DatabaseHandler.SQLBoolean(this.mAutoInvoicePackage) +
                        "," + DatabaseHandler.SQLBoolean(this.mAutoInvoiceCancel) +
                        "," + SBase.Utils.SQLString(this.mBookingcomMessage, true) +
                        "," + SBase.Utils.SQLSetIdStr(this.mConfirmGuestDocumentID) +
                        "," + SBase.Utils.SQLSetIdStr(this.mConfirmCompanyDocumentID) +
                        "," + SBase.Utils.SQLSetIdStr(this.mConfirmGroupGuestDocumentID) +
                        "," + SBase.Utils.SQLSetIdStr(this.mConfirmGroupCompanyDocumentID) +
                        "," + DatabaseHandler.SQLBoolean(this.mDoAutoSendDocs) +
                        "," + SBase.Utils.SQLString(this.mOnlineReservationText, true) +
                        "," + SBase.Utils.SQLString(this.mManualReservationText, true) +
                        "," + DatabaseHandler.SQLBoolean(this.SaveCancelAsNoShow) +
                        "," + SBase.Utils.SQLSetIdStr(this.ESDDeviceID) +
                        "," + SBase.Utils.SQLString(this.ESDHostName, true) +
                        "," + SBase.Utils.SQLSetIdStr(this.ESDPort) +
                        "," + SBase.Utils.SQLString(this.ESDPosSerialNumber, true) +
                        "," + SBase.Utils.SQLString(this.ESDPosVendor, true) +
                        ",@ESDStartDate," + SBase.Utils.SQLString(this.ESDTerminalID, true) +
                        "," + SBase.Utils.SQLString(this.mCheckInEmailSubject, true) +
                        "," + SBase.Utils.SQLString(this.mCheckInEmailSMSBody, true) +
                        ",@CurrencyNumber,@ForeignCurrencyID" +
                        "," + DatabaseHandler.SQLBoolean(this.mPreOrderProductsOnCheckInApp) +
                        "," + SBase.Utils.SQLString(this.mPreCheckInMessage, true) +
                        "," + SBase.Utils.SQLString(this.mEnforcePhotoMessage, true) +
                        "," + SBase.Utils.SQLString(this.mEnforceImageMessage, true) +
                        "," + SBase.Utils.SQLString(this.mPhotoButtonText, true) +
                        "," + SBase.Utils.SQLString(this.mAttachPhotoButtonText, true) +
                ")";
            }
            else
            {
                // The UPDATE sets neither VenueID nor ExpiryValue. So @ExpiryValue is bound only
                // for inserts (line 1387), and an existing venue keeps its stored expiry value.
                // This list also sets GOAText, GOSMsgCellNo, eGuestText and
                // IgnoreDatesOnCheckInAppSearch, which the INSERT does not list. Every assignment
                // here is paired with its column by name, so the order only matters for
                // readability.
                sql = "UPDATE SdVenues SET " +
                    "AccountID=" + SBase.Utils.SQLSetIdStr(this.mAccountID) +
                    ",TimeArrive=@TimeArrive,TimeDepart=@TimeDepart" +
                    ",DepositPercentage=" + this.mDepositPercentage.ToString() +
                    ",DepositDays=" + this.mDepositDue.ToString() +
                    ",RoundAccAmnts=" + DatabaseHandler.SQLBoolean(this.mRoundAccAmnts) +
                    ",MayRun=" + ((int)this.mVenueApps).ToString() +
                    ",CurrencySymbol=@CurrencySymbol" +
                    ",NumberOfRooms = " + this.mNumberOfRooms.ToString() +
                    ",NumberOfSites = " + this.mNumberOfSites.ToString() +
                    ",NumberOfWorkstations=" + this.mNumberOfWorkstations.ToString() +
                    ",SupportType = @SupportType,Version = @Version" +
                    ",IsRental = " + DatabaseHandler.SQLBoolean(this.mIsRental) +
                    ",AmountAcquired = " + this.mAmountAcquired.ToString() +
                    ",SupportRemarks = @SupportRemarks" +
                    ",AllocationDays = " + this.mAllocDays.ToString() +
                    ",ForceDeposit = " + DatabaseHandler.SQLBoolean(this.mForceDeposit) +
                    ",ForceDepositPayment=" + DatabaseHandler.SQLBoolean(this.mForceDepositPayment) +
                    ",CommAutomate=" + DatabaseHandler.SQLBoolean(this.mCommAutomate) +
                    ",CommOnInvoice=" + DatabaseHandler.SQLBoolean(this.mCommOnInvoice) +
                    ",CommOnAccomOnly=" + DatabaseHandler.SQLBoolean(this.mCommOnAccomOnly) +
                    ",TomsaPercentage = " + this.mTomsaPercentage.ToString() +
                    ",TomsaDisplay = " + DatabaseHandler.SQLBoolean(this.mTomsaDisplay) +
                    ",YearEnd = " + this.mYearEnd.ToString() +
                    ",PastelCatagory = " + this.mPastelCategory.ToString();
                // When the skin is not Skin1, ReserSkin is left out of the SET list, so the stored
                // value is left as it is.
                if (this.mSkinType == Enums.SkinTypes.Skin1)
                    sql +=
                        ",ReserSkin = " + ((byte)1).ToString();
                // As in the INSERT, the four mReservationText fields go to UserLabel and
                // UserField1Label to UserField3Label.
                sql +=
                    ",ExportPath = @ExportPath,Child1Text = @Child1Text,Child2Text = @Child2Text,Child3Text = @Child3Text" +
                    ",UserLabel = " + SBase.Utils.SQLString(this.mReservationText1, false) +
                    ",UserField1Label = " + SBase.Utils.SQLString(this.mReservationText2, false) +
                    ",UserField2Label = " + SBase.Utils.SQLString(this.mReservationText3, false) +
                    ",UserField3Label = " + SBase.Utils.SQLString(this.mReservationText4, false) +
                    ",ContactText1 = " + SBase.Utils.SQLString(this.mContactText1, false) +
                    ",ContactText2 = " + SBase.Utils.SQLString(this.mContactText2, false) +
                    ",LinesToSkip = " + this.mLinesToSkip.ToString() +
                    ",PrintStdHeader = " + DatabaseHandler.SQLBoolean(this.mPrintStdHeader) +
                    ",AutomateTransactions=" + DatabaseHandler.SQLBoolean(this.mAutomateTransactions) +
                    ",RateIncludeTomsa=" + DatabaseHandler.SQLBoolean(this.mRateIncludeTomsa) +
                    ",Logo_ImageID=" + SBase.Utils.SQLSetIdStr(this.mLogoImageID) +
                    ",Brochure_ImageID=" + SBase.Utils.SQLSetIdStr(this.mBrochureImageID) +
                    ",Map_ImageID=" + SBase.Utils.SQLSetIdStr(this.mMapImageID) +
                    ",Watermark_ImageID=" + SBase.Utils.SQLSetIdStr(this.mWatermarkImageID) +
                    ",PromptReason=" + DatabaseHandler.SQLBoolean(this.mPromptReason) +
                    ",CancelResWithPayments=" + DatabaseHandler.SQLBoolean(this.mCancelReservationWithPayments) +
                    ",AllowTransEditAny=" + DatabaseHandler.SQLBoolean(this.mAllowTransEditAny) +
                    ",AllowTransReverseAny=" + DatabaseHandler.SQLBoolean(this.mAllowTransReverseAny) +
                    ",AllowInvoiceCancel=" + DatabaseHandler.SQLBoolean(this.mAllowInvoiceCancel) +
                    ",UseProductTypeRate=" + DatabaseHandler.SQLBoolean(this.mUseProductTypeRate) +
                    ",PromptCashup=" + DatabaseHandler.SQLBoolean(this.mPromptCashup) +
                    ",ProtectReports=" + DatabaseHandler.SQLBoolean(this.mProtectReports) +
                    ",InvoiceExclLevyFromPackage=" + DatabaseHandler.SQLBoolean(this.mInvoiceExclLevyFromPackage) +
                    ",InvoiceSummariseAcc=" + this.mInvoiceSummariseAcc.ToString() +
                    ",InvoiceShowRateNameAcc=" + DatabaseHandler.SQLBoolean(this.mInvoiceShowRateNameAcc) +
                    ",RateNameID=" + SBase.Utils.SQLSetIdStr(this.mDefaultRateNameID) +
                    ",Reservation_RateNameID=" + SBase.Utils.SQLSetIdStr(this.mDefaultReservationRateNameID) +
                    ",PastelDebtorControlAccount=" + SBase.Utils.SQLString(this.mPastelDebtorControlAccount, true) +
                    ",PastelGuestControlAccount=" + SBase.Utils.SQLString(this.mPastelGuestControlAccount, true) +
                    ",WebService=" + SBase.Utils.SQLString(this.mWebService, true) +
                    ",WebPortNo=" + SBase.Utils.SQLSetIdStr(this.mWebPortNo) +
                    ",WebCheckIPDelay=" + SBase.Utils.SQLSetIdStr(this.mWebCheckIPDelay) +
                    ",WebPingHostDelay=" + SBase.Utils.SQLSetIdStr(this.mWebPingHostDelay) +
                    ",WebCGUIDno='" + this.mWebHolderGUID.ToString() +
                    "',WebVGUIDno='" + this.mWebVenueGUID.ToString() +
                    "',WebDescription=" + SBase.Utils.SQLString(this.mTermsAndConditions, true) +
                    ",TimeDayEnd=" + SBase.Utils.SQLString(this.mTimeDayEnd, true) +
                    ",ShowUserTasks=" + DatabaseHandler.SQLBoolean(this.mShowUserTasks) +
                    ",IsLite=" + DatabaseHandler.SQLBoolean(this.mIsLite) +
                    ",BOSinRES=" + DatabaseHandler.SQLBoolean(this.mBOSinRES) +
                    ",ResetReserColor=" + DatabaseHandler.SQLBoolean(this.mResetReserColor) +
                    ",ConfDepositPercentage=" + this.mConfDepositPercentage.ToString() +
                    ",ConfDepositDays=" + this.mConfDepositDue.ToString() +
                    ",ConfPaymentPercentage=" + this.mConfPaymentPercentage.ToString() +
                    ",ConfPaymentDays=" + this.mConfPaymentDue.ToString() +
                    ",SrvPortNo=" + this.mSrvPortNo.ToString() +
                    ",Latitude=" + this.mLatitude.ToString() +
                    ",Longitude=" + this.mLongitude.ToString() +
                    ",InvoiceShowRateNameNonAcc=" + DatabaseHandler.SQLBoolean(this.mInvoiceShowRateNameNonAcc) +
                    ",IsTrail=" + DatabaseHandler.SQLBoolean(this.mIsTrail) +
                    ",BOSinCMS=" + DatabaseHandler.SQLBoolean(this.mBOSinCMS) +
                    ",SuppOpt1=" + DatabaseHandler.SQLBoolean(this.mHasSupport1) +
                    ",Int_UserID=" + SBase.Utils.SQLSetIdStr(this.mInterfaceUserID) +
                    ",TentativeText=" + SBase.Utils.SQLString(this.mTentativeText, true) +
                    ",ResResponsibleText=" + SBase.Utils.SQLString(this.mResResponsibleText, true) +
                    ",ForceRateAsk=" + DatabaseHandler.SQLBoolean(this.mForceRateAsk) +
                    ",ActiveOutsInPOS=" + DatabaseHandler.SQLBoolean(this.mActiveOutsInPOS) +
                    ",PrintNotePad=" + DatabaseHandler.SQLBoolean(this.mPrintNotePad) +
                    ",UseDebtors=" + DatabaseHandler.SQLBoolean(this.mUseDebtors) +
                    ",WlistAsQuotes=" + DatabaseHandler.SQLBoolean(this.mWlistAsQuotes) +
                    ",DepositDateType=" + this.mDepositDateType.ToString() +
                    ",DepositAccType=" + this.mDepositAccType.ToString() +
                    ",DepositLessComm=" + DatabaseHandler.SQLBoolean(this.mDepositLessComm) +
                    ",VenueSupport=" + SBase.Utils.SQLString(mVenueSupport, true) +
                    ",UseOLDDocs=" + DatabaseHandler.SQLBoolean(this.mUseOLDDocs) +
                    ",UseHTMLInvoices=" + DatabaseHandler.SQLBoolean(this.mUseHTMLInvoices) +
                    ",CancellationPolicy=" + Tables.SQLString("SdVenues", "CancellationPolicy", this.mCancellationPolicy, true) +
                    ",InvoiceMessage=" + Tables.SQLString("SdVenues", "InvoiceMessage", this.mInvoiceMessage, true) +
                    ",ProFormaMessage=" + Tables.SQLString("SdVenues", "ProFormaMessage", this.mProFormaMessage, true) +
                    ",DepositMessage=" + Tables.SQLString("SdVenues", "DepositMessage", this.mDepositMessage, true) +
                    ",WaitlistMessage=" + Tables.SQLString("SdVenues", "WaitlistMessage", this.mWaitlistMessage, true) +
                    ",QuotationMessage=" + Tables.SQLString("SdVenues", "QuotationMessage", this.mQuotationMessage, true) +
                    ",InvoiceHeader=" + Tables.SQLString("SdVenues", "InvoiceHeader", this.mInvoiceHeader, true) +
                    ",ProFormaHeader=" + Tables.SQLString("SdVenues", "ProFormaHeader", this.mProFormaHeader, true) +
                    ",DepositHeader=" + Tables.SQLString("SdVenues", "DepositHeader", this.mDepositHeader, true) +
                    ",WaitlistHeader=" + Tables.SQLString("SdVenues", "WaitlistHeader", this.mWaitlistHeader, true) +
                    ",QuotationHeader=" + Tables.SQLString("SdVenues", "QuotationHeader", this.mQuotationHeader, true) +
                    ",InvoiceBanking=" + DatabaseHandler.SQLBoolean(this.mInvoiceBanking) +
                    ",ProFormaBanking=" + DatabaseHandler.SQLBoolean(this.mProFormaBanking) +
                    ",DepositBanking=" + DatabaseHandler.SQLBoolean(this.mDepositBanking) +
                    ",WaitlistBanking=" + DatabaseHandler.SQLBoolean(this.mWaitlistBanking) +
                    ",QuotationBanking=" + DatabaseHandler.SQLBoolean(this.mQuotationBanking) +
                    ",InvoiceCancel=" + DatabaseHandler.SQLBoolean(this.mInvoiceCancel) +
                    ",ProFormaCancel=" + DatabaseHandler.SQLBoolean(this.mProFormaCancel) +
                    ",DepositCancel=" + DatabaseHandler.SQLBoolean(this.mDepositCancel) +
                    ",WaitlistCancel=" + DatabaseHandler.SQLBoolean(this.mWaitlistCancel) +
                    ",QuotationCancel=" + DatabaseHandler.SQLBoolean(this.mQuotationCancel) +
                    ",CheckOutWithoutInvoice=" + DatabaseHandler.SQLBoolean(this.mAllowCheckOutWithoutInvoice) +
                    ",AllowSMSWebservice=" + DatabaseHandler.SQLBoolean(this.mAllowSMSWebservice) +
                    ",InvoiceSummariseNonAcc=" + this.mInvoiceSummariseNonAcc.ToString() +
                    ",InvoiceDisplayAcc=" + this.mInvoiceDisplayAcc.ToString() +
                    ",WordTemplate=" + SBase.Utils.SQLSetIdStr(this.mWordTemplate) +
                    ",CRSTimerSpeed=" + SBase.Utils.SQLSetIdStr(this.mCRSTimerSpeed) +
                    ",CRSActive=" + DatabaseHandler.SQLBoolean(this.mCRSActive) +
                    ",EnforceContactText1=" + DatabaseHandler.SQLBoolean(this.mEnforceContactText1) +
                    ",EnforceContactText2=" + DatabaseHandler.SQLBoolean(this.mEnforceContactText2) +
                    ",EnforceBussinessSource=" + DatabaseHandler.SQLBoolean(this.mEnforceBussinessSource) +
                    ",EnforceCarReg1=" + DatabaseHandler.SQLBoolean(this.mEnforceCarReg1) +
                    ",EnforceEmail=" + DatabaseHandler.SQLBoolean(this.mEnforceEmail) +
                    ",EnforceFax=" + DatabaseHandler.SQLBoolean(this.mEnforceFax) +
                    ",EnforceFname=" + DatabaseHandler.SQLBoolean(this.mEnforceFname) +
                    ",EnforceLname=" + DatabaseHandler.SQLBoolean(this.mEnforceLname) +
                    ",EnforceMobile=" + DatabaseHandler.SQLBoolean(this.mEnforceMobile) +
                    ",EnforceNationality=" + DatabaseHandler.SQLBoolean(this.mEnforceNationality) +
                    ",EnforceReason=" + DatabaseHandler.SQLBoolean(this.mEnforceReason) +
                    ",EnforceReservationText1=" + DatabaseHandler.SQLBoolean(this.mEnforceReservationText1) +
                    ",EnforceReservationText2=" + DatabaseHandler.SQLBoolean(this.mEnforceReservationText2) +
                    ",EnforceReservationText3=" + DatabaseHandler.SQLBoolean(this.mEnforceReservationText3) +
                    ",EnforceReservationText4=" + DatabaseHandler.SQLBoolean(this.mEnforceReservationText4) +
                    ",EnforceType=" + DatabaseHandler.SQLBoolean(this.mEnforceType) +
                    ",EnforceVoucherNumber=" + DatabaseHandler.SQLBoolean(this.mEnforceVoucherNumber) +
                    ",EnforceTelNo=" + DatabaseHandler.SQLBoolean(this.mEnforceTelNo) +
                    ",InvoiceDisplayNonAcc=" + this.mInvoiceDisplayNonAcc.ToString() +
                    ",InvoiceDescAcc=" + SBase.Utils.SQLString(this.mInvoiceDescAcc, true) +
                    ",InvoiceDescNonAcc=" + SBase.Utils.SQLString(this.mInvoiceDescNonAcc, true) +
                    ",CRSAddress=" + Tables.SQLString("SdVenues", "CRSAddress", this.mCRSAddress, true) +
                    ",MaxGuests=" + SBase.Utils.SQLSetIdStr(this.mMaxGuests) +
                    ",InvoicePackage=" + DatabaseHandler.SQLBoolean(this.mInvoicePackage) +
                    ",ProFormaPackage=" + DatabaseHandler.SQLBoolean(this.mProFormaPackage) +
                    ",DepositPackage=" + DatabaseHandler.SQLBoolean(this.mDepositPackage) +
                    ",WaitlistPackage=" + DatabaseHandler.SQLBoolean(this.mWaitlistPackage) +
                    ",QuotationPackage=" + DatabaseHandler.SQLBoolean(this.mQuotationPackage)
                    ;

                // This is the same comma join as in the insert branch. {"A","B"} gives "A,B", and
                // an empty list gives "", which overwrites any stored locations with an empty
                // string.
                tmpStr = "";
                // The update repeats the insert's join code instead of sharing it. New and edited
                // venues store Location in the same format only as long as both copies are changed
                // together. The element rules are the same: {"Coast",null} builds "Coast,," before
                // the cut.
                foreach (string item in mLocation)
                    tmpStr += item + ",";
                // This removes the trailing comma. The check avoids Substring(0, -1) when the list
                // is empty.
                if (tmpStr.Length >= 1)
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                // The copy has to be taken now, because tmpStr is reset to "" two statements later
                // for the facilities join. The binding after the if/else reads this variable, not
                // tmpStr.
                locationStr = tmpStr;
                // Location is set through its @ name, while the other nine SET pairs in this piece
                // carry literal text. WebDescriptionShort here reads the field
                // mWebDescriptionShort, whereas the insert reads the WebDescriptionShort member.
                // Both write to the same column.
                sql += ",Location=@Location" +
                    ",VenueType=" + Tables.SQLString("SdVenues", "VenueType", this.mVenueType, true) +
                    ",SinglesFrom=" + this.mSinglesFrom.ToString() +
                    ",DormsFrom=" + this.mDormsFrom.ToString() +
                    ",SharingFrom=" + this.mSharingFrom.ToString() +
                    ",ChildPolicy=" + Tables.SQLString("SdVenues", "ChildPolicy", this.mChildPolicy, true) +
                    ",StarGrading=" + SBase.Utils.SQLSetIdStr(mStarGrading) +
                    ",WebDescriptionShort=" + Tables.SQLString("SdVenues", "WebDescriptionShort", this.mWebDescriptionShort, true) +
                    ",Attractions=" + Tables.SQLString("SdVenues", "Attractions", this.mAttractions, true) +
                    ",EventsActivities=" + Tables.SQLString("SdVenues", "EventsActivities", this.mEventsActivities, true);

                // Facilities are joined the same way and written through @FacilitiesProvided. An
                // empty list clears the stored value to "".
                tmpStr = "";
                // The facilities join for the update. Every entry is appended verbatim, so
                // duplicates survive: {"Pool","Pool"} is stored as "Pool,Pool".
                foreach (string item in mFacilitiesProvided)
                    tmpStr += item + ",";
                // Drops the final comma, so "Spa," becomes "Spa". An entry with surrounding
                // spaces, such as " Spa ", keeps them, because nothing in the join trims. The time
                // and text parameters bound later are trimmed, but these lists are not.
                if (tmpStr.Length >= 1)
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);

                // Saved for the @FacilitiesProvided binding, since tmpStr is reused for the
                // website join right after.
                facilitiesStr = tmpStr;
                // Sets FacilitiesProvided through its @ name and the next five text columns
                // through Tables.SQLString, with the same column-name argument as in the insert.
                // Each of these five columns is rewritten on every update. A field left empty on
                // the instance replaces the stored text with whatever the helper produces for it.
                sql += ",FacilitiesProvided=@FacilitiesProvided" +
                    ",LanguagesSpoken=" + Tables.SQLString("SdVenues", "LanguagesSpoken", mLanguagesSpoken, true) +
                    ",Directions=" + Tables.SQLString("SdVenues", "Directions", mDirections, true) +
                    ",WebCancellationPolicy=" + Tables.SQLString("SdVenues", "WebCancellationPolicy", mWebCancellationPolicy, true) +
                    ",DistFromAirport=" + Tables.SQLString("SdVenues", "DistFromAirport", mDistFromAirport, true) +
                    ",AirportName=" + Tables.SQLString("SdVenues", "AirportName", mAirportName, true);

                // External websites are joined the same way and written through @ExtWebsites.
                tmpStr = "";
                // The website join for the update, and the last use of tmpStr in this branch. With
                // an empty list the column is set to "" on every update.
                foreach (string item in this.mExtWebsites)
                    tmpStr += item + ",";
                // Cuts the trailing comma, so "SiteA,SiteB," becomes "SiteA,SiteB".
                if (tmpStr.Length >= 1)
                    tmpStr = tmpStr.Substring(0, tmpStr.Length - 1);
                // Copied out for the @ExtWebsites binding that follows the if/else.
                extWebsitesStr = tmpStr;
                // The remaining SET pairs run up to the WHERE clause. PayGateCompanyID is written
                // as the literal NULL for zero or below and as the number otherwise, as in the
                // insert: 0 or -3 give NULL, and 42 gives 42. The GUID fields are wrapped in
                // single quotes by hand. Two IDs go through SQLSetIDLongStr instead of
                // SQLSetIdStr. The clause appends mVenueID, so with mVenueID 57 the text ends "
                // WHERE VenueID=57". ShowOnlineModeOfTravel and ShowOnlineBusinessSource sit near
                // the end without effect, since pairs match by name.
                sql += ",ExtWebsites=@ExtWebsites" +
                    ",Main_ImageID=" + SBase.Utils.SQLSetIdStr(this.mMainImageID) +
                    ",Small_ImageID=" + SBase.Utils.SQLSetIdStr(this.mSmallImageID) +
                    ",Rooms_ImageID=" + SBase.Utils.SQLSetIdStr(this.mRoomsImageID) +
                    ",Facilities_ImageID=" + SBase.Utils.SQLSetIdStr(this.mFacilitiesImageID) +
                    ",PrimaryTaxCode=" + this.mPrimaryTaxCode.ToString() +
                    ",LongStayTaxCode=" + this.mLongStayTaxCode.ToString() +
                    ",GDCCharacter=" + Tables.SQLString("SdVenues", "GDCCharacter", GDCCharacter, false) +
                    ",InvoiceSummarisePackages=" + DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePackages) +
                    ",InvoiceDisplayPayExp=" + this.mInvoiceDisplayPayExp.ToString() +
                    ",InvoiceSummarisePayExp=" + this.mInvoiceSummarisePayExp.ToString() +
                    ",RecordInternetPayments=" + DatabaseHandler.SQLBoolean(this.mRecordInternetPayments) +
                    ",AllowCheckOutWithoutPayments=" + DatabaseHandler.SQLBoolean(this.mAllowCheckOutWithBalance) +
                    ",CMSTimeArrive=@CMSTimeArrive,CMSTimeDepart=@CMSTimeDepart" +
                    ",InvoiceDetailedConfAccDesc=" + DatabaseHandler.SQLBoolean(this.mInvoiceDetailedAccConfDesc) +
                    ",CMSStartMonday=" + DatabaseHandler.SQLBoolean(this.mCMSStartMonday) +
                    ",InvoiceFormat=" + SBase.Utils.SQLSetIdStr(mInvoiceFormat) +
                    ",ForceTaxSelection=" + DatabaseHandler.SQLBoolean(this.mForceTaxSelection) +
                    ",ShowSubTotals=" + DatabaseHandler.SQLBoolean(this.mShowSubTotals) +
                    ",ShowCustomHeader=" + DatabaseHandler.SQLBoolean(this.mShowCustomHeader) +
                    ",KeyCardHostName=" + Tables.SQLString("SdVenues", "KeyCardHostName", this.mKeyCardHostName, true) +
                    ",KeyCardPortNumber=" + SBase.Utils.SQLSetIdStr(this.mKeyCardPortNumber) +
                    ",KeyCardUserGroup=" + Tables.SQLString("SdVenues", "KeyCardUserGroup", this.mKeyCardUserGroup, true) +
                    ",KeyCardUserType=" + Tables.SQLString("SdVenues", "KeyCardUserType", this.mKeyCardUserType, true) +
                    ",KeyCardLicenseCode=" + Tables.SQLString("SdVenues", "KeyCardLicenseCode", this.mKeyCardLicenseCode, true) +
                    ",KeyCardApplicationName=" + Tables.SQLString("SdVenues", "KeyCardApplicationName", this.mKeyCardApplicationName, true) +
                    ",AutomateTransactionsAtDayEnd=" + DatabaseHandler.SQLBoolean(mAutomateTransactionsAtDayEnd) +
                    ",GenerateAllDays=" + DatabaseHandler.SQLBoolean(this.mGenerateAllDays) +
                    ",DepositAccomOnly=" + DatabaseHandler.SQLBoolean(this.mDepositAccomOnly) +
                    ",ConfDepositAccomConfOnly=" + DatabaseHandler.SQLBoolean(this.mConfDepositAccomConfOnly) +
                    ",InvoiceSummarisePackagesByDay=" + DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePackagesByDay) +
                    ",GenAccommFromRates=" + DatabaseHandler.SQLBoolean(this.mGenAccommFromRates) +
                    ",ContactDatabaseServer=" + Tables.SQLString("SdVenues", "ContactDatabaseServer", this.mContactDatabaseServer, true) +
                    ",ContactDatabaseName=" + Tables.SQLString("SdVenues", "ContactDatabaseName", this.mContactDatabaseName, true) +
                    "" + ",AddressWorkAddress=" + Tables.SQLString("SdVenues", "AddressWorkAddress", this.mAddressWorkAddress, true) +
                    ",AddressWorkCity=" + Tables.SQLString("SdVenues", "AddressWorkCity", this.mAddressWorkCity, true) +
                    ",AddressWorkProv=" + Tables.SQLString("SdVenues", "AddressWorkProv", this.mAddressWorkProv, true) +
                    ",AddressWorkCode=" + Tables.SQLString("SdVenues", "AddressWorkCode", this.mAddressWorkCode, true) +
                    ",AddressWorkCntryID=" + SBase.Utils.SQLSetIdStr(this.mAddressWorkCntryID) +
                    ",AddressPostalAddress=" + Tables.SQLString("SdVenues", "AddressPostalAddress", this.mAddressPostalAddress, true) +
                    ",AddressPostalCity=" + Tables.SQLString("SdVenues", "AddressPostalCity", this.mAddressPostalCity, true) +
                    ",AddressPostalProv=" + Tables.SQLString("SdVenues", "AddressPostalProv", this.mAddressPostalProv, true) +
                    ",AddressPostalCode=" + Tables.SQLString("SdVenues", "AddressPostalCode", this.mAddressPostalCode, true) +
                    ",AddressPostalCntryID=" + SBase.Utils.SQLSetIdStr(this.mAddressPostalCntryID) +
                    ",CompanyRegNo=" + Tables.SQLString("SdVenues", "CompanyRegNo", this.mCompanyRegNo, true) +
                    ",VATRegNo=" + Tables.SQLString("SdVenues", "VATRegNo", this.mVATRegNo, true) +
                    ",TelBusiness=" + Tables.SQLString("SdVenues", "TelBusiness", this.mTelBusiness, true) +
                    ",TelAfterHours=" + Tables.SQLString("SdVenues", "TelAfterHours", this.mTelAfterHours, true) +
                    ",TelFax=" + Tables.SQLString("SdVenues", "TelFax", this.mTelFax, true) +
                    ",EmailManager=" + Tables.SQLString("SdVenues", "EmailManager", this.mEmailManager, true) +
                    ",WebSite=" + Tables.SQLString("SdVenues", "WebSite", this.mWebSite, true) +
                    ",CCardTypeID=" + SBase.Utils.SQLSetIdStr(this.mCCardTypeID) +
                    ",CCardNumber=" + Tables.SQLString("SdVenues", "CCardNumber", this.mCCardNumber, true) +
                    ",CCardHolderName=" + Tables.SQLString("SdVenues", "CCardHolderName", this.mCCardHolderName, true) +
                    ",CCardCVVCode=" + Tables.SQLString("SdVenues", "CCardCVVCode", this.mCCardCVVCode, true) +
                    ",CCardExpMonth=" + SBase.Utils.SQLSetIdStr(this.mCCardExpMonth) +
                    ",CCardExpYear=" + SBase.Utils.SQLSetIdStr(this.mCCardExpYear) +
                    ",BankAccountTypeID=" + SBase.Utils.SQLSetIdStr(this.mBankAccountTypeID) +
                    ",BankName=" + Tables.SQLString("SdVenues", "BankName", this.mBankName, true) +
                    ",BankBranchName=" + Tables.SQLString("SdVenues", "BankBranchName", this.mBankBranchName, true) +
                    ",BankBranchCode=" + Tables.SQLString("SdVenues", "BankBranchCode", this.mBankBranchCode, true) +
                    ",BankAccountHolder=" + Tables.SQLString("SdVenues", "BankAccountHolder", this.mBankAccountHolder, true) +
                    ",BankAccountNumber=" + Tables.SQLString("SdVenues", "BankAccountNumber", this.mBankAccountNumber, true) +
                    ",BankSwiftCode=" + Tables.SQLString("SdVenues", "BankSwiftCode", this.mBankSwiftCode, true) +
                    ",AccountNumber=" + Tables.SQLString("SdVenues", "AccountNumber", this.mAccountNumber, true) +
                    ",CompanyName=" + Tables.SQLString("SdVenues", "CompanyName", this.mCompanyName, true) +
                    ",MerchantNumber=" + Tables.SQLString("SdVenues", "MerchantNumber", this.mMerchantNumber, true) +
                    ",EnforceOnlineModeOfTravel=" + DatabaseHandler.SQLBoolean(mEnforceOnlineModeOfTravel) +
                    ",EnforceOnlineBusinessSource=" + DatabaseHandler.SQLBoolean(mEnforceOnlineBusinessSource) +
                    ",DefaultCountryID=" + SBase.Utils.SQLSetIdStr(this.mDefaultCountryID) +
                    ",DefaultTitleID=" + SBase.Utils.SQLSetIdStr(this.mDefaultTitleID) +
                    ",ProtectInvoices=" + DatabaseHandler.SQLBoolean(this.mProtectInvoices) +
                    ",ForceCashupsBeforeDayEnd=" + DatabaseHandler.SQLBoolean(this.mForceCashupsBeforeDayEnd) +
                    ",DayEndPaymentsByCaptureDate=" + DatabaseHandler.SQLBoolean(this.mDayEndPaymentsByCaptureDate) +
                    ",ShowSummary=" + DatabaseHandler.SQLBoolean(this.mShowSummary) +
                    ",LevyHeading=" + Tables.SQLString("SdVenues", "LevyHeading", this.mLevyHeading, false) +
                    ",SurveyEmailAddress=" + Tables.SQLString("SdVenues", "SurveyEmailAddress", this.mSurveyEmailAddress, true) +
                    ",SurveyActive=" + DatabaseHandler.SQLBoolean(this.mSurveyActive) +
                    ",SurveyManualControl=" + DatabaseHandler.SQLBoolean(this.mSurveyManualControl) +
                    ",EnforceOnCheckIn=" + DatabaseHandler.SQLBoolean(this.mEnforceOnCheckIn) +
                    ",DrawStockFromMainStorage=" + DatabaseHandler.SQLBoolean(this.mDrawStockFromMainStorage) +
                    ",BackupSetting=" + SBase.Utils.SQLSetIdStr(this.mVenueBackupSetting) + ",LastBackupDate=@LastBackupDate" +
                    ",EnforceProvinceState=" + DatabaseHandler.SQLBoolean(this.mEnforceProvinceState) +
                    ",InvSummarisePackagesByReservation=" + DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePackagesByReservation) +
                    ",InvoiceSummarisePOSTrans=" + DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePOSTrans) +
                    ",BirthdayMessage=" + Tables.SQLString("SdVenues", "BirthdayMessage", this.mBirthdayMessage, true) +
                    ",BirthdayEmailSubject=" + Tables.SQLString("SdVenues", "BirthdayEmailSubject", this.mBirthdayEmailSubject, true) +
                    ",AnniversaryMessage=" + Tables.SQLString("SdVenues", "AnniversaryMessage", this.mAnniversaryMessage, true) +
                    ",AnniversaryEmailSubject=" + Tables.SQLString("SdVenues", "AnniversaryEmailSubject", this.mAnniversaryEmailSubject, true) +
                    ",SmallRemarks=" + DatabaseHandler.SQLBoolean(this.mSmallRemarksBox) +
                    ",ConvertCustomDocsPDF=" + DatabaseHandler.SQLBoolean(this.mConvertCustomDocsPDF) +
                    ",EstID=" + SBase.Utils.SQLSetIdStr(this.mEstID) +
                    ",eGuestSurvUID=" + SBase.Utils.SQLSetIdStr(this.meGuestSurvUID) +
                    ",eGuestSurvPDW=" + Tables.SQLString("SdVenues", "eGuestSurvPDW", this.meGuestSurvPDW, true) +
                    ",Name=" + Tables.SQLString("SdVenues", "Name", this.mName, true) +
                    ",ManageByInvoiceControl=" + DatabaseHandler.SQLBoolean(this.mManageByInvoiceControl) +
                    ",ZeroRatedTaxCode=" + this.mZeroRatedTaxCode.ToString() +
                    ",StandardAccommodationTaxCode=" + this.mStandardAccommodationTaxCode.ToString() +
                    ",BadDebtTaxCode=" + this.mBadDebtTaxCode.ToString() +
                    ",AccountingSystemType=" + SBase.Utils.SQLSetIdStr(this.mAccountingSystem) +
                    ",Pastel_Live=" + DatabaseHandler.SQLBoolean(this.mUsePastelLiveSystem) +
                    ",PastelGLSupplierCode=" + SBase.Utils.SQLString(this.mPastelGLSupplierCode, true) +
                    ",PastelGLSupplierDescription=" + SBase.Utils.SQLString(this.mPastelGLSupplierDescription, true) +
                    ",PastelGLDepositCode=" + SBase.Utils.SQLString(this.mPastelGLDepositCode, true) +
                    ",PastelGLDepositDescription=" + SBase.Utils.SQLString(this.mPastelGLDepositDescription, true) +
                    ",PastelSupplierTaxID=" + SBase.Utils.SQLSetIdStr(this.mPastelSupplierTaxID) +
                    ",PastelCompanyID=" + SBase.Utils.SQLSetIdStr(this.mPastelCompanyID) +
                    ",AutomatedEmailMessage=" + Tables.SQLString("SdVenues", "AutomatedEmailMessage", this.mAutomatedEmailMessage, true) +
                    ",PastelExludeSuppliersGRVs=" + DatabaseHandler.SQLBoolean(this.mPastelExludeSuppliersGRVs) +
                    ",RevinateUsername=" + SBase.Utils.SQLString(this.mRevinateUsername, true) + ",RevinatePassword=" + SBase.Utils.SQLString(this.mRevinatePassword, true) +
                    ",EverlyticAPIKey=" + Tables.SQLString("SdVenues", "EverlyticAPIKey", this.mEverlyticAPIKey, true) +
                    ",EverlyticUserName=" + Tables.SQLString("SdVenues", "EverlyticUserName", this.mEverlyticUserName, true) +
                    ",PostSummary=" + DatabaseHandler.SQLBoolean(this.mPostSummary) +
                    ",PayNowID=" + SBase.Utils.SQLSetIdStr(this.mPayNowID) +
                    ",DisallowUpgrade=" + DatabaseHandler.SQLBoolean(this.mDisallowUpgrade) +
                    ",SageUserName=" + Tables.SQLString("SdVenues", "SageUserName", this.mSageUserName, true) +
                    ",SagePassword=" + Tables.SQLString("SdVenues", "SagePassword", this.mSagePassword, true) +
                    ",PastelExcludePayments=" + DatabaseHandler.SQLBoolean(this.mPastelExcludePayments) +
                    ",PermitInHouseCheckedOutOnly=" + DatabaseHandler.SQLBoolean(this.mPermitInHouseCheckedOutOnly) +
                    ",KeyCardProvider=" + SBase.Utils.SQLSetIdStr(this.mKeyCardProviderID) +
                    ",IndemnityText=" + SBase.Utils.SQLString(this.mIndemnityText, true) +
                    ",CMSAutomateAccomChg=" + DatabaseHandler.SQLBoolean(this.mCMSAutomateAccomChg) +
                    ",CMSAutomateConfChg=" + DatabaseHandler.SQLBoolean(this.mCMSAutomateConfChg) +
                    ",RequestBackup=" + DatabaseHandler.SQLBoolean(this.mRequestBackup) +
                    ",ActivateForeignCurrency=" + DatabaseHandler.SQLBoolean(this.mActivateForeignCurrency) +
                    ",AlternativeCurrencyName=" + SBase.Utils.SQLString(this.mForeignCurrencyName, true) +
                    ",FixCommission=" + DatabaseHandler.SQLBoolean(this.mFixCommission) +
                    ",GOAText=" + SBase.Utils.SQLString(this.mGOAText, true) +
                    ",GOSMsgCellNo=" + SBase.Utils.SQLString(this.mGOSMsgCellNo, true) +
                    ",eGuestText=" + SBase.Utils.SQLString(this.mLordalia_eGuestText, true) +
                    ",IgnoreDatesOnCheckInAppSearch=" + DatabaseHandler.SQLBoolean(this.mIgnoreDatesOnCheckInAppSearch) +
                    ",ReplicateOptionsMaster=" + this.mReplicateOptionsMaster.ToString() +
                    ",ReplicateOptionsSlave1=" + this.mReplicateOptionsSlave1.ToString() +
                    ",ReplicateOptionsSlave2=" + this.mReplicateOptionsSlave2.ToString() +
                    ",CancellationPolicyConference=" + Tables.SQLString("SdVenues", "CancellationPolicyConference", this.mCancellationPolicyConference, true) +
                    ",AdminFirstName=" + Tables.SQLString("SdVenues", "AdminFirstName", this.mAdminFirstName, true) +
                    ",AdminLastName=" + Tables.SQLString("SdVenues", "AdminLastName", this.mAdminLastName, true) +
                    ",WebCancellationPolicy2=" + Tables.SQLString("SdVenues", "WebCancellationPolicy2", this.mWebCancellationPolicy2, true) +
                    ",PetsPolicy=" + Tables.SQLString("SdVenues", "PetsPolicy", this.mPetsPolicy, true) +
                    ",ChildPolicy2=" + Tables.SQLString("SdVenues", "ChildPolicy2", this.mChildPolicy2, true) +
                    ",GuestIdentification=" + DatabaseHandler.SQLBoolean(this.mGuestIdentification) +
                    ",InformArrivalTime=" + DatabaseHandler.SQLBoolean(this.mInformArrivalTime) +
                    ",Renovation=" + DatabaseHandler.SQLBoolean(this.mRenovation) +
                    ",PayBeforeStay=" + DatabaseHandler.SQLBoolean(this.mPayBeforeStay) +
                    ",SecurityDeposit=" + DatabaseHandler.SQLBoolean(this.mSecurityDeposit) +
                    ",SecurityDepositAmount=" + this.mSecurityDepositAmount.ToString() +
                    ",AirportCode=" + Tables.SQLString("SdVenues", "AirportCode", this.mAirportCode, true) +
                    ",TransportPrice=" + this.mTransportPrice.ToString() +
                    ",JourneyTime=" + Tables.SQLString("SdVenues", "JourneyTime", this.mJourneyTime, true) +
                    ",TransportArranged=" + DatabaseHandler.SQLBoolean(this.mTransportArranged) +
                    ",TransportType=" + Tables.SQLString("SdVenues", "TransportType", this.mTransportType, true) +
                    ",TattooRestriction=" + DatabaseHandler.SQLBoolean(this.mTattooRestriction) +
                    ",RenovationFrom=@RenovationFrom,RenovationTo=@RenovationTo,HasRestaurant=" + DatabaseHandler.SQLBoolean(this.mHasRestaurant) +
                    ",BreakfastPrice=" + this.mBreakfastPrice.ToString() +
                    ",ReportServers=" + SBase.Utils.SQLString(this.mReportServers, true) +
                    ",Conference_RateNameID=" + SBase.Utils.SQLSetIdStr(this.mDefaultConferenceRateNameID) +
                    ",DefaultCMSCalenderView=" + SBase.Utils.SQLSetIdStr(this.mDefaultCMSCalenderView) +
                    ",EnforceOnlineMobileNo=" + DatabaseHandler.SQLBoolean(this.mEnforceOnlineMobileNo) +
                    ",EnforceOnlineTelNo=" + DatabaseHandler.SQLBoolean(this.mEnforceOnlineTelNo) +
                    ",EnforceOnlineAddress=" + DatabaseHandler.SQLBoolean(this.mEnforceOnlineAddress) +
                    ",EnforceOnlineNationality=" + DatabaseHandler.SQLBoolean(this.mEnforceOnlineNationality) +
                    ",ShowOnlineMobileNo=" + DatabaseHandler.SQLBoolean(this.mShowOnlineMobileNo) +
                    ",ShowOnlineTelNo=" + DatabaseHandler.SQLBoolean(this.mShowOnlineTelNo) +
                    ",ShowOnlineAddress=" + DatabaseHandler.SQLBoolean(this.mShowOnlineAddress) +
                    ",ShowOnlineNationality=" + DatabaseHandler.SQLBoolean(this.mShowOnlineNationality) +
                    ",Scale_EAN_Code=" + SBase.Utils.SQLSetIdStr(this.mScaleEANCode) +
                    ",ESDActive=" + DatabaseHandler.SQLBoolean(this.mESDActive) +
                    ",ProformaFormat=" + SBase.Utils.SQLSetIdStr(this.mProformaFormat) +
                    ",QuotationFormat=" + SBase.Utils.SQLSetIdStr(this.mQuotationFormat) +
                    ",WaitlistFormat=" + SBase.Utils.SQLSetIdStr(this.mWaitlistFormat) +
                    ",DepositFormat=" + SBase.Utils.SQLSetIdStr(this.mDepositFormat) +
                    ",WordInvoiceTemplate=" + SBase.Utils.SQLSetIdStr(this.mWordInvoiceTemplate) +
                    ",WordProformaTemplate=" + SBase.Utils.SQLSetIdStr(this.mWordProformaTemplate) +
                    ",WordDepositTemplate=" + SBase.Utils.SQLSetIdStr(this.mWordDepositTemplate) +
                    ",WordQuotationTemplate=" + SBase.Utils.SQLSetIdStr(this.mWordQuotationTemplate) +
                    ",WordWaitlistTemplate=" + SBase.Utils.SQLSetIdStr(this.mWordWaitlistTemplate) +
                    ",CalendarDisplay=" + SBase.Utils.SQLString(this.mCalendarDisplay, true) +
                    ",ServerNo=" + SBase.Utils.SQLSetIdStr(mServerNo) +
                    ",SingleGroupContact=" + DatabaseHandler.SQLBoolean(this.mSingleGroupContact) +
                    ",PastelExpensesCode=" + SBase.Utils.SQLString(this.mPastelExpensesCode, true) +
                    ",PermitActiveOutDayEnd=" + DatabaseHandler.SQLBoolean(this.mPermitActiveOutDayEnd) +
                    ",ForceDayEndDays=" + SBase.Utils.SQLSetIdStr(this.mForceDayEndDays) +
                    ",PastelExpensesDescription=" + SBase.Utils.SQLString(this.mPastelExpensesDescription, true) +
                    ",PastelCOSCode=" + SBase.Utils.SQLString(this.mPastelCOSCode, true) +
                    ",PastelCOSDescription=" + SBase.Utils.SQLString(this.mPastelCOSDescription, true) +
                    ",POSRemoteResIP=@POSRemoteResIP" +
                    ",POSRemoteResPostCasualSales=" + DatabaseHandler.SQLBoolean(this.mPOSRemoteRes.PostCasualSales) +
                    ",PersonalInfoAuthText=" + SBase.Utils.SQLString(this.mPersonalInfoAuthText, true) +
                    ",MarketingAuthText=" + SBase.Utils.SQLString(this.mMarketingAuthText, true) +
                    ",InvoiceSummarisePackagesByPax=" + DatabaseHandler.SQLBoolean(this.mInvoiceSummarisePackagesByPax) +
                    ",AutoCancelReservations=" + DatabaseHandler.SQLBoolean(this.mAutoCancelReservations) +
                    ",BreakfastEndTime=" + SBase.Utils.SQLString(this.mBreakfastEndTime, false) +
                    ",LunchEndTime=" + SBase.Utils.SQLString(this.mLunchEndTime, false) +
                    ",DinnerStartTime=" + SBase.Utils.SQLString(this.mDinnerStartTime, false) +
                    ",DinnerEndTime=" + SBase.Utils.SQLString(this.mDinnerEndTime, false) +
                    ",PostSummaryTotals=" + DatabaseHandler.SQLBoolean(mPostSummaryTotals) +
                    ",PastelDebtorControlGuid='" + this.mPastelDebtorControlGuid.ToString() + "',PastelCashSaleGuid='" + this.mPastelCashSaleGuid.ToString() + "'" +
                    ",PastelAccommodationTaxItemCode=" + SBase.Utils.SQLString(this.mPastelAccommodationTaxItemCode, true) +
                    ",PastelSupplierItemGuid='" + this.mPastelSupplierItemGuid.ToString() + "',PastelCreateItemGuid='" + this.mPastelCreateItemGuid.ToString() + "'" +
                    ",BookingComVenueName=" + SBase.Utils.SQLString(this.mBookingComVenueName, true) +
                    ",SecurityDepositCollectMethod=" + SBase.Utils.SQLString(this.mSecurityDepositCollectMethod, true) +
                    ",SecurityDepositCollectWhen=" + SBase.Utils.SQLString(this.mSecurityDepositCollectWhen, true) +
                    ",SecurityDepositCollectNumDays=" + SBase.Utils.SQLSetIdStr(this.mSecurityDepositCollectNumDays) +
                    ",SecurityDepositReturnMethod=" + SBase.Utils.SQLString(this.mSecurityDepositReturnMethod, true) +
                    ",SecurityDepositReturnWhen=" + SBase.Utils.SQLString(this.mSecurityDepositReturnWhen, true) +
                    ",EnforceOnlineIDPassport=" + DatabaseHandler.SQLBoolean(this.mEnforceOnlineIDPassport) +
                    ",ShowOnlineIDPassport=" + DatabaseHandler.SQLBoolean(this.mShowOnlineIDPassport) +
                    ",PastelPayoutSuppAccountID=" + SBase.Utils.SQLSetIdStr(this.mPastelPayoutSuppAccountID) +
                    ",AllowDuplicateKeyCards=" + DatabaseHandler.SQLBoolean(this.AllowDuplicateKeyCards) +
                    ",ShowRatePDF=" + DatabaseHandler.SQLBoolean(this.ShowRatePDF) +
                    ",PayGateCompanyID=" + (this.PayGateCompanyID <= 0 ? "NULL" : this.PayGateCompanyID.ToString()) +
                    ",PayGatePassword=" + SBase.Utils.SQLString(this.PayGatePassword, true) +
                    ",SaveCancelAsNoShow=" + DatabaseHandler.SQLBoolean(this.SaveCancelAsNoShow) +
                    ",ZapperMerchantID=" + SBase.Utils.SQLSetIDLongStr(this.ZapperMerchantID) +
                    ",ZapperIP=" + SBase.Utils.SQLString(this.ZapperIP, true) +
                    ",ZapperPort=" + SBase.Utils.SQLSetIdStr(this.ZapperPort) +
                    ",ZapperToken='" + this.ZapperToken.ToString() + "'" +
                    ",ZapperKey='" + this.ZapperKey.ToString() + "'" +
                    ",ZapperCurrencyID=" + SBase.Utils.SQLSetIdStr(this.ZapperCurrencyID) +
                    ",ZapperSiteID=" + SBase.Utils.SQLSetIDLongStr(this.ZapperSiteID) +
                    ",AutoMoveTempBookings=" + DatabaseHandler.SQLBoolean(this.AutoMoveTempBookings) +
                    ",AllocateSupervisorPaymentsToWaiter=" + DatabaseHandler.SQLBoolean(this.mAllocateSupervisorPaymentsToWaiter) +
                    ",BDCReviewUserID=" + SBase.Utils.SQLSetIdStr(this.BDCReviewUserID) +
                    ",ReviewTotalScore=" + this.ReviewTotalScore.ToString() +
                    ",ReviewCleanScore=" + this.ReviewCleanScore.ToString() +
                    ",ReviewLocationScore=" + this.ReviewLocationScore.ToString() +
                    ",ReviewComfortScore=" + this.ReviewComfortScore.ToString() +
                    ",ReviewValueScore=" + this.ReviewValueScore.ToString() +

                    ",PreventNonZeroCutCard=" + DatabaseHandler.SQLBoolean(this.PreventNonZeroCutCard) +
                    ",EmployeeDoNotify=" + DatabaseHandler.SQLBoolean(this.mEmployeeDoNotify) +
                    ",EmployeeNotifyID=" + SBase.Utils.SQLSetIdStr(this.mEmployeeNotifyID) +
                    ",AutoSendAccomConfirmation=" + DatabaseHandler.SQLBoolean(this.mAutoSendAccomConfirmation) +
                    ",AutoSendConfConfirmation=" + DatabaseHandler.SQLBoolean(this.mAutoSendConfConfirmation) +
                    ",AutoInvoiceBanking=" + DatabaseHandler.SQLBoolean(this.mAutoInvoiceBanking) +
                    ",AutoInvoicePackage=" + DatabaseHandler.SQLBoolean(this.mAutoInvoicePackage) +
                    ",AutoInvoiceCancel=" + DatabaseHandler.SQLBoolean(this.mAutoInvoiceCancel) +
                    ",BookingcomMessage=" + SBase.Utils.SQLString(this.mBookingcomMessage, true) +
                    ",ConfirmGuestDocumentID =" + SBase.Utils.SQLSetIdStr(this.mConfirmGuestDocumentID) +
                    ",ConfirmCompanyDocumentID =" + SBase.Utils.SQLSetIdStr(this.mConfirmCompanyDocumentID) +
                    ",ConfirmGroupGuestDocumentID =" + SBase.Utils.SQLSetIdStr(this.mConfirmGroupGuestDocumentID) +
                    ",ConfirmGroupCompanyDocumentID =" + SBase.Utils.SQLSetIdStr(this.mConfirmGroupCompanyDocumentID) +
                    ",DoAutoSendDocs =" + DatabaseHandler.SQLBoolean(this.mDoAutoSendDocs) +
                    ",OnlineReservationText =" + SBase.Utils.SQLString(this.mOnlineReservationText, true) +
                        ",ManualReservationText =" + SBase.Utils.SQLString(this.mManualReservationText, true) +
                        ",ShowOnlineModeOfTravel=" + DatabaseHandler.SQLBoolean(mShowOnlineModeOfTravel) +
                        ",ShowOnlineBusinessSource=" + DatabaseHandler.SQLBoolean(mShowOnlineBusinessSource) +
                        ",ESDDeviceID=" + SBase.Utils.SQLSetIdStr(this.ESDDeviceID) +
                        ",ESDHostName=" + SBase.Utils.SQLString(this.ESDHostName, true) +
                        ",ESDPort=" + SBase.Utils.SQLSetIdStr(this.ESDPort) +
                        ",ESDPosSerialNumber=" + SBase.Utils.SQLString(this.ESDPosSerialNumber, true) +
                        ",ESDPosVendor=" + SBase.Utils.SQLString(this.ESDPosVendor, true) +
                        ",ESDStartDate=@ESDStartDate,ESDTerminalID=" + SBase.Utils.SQLString(this.ESDTerminalID, true) +
                        ",CheckInEmailSubject =" + SBase.Utils.SQLString(this.mCheckInEmailSubject, true) +
                        ",CheckInEmailSMSBody =" + SBase.Utils.SQLString(this.mCheckInEmailSMSBody, true) +
                        ",CurrencyNumber=@CurrencyNumber,ForeignCurrencyID=@ForeignCurrencyID" +
                        ",PreOrderProductsOnCheckInApp =" + DatabaseHandler.SQLBoolean(this.mPreOrderProductsOnCheckInApp) +
                        ",PreCheckInMessage =" + SBase.Utils.SQLString(this.mPreCheckInMessage, true) +
                        ",EnforcePhotoMessage =" + SBase.Utils.SQLString(this.mEnforcePhotoMessage, true) +
                        ",EnforceImageMessage =" + SBase.Utils.SQLString(this.mEnforceImageMessage, true) +
                        ",PhotoButtonText =" + SBase.Utils.SQLString(this.mPhotoButtonText, true) +
                        ",AttachPhotoButtonText =" + SBase.Utils.SQLString(this.mAttachPhotoButtonText, true) +
                    " WHERE VenueID=" + this.mVenueID.ToString();
            }
            // Every parameter below is added for both statements. Both branches reference the same
            // @ names, except @ExpiryValue, which only the INSERT uses.
            try
            {
                // The connection is disposed when this block ends, including when one of the
                // statements throws.
                using (IDatabase con = DatabaseHandler.GetDatabaseHandler(""))
                {
                    // The main statement must be created before its parameters are added, because
                    // AddParameter attaches to the current command.
                    con.CreateCommand(sql);
                    // .Date drops the time of day, so only the calendar day is stored. For
                    // example, a value at 14:30 on some day is saved as 00:00 on that same day.
                    // The same applies to the renovation dates and @ESDStartDate.
                    con.AddParameter("@LastBackupDate", System.Data.DbType.DateTime, this.mLastBackupDate.Date);
                    // Both renovation bounds are bound for either statement, because both contain
                    // @RenovationFrom and @RenovationTo. The code does not compare them, so a From
                    // later than To is stored as given.
                    con.AddParameter("@RenovationFrom", System.Data.DbType.DateTime, this.mRenovationFrom.Date);
                    // Truncated independently of the From date. For example, From at 09:00 and To
                    // at 17:00 on the same day both become 00:00 of that day, so the two stored
                    // bounds come out equal.
                    con.AddParameter("@RenovationTo", System.Data.DbType.DateTime, this.mRenovationTo.Date);
                    // The null-conditional operator passes null to SQLStringPar when no IP address
                    // is set, instead of throwing.
                    con.AddParameter("@POSRemoteResIP", System.Data.DbType.String, SBase.Utils.SQLStringPar(mPOSRemoteRes.IPAddress?.ToString(), true), System.Data.ParameterDirection.Input);
                    // Reads the ESDStartDate member rather than an m-prefixed field, and uses the
                    // AddParameter overload with an explicit Input direction. Both statements
                    // contain @ESDStartDate, so it is bound whatever isNew is.
                    con.AddParameter("@ESDStartDate", System.Data.DbType.DateTime, ESDStartDate.Date, System.Data.ParameterDirection.Input);
                    // Bound as Int32 straight from mCurrencyNumber, for both statements. Only the
                    // number is read from the instance, so there is no separate symbol field that
                    // could disagree with it at save time.
                    con.AddParameter("@CurrencyNumber", System.Data.DbType.Int32, mCurrencyNumber);
                    // The currency symbol is not a stored field. It is looked up from
                    // mCurrencyNumber on every save, so it always follows the currency number that
                    // is saved alongside it.
                    con.AddParameter("@CurrencySymbol", System.Data.DbType.String, GarletorCache.CurrencyCodes.GetSymbol(mCurrencyNumber));
                    // Also bound as a raw Int32. Unlike PayGateCompanyID, which becomes NULL when
                    // zero or negative, a zero here is stored as the number 0.
                    con.AddParameter("@ForeignCurrencyID", System.Data.DbType.Int32, mForeignCurrencyID);
                    // The time and text values below are trimmed before binding. A null field
                    // would throw a NullReferenceException here, which the outer catch logs and
                    // rethrows wrapped.
                    con.AddParameter("@TimeArrive", System.Data.DbType.String, this.mTimeArrive.Trim());
                    // Trim removes only leading and trailing whitespace. " 10:00 " is stored as
                    // "10:00", while an inner gap such as "10 : 00" is kept. No format check is
                    // made on the time text.
                    con.AddParameter("@TimeDepart", System.Data.DbType.String, this.mTimeDepart.Trim());
                    // Only the INSERT contains @ExpiryValue, so the parameter is added only for
                    // new venues.
                    if (isNew)
                        con.AddParameter("@ExpiryValue", System.Data.DbType.String, this.mExpiryValue.Trim());
                    // The seven text values from here through @Child3Text are trimmed before
                    // binding. @SupportType and @Version appear in both statements, so they are
                    // bound whatever isNew is.
                    con.AddParameter("@SupportType", System.Data.DbType.String, this.mSupportType.Trim());
                    // As with @SupportType, the value is trimmed first, so text made only of
                    // spaces is stored as the empty string.
                    con.AddParameter("@Version", System.Data.DbType.String, this.mVersion.Trim());
                    // Trim also removes outer line breaks and tabs. A remark entered as "\r\nCall
                    // first\r\n" is stored as "Call first", while line breaks inside the text
                    // stay.
                    con.AddParameter("@SupportRemarks", System.Data.DbType.String, this.mSupportRemarks.Trim());
                    // The export path is stored without outer whitespace, so a path entered with a
                    // trailing space is saved without it. Nothing here checks that the path
                    // exists.
                    con.AddParameter("@ExportPath", System.Data.DbType.String, this.mExportPath.Trim());
                    // The three child texts are bound one by one, each trimmed on its own, so an
                    // entry that is all spaces is stored as "". A null entry throws before
                    // ExecuteNonQuery is reached, so in that case the venue statement never runs
                    // and nothing is written.
                    con.AddParameter("@Child1Text", System.Data.DbType.String, this.mChild1Text.Trim());
                    con.AddParameter("@Child2Text", System.Data.DbType.String, this.mChild2Text.Trim());
                    con.AddParameter("@Child3Text", System.Data.DbType.String, this.mChild3Text.Trim());
                    // These are the comma-joined strings built in whichever branch ran. They stay
                    // "" if the source lists were empty.
                    con.AddParameter("@Location", System.Data.DbType.String, locationStr);
                    // The facilities text is bound as built, with no Trim, unlike the text
                    // parameters above. An entry such as " Pool" keeps its leading space in the
                    // stored column.
                    con.AddParameter("@FacilitiesProvided", System.Data.DbType.String, facilitiesStr);
                    // External websites are also bound untrimmed. With mExtWebsites empty this
                    // binds "", and the column is set to empty text on both insert and update.
                    con.AddParameter("@ExtWebsites", System.Data.DbType.String, extWebsitesStr);
                    // The two CMS times follow the same trim rule as @TimeArrive and @TimeDepart,
                    // and both statements reference them.
                    con.AddParameter("@CMSTimeArrive", System.Data.DbType.String, this.mCMSTimeArrive.Trim());
                    // This is the last binding before execution. ExecuteNonQuery follows directly,
                    // so any new @ name added to either statement needs its own AddParameter call
                    // before that point.
                    con.AddParameter("@CMSTimeDepart", System.Data.DbType.String, this.mCMSTimeDepart.Trim());
                    // Success means exactly one row. An UPDATE whose VenueID matches no row
                    // returns 0, so the method returns false.
                    result = (con.ExecuteNonQuery() == 1);
                    // The confirmation and invoice setup is saved only after the venue row was
                    // written. It is never saved when the venue statement affected anything other
                    // than one row.
                    if (result)
                    {
                        // Save Confirmation & Invoice Setup
                        this.mConfInvoiceSetup.Save(isNew);
                    }

                    // The contact labels are copied into the shared venue table only when the
                    // contact database is shared. A failure here is swallowed, so it does not
                    // change the result or stop the account update below.
                    if (this.ShareContactDatabase())
                    {
                        // The try covers building the statement as well as running it, so an
                        // exception from the shared table-name lookup is swallowed too. This block
                        // runs whether result is true or false, because it sits outside the check
                        // on the row count.
                        try
                        {
                            // This sets ContactText1 and ContactText2 on every row with VenueID >
                            // 0 in the shared table, not just this venue. All venues sharing the
                            // contacts therefore show the same labels.
                            sql = "UPDATE " + GarletorCache.GetSharedTableName("SdVenues") +
                       " SET ContactText1 = " + SBase.Utils.SQLString(this.mContactText1, false) + ",ContactText2 = " + SBase.Utils.SQLString(this.mContactText2, false) + " WHERE VenueID > 0";
                            // This replaces the main command on the same connection, so the
                            // parameters bound for the venue statement are not part of this one.
                            con.CreateCommand(sql);
                            // The affected-row count is not read. Zero matching rows, or many,
                            // make no difference to the method's return value.
                            con.ExecuteNonQuery();
                        }
                        catch
                        { }
                    }
                    // The account update runs whether or not the venue statement succeeded. Its
                    // errors are swallowed, so neither the return value nor the exception path
                    // reflects it.
                    try
                    {
                        // The venue's Name and AccountNumber are copied to its row in the shared
                        // SdAccounts table, matched by mAccountID. If no account row matches,
                        // nothing changes.
                        sql = "UPDATE " + GarletorCache.GetSharedTableName("SdAccounts") +
                        " SET Name = @Name,AccountNumber = @AccountNumber WHERE AccountID = " + this.mAccountID.ToString();
                        // A fresh command for the account row. It is reached even after a failed
                        // contact-label update, because that failure was swallowed by its own
                        // catch. The key is written with mAccountID.ToString() rather than
                        // SQLSetIdStr. With mAccountID 12 the clause reads "WHERE AccountID = 12",
                        // and with 0 it reads "WHERE AccountID = 0".
                        con.CreateCommand(sql);
                        // The name is passed through the table-aware helper for SdAccounts.Name,
                        // and the account number through SQLStringPar.
                        con.AddParameter("@Name", System.Data.DbType.String, Tables.SQLStringParm("SdAccounts", "Name", this.mName, false), System.Data.ParameterDirection.Input);
                        // mAccountNumber also feeds the AccountNumber column of the venue
                        // statement, so the venue and account rows take their account number from
                        // one field. Here it goes through SQLStringPar with true, the same call
                        // used for @POSRemoteResIP.
                        con.AddParameter("@AccountNumber", System.Data.DbType.String, SBase.Utils.SQLStringPar(this.mAccountNumber, true), System.Data.ParameterDirection.Input);
                        // The row count is discarded. Any exception goes to the empty catch below
                        // instead of the outer one, so a failure here is neither logged nor
                        // rethrown, and the method still returns the venue result.
                        con.ExecuteNonQuery();
                    }
                    catch
                    {

                    }
                }
                // The cache is updated only when an active venue already exists, and it is then
                // replaced by this instance. This runs after the connection is disposed, and
                // whether or not the save returned true.
                if (GarletorCache.ActiveVenue != null)
                    GarletorCache.ActiveVenue = this; // Refresh cache
            }
            catch (Exception ex)
            {
                // This is reached when building the values, opening the connection, running the
                // main statement or saving the document setup throws. The original exception is
                // logged and then kept as the inner exception of the one thrown.
                SBase.Utils.WriteLog(ex, SBase.Utils.LogType.Error);
                // The message uses mVenueID, which for an insert already holds the new ID assigned
                // at the start. With venueID 57 it reads "Could not save Venue information for
                // VenueID=57". That assignment is not undone, so after a failed insert the
                // instance still carries the new ID. A non-positive new ID never reaches this
                // point, because that case returns false earlier.
                throw new Exception("Could not save Venue information for VenueID=" + this.mVenueID.ToString(), ex);
            }
            // This is false when the venue statement affected anything other than exactly one row.
            return result;
        }
    }
}
