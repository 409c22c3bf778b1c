INSERT INTO dbo.SdlExpenseTypes (ExpenseTypeID, Name, IsActive, ShowRefund) VALUES (24, 'Forex', 1, 0), (17, 'Bank Charges', 1, 0), (18, 'Exchange Loss', 1, 0), (19, 'Exchange Gain', 1, 0), (6, 'Invoice Rounding', 1, 0)
GO
