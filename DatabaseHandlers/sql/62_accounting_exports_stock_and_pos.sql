-- What WEBController.SupportToolsAndProducts.cs's accounting export, support tools, refunds, products, stock and POS setup read and write.
ALTER TABLE dbo.GarletorAccountingExports ADD DateCreated datetime, CreatedUserID int, ClosedUserID int, DateExported datetime
GO
ALTER TABLE dbo.SdContacts ADD Birthday datetime, Anniversary datetime
GO
ALTER TABLE dbo.SdReservations ADD Restored_ReservationID int
GO
ALTER TABLE dbo.SdlProducts ADD IsSmallerUnit bit
GO
ALTER TABLE dbo.SdPosTerminals ADD PrinterName nvarchar(255), OrderPrinterName nvarchar(255)
GO
ALTER TABLE dbo.SdAccounts ADD CommissionPerc float
GO
CREATE TABLE dbo.SdlContactTypes (
	ContactTypeID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SdlLookupBankAccountTypes (
	BankAccountTypeID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SdlStorageAreas (
	StorageAreaID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	IsActive bit
)
GO
CREATE TABLE dbo.SdStockBalances (
	StorageAreaID int NOT NULL,
	ProductID int NOT NULL,
	Balance decimal(18,4),
	PRIMARY KEY (StorageAreaID, ProductID)
)
GO
CREATE TABLE dbo.SdlRecipes (
	Recipe_ProductID int NOT NULL,
	ProductID int NOT NULL,
	Quantity decimal(18,4),
	DateEffective datetime
)
GO
CREATE TABLE dbo.SdlLevyTaxes (
	LevyID int NOT NULL,
	TaxID int NOT NULL
)
GO
CREATE TABLE dbo.SdDatabases (
	VenueID int NOT NULL PRIMARY KEY,
	DatabaseName nvarchar(255),
	VenueName nvarchar(255),
	DateSynced datetime
)
GO
INSERT INTO dbo.SdlExpenseTypes (ExpenseTypeID, Name, IsActive, ShowRefund) VALUES (25, 'Cancellation Fee', 1, 0)
GO
