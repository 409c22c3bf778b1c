-- The booking engine's database (BookingEngine): the venues, rooms and temporary online bookings
-- that SPMS2CRS reads, and the SMSs it has sent.
CREATE TABLE dbo.Venues (
	VenueID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	Email nvarchar(255),
	AdminFirstname nvarchar(255),
	AdminLastname nvarchar(255),
	AdminEmail nvarchar(255),
	AdminTell nvarchar(50),
	AdminCell nvarchar(50),
	SendGuestConfirmationSMS bit NOT NULL DEFAULT 0,
	SendVenueConfirmationSMS bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE dbo.VenueChannels (
	VenueID int NOT NULL,
	ChannelID int NOT NULL,
	CurrencySymbol nvarchar(10),
	PRIMARY KEY (VenueID, ChannelID)
)
GO
CREATE TABLE dbo.RoomTypes (
	ProductTypeID int NOT NULL,
	VenueID int NOT NULL,
	ProductTypeName nvarchar(255),
	PRIMARY KEY (ProductTypeID, VenueID)
)
GO
CREATE TABLE dbo.Rooms (
	ProductID int NOT NULL,
	VenueID int NOT NULL,
	ProductTypeID int NOT NULL,
	PRIMARY KEY (ProductID, VenueID)
)
GO
CREATE TABLE dbo.TempBookings (
	ReferenceNumber nvarchar(50) NOT NULL PRIMARY KEY,
	VenueID int NOT NULL,
	ChannelID int NOT NULL,
	Amount decimal(18,4) NOT NULL DEFAULT 0,
	DepositAmount decimal(18,4) NOT NULL DEFAULT 0
)
GO
CREATE TABLE dbo.TempRooms (
	TempRoomID int NOT NULL PRIMARY KEY,
	ReferenceNumber nvarchar(50) NOT NULL,
	VenueID int NOT NULL,
	ProductID int NOT NULL,
	Amount decimal(18,4) NOT NULL DEFAULT 0,
	DepositAmount decimal(18,4) NOT NULL DEFAULT 0,
	DateArrive datetime NOT NULL,
	DateDepart datetime NOT NULL,
	Adults int NOT NULL DEFAULT 0,
	Child1 int NOT NULL DEFAULT 0,
	Child2 int NOT NULL DEFAULT 0,
	Child3 int NOT NULL DEFAULT 0,
	Remarks nvarchar(max)
)
GO
CREATE TABLE dbo.TempGuests (
	TempGuestID int NOT NULL PRIMARY KEY,
	TempRoomID int NOT NULL,
	FirstName nvarchar(255),
	LastName nvarchar(255),
	Email nvarchar(255),
	MobileNumber nvarchar(50),
	PhoneNumber nvarchar(50),
	SpecialRequirements nvarchar(max)
)
GO
CREATE TABLE dbo.TempExtras (
	TempExtraID int NOT NULL PRIMARY KEY,
	TempRoomID int NOT NULL,
	Description nvarchar(255),
	Quantity int NOT NULL DEFAULT 0,
	Price decimal(18,4) NOT NULL DEFAULT 0
)
GO
CREATE TABLE dbo.SdSMS (
	SMSID int IDENTITY(1,1) PRIMARY KEY,
	ClientID int NOT NULL,
	GuestName nvarchar(255),
	TelNumber nvarchar(50),
	Message nvarchar(max),
	DateSend datetime NOT NULL
)
GO
