CREATE VIEW dbo.GarletorProducts AS SELECT * FROM dbo.SdlProducts
GO
CREATE VIEW dbo.GarletorProductTypes AS SELECT * FROM dbo.SdlProductTypes
GO
CREATE VIEW dbo.GarletorMarketCategories AS SELECT * FROM dbo.SdlMarketCategories
GO
CREATE VIEW dbo.GarletorReferals AS SELECT * FROM dbo.SdlReferals
GO
CREATE VIEW dbo.GarletorReservationReasons AS SELECT * FROM dbo.SdlReservationReasons
GO
CREATE VIEW dbo.GarletorReservationStatuses AS SELECT * FROM dbo.SdlReservationStatuses
GO
CREATE VIEW dbo.GarletorReservationText3s AS SELECT * FROM dbo.SdlReservationText3s
GO
CREATE VIEW dbo.GarletorReservationTypes AS SELECT * FROM dbo.SdlReservationTypes
GO
CREATE VIEW dbo.GarletorRateNames AS SELECT * FROM dbo.SdlRateNames
GO
CREATE VIEW dbo.GarletorMonthEnds AS SELECT * FROM dbo.SdlMonthEnds
GO
