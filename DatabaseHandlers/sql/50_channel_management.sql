-- What ChannelManagement and the BelraBex pieces it calls read and write.
ALTER TABLE dbo.SdlProductTypes ADD ChildPolicy nvarchar(max), VideoLink nvarchar(255), InternetDescription nvarchar(max), MaxPax int, DisplayDateTime datetime, AlwaysVisible bit,
	Image1ID int, Image2ID int, Image3ID int, Image4ID int
GO
ALTER TABLE dbo.SdlProducts ADD OwnWebsiteProduct bit, Image1ID int, Image2ID int, Image3ID int, Image4ID int
GO
ALTER TABLE dbo.SdlRateNames ADD Description nvarchar(255), ConfOnlyRate bit, PackageInclusive bit
GO
CREATE TABLE dbo.SdImages (
	ImageID int NOT NULL PRIMARY KEY,
	Image varbinary(max),
	BDCTagID int,
	IsMain bit,
	IsGalleryImage bit
)
GO
CREATE TABLE dbo.SdlProductTypeTaxes (
	ProductTypeID int NOT NULL,
	TaxID int NOT NULL
)
GO
CREATE TABLE dbo.SdFeePolicies (
	ChannelPropertyID int NOT NULL,
	Code nvarchar(50) NOT NULL,
	Amount decimal(18,4),
	ChargeFrequency nvarchar(50),
	Condition nvarchar(50),
	Coverage nvarchar(50),
	PolicyType nvarchar(50),
	Reserve nvarchar(50),
	Type nvarchar(50)
)
GO
CREATE TABLE dbo.SdlChannels (
	ChannelID int NOT NULL PRIMARY KEY,
	Name nvarchar(255),
	OwnWebsiteChannel bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE dbo.SdVenueChannels (
	VenueID int NOT NULL,
	ChannelID int NOT NULL,
	CurrencyNumber int,
	RateNameID int,
	RateNameID2 int,
	RateNameID3 int,
	RateNameID4 int,
	IncludedPriceText nvarchar(max),
	IncludedPriceText2 nvarchar(max),
	IncludedPriceText3 nvarchar(max),
	IncludedPriceText4 nvarchar(max),
	PRIMARY KEY (VenueID, ChannelID)
)
GO
CREATE TABLE dbo.SdVenueChannelRates (
	VenueID int NOT NULL,
	ChannelID int NOT NULL,
	RateNameID int NOT NULL,
	DisplaySequence int
)
GO
INSERT INTO dbo.SdlChannels (ChannelID, Name, OwnWebsiteChannel) VALUES (1, 'Own Website', 1), (84, 'Booking.com', 0)
GO
