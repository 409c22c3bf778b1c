CREATE TABLE dbo.SdReservations (
	ReservationID int NOT NULL PRIMARY KEY,
	ProductID int,
	RateNameID int,
	Adults smallint NOT NULL DEFAULT 0,
	Child1 smallint NOT NULL DEFAULT 0,
	Child2 smallint NOT NULL DEFAULT 0,
	Child3 smallint NOT NULL DEFAULT 0,
	Conf_ReservationID int,
	CustomRateID int,
	DateArrival datetime NOT NULL DEFAULT '1900-01-01',
	DateDepart datetime NOT NULL DEFAULT '1900-01-01',
	IsConfRoom bit NOT NULL DEFAULT 0,
	Group_ReservationID int,
	ChargeMaster bit NOT NULL DEFAULT 0,
	Agent_AccountID int,
	TempStorage bit NOT NULL DEFAULT 0,
	IsActive bit,
	ReservationStatusID int,
	NoShow bit,
	VenueID int,
	Is24Hours bit,
	StartTime nvarchar(255),
	EndTime nvarchar(255),
	WebResNumber nvarchar(255),
	IsConference bit NOT NULL DEFAULT 0,
	ETA nvarchar(255),
	ETD nvarchar(255),
	GroupName nvarchar(255),
	UserField1 nvarchar(255),
	UserField3 nvarchar(255),
	ReservationText3ID int,
	Remarks nvarchar(max),
	BalanceGuest decimal(18,4),
	BalanceCompany decimal(18,4),
	Responsible_UserID int,
	MarketCategoryID int,
	ReservationReasonID int,
	ReservationTypeID int,
	ReferalID int,
	Other_AccountID int,
	Account_ContactID int,
	IntTourOperatorID int,
	Voucher nvarchar(255),
	CRSFolio int,
	ChannelID int,
	FromVenueID int,
	FromOwnWebsite bit,
	IsTentative bit,
	CancelDate datetime,
	CancelReason nvarchar(255),
	Cancel_UserID int,
	UserID int,
	DateCreated datetime,
	ContactID int
)
GO
CREATE TABLE dbo.SdContacts (
	ContactID int NOT NULL PRIMARY KEY,
	FirstName nvarchar(255),
	LastName nvarchar(255),
	CountryID int,
	EmailAddress nvarchar(255),
	TelNumberCell nvarchar(255),
	TelNumberWork nvarchar(255),
	TelNumberHome nvarchar(255),
	AddressPostalProv nvarchar(255),
	AddressPostalCity nvarchar(255),
	AddressHomeCity nvarchar(255),
	CarRegistration1 nvarchar(255),
	CarRegistration2 nvarchar(255),
	ContactText1ID int,
	ContactText2ID int
)
GO
CREATE TABLE dbo.SdTransactions (
	TransactionID int NOT NULL PRIMARY KEY,
	ProductID int,
	Amount decimal(18,4),
	Cancel_TransactionID int,
	TransferedFrom_ReservationID int,
	SalesReconID int,
	DateEffective datetime,
	StockUpdated bit,
	IsPOSPrinted bit,
	CategoryID int,
	CreditNote_InvoiceID int,
	POSTerminalIDs nvarchar(255),
	ExpenseTypeID int,
	PaymentTypeID int,
	BankDate datetime,
	Quantity smallint,
	TaxTypeID int,
	Tax1 decimal(18,4),
	UnitPrice decimal(18,4),
	Tax1Perc float,
	Tax1_TaxID int,
	DateCreated datetime,
	Comments nvarchar(max),
	AccountID int,
	ContactID int,
	LevyID int,
	ReservationID int,
	MonthEndID int,
	Pastel_ExportID int,
	Conf_ReservationID int,
	VenueID int,
	UserID int,
	Change_UserID int,
	ChangeReason nvarchar(255),
	DateChanged datetime,
	IsCashSale bit,
	Package_RateNameID int,
	LevySource_TransactionID int,
	CRS_TransactionID int,
	WriteOff_InvoiceID int,
	DebtorsDayEnd int,
	InHouseDayEnd int
)
GO
CREATE TABLE dbo.SdlProducts (
	ProductID int NOT NULL PRIMARY KEY,
	ProductTypeID int,
	StockItem bit,
	LocationID int,
	IsActive bit,
	IsHidden bit,
	DispSequence int,
	VenueID int,
	Name nvarchar(255),
	Description nvarchar(255),
	Postings nvarchar(max),
	MealCategoryID int,
	SubCategoryID int,
	CanBePurchased bit,
	NeverSold bit,
	ProductStatusID int,
	Price decimal(18,4)
)
GO
CREATE TABLE dbo.SdAccounts (
	AccountID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	AccountNumber nvarchar(255),
	AccountTypeID int,
	ContactID int
)
GO
CREATE TABLE dbo.SdUsers (
	UserID int NOT NULL PRIMARY KEY,
	Username nvarchar(255),
	Lastname nvarchar(255),
	Firstname nvarchar(255),
	IsActive bit,
	IsSuperUser bit,
	TimeAndAttendance bit,
	PerHourRate decimal(18,2)
)
GO
CREATE TABLE dbo.SdlProductTypes (
	ProductTypeID int NOT NULL PRIMARY KEY,
	ProductTypeType int,
	IsMiniBar bit,
	VenueID int,
	Is24Hours bit,
	IsActive bit,
	Description nvarchar(255),
	Name nvarchar(255)
)
GO
CREATE TABLE dbo.SdVenues (
	VenueID int NOT NULL PRIMARY KEY,
	AccountID int,
	Name nvarchar(255),
	TimeArrive nvarchar(255),
	TimeDepart nvarchar(255),
	DepositPercentage real,
	DepositDays smallint,
	RoundAccAmnts bit NOT NULL DEFAULT 0,
	ExpiryValue nvarchar(255),
	MayRun int,
	CurrencySymbol nvarchar(255),
	NumberOfRooms int,
	NumberOfSites int,
	NumberOfWorkstations int,
	SupportType nvarchar(255),
	Version nvarchar(255),
	IsRental bit,
	AmountAcquired decimal(18,4),
	SupportRemarks nvarchar(max),
	AllocationDays tinyint NOT NULL DEFAULT 0,
	ForceDeposit bit NOT NULL DEFAULT 0,
	ForceDepositPayment bit NOT NULL DEFAULT 0,
	TomsaPercentage real NOT NULL DEFAULT 0,
	TomsaDisplay bit NOT NULL DEFAULT 0,
	YearEnd tinyint NOT NULL DEFAULT 0,
	ExportPath nvarchar(255),
	Child1Text nvarchar(max),
	Child2Text nvarchar(max),
	Child3Text nvarchar(max),
	UserLabel nvarchar(255),
	LinesToSkip tinyint NOT NULL DEFAULT 0,
	PrintStdHeader bit NOT NULL DEFAULT 0,
	AutomateTransactions bit NOT NULL DEFAULT 0,
	RateIncludeTomsa bit NOT NULL DEFAULT 0,
	Logo_ImageID int,
	Brochure_ImageID int,
	Map_ImageID int,
	Watermark_ImageID int,
	PromptReason bit NOT NULL DEFAULT 0,
	RateNameID int,
	WebService nvarchar(255),
	WebPortNo int,
	WebCheckIPDelay int,
	WebPingHostDelay int,
	WebCGUIDno uniqueidentifier,
	WebVGUIDno uniqueidentifier,
	WebDescription nvarchar(max),
	CommAutomate bit NOT NULL DEFAULT 0,
	CommOnInvoice bit NOT NULL DEFAULT 0,
	CommOnAccomOnly bit NOT NULL DEFAULT 0,
	PromptCashup bit NOT NULL DEFAULT 0,
	ProtectReports bit NOT NULL DEFAULT 0,
	UserField1Label nvarchar(255),
	UserField2Label nvarchar(255),
	UserField3Label nvarchar(255),
	InvoiceSummarisePackages bit NOT NULL DEFAULT 0,
	InvoiceExclLevyFromPackage bit NOT NULL DEFAULT 0,
	InvoiceShowRateNameAcc bit NOT NULL DEFAULT 0,
	TimeDayEnd nvarchar(255),
	ShowUserTasks bit NOT NULL DEFAULT 0,
	IsLite bit NOT NULL DEFAULT 0,
	ResetReserColor bit NOT NULL DEFAULT 0,
	ConfDepositPercentage real NOT NULL DEFAULT 0,
	ConfPaymentPercentage real NOT NULL DEFAULT 0,
	ConfPaymentDays smallint NOT NULL DEFAULT 0,
	BOSinRES bit NOT NULL DEFAULT 0,
	Latitude float,
	Longitude float,
	InvoiceShowRateNameNonAcc bit NOT NULL DEFAULT 0,
	IsTrail bit NOT NULL DEFAULT 0,
	BOSinCMS bit NOT NULL DEFAULT 0,
	SuppOpt1 bit NOT NULL DEFAULT 0,
	ReserSkin tinyint NOT NULL DEFAULT 0,
	SrvPortNo int NOT NULL DEFAULT 0,
	Int_UserID int,
	TentativeText nvarchar(max),
	ResResponsibleText nvarchar(max),
	ForceRateAsk bit NOT NULL DEFAULT 0,
	ActiveOutsInPOS bit NOT NULL DEFAULT 0,
	PrintNotePad bit NOT NULL DEFAULT 0,
	UseDebtors bit NOT NULL DEFAULT 0,
	WlistAsQuotes bit NOT NULL DEFAULT 0,
	DepositDateType int NOT NULL DEFAULT 0,
	DepositAccType int NOT NULL DEFAULT 0,
	DepositLessComm bit NOT NULL DEFAULT 0,
	CancelResWithPayments bit NOT NULL DEFAULT 0,
	AllowTransEditAny bit NOT NULL DEFAULT 0,
	AllowTransReverseAny bit NOT NULL DEFAULT 0,
	AllowInvoiceCancel bit NOT NULL DEFAULT 0,
	UseProductTypeRate bit,
	InvoiceSummariseAcc int NOT NULL DEFAULT 0,
	VenueSupport nvarchar(255),
	PastelCatagory tinyint NOT NULL DEFAULT 0,
	ContactText1 nvarchar(255),
	ContactText2 nvarchar(255),
	UseOLDDocs bit NOT NULL DEFAULT 0,
	UseHTMLInvoices bit NOT NULL DEFAULT 0,
	CancellationPolicy nvarchar(max),
	InvoiceMessage nvarchar(max),
	ProFormaMessage nvarchar(max),
	DepositMessage nvarchar(max),
	WaitlistMessage nvarchar(max),
	QuotationMessage nvarchar(max),
	InvoiceHeader nvarchar(max),
	ProFormaHeader nvarchar(max),
	DepositHeader nvarchar(max),
	WaitlistHeader nvarchar(max),
	QuotationHeader nvarchar(max),
	InvoiceBanking bit NOT NULL DEFAULT 0,
	ProFormaBanking bit NOT NULL DEFAULT 0,
	DepositBanking bit NOT NULL DEFAULT 0,
	WaitlistBanking bit NOT NULL DEFAULT 0,
	QuotationBanking bit NOT NULL DEFAULT 0,
	InvoiceCancel bit NOT NULL DEFAULT 0,
	ProFormaCancel bit NOT NULL DEFAULT 0,
	DepositCancel bit NOT NULL DEFAULT 0,
	WaitlistCancel bit NOT NULL DEFAULT 0,
	QuotationCancel bit NOT NULL DEFAULT 0,
	CheckOutWithoutInvoice bit NOT NULL DEFAULT 0,
	AllowSMSWebservice bit NOT NULL DEFAULT 0,
	InvoiceSummariseNonAcc int NOT NULL DEFAULT 0,
	InvoiceDisplayAcc int NOT NULL DEFAULT 0,
	WordTemplate int,
	CRSTimerSpeed int,
	CRSActive bit NOT NULL DEFAULT 0,
	Reservation_RateNameID int,
	PastelDebtorControlAccount nvarchar(255),
	PastelGuestControlAccount nvarchar(255),
	EnforceContactText1 bit NOT NULL DEFAULT 0,
	EnforceContactText2 bit NOT NULL DEFAULT 0,
	EnforceBussinessSource bit NOT NULL DEFAULT 0,
	EnforceCarReg1 bit NOT NULL DEFAULT 0,
	EnforceEmail bit NOT NULL DEFAULT 0,
	EnforceFax bit NOT NULL DEFAULT 0,
	EnforceFname bit NOT NULL DEFAULT 0,
	EnforceLname bit NOT NULL DEFAULT 0,
	EnforceMobile bit NOT NULL DEFAULT 0,
	EnforceNationality bit NOT NULL DEFAULT 0,
	EnforceReason bit NOT NULL DEFAULT 0,
	EnforceReservationText1 bit NOT NULL DEFAULT 0,
	EnforceReservationText2 bit NOT NULL DEFAULT 0,
	EnforceReservationText3 bit NOT NULL DEFAULT 0,
	EnforceReservationText4 bit NOT NULL DEFAULT 0,
	EnforceType bit NOT NULL DEFAULT 0,
	EnforceVoucherNumber bit NOT NULL DEFAULT 0,
	EnforceTelNo bit NOT NULL DEFAULT 0,
	InvoiceDisplayNonAcc int,
	InvoiceDescAcc nvarchar(255) NOT NULL DEFAULT '',
	InvoiceDescNonAcc nvarchar(255) NOT NULL DEFAULT '',
	CRSAddress nvarchar(255),
	MaxGuests int,
	Location nvarchar(255),
	VenueType nvarchar(255),
	SinglesFrom decimal(18,4),
	DormsFrom decimal(18,4),
	SharingFrom decimal(18,4),
	ChildPolicy nvarchar(max),
	StarGrading int,
	WebDescriptionShort nvarchar(max),
	Attractions nvarchar(max),
	EventsActivities nvarchar(max),
	FacilitiesProvided nvarchar(max),
	LanguagesSpoken nvarchar(255),
	Directions nvarchar(max),
	WebCancellationPolicy nvarchar(max),
	DistFromAirport nvarchar(255),
	AirportName nvarchar(255),
	ExtWebsites nvarchar(max),
	Main_ImageID int,
	Small_ImageID int,
	Rooms_ImageID int,
	Facilities_ImageID int,
	WebsiteBackgroundColorR int,
	WebsiteBackgroundColorG int,
	WebsiteBackgroundColorB int,
	WebsiteVenueNameColorR int,
	WebsiteVenueNameColorG int,
	WebsiteVenueNameColorB int,
	WebsitePanelColorR int,
	WebsitePanelColorG int,
	WebsitePanelColorB int,
	WebsitePanelFontColorR int,
	WebsitePanelFontColorG int,
	WebsitePanelFontColorB int,
	WebsiteGridHeaderColorR int,
	WebsiteGridHeaderColorG int,
	WebsiteGridHeaderColorB int,
	WebsiteGridHeaderFontColorR int,
	WebsiteGridHeaderFontColorG int,
	WebsiteGridHeaderFontColorB int,
	CRSFullControl bit,
	PrimaryTaxCode int,
	LongStayTaxCode int,
	GDCCharacter nvarchar(255),
	InvoiceDisplayPayExp int NOT NULL DEFAULT 0,
	InvoiceSummarisePayExp int NOT NULL DEFAULT 0,
	RecordInternetPayments bit NOT NULL DEFAULT 0,
	AllowCheckOutWithoutPayments bit NOT NULL DEFAULT 0,
	CMSTimeArrive nvarchar(255),
	CMSTimeDepart nvarchar(255),
	InvoiceDetailedConfAccDesc bit NOT NULL DEFAULT 0,
	CMSStartMonday bit NOT NULL DEFAULT 0,
	InvoiceFormat int NOT NULL DEFAULT 0,
	ForceTaxSelection bit NOT NULL DEFAULT 0,
	ShowSubTotals bit NOT NULL DEFAULT 0,
	ShowCustomHeader bit NOT NULL DEFAULT 0,
	KeyCardHostName nvarchar(255),
	KeyCardPortNumber int,
	KeyCardUserGroup nvarchar(255),
	KeyCardUserType nvarchar(255),
	KeyCardLicenseCode nvarchar(255),
	KeyCardApplicationName nvarchar(255),
	AutomateTransactionsAtDayEnd bit NOT NULL DEFAULT 0,
	GenerateAllDays bit NOT NULL DEFAULT 0,
	DepositAccomOnly bit NOT NULL DEFAULT 0,
	ConfDepositAccomConfOnly bit NOT NULL DEFAULT 0,
	ActivateSurveyInterface bit,
	AllowCRSHistory bit,
	InvoiceSummarisePackagesByDay bit NOT NULL DEFAULT 0,
	GenAccommFromRates bit NOT NULL DEFAULT 0,
	ActivateMajesticInterface bit,
	ContactDatabaseServer nvarchar(255),
	ContactDatabaseName nvarchar(255),
	AddressWorkAddress nvarchar(255),
	AddressWorkCity nvarchar(255),
	AddressWorkProv nvarchar(255),
	AddressWorkCode nvarchar(255),
	AddressWorkCntryID int,
	AddressPostalAddress nvarchar(255),
	AddressPostalCity nvarchar(255),
	AddressPostalProv nvarchar(255),
	AddressPostalCode nvarchar(255),
	AddressPostalCntryID int,
	CompanyRegNo nvarchar(255),
	VATRegNo nvarchar(255),
	TelBusiness nvarchar(255),
	TelAfterHours nvarchar(255),
	TelFax nvarchar(255),
	EmailManager nvarchar(255),
	WebSite nvarchar(255),
	CCardTypeID int,
	CCardNumber nvarchar(255),
	CCardHolderName nvarchar(255),
	CCardCVVCode nvarchar(255),
	CCardExpMonth tinyint,
	CCardExpYear smallint,
	BankAccountTypeID int,
	BankName nvarchar(255),
	BankBranchName nvarchar(255),
	BankBranchCode nvarchar(255),
	BankAccountHolder nvarchar(255),
	BankAccountNumber nvarchar(255),
	BankSwiftCode nvarchar(255),
	BlockPos bit,
	AccountNumber nvarchar(255),
	ConfDepositDays smallint NOT NULL DEFAULT 0,
	CompanyName nvarchar(255),
	MerchantNumber nvarchar(255),
	Font nvarchar(255),
	EnforceOnlineModeOfTravel bit NOT NULL DEFAULT 0,
	EnforceOnlineBusinessSource bit NOT NULL DEFAULT 0,
	DefaultCountryID int NOT NULL DEFAULT 0,
	DefaultTitleID int NOT NULL DEFAULT 0,
	ProtectInvoices bit NOT NULL DEFAULT 0,
	ForceCashupsBeforeDayEnd bit NOT NULL DEFAULT 0,
	DayEndPaymentsByCaptureDate bit NOT NULL DEFAULT 0,
	ShowSummary bit NOT NULL DEFAULT 0,
	LevyHeading nvarchar(255),
	SurveyEmailAddress nvarchar(255),
	SurveyActive bit NOT NULL DEFAULT 0,
	SurveyManualControl bit NOT NULL DEFAULT 0,
	EnforceOnCheckIn bit NOT NULL DEFAULT 0,
	DrawStockFromMainStorage bit NOT NULL DEFAULT 0,
	BackupSetting int,
	LastBackupDate datetime,
	EnforceProvinceState bit NOT NULL DEFAULT 0,
	InvSummarisePackagesByReservation bit NOT NULL DEFAULT 0,
	InvoiceSummarisePOSTrans bit NOT NULL DEFAULT 0,
	BirthdayMessage nvarchar(max),
	BirthdayEmailSubject nvarchar(255),
	AnniversaryMessage nvarchar(max),
	AnniversaryEmailSubject nvarchar(255),
	SmallRemarks bit NOT NULL DEFAULT 0,
	ConvertCustomDocsPDF bit NOT NULL DEFAULT 0,
	EstID int,
	eGuestSurvUID int,
	eGuestSurvPDW nvarchar(255),
	ManageByInvoiceControl bit NOT NULL DEFAULT 0,
	NonAccommodationTaxCode int,
	ZeroRatedTaxCode int,
	StandardAccommodationTaxCode int,
	BadDebtTaxCode int,
	AccountingSystemType int,
	Pastel_Live bit NOT NULL DEFAULT 0,
	PastelGLSupplierCode nvarchar(255),
	PastelGLSupplierDescription nvarchar(255),
	PastelSupplierItemID int,
	PastelSupplierTaxID int,
	PastelCashSaleID int,
	PastelCompanyID int,
	PastelCreateItemID int,
	PastelCustomerCatCash int,
	PastelCustomerCatGuest int,
	PastelCustomerCatCompany int,
	AutomatedEmailMessage nvarchar(max),
	PastelExludeSuppliersGRVs bit NOT NULL DEFAULT 0,
	RevinateUsername nvarchar(255),
	RevinatePassword nvarchar(255),
	EverlyticAPIKey nvarchar(255),
	EverlyticUserName nvarchar(255),
	PostSummary bit NOT NULL DEFAULT 0,
	PayNowID int,
	PastelGuestControlID int,
	DisallowUpgrade bit NOT NULL DEFAULT 0,
	SageUserName nvarchar(255),
	SagePassword nvarchar(255),
	PastelAccommodationTaxItemID int,
	PastelZeroTaxItemID int,
	PastelExcludePayments bit NOT NULL DEFAULT 0,
	PermitInHouseCheckedOutOnly bit NOT NULL DEFAULT 0,
	KeyCardProvider int NOT NULL DEFAULT 0,
	IndemnityText nvarchar(max),
	CMSAutomateAccomChg bit NOT NULL DEFAULT 0,
	RequestBackup bit NOT NULL DEFAULT 0,
	ActivateForeignCurrency bit NOT NULL DEFAULT 0,
	AlternativeCurrencyName nvarchar(255),
	FixCommission bit NOT NULL DEFAULT 0,
	GOAText nvarchar(max),
	GOSMsgCellNo nvarchar(255),
	eGuestText nvarchar(max),
	InvoicePackage bit NOT NULL DEFAULT 0,
	ProFormaPackage bit NOT NULL DEFAULT 0,
	DepositPackage bit NOT NULL DEFAULT 0,
	WaitlistPackage bit NOT NULL DEFAULT 0,
	QuotationPackage bit NOT NULL DEFAULT 0,
	IgnoreDatesOnCheckInAppSearch bit NOT NULL DEFAULT 0,
	PastelGLDepositCode nvarchar(255),
	PastelGLDepositDescription nvarchar(255),
	ReplicateOptionsMaster int,
	ReplicateOptionsSlave1 int,
	ReplicateOptionsSlave2 int,
	CancellationPolicyConference nvarchar(max),
	AdminFirstName nvarchar(255),
	AdminLastName nvarchar(255),
	WebCancellationPolicy2 nvarchar(max),
	PetsPolicy nvarchar(max),
	ChildPolicy2 nvarchar(max),
	GuestIdentification bit NOT NULL DEFAULT 0,
	InformArrivalTime bit NOT NULL DEFAULT 0,
	Renovation bit NOT NULL DEFAULT 0,
	PayBeforeStay bit NOT NULL DEFAULT 0,
	SecurityDeposit bit NOT NULL DEFAULT 0,
	SecurityDepositAmount decimal(18,4),
	AirportCode nvarchar(255),
	TransportPrice decimal(18,4),
	JourneyTime nvarchar(255),
	TransportArranged bit NOT NULL DEFAULT 0,
	TransportType nvarchar(255),
	TattooRestriction bit NOT NULL DEFAULT 0,
	RenovationFrom datetime,
	RenovationTo datetime,
	HasRestaurant bit NOT NULL DEFAULT 0,
	BreakfastPrice decimal(18,4),
	ReportServers nvarchar(max),
	Conference_RateNameID int,
	DefaultCMSCalenderView int,
	EnforceOnlineMobileNo bit NOT NULL DEFAULT 0,
	EnforceOnlineTelNo bit NOT NULL DEFAULT 0,
	EnforceOnlineAddress bit NOT NULL DEFAULT 0,
	EnforceOnlineNationality bit NOT NULL DEFAULT 0,
	ShowOnlineModeOfTravel bit NOT NULL DEFAULT 0,
	ShowOnlineBusinessSource bit NOT NULL DEFAULT 0,
	ShowOnlineMobileNo bit NOT NULL DEFAULT 0,
	ShowOnlineTelNo bit NOT NULL DEFAULT 0,
	ShowOnlineAddress bit NOT NULL DEFAULT 0,
	ShowOnlineNationality bit NOT NULL DEFAULT 0,
	Scale_EAN_Code int,
	ESDActive bit NOT NULL DEFAULT 0,
	ProformaFormat int NOT NULL DEFAULT 0,
	QuotationFormat int NOT NULL DEFAULT 0,
	WaitlistFormat int NOT NULL DEFAULT 0,
	DepositFormat int NOT NULL DEFAULT 0,
	WordInvoiceTemplate int,
	WordProformaTemplate int,
	WordDepositTemplate int,
	WordQuotationTemplate int,
	WordWaitlistTemplate int,
	CalendarDisplay nvarchar(255),
	ServerNo int,
	SingleGroupContact bit NOT NULL DEFAULT 0,
	PastelExpensesCode nvarchar(255),
	PermitActiveOutDayEnd bit NOT NULL DEFAULT 0,
	ForceDayEndDays int,
	PastelExpensesDescription nvarchar(255),
	PastelCOSCode nvarchar(255),
	PastelCOSDescription nvarchar(255),
	POSRemoteResIP nvarchar(255),
	POSRemoteResPostCasualSales bit NOT NULL DEFAULT 0,
	PersonalInfoAuthText nvarchar(max),
	MarketingAuthText nvarchar(max),
	InvoiceSummarisePackagesByPax bit NOT NULL DEFAULT 0,
	AutoCancelReservations bit,
	BreakfastEndTime nvarchar(255),
	LunchEndTime nvarchar(255),
	DinnerStartTime nvarchar(255),
	DinnerEndTime nvarchar(255),
	PostSummaryTotals bit NOT NULL DEFAULT 0,
	PastelDebtorControlGuid uniqueidentifier,
	PastelCashSaleGuid uniqueidentifier,
	PastelAccommodationTaxItemCode nvarchar(255),
	PastelSupplierItemGuid uniqueidentifier,
	PastelCreateItemGuid uniqueidentifier,
	BookingComVenueName nvarchar(255),
	SecurityDepositCollectMethod nvarchar(255),
	SecurityDepositCollectWhen nvarchar(255),
	SecurityDepositCollectNumDays int,
	SecurityDepositReturnMethod nvarchar(255),
	SecurityDepositReturnWhen nvarchar(255),
	EnforceOnlineIDPassport bit NOT NULL DEFAULT 0,
	ShowOnlineIDPassport bit NOT NULL DEFAULT 0,
	PastelPayoutSuppAccountID int,
	AllowDuplicateKeyCards bit NOT NULL DEFAULT 0,
	ShowRatePDF bit NOT NULL DEFAULT 0,
	PayGateCompanyID bigint,
	PayGatePassword nvarchar(255),
	CMSAutomateConfChg bit NOT NULL DEFAULT 0,
	ZapperMerchantID bigint,
	ZapperIP nvarchar(255),
	ZapperPort int,
	ZapperToken uniqueidentifier,
	ZapperKey uniqueidentifier,
	ZapperCurrencyID int,
	ZapperSiteID bigint,
	AutoMoveTempBookings bit NOT NULL DEFAULT 0,
	AllocateSupervisorPaymentsToWaiter bit NOT NULL DEFAULT 0,
	BDCReviewUserID int,
	ReviewTotalScore real,
	ReviewCleanScore real,
	ReviewLocationScore real,
	ReviewComfortScore real,
	ReviewValueScore real,
	PreventNonZeroCutCard bit NOT NULL DEFAULT 0,
	EmployeeDoNotify bit,
	EmployeeNotifyID int,
	AutoSendAccomConfirmation bit,
	AutoSendConfConfirmation bit,
	AutoInvoiceBanking bit,
	AutoInvoicePackage bit,
	AutoInvoiceCancel bit,
	BookingcomMessage nvarchar(max),
	ConfirmGuestDocumentID int,
	ConfirmCompanyDocumentID int,
	ConfirmGroupGuestDocumentID int,
	ConfirmGroupCompanyDocumentID int,
	DoAutoSendDocs bit,
	OnlineReservationText nvarchar(max),
	ManualReservationText nvarchar(max),
	SaveCancelAsNoShow bit,
	ESDDeviceID int,
	ESDHostName nvarchar(255),
	ESDPort int,
	ESDPosSerialNumber nvarchar(255),
	ESDPosVendor nvarchar(255),
	ESDStartDate datetime,
	ESDTerminalID nvarchar(255),
	CheckInEmailSubject nvarchar(255),
	CheckInEmailSMSBody nvarchar(max),
	CurrencyNumber int,
	ForeignCurrencyID int,
	PreOrderProductsOnCheckInApp bit,
	PreCheckInMessage nvarchar(max),
	EnforcePhotoMessage nvarchar(max),
	EnforceImageMessage nvarchar(max),
	PhotoButtonText nvarchar(max),
	AttachPhotoButtonText nvarchar(max),
	ForexDate datetime
)
GO
CREATE TABLE dbo.SlCountries (
	CountryID int NOT NULL PRIMARY KEY,
	Name nvarchar(255)
)
GO
CREATE TABLE dbo.SdlRateNames (
	RateNameID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	IsActive bit,
	IsPackage bit,
	IsMonthRate bit,
	PackageDetails nvarchar(max)
)
GO
CREATE TABLE dbo.SdlReferals (
	ReferalID int NOT NULL PRIMARY KEY,
	Name nvarchar(255)
)
GO
CREATE TABLE dbo.SdlMarketCategories (
	MarketCategoryID int NOT NULL PRIMARY KEY,
	Name nvarchar(255)
)
GO
CREATE TABLE dbo.SdlReservationStatuses (
	ReservationStatusID int NOT NULL PRIMARY KEY,
	Description nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SsOpenReservations (
	OpenReservationID int NOT NULL PRIMARY KEY,
	ReservationID int,
	Group_ReservationID int,
	UserID int
)
GO
CREATE TABLE dbo.SxInvoiceTransaction (
	Amount decimal(18,4),
	IsCancelled bit,
	InvoiceID int,
	IsAllocated bit NOT NULL DEFAULT 0,
	DateCreated datetime,
	TransactionID int,
	Pastel_ExportID int,
	IsPayment bit
)
GO
CREATE TABLE dbo.SxReservationContacts (
	ContactID int,
	ReservationID int
)
GO
CREATE TABLE dbo.SdlReservationTypes (
	ReservationTypeID int NOT NULL PRIMARY KEY,
	Description nvarchar(255)
)
GO
CREATE TABLE dbo.SdInvoices (
	InvoiceID int NOT NULL PRIMARY KEY,
	DateCreated datetime,
	IssueDate datetime,
	Comments nvarchar(max),
	AccountID int,
	ReservationID int,
	ContactID int,
	Pastel_ExportID int,
	IsCancelled bit,
	IsProforma bit,
	Conf_ReservationID int,
	CancelDate datetime,
	CancelReason nvarchar(255),
	Cancel_UserID int,
	UserID int,
	ESDPrinted bit,
	ESDInvoiceCode nvarchar(50),
	ESDInvoiceNumber nvarchar(50),
	FiscalCode nvarchar(50)
)
GO
CREATE TABLE dbo.SdlPastelMappings (
	Pastel_InternalID int,
	AccountID int,
	ReservationID int,
	ContactID int,
	InvoiceID int,
	InternalGuid uniqueidentifier,
	ExpenseTypeID int,
	ProductID int,
	LevyID int,
	CloseID int,
	GLAccount nvarchar(255),
	InternalCode nvarchar(255),
	TaxID int,
	Post_InvoiceID int,
	TransactionID int,
	SupplierID int,
	GoodsReceivedID int
)
GO
CREATE TABLE dbo.SdlReservationReasons (
	ReservationReasonID int NOT NULL PRIMARY KEY,
	Description nvarchar(255)
)
GO
CREATE TABLE dbo.SdlReservationText3s (
	ReservationText3ID int NOT NULL PRIMARY KEY,
	Name nvarchar(255)
)
GO
CREATE TABLE dbo.SdSalesRecon (
	SalesReconID int NOT NULL PRIMARY KEY,
	SalesReconDate datetime,
	OpeningBalance decimal(18,4),
	ClosingBalance decimal(18,4),
	TotalExpenses decimal(18,4),
	TotalSales decimal(18,4),
	TotalPayments decimal(18,4),
	DayEndTotal decimal(18,4),
	CreatedUserID int,
	CreatedDate datetime,
	TB_Opening decimal(18,4),
	TB_Revenue decimal(18,4),
	TB_NonRevenue decimal(18,4),
	TB_Deposit decimal(18,4),
	TB_Closing decimal(18,4),
	DateExported datetime,
	DepositLedger_Closing decimal(18,4),
	InHouseLedger_Closing decimal(18,4),
	DebtorLedger_Opening decimal(18,4),
	DebtorLedger_Closing decimal(18,4)
)
GO
CREATE TABLE dbo.OnlineOrderingSupportedAreas (
	Countries nvarchar(max),
	Provinces nvarchar(max),
	Cities nvarchar(max),
	Suburbs nvarchar(max)
)
GO
CREATE TABLE dbo.ReservationDocuments (
	ReservationDocumentsID int IDENTITY(1,1) PRIMARY KEY,
	ReservationID int,
	DepositInvoiceSent bit,
	DepositInvoiceDateSent datetime,
	ConfirmationSent bit,
	ConfirmationDateSent datetime,
	eGuestSent bit,
	eGuestDateSent datetime,
	eGuestRecieved bit,
	eGuestDateRecieved datetime,
	AutoCancelWarningSent bit,
	AutoCancelWarningDateSent datetime
)
GO
CREATE TABLE dbo.SdlExpenseTypes (
	ExpenseTypeID int NOT NULL PRIMARY KEY,
	ShowRefund bit,
	Name nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SdlHousekeepingLocations (
	LocationID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SdQuotes (
	QuoteID int NOT NULL PRIMARY KEY,
	ContactID int,
	OtherAccID int,
	BookedByContactID int,
	UserID int,
	Remarks nvarchar(max),
	DateArrival datetime,
	DateDeparture datetime,
	IsWaitlist bit,
	IsActive bit,
	DateCreated datetime
)
GO
CREATE TABLE dbo.GarletorAccountingExports (
	AccountingExportID int NOT NULL PRIMARY KEY,
	OpenBalance decimal(18,4),
	CloseBalance decimal(18,4),
	DateClosed datetime
)
GO
CREATE TABLE dbo.GarletorAccountTypes (
	AccountTypeID int NOT NULL PRIMARY KEY
)
GO
CREATE TABLE dbo.GarletorChangedRooms (
	ReservationID int,
	DateChanged datetime,
	OldProductID int,
	NewProductID int
)
GO
CREATE TABLE dbo.GarletorContactText1s (
	ContactText1ID int NOT NULL PRIMARY KEY,
	Name nvarchar(255)
)
GO
CREATE TABLE dbo.GarletorContactText2s (
	ContactText2ID int NOT NULL PRIMARY KEY,
	Name nvarchar(255)
)
GO
CREATE TABLE dbo.GarletorPOSRevenueCentres (
	POSRevenueID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.GuestOnlineComments (
	DateCreated datetime,
	ContactID int,
	ReservationID int,
	Comments nvarchar(max)
)
GO
CREATE TABLE dbo.SdClosingStock (
	DayEndID int
)
GO
CREATE TABLE dbo.SdlGLCodes (
	GLAccountDescription nvarchar(255),
	GLAccount nvarchar(255),
	ExpenseTypeID int,
	ProductID int,
	LevyID int,
	PaymentTypeID int,
	Purchase_ProductID int,
	GLPastelID int,
	InternalGUID uniqueidentifier,
	DefaultAccount nvarchar(255),
	GenerateReversal bit,
	ReverseAccount nvarchar(255)
)
GO
CREATE TABLE dbo.SdlPOSVoidReasons (
	POSVoidReason nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SdQuoteTransactions (
	QuoteID int,
	Amount decimal(18,4)
)
GO
CREATE TABLE dbo.SlCheckInFields (
	CheckInFieldID int NOT NULL PRIMARY KEY,
	Visible bit NOT NULL DEFAULT 0,
	Enforced bit NOT NULL DEFAULT 0,
	Description nvarchar(255) NOT NULL DEFAULT '',
	DisplayOrder int,
	DisplayText nvarchar(max)
)
GO
CREATE TABLE dbo.SlEGuestFields (
	CheckInFieldID int NOT NULL PRIMARY KEY,
	Visible bit NOT NULL DEFAULT 0,
	Enforced bit NOT NULL DEFAULT 0,
	Description nvarchar(255) NOT NULL DEFAULT '',
	DisplayOrder int,
	DisplayText nvarchar(max)
)
GO
CREATE TABLE dbo.SdlMonthEnds (
	MonthEndID int NOT NULL PRIMARY KEY,
	MonthEndDate datetime,
	GLDateCreated datetime,
	OpeningBalance decimal(18,4),
	ClosingBalance decimal(18,4)
)
GO
CREATE TABLE dbo.OnlineOrderingSetup (
	OnlineOrderingSetupID int NOT NULL PRIMARY KEY
)
GO
CREATE TABLE dbo.SdPosTabs (
	Closed bit,
	DateCreated datetime,
	UserID int
)
GO
CREATE TABLE dbo.SdPosTerminals (
	POSTerminalID int NOT NULL PRIMARY KEY,
	TerminalNo nvarchar(255),
	TerminalName nvarchar(255)
)
GO
CREATE TABLE dbo.SdlProductStatuses (
	ProductStatusID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	BackColor int,
	ForeColor int
)
GO
CREATE TABLE dbo.SdlCurrencies (
	CurrencyID int NOT NULL PRIMARY KEY,
	CurrencyNumber int,
	Name nvarchar(255),
	Symbol nvarchar(50),
	ExchangeRate decimal(18,6)
)
GO
CREATE TABLE dbo.SdlLevies (
	LevyID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	Description nvarchar(255),
	Amount float,
	AmountType int,
	IsActive bit
)
GO
CREATE TABLE dbo.SdlPaymentTypes (
	PaymentTypeID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SdlTaxes (
	TaxID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	IsDefault bit
)
GO
CREATE TABLE dbo.SdDevices (
	DeviceID int NOT NULL PRIMARY KEY,
	DeviceType int,
	Name nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SdlSequences (
	SequenceName nvarchar(100) NOT NULL PRIMARY KEY,
	SequenceValue int NOT NULL
)
GO
CREATE TABLE dbo.SdActivityLog (
	ActivityLogID int IDENTITY(1,1) PRIMARY KEY,
	DateCreated datetime,
	ActivityCategoryID int,
	Description nvarchar(max),
	ReferenceID int,
	UserID int
)
GO
CREATE TABLE dbo.SdlConfInvoiceSetup (
	ConfPackagesSummariseBy int
)
GO
CREATE TABLE dbo.SdlMonthRates (
	MonthRateID int NOT NULL PRIMARY KEY,
	RateNameID int,
	ProductTypeID int,
	ProductID int,
	RateMonth int,
	RateYear int,
	InvoiceDescription nvarchar(max),
	VenueID int,
	RateType int NOT NULL DEFAULT 0,
	IsActive bit NOT NULL DEFAULT 1,
	IsPackage bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE dbo.SdlMonthRateDays (
	MonthRateID int NOT NULL REFERENCES dbo.SdlMonthRates (MonthRateID) ON DELETE CASCADE,
	RateDay int NOT NULL,
	Adult1 decimal(18,4) NOT NULL DEFAULT 0,
	Adult2 decimal(18,4) NOT NULL DEFAULT 0,
	Adult3 decimal(18,4) NOT NULL DEFAULT 0,
	Adult4 decimal(18,4) NOT NULL DEFAULT 0,
	Adult5 decimal(18,4) NOT NULL DEFAULT 0,
	Adult6 decimal(18,4) NOT NULL DEFAULT 0,
	Adult7 decimal(18,4) NOT NULL DEFAULT 0,
	Adult8 decimal(18,4) NOT NULL DEFAULT 0,
	Adult9p decimal(18,4) NOT NULL DEFAULT 0,
	Child1 decimal(18,4) NOT NULL DEFAULT 0,
	Child2 decimal(18,4) NOT NULL DEFAULT 0,
	Child3 decimal(18,4) NOT NULL DEFAULT 0,
	Unit decimal(18,4) NOT NULL DEFAULT 0,
	Adultpp decimal(18,4) NOT NULL DEFAULT 0,
	Child1pp decimal(18,4) NOT NULL DEFAULT 0,
	Child2pp decimal(18,4) NOT NULL DEFAULT 0,
	Child3pp decimal(18,4) NOT NULL DEFAULT 0,
	Quantity int NOT NULL DEFAULT 0,
	PRIMARY KEY (MonthRateID, RateDay)
)
GO
CREATE TABLE dbo.SdGoodsReceivedDetails (
	GoodsReceivedDetailID int IDENTITY(1,1) PRIMARY KEY,
	OrderNumber nvarchar(255),
	ProductID int,
	UnitPrice decimal(18,4),
	UnitsReceived decimal(18,4),
	UnitsReturned decimal(18,4),
	Discount decimal(18,4),
	TaxPercentage float
)
GO
CREATE TABLE dbo.SdESDConfirmations (
	ESDConfirmationID int IDENTITY(1,1) PRIMARY KEY,
	InvoiceID int,
	WriteOff_TransactionID int,
	IsCreditNote bit,
	InvoiceCode nvarchar(50),
	InvoiceNumber nvarchar(50),
	FiscalCode nvarchar(50),
	VerificationQRCode nvarchar(max),
	DateSigned datetime
)
GO
CREATE TABLE dbo.SdGoodsReceived (
	GoodsReceivedID int NOT NULL PRIMARY KEY,
	OrderNumber nvarchar(255),
	InvoiceNumber nvarchar(255),
	SupplierID int,
	DateReceived datetime,
	Discount decimal(18,4),
	DeliveryFee decimal(18,4),
	Pastel_ExportID int,
	MonthEndID int,
	SalesReconID int
)
GO
CREATE TABLE dbo.SdSuppliers (
	SupplierID int NOT NULL PRIMARY KEY,
	Name nvarchar(255)
)
GO
CREATE TABLE dbo.SdPosTerminalCategories (
	POSTerminalID int NOT NULL,
	CategoryID int NOT NULL,
	PRIMARY KEY (POSTerminalID, CategoryID)
)
GO
CREATE TABLE dbo.SdlSubCategories (
	SubCategoryID int NOT NULL PRIMARY KEY,
	CategoryID int,
	Name nvarchar(255),
	IsActive bit,
	DispSequence int
)
GO
CREATE TABLE dbo.SdlProductModifiers (
	ModifierID int NOT NULL PRIMARY KEY,
	ProductID int,
	Name nvarchar(255),
	Price decimal(18,4),
	IsActive bit
)
GO
CREATE TABLE dbo.SdlMealCategories (
	MealCategoryID int NOT NULL PRIMARY KEY,
	Description nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SdSMS (
	SMSID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	ClientID int NOT NULL,
	GuestName nvarchar(255),
	TelNumber nvarchar(50),
	Message nvarchar(max),
	DateSend datetime NOT NULL
)
GO
