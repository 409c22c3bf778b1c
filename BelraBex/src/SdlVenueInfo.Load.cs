using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Net.Mail;
using DatabaseHandlers.DatabaseInterface;
using DatabaseHandlers;
using BelraBex.Enums;
using SBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
#if CRSC
using System.Web.UI;
using System.Web.UI.WebControls;
#endif

namespace BelraBex
{
    public partial class SdlVenueInfo
    {
        public bool Load(int pVenueID)
        {
            bool result = false;

            InitAll();

            mVenueID = pVenueID;
            if (mVenueID < 1)
            {
                return false;
            }

            try
            {
                string sqlStmt;
                
                sqlStmt = "SELECT " +
                          "AccountID,Name,TimeArrive,TimeDepart,DepositPercentage," +
                          "DepositDays,RoundAccAmnts,ExpiryValue," +
                          "MayRun,CurrencySymbol,NumberOfRooms,NumberOfSites,NumberOfWorkstations," +
                          "SupportType,Version,IsRental,AmountAcquired,SupportRemarks," +
                          "AllocationDays,ForceDeposit,ForceDepositPayment,TomsaPercentage,TomsaDisplay," +
                          "YearEnd,ExportPath,Child1Text,Child2Text,Child3Text," +
                          "UserLabel,LinesToSkip,PrintStdHeader,AutomateTransactions,RateIncludeTomsa," +
                          "Logo_ImageID,Brochure_ImageID,Map_ImageID,Watermark_ImageID,PromptReason," +
                          "SdVenues.RateNameID,WebService,WebPortNo,WebCheckIPDelay,WebPingHostDelay," +
                          "WebCGUIDno,WebVGUIDno,WebDescription,CommAutomate,CommOnInvoice," +
                          "CommOnAccomOnly,PromptCashup,ProtectReports,UserField1Label,UserField2Label," +
                          "UserField3Label,InvoiceSummarisePackages,InvoiceExclLevyFromPackage,InvoiceShowRateNameAcc,TimeDayEnd," +
                          "ShowUserTasks,IsLite,ResetReserColor,ConfDepositPercentage,ConfPaymentPercentage," +
                          "ConfPaymentDays,BOSinRES,Latitude,Longitude,InvoiceShowRateNameNonAcc," +
                          "IsTrail,BOSinCMS,SuppOpt1,ReserSkin,SrvPortNo,Int_UserID," +
                          "TentativeText,ResResponsibleText,ForceRateAsk,ActiveOutsInPOS,PrintNotePad," +
                          "UseDebtors,WlistAsQuotes,DepositDateType,DepositAccType,DepositLessComm," +
                          "CancelResWithPayments,AllowTransEditAny,AllowTransReverseAny,AllowInvoiceCancel,UseProductTypeRate," +
                          "InvoiceSummariseAcc,VenueSupport,PastelCatagory,ContactText1,ContactText2," +
                          
                          "UseOLDDocs,UseHTMLInvoices,CancellationPolicy,InvoiceMessage,ProFormaMessage," +
                          "DepositMessage,WaitlistMessage,QuotationMessage,InvoiceHeader,ProFormaHeader," +
                          "DepositHeader,WaitlistHeader,QuotationHeader,InvoiceBanking,ProFormaBanking," +
                          "DepositBanking,WaitlistBanking,QuotationBanking,InvoiceCancel,ProFormaCancel," +
                          "DepositCancel,WaitlistCancel,QuotationCancel,CheckOutWithoutInvoice,AllowSMSWebservice," +
                          "InvoiceSummariseNonAcc,InvoiceDisplayAcc,WordTemplate,CRSTimerSpeed,CRSActive," +
                          "SdVenues.Reservation_RateNameID,PastelDebtorControlAccount,PastelGuestControlAccount,EnforceContactText1,EnforceContactText2," +
                          "EnforceBussinessSource,EnforceCarReg1,EnforceEmail,EnforceFax,EnforceFname," +
                          "EnforceLname,EnforceMobile,EnforceNationality,EnforceReason,EnforceReservationText1," +
                          "EnforceReservationText2,EnforceReservationText3,EnforceReservationText4,EnforceType,EnforceVoucherNumber," +
                          "EnforceTelNo,InvoiceDisplayNonAcc,InvoiceDescAcc,InvoiceDescNonAcc,CRSAddress," +
                          "MaxGuests,Location,VenueType,SinglesFrom,DormsFrom," +
                          "SharingFrom,ChildPolicy,StarGrading,WebDescriptionShort,Attractions," +
                          "EventsActivities,FacilitiesProvided,LanguagesSpoken,Directions,WebCancellationPolicy," +
                          "DistFromAirport,AirportName,ExtWebsites,Main_ImageID,Small_ImageID," +
                          "Rooms_ImageID,Facilities_ImageID,WebsiteBackgroundColorR,WebsiteBackgroundColorG,WebsiteBackgroundColorB," +
                          "WebsiteVenueNameColorR,WebsiteVenueNameColorG,WebsiteVenueNameColorB,WebsitePanelColorR,WebsitePanelColorG," +
                          "WebsitePanelColorB,WebsitePanelFontColorR,WebsitePanelFontColorG,WebsitePanelFontColorB,WebsiteGridHeaderColorR," +
                          "WebsiteGridHeaderColorG,WebsiteGridHeaderColorB,WebsiteGridHeaderFontColorR,WebsiteGridHeaderFontColorG,WebsiteGridHeaderFontColorB," +
                          "CRSFullControl," +
                          "PrimaryTaxCode,LongStayTaxCode,GDCCharacter,InvoiceDisplayPayExp,InvoiceSummarisePayExp," +
                          "RecordInternetPayments,AllowCheckOutWithoutPayments,CMSTimeArrive,CMSTimeDepart,InvoiceDetailedConfAccDesc," +
                          "CMSStartMonday,InvoiceFormat,ForceTaxSelection,ShowSubTotals,ShowCustomHeader," +
                          
                          "KeyCardHostName,KeyCardPortNumber,KeyCardUserGroup,KeyCardUserType,KeyCardLicenseCode," +
                          "KeyCardApplicationName," +
                          "AutomateTransactionsAtDayEnd,GenerateAllDays,DepositAccomOnly,ConfDepositAccomConfOnly," +
                          "ActivateSurveyInterface,AllowCRSHistory,InvoiceSummarisePackagesByDay,GenAccommFromRates,ActivateMajesticInterface," +
                          "ContactDatabaseServer,ContactDatabaseName,AddressWorkAddress,AddressWorkCity,AddressWorkProv," +
                          "AddressWorkCode,AddressWorkCntryID,AddressPostalAddress,AddressPostalCity,AddressPostalProv," +
                          "AddressPostalCode,AddressPostalCntryID,CompanyRegNo,VATRegNo,TelBusiness," +
                          "TelAfterHours,TelFax,EmailManager,WebSite,CCardTypeID," +

                          "CCardNumber,CCardHolderName,CCardCVVCode,CCardExpMonth,CCardExpYear," +
                          "BankAccountTypeID,BankName,BankBranchName,BankBranchCode,BankAccountHolder," +
                          "BankAccountNumber,BankSwiftCode,BlockPos,AccountNumber,ConfDepositDays," +
                          "CompanyName,MerchantNumber,Font,EnforceOnlineModeOfTravel,EnforceOnlineBusinessSource," +
                          "DefaultCountryID,DefaultTitleID,ProtectInvoices,ForceCashupsBeforeDayEnd,DayEndPaymentsByCaptureDate," +

                          "ShowSummary,LevyHeading,SurveyEmailAddress,SurveyActive,SurveyManualControl," +
                          "EnforceOnCheckIn,DrawStockFromMainStorage,BackupSetting,LastBackupDate,EnforceProvinceState," +

                          "InvSummarisePackagesByReservation,InvoiceSummarisePOSTrans,BirthdayMessage,BirthdayEmailSubject,AnniversaryMessage," +
                          "AnniversaryEmailSubject,SmallRemarks,ConvertCustomDocsPDF,EstID,eGuestSurvUID," +
                          "eGuestSurvPDW,ManageByInvoiceControl,NonAccommodationTaxCode,ZeroRatedTaxCode,StandardAccommodationTaxCode," +

                          "BadDebtTaxCode,AccountingSystemType,Pastel_Live,PastelGLSupplierCode,PastelGLSupplierDescription," +
                          "PastelSupplierItemID,PastelSupplierTaxID,PastelCashSaleID,PastelCompanyID,PastelCreateItemID," +
                          "PastelCustomerCatCash,PastelCustomerCatGuest,PastelCustomerCatCompany,AutomatedEmailMessage," +
                          "PastelExludeSuppliersGRVs," +

                          "RevinateUsername,RevinatePassword,EverlyticAPIKey,EverlyticUserName,PostSummary," +
                          "PayNowID,PastelGuestControlID,DisallowUpgrade,SageUserName,SagePassword," +
                          "PastelAccommodationTaxItemID,PastelZeroTaxItemID,PastelExcludePayments,PermitInHouseCheckedOutOnly,KeyCardProvider," +
                          "IndemnityText,CMSAutomateAccomChg,RequestBackup,ActivateForeignCurrency,AlternativeCurrencyName," +
                          "FixCommission,GOAText,GOSMsgCellNo,eGuestText,InvoicePackage,ProFormaPackage,DepositPackage,WaitlistPackage,QuotationPackage," +
                          "IgnoreDatesOnCheckInAppSearch," +
                          
                          "PastelGLDepositCode,PastelGLDepositDescription,ReplicateOptionsMaster,ReplicateOptionsSlave1,ReplicateOptionsSlave2," +
                          "CancellationPolicyConference,AdminFirstName,AdminLastName,WebCancellationPolicy2,PetsPolicy,ChildPolicy2,GuestIdentification,InformArrivalTime,Renovation,PayBeforeStay,"+
                          "SecurityDeposit,SecurityDepositAmount,AirportCode,TransportPrice,JourneyTime,TransportArranged,TransportType,TattooRestriction,RenovationFrom,RenovationTo,HasRestaurant,BreakfastPrice,ReportServers," +
                          "SdVenues.Conference_RateNameID,DefaultCMSCalenderView,EnforceOnlineMobileNo,EnforceOnlineTelNo,EnforceOnlineAddress ," +
                          "EnforceOnlineNationality,ShowOnlineModeOfTravel,ShowOnlineBusinessSource,ShowOnlineMobileNo,ShowOnlineTelNo,ShowOnlineAddress ,ShowOnlineNationality,Scale_EAN_Code,ESDActive,ProformaFormat," +
                          
                          "QuotationFormat,WaitlistFormat,DepositFormat,WordInvoiceTemplate,WordProformaTemplate,WordDepositTemplate,WordQuotationTemplate,WordWaitlistTemplate,CalendarDisplay,ServerNo," + 
                          "SingleGroupContact,PastelExpensesCode,PermitActiveOutDayEnd,ForceDayEndDays,PastelExpensesDescription,PastelCOSCode,PastelCOSDescription,"+
                          "POSRemoteResIP,POSRemoteResPostCasualSales,PersonalInfoAuthText,MarketingAuthText,InvoiceSummarisePackagesByPax," +
                          "AutoCancelReservations,BreakfastEndTime,LunchEndTime,DinnerStartTime,DinnerEndTime,PostSummaryTotals,PastelDebtorControlGuid,PastelCashSaleGuid," +
                          "PastelAccommodationTaxItemCode,PastelSupplierItemGuid,PastelCreateItemGuid,BookingComVenueName,SecurityDepositCollectMethod,SecurityDepositCollectWhen," +

                          "SecurityDepositCollectNumDays,SecurityDepositReturnMethod,SecurityDepositReturnWhen,EnforceOnlineIDPassport,ShowOnlineIDPassport,PastelPayoutSuppAccountID,"+
                          "AllowDuplicateKeyCards,ShowRatePDF,PayGateCompanyID,PayGatePassword,CMSAutomateConfChg," +
                          "ZapperMerchantID,ZapperIP,ZapperPort,ZapperToken,ZapperKey,ZapperCurrencyID,ZapperSiteID,AutoMoveTempBookings,AllocateSupervisorPaymentsToWaiter," +
                          
                          "BDCReviewUserID,ReviewTotalScore,ReviewCleanScore,ReviewLocationScore,ReviewComfortScore,ReviewValueScore,PreventNonZeroCutCard," +
                          "EmployeeDoNotify,EmployeeNotifyID,AutoSendAccomConfirmation,AutoSendConfConfirmation,AutoInvoiceBanking,AutoInvoicePackage,AutoInvoiceCancel,BookingcomMessage," +
                          "ConfirmGuestDocumentID,ConfirmCompanyDocumentID,ConfirmGroupGuestDocumentID,ConfirmGroupCompanyDocumentID,DoAutoSendDocs,OnlineReservationText,ManualReservationText,SaveCancelAsNoShow," +
                          "ESDDeviceID,ESDHostName,ESDPort,ESDPosSerialNumber,ESDPosVendor,ESDStartDate,ESDTerminalID,CheckInEmailSubject,CheckInEmailSMSBody," +
                          "CurrencyNumber,ForeignCurrencyID,PreOrderProductsOnCheckInApp,PreCheckInMessage,EnforcePhotoMessage,EnforceImageMessage,PhotoButtonText,AttachPhotoButtonText " +
                          "FROM SdVenues WITH (NOLOCK) WHERE SdVenues.VenueID=" + mVenueID.ToString();

                using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
                {
                    db.CreateCommand(sqlStmt);
                    using (DbDataReader dbDReader = db.ExecuteReader())
                    {
                        if (dbDReader.Read())
                        {
                            mAccountID = db.SQLGetId(dbDReader, 0);

                            if (dbDReader.IsDBNull(1) == false)
                            {
                                mName = dbDReader.GetString(1);
                            }

                            if (dbDReader.IsDBNull(2) == false)
                            {
                                mTimeArrive = dbDReader.GetString(2);
                            }
                            else
                            {
                                mTimeArrive = "";
                            }

                            if (dbDReader.IsDBNull(3) == false)
                            {
                                mTimeDepart = dbDReader.GetString(3);
                            }
                            else
                            {
                                mTimeDepart = "";
                            }

                            if (dbDReader.IsDBNull(4) == false)
                            {
                                mDepositPercentage = dbDReader.GetFloat(4);
                            }
                            else
                            {
                                mDepositPercentage = 50;
                            }

                            if (dbDReader.IsDBNull(5) == false)
                            {
                                mDepositDue = dbDReader.GetInt16(5);
                            }
                            else
                            {
                                mDepositDue = -30;
                            }

                            mRoundAccAmnts = dbDReader.GetBoolean(6);

                            if (dbDReader.IsDBNull(7) == false)
                            {
                                mExpiryValue = dbDReader.GetString(7);
                            }

                            if (dbDReader.IsDBNull(10) == false)
                            {
                                mNumberOfRooms = dbDReader.GetInt32(10);
                            }
                            else
                            {
                                mNumberOfRooms = 1;
                            }


                            if (dbDReader.IsDBNull(11) == false)
                            {
                                mNumberOfSites = dbDReader.GetInt32(11);
                            }
                            else
                            {
                                mNumberOfSites = 0;
                            }

                            if (dbDReader.IsDBNull(12) == false)
                            {
                                mNumberOfWorkstations = dbDReader.GetInt32(12);
                            }
                            else
                            {
                                mNumberOfWorkstations = 0;
                            }

                            if (dbDReader.IsDBNull(13) == false)
                            {
                                mSupportType = dbDReader.GetString(13);
                            }
                            else
                            {
                                mSupportType = "";
                            }

                            if (dbDReader.IsDBNull(14) == false)
                            {
                                mVersion = dbDReader.GetString(14);
                            }
                            else
                            {
                                mVersion = "";
                            }

                            if (dbDReader.IsDBNull(15) == false)
                            {
                                mIsRental = dbDReader.GetBoolean(15);
                            }
                            else
                            {
                                mIsRental = false;
                            }

                            if (dbDReader.IsDBNull(16) == false)
                            {
                                mAmountAcquired = dbDReader.GetDecimal(16);
                            }
                            else
                            {
                                mAmountAcquired = 0;
                            }

                            if (dbDReader.IsDBNull(17) == false)
                            {
                                mSupportRemarks = dbDReader.GetString(17);
                            }
                            else
                            {
                                mSupportRemarks = "";
                            }

                            mAllocDays = dbDReader.GetByte(18);



                            mForceDeposit = dbDReader.GetBoolean(19);

                            mForceDepositPayment = dbDReader.GetBoolean(20);

                            mTomsaPercentage = dbDReader.GetFloat(21);

                            mTomsaDisplay = dbDReader.GetBoolean(22);

                            mYearEnd = dbDReader.GetByte(23);

                            if (dbDReader.IsDBNull(24) == false)
                            {
                                mExportPath = dbDReader.GetString(24);
                            }
                            else
                                mExportPath = "";

                            if (dbDReader.IsDBNull(25) == false)
                            {
                                mChild1Text = dbDReader.GetString(25);
                            }
                            else
                                mChild1Text = "Child1";

                            if (dbDReader.IsDBNull(26) == false)
                            {
                                mChild2Text = dbDReader.GetString(26);
                            }
                            else
                                mChild2Text = "Child2";

                            if (dbDReader.IsDBNull(27) == false)
                            {
                                mChild3Text = dbDReader.GetString(27);
                            }
                            else
                                mChild3Text = "Child3";

                            if (dbDReader.IsDBNull(28) == false)
                            {
                                mReservationText1 = dbDReader.GetString(28);
                            }
                            else
                                mReservationText1 = "ReservationText1";

                            mLinesToSkip = dbDReader.GetByte(29);

                            mPrintStdHeader = dbDReader.GetBoolean(30);

                            mAutomateTransactions = dbDReader.GetBoolean(31);

                            mRateIncludeTomsa = dbDReader.GetBoolean(32);

                            mLogoImageID = db.SQLGetId(dbDReader, 33);

                            mBrochureImageID = db.SQLGetId(dbDReader, 34);

                            mMapImageID = db.SQLGetId(dbDReader, 35);

                            mWatermarkImageID = db.SQLGetId(dbDReader, 36);

                            mPromptReason = dbDReader.GetBoolean(37);


                            mDefaultRateNameID = db.SQLGetId(dbDReader, 38);


                            if (dbDReader.IsDBNull(39))
                                WebService = "";
                            else
                                WebService = dbDReader.GetString(39);

                            WebPortNo = db.SQLGetId(dbDReader, 40);

                            WebCheckIPDelay = db.SQLGetId(dbDReader, 41);

                            WebPingHostDelay = db.SQLGetId(dbDReader, 42);

                            if (dbDReader.IsDBNull(43))
                                WebHolderGUID = Guid.Empty;
                            else
                                WebHolderGUID = dbDReader.GetGuid(43);

                            if (dbDReader.IsDBNull(44))
                                WebVenueGUID = Guid.Empty;
                            else
                                WebVenueGUID = dbDReader.GetGuid(44);

                            if (dbDReader.IsDBNull(45))
                                TermsAndConditions = "";
                            else
                                TermsAndConditions = dbDReader.GetString(45);

                            mCommAutomate = dbDReader.GetBoolean(46);

                            mCommOnInvoice = dbDReader.GetBoolean(47);

                            mCommOnAccomOnly = dbDReader.GetBoolean(48);

                            mPromptCashup = dbDReader.GetBoolean(49);

                            mProtectReports = dbDReader.GetBoolean(50);

                            if (dbDReader.IsDBNull(51) == false)
                            {
                                mReservationText2 = dbDReader.GetString(51);
                            }
                            else
                                mReservationText2 = "ReservationText2";

                            if (dbDReader.IsDBNull(52) == false)
                            {
                                mReservationText3 = dbDReader.GetString(52);
                            }
                            else
                                mReservationText3 = "ReservationText3";

                            if (dbDReader.IsDBNull(53) == false)
                            {
                                mReservationText4 = dbDReader.GetString(53);
                            }
                            else
                                mReservationText4 = "ReservationText4";                            

                            mInvoiceSummarisePackages = dbDReader.GetBoolean(54);

                            mInvoiceExclLevyFromPackage = dbDReader.GetBoolean(55);
                            mInvoiceShowRateNameAcc = dbDReader.GetBoolean(56);

                            if (dbDReader.IsDBNull(57) == false)
                            {
                                mTimeDayEnd = dbDReader.GetString(57);
                            }
                            else
                                mTimeDayEnd = "8:00";

                            mShowUserTasks = dbDReader.GetBoolean(58);

                            mIsLite = dbDReader.GetBoolean(59);

                            mResetReserColor = dbDReader.GetBoolean(60);

                            mConfDepositPercentage = dbDReader.GetFloat(61);
                            mConfPaymentPercentage = dbDReader.GetFloat(62);
                            mConfPaymentDue = dbDReader.GetInt16(63);


                            mBOSinRES = dbDReader.GetBoolean(64);

                            if (dbDReader.IsDBNull(65))
                            {
                                mLatitude = 0;
                            }
                            else
                            {
                                mLatitude = dbDReader.GetDouble(65);
                            }

                            if (dbDReader.IsDBNull(66))
                            {
                                mLongitude = 0;
                            }
                            else
                            {
                                mLongitude = dbDReader.GetDouble(66);
                            }

                            mInvoiceShowRateNameNonAcc = dbDReader.GetBoolean(67);

                            mIsTrail = dbDReader.GetBoolean(68);

                            mBOSinCMS = dbDReader.GetBoolean(69);

                            mHasSupport1 = dbDReader.GetBoolean(70);

                            if (dbDReader.GetByte(71) == 1)
                            {
                                mSkinType = SkinTypes.Skin1;
                            }


                            mSrvPortNo = dbDReader.GetInt32(72);

                            mInterfaceUserID = db.SQLGetId(dbDReader, 73);
                            if (mInterfaceUserID <= 0)
                                mInterfaceUserID = 1;

                            if (dbDReader.IsDBNull(74))
                            {
                                mTentativeText = "";
                            }
                            else
                            {
                                mTentativeText = dbDReader.GetString(74);
                            }

                            if (dbDReader.IsDBNull(75))
                            {
                                mResResponsibleText = "Responsible Employee";
                            }
                            else
                            {
                                mResResponsibleText = dbDReader.GetString(75);
                            }

                            mForceRateAsk = dbDReader.GetBoolean(76);

                            mActiveOutsInPOS = dbDReader.GetBoolean(77);

                            mPrintNotePad = dbDReader.GetBoolean(78);

                            mUseDebtors = dbDReader.GetBoolean(79);

                            mWlistAsQuotes = dbDReader.GetBoolean(80);

                            mDepositDateType = dbDReader.GetInt32(81);

                            mDepositAccType = dbDReader.GetInt32(82);

                            mDepositLessComm = dbDReader.GetBoolean(83);

                            mCancelReservationWithPayments = dbDReader.GetBoolean(84);

                            mAllowTransEditAny = dbDReader.GetBoolean(85);
                            mAllowTransReverseAny = dbDReader.GetBoolean(86);

                            mAllowInvoiceCancel = dbDReader.GetBoolean(87);
                            
                            mUseProductTypeRate = true;

                            mInvoiceSummariseAcc = dbDReader.GetInt32(89);

                            if (dbDReader.IsDBNull(90))
                            {
                                mVenueSupport = "";
                            }
                            else
                            {
                                mVenueSupport = dbDReader.GetString(90);
                            }

                            mPastelCategory = dbDReader.GetByte(91);

                            if (dbDReader.IsDBNull(92) == false)
                            {
                                mContactText1 = dbDReader.GetString(92);
                            }
                            else
                                mContactText1 = "ContactText1";

                            if (dbDReader.IsDBNull(93) == false)
                            {
                                mContactText2 = dbDReader.GetString(93);
                            }
                            else
                                mContactText2 = "ContactText2";

                            mUseOLDDocs = dbDReader.GetBoolean(94);

                            mUseHTMLInvoices = dbDReader.GetBoolean(95);

                            mCancellationPolicy = db.SQLGetString(dbDReader, 96);

                            mInvoiceMessage = db.SQLGetString(dbDReader, 97);

                            mProFormaMessage = db.SQLGetString(dbDReader, 98);

                            mDepositMessage = db.SQLGetString(dbDReader, 99);

                            mWaitlistMessage = db.SQLGetString(dbDReader, 100);

                            mQuotationMessage = db.SQLGetString(dbDReader, 101);

                            mInvoiceHeader = db.SQLGetString(dbDReader, 102);

                            mProFormaHeader = db.SQLGetString(dbDReader, 103);

                            mDepositHeader = db.SQLGetString(dbDReader, 104);

                            mWaitlistHeader = db.SQLGetString(dbDReader, 105);

                            mQuotationHeader = db.SQLGetString(dbDReader, 106);

                            mInvoiceBanking = dbDReader.GetBoolean(107);

                            mProFormaBanking = dbDReader.GetBoolean(108);

                            mDepositBanking = dbDReader.GetBoolean(109);

                            mWaitlistBanking = dbDReader.GetBoolean(110);

                            mQuotationBanking = dbDReader.GetBoolean(111);


                            mInvoiceCancel = dbDReader.GetBoolean(112);

                            mProFormaCancel = dbDReader.GetBoolean(113);

                            mDepositCancel = dbDReader.GetBoolean(114);

                            mWaitlistCancel = dbDReader.GetBoolean(115);

                            mQuotationCancel = dbDReader.GetBoolean(116);

                            mAllowCheckOutWithoutInvoice = dbDReader.GetBoolean(117);

                            mAllowSMSWebservice = dbDReader.GetBoolean(118);

                            mInvoiceSummariseNonAcc = dbDReader.GetInt32(119);

                            mInvoiceDisplayAcc = dbDReader.GetInt32(120);

                            mWordTemplate = db.SQLGetId(dbDReader, 121);

                            mCRSTimerSpeed = db.SQLGetId(dbDReader, 122);
                            mCRSActive = dbDReader.GetBoolean(123);

                            mDefaultReservationRateNameID = db.SQLGetId(dbDReader, 124);

                            mPastelDebtorControlAccount = db.SQLGetString(dbDReader, 125);
                            mPastelGuestControlAccount = db.SQLGetString(dbDReader, 126);

                            mEnforceContactText1 = dbDReader.GetBoolean(127);
                            mEnforceContactText2 = dbDReader.GetBoolean(128);
                            mEnforceBussinessSource = dbDReader.GetBoolean(129);
                            mEnforceCarReg1 = dbDReader.GetBoolean(130);
                            mEnforceEmail = dbDReader.GetBoolean(131);
                            mEnforceFax = dbDReader.GetBoolean(132);
                            mEnforceFname = dbDReader.GetBoolean(133);
                            mEnforceLname = dbDReader.GetBoolean(134);
                            mEnforceMobile = dbDReader.GetBoolean(135);
                            mEnforceNationality = dbDReader.GetBoolean(136);
                            mEnforceReason = dbDReader.GetBoolean(137);
                            mEnforceReservationText1 = dbDReader.GetBoolean(138);

                            mEnforceReservationText2 = dbDReader.GetBoolean(139);
                            mEnforceReservationText3 = dbDReader.GetBoolean(140);
                            mEnforceReservationText4 = dbDReader.GetBoolean(141);

                            mEnforceType = dbDReader.GetBoolean(142);
                            mEnforceVoucherNumber = dbDReader.GetBoolean(143);
                            mEnforceTelNo = dbDReader.GetBoolean(144);

                            mInvoiceDisplayNonAcc = db.SQLGetId(dbDReader, 145);
                            if (mInvoiceDisplayNonAcc < 0)
                                mInvoiceDisplayNonAcc = 0;

                            mInvoiceDescAcc = dbDReader.GetString(146);
                            mInvoiceDescNonAcc = dbDReader.GetString(147);
                            mCRSAddress = db.SQLGetString(dbDReader, 148);
                            mMaxGuests = db.SQLGetId(dbDReader, 149);
                            
                            tmpStr = "";
                            tmpStr = db.SQLGetString(dbDReader, 150);
                            mLocation.AddRange(tmpStr.Split(','));

                            mVenueType = db.SQLGetString(dbDReader, 151);
                            mSinglesFrom = db.SQLGetDecimal(dbDReader, 152);
                            mDormsFrom = db.SQLGetDecimal(dbDReader, 153);
                            mSharingFrom = db.SQLGetDecimal(dbDReader, 154);
                            mChildPolicy = db.SQLGetString(dbDReader, 155);
                            mStarGrading = db.SQLGetId(dbDReader, 156);
                            mWebDescriptionShort = db.SQLGetString(dbDReader, 157);
                            mAttractions = db.SQLGetString(dbDReader, 158);
                            mEventsActivities = db.SQLGetString(dbDReader, 159);

                            tmpStr = "";
                            tmpStr = db.SQLGetString(dbDReader, 160);
                            mFacilitiesProvided.AddRange(tmpStr.Split(','));
                            
                            mLanguagesSpoken = db.SQLGetString(dbDReader, 161);
                            mDirections = db.SQLGetString(dbDReader, 162);
                            mWebCancellationPolicy = db.SQLGetString(dbDReader, 163);
                            mDistFromAirport = db.SQLGetString(dbDReader, 164);
                            mAirportName = db.SQLGetString(dbDReader, 165);
                            
                            tmpStr = "";
                            tmpStr = db.SQLGetString(dbDReader, 166);
                            mExtWebsites.AddRange(tmpStr.Split(','));

                            mMainImageID = db.SQLGetId(dbDReader, 167);
                            mSmallImageID = db.SQLGetId(dbDReader, 168);
                            mRoomsImageID = db.SQLGetId(dbDReader, 169);
                            mFacilitiesImageID = db.SQLGetId(dbDReader, 170);

                            mPrimaryTaxCode = dbDReader.IsDBNull(190) ? 1 : dbDReader.GetInt32(190);
                            mLongStayTaxCode = dbDReader.IsDBNull(191) ? 7 : dbDReader.GetInt32(191);

                            mGDCCharacter = db.SQLGetString(dbDReader, 192);

                            if (String.IsNullOrEmpty(mGDCCharacter))
                            {
                                mGDCCharacter = "D";
                            }
                            else
                            {
                                if (mGDCCharacter == "?")
                                    mGDCCharacter = "D";
                            }

                            mInvoiceDisplayPayExp = dbDReader.GetInt32(193);

                            mInvoiceSummarisePayExp = dbDReader.GetInt32(194);

                            mRecordInternetPayments = dbDReader.GetBoolean(195);
                            mAllowCheckOutWithBalance = dbDReader.GetBoolean(196);

                            if (!dbDReader.IsDBNull(197))
                                mCMSTimeArrive = dbDReader.GetString(197).Trim();
                            else
                                mCMSTimeArrive = "";

                            if (!dbDReader.IsDBNull(198))
                                mCMSTimeDepart = dbDReader.GetString(198).Trim();
                            else
                                mCMSTimeDepart = "";

                            mInvoiceDetailedAccConfDesc = dbDReader.GetBoolean(199);

                            mCMSStartMonday = dbDReader.GetBoolean(200);

                            mInvoiceFormat = dbDReader.GetInt32(201);

                            mForceTaxSelection = dbDReader.GetBoolean(202);

                            mShowSubTotals = dbDReader.GetBoolean(203);

                            mShowCustomHeader = dbDReader.GetBoolean(204);

                            mKeyCardHostName = db.SQLGetString(dbDReader, 205);

                            mKeyCardPortNumber = dbDReader.IsDBNull(206) ? 3015 : dbDReader.GetInt32(206);

                            mKeyCardUserGroup = db.SQLGetString(dbDReader, 207, "Guest");

                            mKeyCardUserType = db.SQLGetString(dbDReader, 208, "Guest");

                            mKeyCardLicenseCode = db.SQLGetString(dbDReader, 209, "KEYCARD_LICENSE_CODE");

                            mKeyCardApplicationName = db.SQLGetString(dbDReader, 210, "Lordalia");

                            mAutomateTransactionsAtDayEnd = dbDReader.GetBoolean(211);

                            mGenerateAllDays = dbDReader.GetBoolean(212);

                            mDepositAccomOnly = dbDReader.GetBoolean(213);

                            mConfDepositAccomConfOnly = dbDReader.GetBoolean(214);

                            mInvoiceSummarisePackagesByDay = dbDReader.GetBoolean(217);

                            mGenAccommFromRates = dbDReader.GetBoolean(218);
                            mContactDatabaseServer = db.SQLGetString(dbDReader, 220);
                            mContactDatabaseName = db.SQLGetString(dbDReader, 221);

                            mAddressWorkAddress = db.SQLGetString(dbDReader, 222);
                            mAddressWorkCity = db.SQLGetString(dbDReader, 223);
                            mAddressWorkProv = db.SQLGetString(dbDReader, 224);
                            mAddressWorkCode = db.SQLGetString(dbDReader, 225);
                            mAddressWorkCntryID = db.SQLGetId(dbDReader, 226);

                            mAddressPostalAddress = db.SQLGetString(dbDReader, 227);
                            mAddressPostalCity = db.SQLGetString(dbDReader, 228);
                            mAddressPostalProv = db.SQLGetString(dbDReader, 229);
                            mAddressPostalCode = db.SQLGetString(dbDReader, 230);
                            mAddressPostalCntryID = db.SQLGetId(dbDReader, 231);

                            mCompanyRegNo = db.SQLGetString(dbDReader, 232);
                            mVATRegNo = db.SQLGetString(dbDReader, 233);


                            mTelBusiness = db.SQLGetString(dbDReader, 234);
                            mTelAfterHours = db.SQLGetString(dbDReader, 235);
                            mTelFax = db.SQLGetString(dbDReader, 236);

                            mEmailManager = db.SQLGetString(dbDReader, 237);
                            mWebSite = db.SQLGetString(dbDReader, 238);

                            mCCardTypeID = db.SQLGetId(dbDReader, 239);
                            if (dbDReader.IsDBNull(240) == false)
                            {
                                mCCardNumber = dbDReader.GetString(240);
                            }
                            if (dbDReader.IsDBNull(241) == false)
                            {
                                mCCardHolderName = dbDReader.GetString(241);
                            }
                            if (dbDReader.IsDBNull(242) == false)
                            {
                                mCCardCVVCode = dbDReader.GetString(242);
                            }
                            if (dbDReader.IsDBNull(243) == false)
                            {
                                mCCardExpMonth = dbDReader.GetByte(243);
                            }
                            if (dbDReader.IsDBNull(244) == false)
                            {
                                mCCardExpYear = dbDReader.GetInt16(244);
                            }

                            mBankAccountTypeID = db.SQLGetId(dbDReader, 245);
                            mBankName = db.SQLGetString(dbDReader, 246);
                            mBankBranchName = db.SQLGetString(dbDReader, 247);
                            mBankBranchCode = db.SQLGetString(dbDReader, 248);
                            mBankAccountHolder = db.SQLGetString(dbDReader, 249);
                            mBankAccountNumber = db.SQLGetString(dbDReader, 250);
                            mBankSwiftCode = db.SQLGetString(dbDReader, 251);

                            mBlockPos = !dbDReader.IsDBNull(252) && dbDReader.GetBoolean(252);

                            mAccountNumber = db.SQLGetString(dbDReader, 253);
                            mConfDepositDue = dbDReader.GetInt16(254);

                            mCompanyName = db.SQLGetString(dbDReader, 255);
                            mMerchantNumber = db.SQLGetString(dbDReader, 256);

                            mEnforceOnlineModeOfTravel = dbDReader.GetBoolean(258);
                            mEnforceOnlineBusinessSource = dbDReader.GetBoolean(259);

                            mDefaultCountryID = dbDReader.GetInt32(260);
                            mDefaultTitleID = dbDReader.GetInt32(261);

                            mProtectInvoices = dbDReader.GetBoolean(262);

                            mForceCashupsBeforeDayEnd = dbDReader.GetBoolean(263);

                            mDayEndPaymentsByCaptureDate = dbDReader.GetBoolean(264);

                            mShowSummary = dbDReader.GetBoolean(265);
                            mLevyHeading = db.SQLGetString(dbDReader, 266, "Levy");

                            mSurveyEmailAddress = db.SQLGetString(dbDReader, 267);
                            mSurveyActive = dbDReader.GetBoolean(268);
                            mSurveyManualControl = dbDReader.GetBoolean(269);

                            mEnforceOnCheckIn = dbDReader.GetBoolean(270);

                            mDrawStockFromMainStorage = dbDReader.GetBoolean(271);

                            mVenueBackupSetting = db.SQLGetId(dbDReader, 272);
                            mLastBackupDate = db.SQLGetDateTime(dbDReader, 273);

                            mEnforceProvinceState = dbDReader.GetBoolean(274);

                            mInvoiceSummarisePackagesByReservation = dbDReader.GetBoolean(275);

                            mInvoiceSummarisePOSTrans = dbDReader.GetBoolean(276);

                            mBirthdayMessage = db.SQLGetString(dbDReader, 277);
                            mBirthdayEmailSubject = db.SQLGetString(dbDReader, 278);
                            mAnniversaryMessage = db.SQLGetString(dbDReader, 279);
                            mAnniversaryEmailSubject = db.SQLGetString(dbDReader, 280);

                            mSmallRemarksBox = dbDReader.GetBoolean(281);

                            mConvertCustomDocsPDF = dbDReader.GetBoolean(282);

                            mEstID = db.SQLGetId(dbDReader, 283);
                            meGuestSurvUID = db.SQLGetId(dbDReader, 284);
                            meGuestSurvPDW = db.SQLGetString(dbDReader, 285);

                            mManageByInvoiceControl = dbDReader.GetBoolean(286);
                            mZeroRatedTaxCode = dbDReader.IsDBNull(288) ? 0 : dbDReader.GetInt32(288);
                            mStandardAccommodationTaxCode = dbDReader.IsDBNull(289) ? 8 : dbDReader.GetInt32(289);
                            mBadDebtTaxCode = dbDReader.IsDBNull(290) ? 4 : dbDReader.GetInt32(290);

                            mAccountingSystem = db.SQLGetId(dbDReader, 291);
                            mUsePastelLiveSystem = dbDReader.GetBoolean(292);
                            mPastelGLSupplierCode = db.SQLGetString(dbDReader, 293);
                            mPastelGLSupplierDescription = db.SQLGetString(dbDReader, 294);
                            mPastelSupplierItemID = db.SQLGetId(dbDReader, 295);
                            mPastelSupplierTaxID = db.SQLGetId(dbDReader, 296);
                            mPastelCashSaleID = db.SQLGetId(dbDReader, 297);
                            mPastelCompanyID = db.SQLGetId(dbDReader, 298);
                            mPastelCreateItemID = db.SQLGetId(dbDReader, 299);
                            mPastelCustomerCatCash = db.SQLGetId(dbDReader, 300);
                            mPastelCustomerCatGuest = db.SQLGetId(dbDReader, 301);
                            mPastelCustomerCatCompany = db.SQLGetId(dbDReader, 302);

                            mAutomatedEmailMessage = db.SQLGetString(dbDReader, 303);

                            mPastelExludeSuppliersGRVs = dbDReader.GetBoolean(304);


                            mRevinateUsername = db.SQLGetString(dbDReader, 305);
                            mRevinatePassword = db.SQLGetString(dbDReader, 306);

                            mEverlyticAPIKey = db.SQLGetString(dbDReader, 307);
                            mEverlyticUserName = db.SQLGetString(dbDReader, 308);

                            mPostSummary = dbDReader.GetBoolean(309);
                            mPayNowID = db.SQLGetId(dbDReader, 310);
                            mPastelGuestControlID = db.SQLGetId(dbDReader, 311);

                            mDisallowUpgrade = dbDReader.GetBoolean(312);

                            mSageUserName = db.SQLGetString(dbDReader, 313);
                            mSagePassword = db.SQLGetString(dbDReader, 314);

                            mPastelAccommodationTaxItemID = dbDReader.IsDBNull(315) ? 0 : dbDReader.GetInt32(315);
                            mPastelZeroTaxItemID = dbDReader.IsDBNull(316) ? 0 : dbDReader.GetInt32(316);

                            mPastelExcludePayments = dbDReader.GetBoolean(317);
                            mPermitInHouseCheckedOutOnly = dbDReader.GetBoolean(318);

                            mKeyCardProviderID = dbDReader.GetInt32(319);

                            mIndemnityText = db.SQLGetString(dbDReader, 320);
                            mCMSAutomateAccomChg = dbDReader.GetBoolean(321);
                            mRequestBackup = dbDReader.GetBoolean(322);

                            mActivateForeignCurrency = dbDReader.GetBoolean(323);
                            mFixCommission = dbDReader.GetBoolean(325);


                            mGOAText = db.SQLGetString(dbDReader, 326);
                            mGOSMsgCellNo = db.SQLGetString(dbDReader, 327);
                            mLordalia_eGuestText = db.SQLGetString(dbDReader, 328);

                            mInvoicePackage = dbDReader.GetBoolean(329);
                            mProFormaPackage = dbDReader.GetBoolean(330);
                            mDepositPackage = dbDReader.GetBoolean(331);
                            mWaitlistPackage = dbDReader.GetBoolean(332);
                            mQuotationPackage = dbDReader.GetBoolean(333); 
                            mIgnoreDatesOnCheckInAppSearch = dbDReader.GetBoolean(334);

                            mPastelGLDepositCode = db.SQLGetString(dbDReader, 335);
                            mPastelGLDepositDescription = db.SQLGetString(dbDReader, 336);
                            mReplicateOptionsMaster = dbDReader.IsDBNull(337) ? 0 : dbDReader.GetInt32(337);
                            mReplicateOptionsSlave1 = dbDReader.IsDBNull(338) ? 0 : dbDReader.GetInt32(338);
                            mReplicateOptionsSlave2 = dbDReader.IsDBNull(339) ? 0 : dbDReader.GetInt32(339);
                            mCancellationPolicyConference = db.SQLGetString(dbDReader, 340);
                            mAdminFirstName = db.SQLGetString(dbDReader, 341);
                            mAdminLastName = db.SQLGetString(dbDReader, 342);
                            mWebCancellationPolicy2 = db.SQLGetString(dbDReader, 343);
                            mPetsPolicy = db.SQLGetString(dbDReader, 344);
                            mChildPolicy2 = db.SQLGetString(dbDReader, 345);
                            mGuestIdentification = dbDReader.GetBoolean(346);
                            mInformArrivalTime = dbDReader.GetBoolean(347);
                            mRenovation = dbDReader.GetBoolean(348);
                            mPayBeforeStay = dbDReader.GetBoolean(349);
                            mSecurityDeposit = dbDReader.GetBoolean(350);
                            mSecurityDepositAmount = db.SQLGetDecimal(dbDReader, 351);
                            mAirportCode = db.SQLGetString(dbDReader, 352);
                            mTransportPrice = db.SQLGetDecimal(dbDReader, 353);
                            mJourneyTime = db.SQLGetString(dbDReader, 354);
                            mTransportArranged = dbDReader.GetBoolean(355);
                            mTransportType = db.SQLGetString(dbDReader, 356);
                            mTattooRestriction = dbDReader.GetBoolean(357);
                            mRenovationFrom = db.SQLGetDateTime(dbDReader, 358);
                            mRenovationTo = db.SQLGetDateTime(dbDReader, 359);
                            mHasRestaurant = dbDReader.GetBoolean(360);
                            mBreakfastPrice = db.SQLGetDecimal(dbDReader, 361);
                            mReportServers = db.SQLGetString(dbDReader, 362);
                            mDefaultConferenceRateNameID = db.SQLGetId(dbDReader, 363);
                            mDefaultCMSCalenderView = dbDReader.IsDBNull(364) ? 1 : dbDReader.GetInt32(364);
                            
                            mEnforceOnlineMobileNo = dbDReader.GetBoolean(365);
                            mEnforceOnlineTelNo = dbDReader.GetBoolean(366);
                            mEnforceOnlineAddress = dbDReader.GetBoolean(367);
                            mEnforceOnlineNationality = dbDReader.GetBoolean(368);
                            mShowOnlineModeOfTravel = dbDReader.GetBoolean(369);
                            mShowOnlineBusinessSource = dbDReader.GetBoolean(370);
                            mShowOnlineMobileNo = dbDReader.GetBoolean(371);
                            mShowOnlineTelNo = dbDReader.GetBoolean(372);
                            mShowOnlineAddress = dbDReader.GetBoolean(373);
                            mShowOnlineNationality = dbDReader.GetBoolean(374);
                            mScaleEANCode = db.SQLGetId(dbDReader, 375);
                            mESDActive = dbDReader.GetBoolean(376);
                            mProformaFormat = dbDReader.GetInt32(377);
                            mQuotationFormat = dbDReader.GetInt32(378);
                            mWaitlistFormat = dbDReader.GetInt32(379);
                            mDepositFormat = dbDReader.GetInt32(380);

                            mWordInvoiceTemplate = db.SQLGetId(dbDReader, 381);
                            mWordProformaTemplate = db.SQLGetId(dbDReader, 382);
                            mWordDepositTemplate = db.SQLGetId(dbDReader, 383);
                            mWordQuotationTemplate = db.SQLGetId(dbDReader, 384);
                            mWordWaitlistTemplate = db.SQLGetId(dbDReader, 385);
                            mCalendarDisplay = db.SQLGetString(dbDReader, 386);
                            mServerNo = db.SQLGetId(dbDReader, 387);
                            mSingleGroupContact = dbDReader.GetBoolean(388);
                            mPastelExpensesCode = db.SQLGetString(dbDReader, 389);

                            mPermitActiveOutDayEnd = dbDReader.GetBoolean(390);

                            mForceDayEndDays = db.SQLGetId(dbDReader, 391);

                            mPastelExpensesDescription = db.SQLGetString(dbDReader, 392);

                            mPastelCOSCode = db.SQLGetString(dbDReader, 393);
                            mPastelCOSDescription = db.SQLGetString(dbDReader, 394);

                            IPAddress.TryParse(db.SQLGetString(dbDReader, 395), out mPOSRemoteRes.IPAddress);
                            mPOSRemoteRes.PostCasualSales = dbDReader.GetBoolean(396);

                            mPersonalInfoAuthText = db.SQLGetString(dbDReader, 397);
                            mMarketingAuthText = db.SQLGetString(dbDReader, 398);

                            mInvoiceSummarisePackagesByPax = dbDReader.GetBoolean(399);
                            mAutoCancelReservations = !dbDReader.IsDBNull(400) && dbDReader.GetBoolean(400);

                            if (!dbDReader.IsDBNull(401))
                            {
                                mBreakfastEndTime = dbDReader.GetString(401);
                            }
                            else
                                mBreakfastEndTime = "10:00:00";

                            if (!dbDReader.IsDBNull(402))
                            {
                                mLunchEndTime = dbDReader.GetString(402);
                            }
                            else
                                mLunchEndTime = "17:59:59";

                            if (!dbDReader.IsDBNull(403))
                            {
                                mDinnerStartTime = dbDReader.GetString(403);
                            }
                            else
                                mDinnerStartTime = "18:00:00";

                            if (!dbDReader.IsDBNull(404))
                            {
                                mDinnerEndTime = dbDReader.GetString(404);
                            }
                            else
                                mDinnerEndTime = "23:59:59";

                            mPostSummaryTotals = dbDReader.GetBoolean(405);

                            mPastelDebtorControlGuid = !dbDReader.IsDBNull(406) ? dbDReader.GetGuid(406) : Guid.Empty;
                            mPastelCashSaleGuid = !dbDReader.IsDBNull(407) ? dbDReader.GetGuid(407) : Guid.Empty;
                            mPastelAccommodationTaxItemCode = db.SQLGetString(dbDReader, 408);
                            mPastelSupplierItemGuid = !dbDReader.IsDBNull(409) ? dbDReader.GetGuid(409) : Guid.Empty;
                            mPastelCreateItemGuid = !dbDReader.IsDBNull(410) ? dbDReader.GetGuid(410) : Guid.Empty;
                            mBookingComVenueName = db.SQLGetString(dbDReader, 411);
                            
                            mSecurityDepositCollectMethod = db.SQLGetString(dbDReader, 412);
                            mSecurityDepositCollectWhen = db.SQLGetString(dbDReader, 413);
                            mSecurityDepositCollectNumDays = db.SQLGetId(dbDReader, 414);
                            mSecurityDepositReturnMethod = db.SQLGetString(dbDReader, 415);
                            mSecurityDepositReturnWhen = db.SQLGetString(dbDReader, 416);

                            mEnforceOnlineIDPassport = dbDReader.GetBoolean(417);
                            mShowOnlineIDPassport = dbDReader.GetBoolean(418);

                            mPastelPayoutSuppAccountID = db.SQLGetId(dbDReader, 419);

                            AllowDuplicateKeyCards = dbDReader.GetBoolean(420);

                            ShowRatePDF = dbDReader.GetBoolean(421);

                            PayGateCompanyID = db.SQLGetLongId(dbDReader, 422);
                            PayGatePassword = db.SQLGetString(dbDReader, 423);
                            mCMSAutomateConfChg = dbDReader.GetBoolean(424);

                            ZapperMerchantID = db.SQLGetLongId(dbDReader, 425);
                            ZapperIP = db.SQLGetString(dbDReader, 426);
                            ZapperPort = db.SQLGetId(dbDReader, 427);
                            ZapperToken = (dbDReader.IsDBNull(428) ? Guid.Empty : dbDReader.GetGuid(428));
                            ZapperKey = (dbDReader.IsDBNull(429) ? Guid.Empty : dbDReader.GetGuid(429));
                            ZapperCurrencyID = db.SQLGetId(dbDReader, 430);
                            ZapperSiteID = db.SQLGetLongId(dbDReader, 431);

                            AutoMoveTempBookings = dbDReader.GetBoolean(432);


                            mAllocateSupervisorPaymentsToWaiter = dbDReader.GetBoolean(433);

                            BDCReviewUserID = db.SQLGetId(dbDReader, 434);
                            ReviewTotalScore = dbDReader.IsDBNull(435) ? 0 : (float)dbDReader.GetValue(435);
                            ReviewCleanScore = dbDReader.IsDBNull(436) ? 0 : (float)dbDReader.GetValue(436);
                            ReviewLocationScore = dbDReader.IsDBNull(437) ? 0 : (float)dbDReader.GetValue(437);
                            ReviewComfortScore = dbDReader.IsDBNull(438) ? 0 : (float)dbDReader.GetValue(438);
                            ReviewValueScore = dbDReader.IsDBNull(439) ? 0 : (float)dbDReader.GetValue(439);

                            PreventNonZeroCutCard = dbDReader.GetBoolean(440);

                            mEmployeeDoNotify = !dbDReader.IsDBNull(441) && dbDReader.GetBoolean(441);
                            mEmployeeNotifyID = dbDReader.IsDBNull(442) ? -1 : db.SQLGetId(dbDReader, 442);
                            mAutoSendAccomConfirmation = !dbDReader.IsDBNull(443) && dbDReader.GetBoolean(443);
                            mAutoSendConfConfirmation = !dbDReader.IsDBNull(444) && dbDReader.GetBoolean(444);
                            mAutoInvoiceBanking = !dbDReader.IsDBNull(445) && dbDReader.GetBoolean(445);
                            mAutoInvoicePackage = !dbDReader.IsDBNull(446) && dbDReader.GetBoolean(446);
                            mAutoInvoiceCancel = !dbDReader.IsDBNull(447) && dbDReader.GetBoolean(447);

                            mBookingcomMessage = dbDReader.IsDBNull(448) ? "" : db.SQLGetString(dbDReader, 448);
                            mConfirmGuestDocumentID = dbDReader.IsDBNull(449) ? -1 : db.SQLGetId(dbDReader, 449);
                            mConfirmCompanyDocumentID = dbDReader.IsDBNull(450) ? -1 : db.SQLGetId(dbDReader, 450);
                            mConfirmGroupGuestDocumentID = dbDReader.IsDBNull(451) ? -1 : db.SQLGetId(dbDReader, 451);
                            mConfirmGroupCompanyDocumentID = dbDReader.IsDBNull(452) ? -1 : db.SQLGetId(dbDReader, 452);
                            mDoAutoSendDocs = !dbDReader.IsDBNull(453) && dbDReader.GetBoolean(453);
                            mOnlineReservationText = dbDReader.IsDBNull(454) ? "" : db.SQLGetString(dbDReader, 454);
                            mManualReservationText = dbDReader.IsDBNull(455) ? "" : db.SQLGetString(dbDReader, 455);

                            SaveCancelAsNoShow = !dbDReader.IsDBNull(456) && dbDReader.GetBoolean(456);

                            ESDDeviceID = db.SQLGetId(dbDReader, 457);
                            ESDHostName = dbDReader.IsDBNull(458) ? "" : db.SQLGetString(dbDReader, 458);
                            ESDPort = db.SQLGetId(dbDReader, 459);
                            ESDPosSerialNumber = dbDReader.IsDBNull(460) ? "" : db.SQLGetString(dbDReader, 460);
                            ESDPosVendor = dbDReader.IsDBNull(461) ? "" : db.SQLGetString(dbDReader, 461);
                            ESDStartDate = db.SQLGetDateTime(dbDReader, 462);
                            ESDTerminalID = dbDReader.IsDBNull(463) ? "" : db.SQLGetString(dbDReader, 463);


                            mCheckInEmailSubject = dbDReader.IsDBNull(464) ? "" : db.SQLGetString(dbDReader, 464);
                            mCheckInEmailSMSBody = dbDReader.IsDBNull(465) ? "" : db.SQLGetString(dbDReader, 465);

                            mCurrencyNumber = !dbDReader.IsDBNull(466) ? dbDReader.GetInt32(466) : 710;
                            mCurrencySymbol = SdlCache.CurrencyCodes.GetSymbol(mCurrencyNumber);

                            mForeignCurrencyID = db.SQLGetId(dbDReader, 467);

                            mPreOrderProductsOnCheckInApp = !dbDReader.IsDBNull(468) && dbDReader.GetBoolean(468);
                            mPreCheckInMessage = dbDReader.IsDBNull(469) ? "" : db.SQLGetString(dbDReader, 469);
                            mEnforcePhotoMessage = dbDReader.IsDBNull(470) ? "" : db.SQLGetString(dbDReader, 470);
                            mEnforceImageMessage = dbDReader.IsDBNull(471) ? "" : db.SQLGetString(dbDReader, 471);
                            mPhotoButtonText = dbDReader.IsDBNull(472) ? "" : db.SQLGetString(dbDReader, 472);
                            mAttachPhotoButtonText = dbDReader.IsDBNull(473) ? "" : db.SQLGetString(dbDReader, 473);

                            result = true;
                        }
                    }

                    if (mConfInvoiceSetup == null)
                        mConfInvoiceSetup = new ConfInvoiceSetupClass();
                    mConfInvoiceSetup.Load();

                    if (ShareContactDatabase())
                    {
                        try
                        {
                            sqlStmt = "SELECT " +
                                      "ContactText1,ContactText2 " +
                                      "FROM " + SdlCache.GetSharedTableName("SdVenues") +
                                      " WHERE SdVenues.VenueID>0";

                            db.CreateCommand(sqlStmt);
                            using (DbDataReader dReader = db.ExecuteReader())
                            {
                                if (dReader.Read())
                                {
                                    if (dReader.IsDBNull(0) == false)
                                    {
                                        mContactText1 = dReader.GetString(0);
                                    }
                                    else
                                        mContactText1 = "ContactText1";

                                    if (dReader.IsDBNull(1) == false)
                                    {
                                        mContactText2 = dReader.GetString(1);
                                    }
                                    else
                                        mContactText2 = "ContactText2";

                                }
                            }
                        }
                        catch (Exception sge)
                        {
                            Utils.WriteLog(sge, Utils.LogType.ErrorImportant);
                        }
                    }
                }

            }
            catch (Exception Ex)
            {
                Utils.WriteLog(Ex, Utils.LogType.ErrorImportant);
                throw new Exception("Could not load details for VenueID=" + mVenueID.ToString(), Ex);
            }

            return result;
        }
    }
}
