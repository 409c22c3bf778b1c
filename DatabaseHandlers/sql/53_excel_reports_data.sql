-- The custom Excel reports example's data (examples/ExcelReports, December 2026): three companies'
-- stays in two tents, a levy and two payments.
INSERT INTO dbo.SdlProductTypes (ProductTypeID, ProductTypeType, Name, IsActive) VALUES (1, 0, 'Tents', 1), (2, 1, 'Levies', 1)
GO
INSERT INTO dbo.SdlProducts (ProductID, ProductTypeID, Name, IsActive) VALUES (1, 1, 'Tent 1', 1), (2, 1, 'Tent 2', 1), (3, 2, 'Tourism levy', 1)
GO
INSERT INTO dbo.SdContacts (ContactID, FirstName, LastName) VALUES (1, 'Ann', 'Archer'), (2, 'Ben', 'Baker'), (3, 'Cal', 'Cooper')
GO
INSERT INTO dbo.SdAccounts (AccountID, Name) VALUES (1, 'Alpha Tours'), (2, 'Beta Travel'), (3, 'Gamma Safaris')
GO
INSERT INTO dbo.SdlPaymentTypes (PaymentTypeID, Name, IsActive) VALUES (1, 'Cash', 1), (2, 'Card', 1)
GO
INSERT INTO dbo.SdReservations (ReservationID, ContactID, Other_AccountID, ProductID, Adults, DateArrival, DateDepart, IsActive, NoShow) VALUES
	(1, 1, 1, 1, 2, '2026-12-01', '2026-12-04', 1, 0), (2, 2, 2, 2, 1, '2026-12-01', '2026-12-11', 1, 0), (3, 3, 3, 1, 2, '2026-12-02', '2026-12-04', 1, 0)
GO
INSERT INTO dbo.SxReservationContacts (ReservationID, ContactID) VALUES (1, 1), (2, 2), (3, 3)
GO
INSERT INTO dbo.SdTransactions (TransactionID, ReservationID, ProductID, Amount, PaymentTypeID, BankDate) VALUES
	(1, 1, 1, 900, NULL, NULL), (2, 2, 2, 500, NULL, NULL), (3, 3, 1, 2000, NULL, NULL), (4, 1, 3, 30, NULL, NULL),
	(5, 1, NULL, -500, 1, '2026-12-01'), (6, 1, NULL, -200, 2, '2026-12-02')
GO
