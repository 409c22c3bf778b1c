ALTER TABLE dbo.SdUsers ADD Password nvarchar(255)
GO
ALTER TABLE dbo.SdVenues ADD AttachmentPath nvarchar(255)
GO
ALTER TABLE dbo.OnlineOrderingSetup ADD Logo varbinary(max)
GO
ALTER TABLE dbo.OnlineOrderingSetup ADD AddressBackGround varbinary(max)
GO
ALTER TABLE dbo.SdPosTabs ADD POSTabID int
GO
ALTER TABLE dbo.SdPosTabs ADD TabName nvarchar(255)
GO
ALTER TABLE dbo.SdPosTabs ADD POSTerminalID int
GO
ALTER TABLE dbo.SdPosTabs ADD OnlineOrderID int
GO
CREATE TABLE dbo.SdPosTabItems (
	POSTabID int NOT NULL,
	ProductID int,
	Quantity int,
	UnitPrice decimal(18,4),
	Amount decimal(18,4)
)
GO
CREATE TABLE dbo.SdHTMLDocs (
	HTMLDocID int NOT NULL PRIMARY KEY,
	HTMLDocType int,
	Name nvarchar(255),
	HTMLText nvarchar(max),
	WebOnly bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE dbo.SdNotes (
	NoteID int NOT NULL PRIMARY KEY,
	Master_NoteID int,
	EmployeeGroupID int,
	UserID int,
	Description nvarchar(max),
	DateCreated datetime,
	IsCompleted bit NOT NULL DEFAULT 0,
	DateCompleted datetime,
	Completed_UserID int,
	IsActive bit NOT NULL DEFAULT 1
)
GO
CREATE TABLE dbo.OnlineOrders (
	OrderID int NOT NULL PRIMARY KEY,
	OrderDate datetime,
	CustomerName nvarchar(255),
	TelNumber nvarchar(255),
	EmailAddress nvarchar(255),
	Address nvarchar(max),
	Comments nvarchar(max),
	Total decimal(18,4),
	POSTabID int
)
GO
CREATE TABLE dbo.OnlineOrderItems (
	OrderID int NOT NULL,
	ProductID int NOT NULL,
	Quantity int,
	Price decimal(18,4),
	Comments nvarchar(max)
)
GO
CREATE TABLE dbo.SdChannelContracts (
	VenueID int NOT NULL,
	ChannelID int NOT NULL,
	ContractStartDate datetime,
	CommissionPercentage decimal(18,4),
	AgreedBy nvarchar(255),
	Accepted bit NOT NULL DEFAULT 0,
	UserID int,
	DateSaved datetime,
	PRIMARY KEY (VenueID, ChannelID)
)
GO
