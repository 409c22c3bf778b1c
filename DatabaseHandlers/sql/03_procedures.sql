CREATE PROCEDURE HistoryForecastReport @StartDate datetime, @EndDate datetime, @Blocked int, @Provisional int, @Complimentary int AS
BEGIN
	DECLARE @Date datetime;
	DECLARE @Total int;
	SET @Date = @StartDate;
	SET @Total = (SELECT COUNT(*) FROM SdlProducts P INNER JOIN SdlProductTypes PT ON PT.ProductTypeID = P.ProductTypeID WHERE P.IsActive = 1 AND PT.ProductTypeType = 0);
	WHILE (@Date <= @EndDate)
	BEGIN
		SELECT @Date AS dEnd,
			ISNULL(SUM(CASE WHEN DATEDIFF(DAY, @Date, R.DateDepart) > 0 AND R.ReservationStatusID <> @Blocked AND R.ReservationStatusID <> @Provisional THEN 1 ELSE 0 END), 0) AS Sold,
			ISNULL(SUM(CASE WHEN DATEDIFF(DAY, @Date, R.DateDepart) > 0 AND R.ReservationStatusID = @Complimentary THEN 1 ELSE 0 END), 0) AS Comp,
			ISNULL(SUM(CASE WHEN DATEDIFF(DAY, @Date, R.DateDepart) > 0 AND R.ReservationStatusID = @Blocked THEN 1 ELSE 0 END), 0) AS OutOfService,
			(SELECT CAST(ISNULL(SUM(T.Amount), 0) AS int) FROM SdTransactions T INNER JOIN SdlProducts TP ON TP.ProductID = T.ProductID INNER JOIN SdlProductTypes TPT ON TPT.ProductTypeID = TP.ProductTypeID
				WHERE TPT.ProductTypeType = 0 AND T.Cancel_TransactionID IS NULL AND DATEDIFF(DAY, T.DateEffective, @Date) = 0) AS Revenue,
			ISNULL(SUM(CASE WHEN DATEDIFF(DAY, R.DateArrival, @Date) = 0 AND R.ReservationStatusID <> @Blocked THEN 1 ELSE 0 END), 0) AS ArrivalCount,
			ISNULL(SUM(CASE WHEN DATEDIFF(DAY, @Date, R.DateDepart) > 0 AND R.Group_ReservationID IS NULL AND R.ReservationStatusID <> @Blocked AND R.ReservationStatusID <> @Provisional THEN 1 ELSE 0 END), 0) AS SingleCount,
			ISNULL(SUM(CASE WHEN DATEDIFF(DAY, @Date, R.DateDepart) = 0 AND R.ReservationStatusID <> @Blocked THEN 1 ELSE 0 END), 0) AS DepartureCount,
			ISNULL(SUM(CASE WHEN DATEDIFF(DAY, @Date, R.DateDepart) > 0 AND R.Group_ReservationID IS NOT NULL AND R.ReservationStatusID <> @Blocked AND R.ReservationStatusID <> @Provisional THEN 1 ELSE 0 END), 0) AS GroupCount,
			@Total AS Total,
			@Total - ISNULL(SUM(CASE WHEN DATEDIFF(DAY, @Date, R.DateDepart) > 0 AND R.ReservationStatusID = @Blocked THEN 1 ELSE 0 END), 0) AS RoomsAvailable
		FROM SdReservations R INNER JOIN SdlProducts P ON P.ProductID = R.ProductID INNER JOIN SdlProductTypes PT ON PT.ProductTypeID = P.ProductTypeID
		WHERE R.IsActive = 1 AND R.NoShow = 0 AND PT.ProductTypeType = 0 AND DATEDIFF(DAY, R.DateArrival, @Date) >= 0 AND DATEDIFF(DAY, @Date, R.DateDepart) >= 0;
		SET @Date = DATEADD(DAY, 1, @Date);
	END
END
GO
CREATE PROCEDURE DeleteProducts AS
BEGIN
	DELETE FROM SdlProducts WHERE IsActive = 0
		AND ProductID NOT IN (SELECT R.ProductID FROM SdReservations R WHERE R.ProductID IS NOT NULL)
		AND ProductID NOT IN (SELECT T.ProductID FROM SdTransactions T WHERE T.ProductID IS NOT NULL);
END
GO
CREATE PROCEDURE FixRates AS
BEGIN
	UPDATE SdReservations SET RateNameID = (SELECT V.Reservation_RateNameID FROM SdVenues V WHERE V.VenueID = SdReservations.VenueID)
	WHERE RateNameID NOT IN (SELECT N.RateNameID FROM SdlRateNames N)
		AND VenueID IN (SELECT V.VenueID FROM SdVenues V INNER JOIN SdlRateNames N ON N.RateNameID = V.Reservation_RateNameID);
END
GO
