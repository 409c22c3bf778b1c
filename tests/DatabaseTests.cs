/*
 * Runs each test against a live database through the IDatabase handle that
 * DatabaseHandler.GetDatabaseHandler returns. A command is set with CreateCommand, optionally
 * given parameters or a command type, and then run with ExecuteNonQuery or ExecuteReader, while a
 * using block disposes the handle. Each test first deletes the ID range it works in, so reruns
 * start from the same rows. The typed SQLGet readers are checked against values the test has just
 * written or left unset.
 */
using System;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The data layer against the SQL Server stand-in, through DatabaseHandler and SQLDatabase.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// Opens a fresh handle for a single statement and returns the affected-row count from
        /// ExecuteNonQuery; it serves for setup deletes and inserts and for counting updated rows.
        /// </summary>
        static int Execute(string pSql)
        {
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(pSql);
                return db.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ParameterizedInsertReadsBackWithEachReader()
        {
            // Clearing 9100-9199 first means the read-back below can only find the row this run
            // inserts.
            Execute("DELETE FROM SdTransactions WHERE TransactionID BETWEEN 9100 AND 9199");
            Execute("DELETE FROM SdlPastelMappings WHERE Pastel_InternalID = 9100");
            // The value carries seconds, so the DateTime read back at 324 must match to the
            // second.
            DateTime lDate = new DateTime(2026, 3, 4, 13, 14, 15);
            Guid lGuid = Guid.NewGuid();
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand("INSERT INTO SdTransactions (TransactionID, Amount, DateEffective, Comments, IsCashSale, Quantity) VALUES (@ID, @Amount, @Date, @Comments, @Cash, 3)");
                db.AddParameter("@ID", DbType.Int32, 9100);
                db.AddParameter("@Amount", DbType.Decimal, 123.45m);
                db.AddParameter("@Date", DbType.DateTime, lDate);
                // The apostrophe travels as a parameter value rather than inside the SQL text.
                db.AddParameter("@Comments", DbType.String, "Room 12 it's paid");
                db.AddParameter("@Cash", DbType.Boolean, true);
                Assert.Equal(1, db.ExecuteNonQuery());
                // GLAccount is stored as two spaces, which 337 reads back through the defaulting
                // overload.
                db.CreateCommand("INSERT INTO SdlPastelMappings (Pastel_InternalID, InternalGuid, GLAccount) VALUES (9100, @Guid, '  ')");
                db.AddParameter("@Guid", DbType.Guid, lGuid);
                Assert.Equal(1, db.ExecuteNonQuery());
            }
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand("SELECT TransactionID, ProductID, Amount, DateEffective, Comments, IsCashSale, StockUpdated, BankDate, Quantity FROM SdTransactions WHERE TransactionID = @ID");
                db.AddParameter("@ID", DbType.Int32, 9100);
                using (DbDataReader reader = db.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    // ProductID is never set, so column 1 is NULL: SQLGetId gives -1 and
                    // SQLGetZeroId gives 0 for the same value.
                    Assert.Equal(9100, db.SQLGetId(reader, 0));
                    Assert.Equal(-1, db.SQLGetId(reader, 1));
                    Assert.Equal(0, db.SQLGetZeroId(reader, 1));
                    Assert.Equal(9100L, db.SQLGetLongId(reader, 0));
                    Assert.Equal(123.45m, db.SQLGetDecimal(reader, 2));
                    Assert.Equal(lDate, db.SQLGetDateTime(reader, 3));
                    Assert.Equal("Room 12 it's paid", db.SQLGetString(reader, 4));
                    // SQLGetStringMax cuts the value to 4 characters, so "Room 12 it's paid"
                    // becomes "Room".
                    Assert.Equal("Room", db.SQLGetStringMax(reader, 4, 4));
                    Assert.True(db.SQLGetBoolean(reader, 5));
                    // StockUpdated is never set, and SQLGetBoolean reads it as false.
                    Assert.False(db.SQLGetBoolean(reader, 6));
                    // BankDate is never set, and SQLGetDateTime returns SqlDateTime.MinValue for
                    // it rather than throwing.
                    Assert.Equal(System.Data.SqlTypes.SqlDateTime.MinValue.Value, db.SQLGetDateTime(reader, 7));
                    // The literal 3 in the insert comes back as a 16-bit integer.
                    Assert.Equal((short)3, reader.GetInt16(8));
                }
                db.CreateCommand("SELECT InternalGuid, GLAccount, InternalCode FROM SdlPastelMappings WHERE Pastel_InternalID = 9100");
                using (DbDataReader reader = db.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(lGuid, db.SQLGetGuid(reader, 0));
                    // The stored value is blank, so this overload returns the supplied default
                    // "none".
                    Assert.Equal("none", db.SQLGetString(reader, 1, "none"));
                    // InternalCode is never set and reads back as an empty string.
                    Assert.Equal("", db.SQLGetString(reader, 2));
                }
            }
        }

        [Fact]
        public void ReportSelectWithHintsTopIsNullAndConcatenation()
        {
            Execute("DELETE FROM SdTransactions WHERE TransactionID BETWEEN 9200 AND 9299");
            Execute("DELETE FROM SdContacts WHERE ContactID BETWEEN 9200 AND 9299");
            Execute("INSERT INTO SdContacts (ContactID, FirstName, LastName) VALUES (9200, 'Ann', 'Lee')");
            Execute("INSERT INTO SdContacts (ContactID, FirstName, LastName) VALUES (9201, 'Bob', NULL)");
            Execute("INSERT INTO SdTransactions (TransactionID, ContactID, Amount) VALUES (9200, 9200, 10)");
            Execute("INSERT INTO SdTransactions (TransactionID, ContactID, Amount) VALUES (9201, 9201, 20)");
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                // Combines both NOLOCK hint forms, a TOP 1 subquery, ISNULL and + concatenation;
                // Bob's NULL LastName becomes "-", giving "Bob -".
                db.CreateCommand("SELECT T.TransactionID, (SELECT TOP 1 C.FirstName + ' ' + ISNULL(C.LastName, '-') FROM SdContacts C (NOLOCK) WHERE C.ContactID = T.ContactID ORDER BY C.ContactID), " +
                    "(SELECT COUNT(*) FROM SdTransactions WITH (NOLOCK) WHERE TransactionID BETWEEN 9200 AND 9299) " +
                    "FROM SdTransactions T (NOLOCK) WHERE T.TransactionID BETWEEN 9200 AND 9299 ORDER BY T.TransactionID");
                using (DbDataReader reader = db.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Ann Lee", reader.GetString(1));
                    // The count subquery sees the two seeded transactions, 9200 and 9201, on every
                    // row.
                    Assert.Equal(2, reader.GetInt32(2));
                    Assert.True(reader.Read());
                    Assert.Equal("Bob -", reader.GetString(1));
                    Assert.False(reader.Read());
                }
            }
        }

        [Fact]
        public void NonQueryCountsRowsAndProcedureRuns()
        {
            Execute("DELETE FROM SdlProducts WHERE ProductID BETWEEN 9300 AND 9399");
            Execute("DELETE FROM SdReservations WHERE ReservationID = 9300");
            Execute("INSERT INTO SdlProducts (ProductID, Name, IsActive) VALUES (9300, 'Old', 0)");
            Execute("INSERT INTO SdlProducts (ProductID, Name, IsActive) VALUES (9301, 'Booked', 0)");
            Execute("INSERT INTO SdlProducts (ProductID, Name, IsActive) VALUES (9302, 'Live', 1)");
            Execute("INSERT INTO SdReservations (ReservationID, ProductID) VALUES (9300, 9301)");
            // All three seeded products fall in the range, so 3 rows update; the next line matches
            // none and returns 0.
            Assert.Equal(3, Execute("UPDATE SdlProducts SET DispSequence = 5 WHERE ProductID BETWEEN 9300 AND 9399"));
            Assert.Equal(0, Execute("UPDATE SdlProducts SET DispSequence = 5 WHERE ProductID = 9399"));
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand("DeleteProducts");
                db.SetCommandType(CommandType.StoredProcedure);
                // The stored procedure can also delete rows outside this test's range, so only at
                // least one affected row is required.
                Assert.True(db.ExecuteNonQuery() >= 1);
            }
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                // After the procedure, 9300 (inactive, no reservation) is gone, while 9301
                // (inactive but booked by reservation 9300) and 9302 (active) remain.
                db.CreateCommand("SELECT ProductID FROM SdlProducts WHERE ProductID BETWEEN 9300 AND 9399 ORDER BY ProductID");
                using (DbDataReader reader = db.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(9301, reader.GetInt32(0));
                    Assert.True(reader.Read());
                    Assert.Equal(9302, reader.GetInt32(0));
                    Assert.False(reader.Read());
                }
            }
        }

        [Fact]
        public void FailingStatementRaisesSqlException()
        {
            using (IDatabase db = DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand("SELECT NoSuchColumn FROM SdTransactions");
                // ExecuteReader surfaces the failure as an outer exception, and the line below
                // checks that its InnerException is the SqlException.
                Exception ex = Assert.ThrowsAny<Exception>(() => db.ExecuteReader());
                Assert.IsType<System.Data.SqlClient.SqlException>(ex.InnerException);
            }
        }
    }
}
