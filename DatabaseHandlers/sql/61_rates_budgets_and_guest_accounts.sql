ALTER TABLE dbo.SdlMarketCategories ADD IsActive bit NOT NULL DEFAULT 1
GO
ALTER TABLE dbo.SdlReservationText3s ADD IsActive bit NOT NULL DEFAULT 1
GO
ALTER TABLE dbo.SdlReservationReasons ADD IsActive bit NOT NULL DEFAULT 1
GO
ALTER TABLE dbo.SdlRateNames ADD IsProductRate bit NOT NULL DEFAULT 0
GO
ALTER TABLE dbo.SdlRateNames ADD Linked_RuleID int
GO
ALTER TABLE dbo.SdAccounts ADD SpecialAutoDisplay bit NOT NULL DEFAULT 0
GO
ALTER TABLE dbo.SdTransactions ADD TipAmount decimal(18,4)
GO
ALTER TABLE dbo.SdTransactions ADD TipPaid bit NOT NULL DEFAULT 0
GO
CREATE TABLE dbo.SdlTitles (
	TitleID int NOT NULL PRIMARY KEY,
	Name nvarchar(50)
)
GO
CREATE TABLE dbo.SdlLinkedRateRules (
	RuleID int NOT NULL PRIMARY KEY,
	Linked_RateNameID int,
	IsPercentage bit NOT NULL DEFAULT 0,
	IsIncrease bit NOT NULL DEFAULT 0,
	RuleValue decimal(18,4)
)
GO
CREATE TABLE dbo.SxAccountRates (
	AccountID int NOT NULL,
	RateNameID int NOT NULL,
	PRIMARY KEY (AccountID, RateNameID)
)
GO
CREATE TABLE dbo.SdOverrideRates (
	ReservationID int NOT NULL,
	RateDate datetime NOT NULL,
	Amount decimal(18,4),
	PRIMARY KEY (ReservationID, RateDate)
)
GO
CREATE TABLE dbo.SxReservationTaxes (
	ReservationID int NOT NULL,
	TaxID int NOT NULL,
	PRIMARY KEY (ReservationID, TaxID)
)
GO
CREATE TABLE dbo.SdBudgets (
	BudgetID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	BudgetYear int,
	BudgetMonth int,
	GLAccount nvarchar(255),
	Amount decimal(18,4)
)
GO
CREATE TABLE dbo.SdlEmployeeGroups (
	EmployeeGroupID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	IsActive bit NOT NULL DEFAULT 1,
	Change_UserID int
)
GO
CREATE TABLE dbo.SxEmployeeGroupUsers (
	EmployeeGroupID int NOT NULL,
	UserID int NOT NULL,
	PRIMARY KEY (EmployeeGroupID, UserID)
)
GO
CREATE TABLE dbo.SdSurveys (
	SurveyID int NOT NULL PRIMARY KEY,
	BDCReviewID nvarchar(100),
	ReservationID int,
	ContactID int,
	DateCreated datetime,
	Score decimal(18,2),
	Comments nvarchar(max)
)
GO
CREATE TABLE dbo.SdSurveyAnswers (
	SurveyID int NOT NULL,
	Question nvarchar(255) NOT NULL,
	Score int,
	PRIMARY KEY (SurveyID, Question)
)
GO
CREATE TABLE dbo.SdGuestOnlineAccounts (
	ReservationID int NOT NULL,
	ContactID int NOT NULL,
	IsActive bit NOT NULL DEFAULT 1,
	DateCreated datetime,
	DateCheckedOut datetime,
	PRIMARY KEY (ReservationID, ContactID)
)
GO
