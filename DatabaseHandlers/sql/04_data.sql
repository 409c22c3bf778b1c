INSERT INTO dbo.SdlExpenseTypes (ExpenseTypeID, Name, IsActive, ShowRefund) VALUES (24, 'Forex', 1, 0), (17, 'Bank Charges', 1, 0), (18, 'Exchange Loss', 1, 0), (19, 'Exchange Gain', 1, 0), (6, 'Invoice Rounding', 1, 0)
GO
INSERT INTO dbo.SdlExpenseTypes (ExpenseTypeID, Name, IsActive, ShowRefund) VALUES (1, 'Levy', 1, 0), (2, 'Deposit', 1, 0), (3, 'Payment Adjustment', 1, 0), (4, 'Deposit Adjustment', 1, 0), (5, 'Outstanding Allocation Adjustment', 1, 0), (7, 'Discount', 1, 0)
GO
INSERT INTO dbo.SdlReservationStatuses (ReservationStatusID, Description, IsActive) VALUES (0, 'Provisional', 1), (1, 'Confirmed', 1), (2, 'In House', 1), (3, 'Checked Out', 1), (4, 'Active Out', 1), (5, 'Cancelled', 1)
GO
