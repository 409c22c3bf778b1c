/*
 * Records a product change on a reservation as one new database row. AddChangedRoom fills a fresh
 * instance with the reservation and the old and new product IDs, stamps it with the current local
 * time, and calls save, which inserts it. The IDs are written into the SQL text through
 * Utils.SQLSetIdStr, while the date is passed as a parameter. Errors are logged and come back as
 * false; they are not thrown.
 */
using System;

using SBase;
using DatabaseHandlers.DatabaseInterface;
using DatabaseHandlers;

namespace BelraBex
{
    public class GarletorChangedRooms
    {
        // Properties
        public int ReservationID { get; set; }
        public DateTime DateChanged { get; set; }
        public int OldProductID { get; set; }
        public int NewProductID { get; set; }

        public GarletorChangedRooms()
        {
            Initialise();
        }

        // Methods
        public void Initialise()
        {
            // -1 marks an ID that is not set. AddChangedRoom's object initialiser overwrites all
            // four values after this constructor runs.
            ReservationID = -1;
            DateChanged = DateTime.MinValue;
            OldProductID = -1;
            NewProductID = -1;
        }

        // Static methods
        public static bool AddChangedRoom(int pReservationID, int pOldProductID, int pNewProductID)
        {
            GarletorChangedRooms lRooms = new GarletorChangedRooms()
            {
                ReservationID = pReservationID,
                OldProductID = pOldProductID,
                NewProductID = pNewProductID,
                DateChanged = DateTime.Now
            };

            // The caller gets save's result directly, so false covers both a database error and an
            // unexpected row count.
            return lRooms.save();
        }

        private bool save()
        {
            bool lbool = false;

            try
            {
                string lSQL = "INSERT INTO GarletorChangedRooms "
                     + "( ReservationID,DateChanged,OldProductID,NewProductID) "
                  + "VALUES "
                     + "( " + Utils.SQLSetIdStr(ReservationID)
                     + ",@DateChanged,"
                     + Utils.SQLSetIdStr(OldProductID)
                     + "," + Utils.SQLSetIdStr(NewProductID)
                     + ")";

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lDatabase.CreateCommand(lSQL);
                    lDatabase.AddParameter("@DateChanged", System.Data.DbType.DateTime, Utils.SQLSetDateTimeParm(this.DateChanged), System.Data.ParameterDirection.Input);

                    // Success needs exactly one inserted row; any other count returns false.
                    lbool = lDatabase.ExecuteNonQuery() == 1;
                }
            }
            catch (Exception lException)
            {
                // The exception is logged and not rethrown, so lbool stays false.
                Utils.WriteLog(lException, Utils.LogType.Error);
            }

            return lbool;
        }
    }
}
