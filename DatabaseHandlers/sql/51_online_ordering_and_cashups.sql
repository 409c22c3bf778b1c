CREATE TABLE dbo.SdCashups (
	CashupID int NOT NULL PRIMARY KEY,
	UserID int,
	DateCreated datetime,
	CashOnHand decimal(18,4),
	TotalAmount decimal(18,4),
	Consolidated_CashupID int,
	Consolidated_UserID int,
	DateConsolidated datetime
)
GO
CREATE TABLE dbo.SdCashupPayments (
	CashupID int NOT NULL,
	PaymentTypeID int NOT NULL,
	Amount decimal(18,4),
	PRIMARY KEY (CashupID, PaymentTypeID)
)
GO
ALTER TABLE dbo.SdTransactions ADD CashupID int
GO
ALTER TABLE dbo.OnlineOrderingSetup ADD IsActive bit NOT NULL DEFAULT 0
GO
ALTER TABLE dbo.OnlineOrderingSetup ADD StoreName nvarchar(255)
GO
ALTER TABLE dbo.OnlineOrderingSetup ADD EmailAddress nvarchar(255)
GO
ALTER TABLE dbo.OnlineOrderingSetup ADD TelNumber nvarchar(255)
GO
ALTER TABLE dbo.OnlineOrderingSetup ADD Address nvarchar(max)
GO
ALTER TABLE dbo.OnlineOrderingSetup ADD POSTerminalID int
GO
ALTER TABLE dbo.OnlineOrderingSetup ADD Notify_UserID int
GO
CREATE TABLE dbo.OnlineOrderingOperatingHours (
	OnlineOrderingOperatingHoursID int NOT NULL PRIMARY KEY,
	MondayOpen nvarchar(5),
	MondayClose nvarchar(5),
	TuesdayOpen nvarchar(5),
	TuesdayClose nvarchar(5),
	WednesdayOpen nvarchar(5),
	WednesdayClose nvarchar(5),
	ThursdayOpen nvarchar(5),
	ThursdayClose nvarchar(5),
	FridayOpen nvarchar(5),
	FridayClose nvarchar(5),
	SaturdayOpen nvarchar(5),
	SaturdayClose nvarchar(5),
	SundayOpen nvarchar(5),
	SundayClose nvarchar(5)
)
GO
CREATE TABLE dbo.OnlineOrderingProducts (
	ProductID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	Description nvarchar(max),
	Price decimal(18,4),
	IsActive bit NOT NULL DEFAULT 1,
	DispSequence int,
	Image varbinary(max)
)
GO
CREATE TABLE dbo.OnlineOrderingDisplaySequences (
	CategoryID int NOT NULL,
	SubCategoryID int NOT NULL DEFAULT 0,
	DispSequence int,
	PRIMARY KEY (CategoryID, SubCategoryID)
)
GO
CREATE TABLE dbo.SdAttachments (
	AttachmentID int NOT NULL PRIMARY KEY,
	ReservationID int,
	AccountID int,
	ContactID int,
	FileName nvarchar(255),
	FilePath nvarchar(max),
	DateCreated datetime,
	UserID int
)
GO
