-- Time and attendance (001 SulTimeAndAttendance, through stubs/SdlBase): the shifts, and the
-- desktop permissions of each user (PermissionID: SdlBase.Enums.SystemPermissions).
CREATE TABLE dbo.SdTimeAndAttendance (
	TimeAndAttendanceID int IDENTITY(1,1) PRIMARY KEY,
	UserID int,
	DateTimeClockin datetime,
	DateTimeClockout datetime,
	ClockOutUserID int,
	OriginalClockInDate datetime,
	OriginalClockOutDate datetime,
	ChangedClockInUserID int,
	ChangedClockOutUserID int
)
GO
CREATE TABLE dbo.SxUserPermissions (
	UserID int NOT NULL,
	PermissionID int NOT NULL,
	PRIMARY KEY (UserID, PermissionID)
)
GO
-- The example's users (examples/TimeAndAttendance): the manager may open, change and save time
-- and attendance (T_AND_A_ACCESS, _MODIFY, _SAVE); two staff clock in and out.
INSERT INTO dbo.SdUsers (UserID, Username, Firstname, Lastname, IsActive, IsSuperUser, TimeAndAttendance, PerHourRate) VALUES
	(1, 'manager', 'Mary', 'Manager', 1, 0, 0, 0), (2, 'waiter', 'Walt', 'Waiter', 1, 0, 1, 50), (3, 'cook', 'Carla', 'Cook', 1, 0, 1, 65.5)
GO
INSERT INTO dbo.SxUserPermissions (UserID, PermissionID) VALUES (1, 1), (1, 2), (1, 3)
GO
INSERT INTO dbo.SdTimeAndAttendance (UserID, DateTimeClockin, DateTimeClockout, ClockOutUserID) VALUES
	(2, '2026-12-01 08:00:00', '2026-12-01 16:30:00', 2), (3, '2026-12-01 06:00:00', '2026-12-01 14:15:00', 3),
	(2, '2026-12-02 08:05:00', '2026-12-02 17:00:00', 2), (3, '2026-12-02 06:00:00', NULL, NULL)
GO
