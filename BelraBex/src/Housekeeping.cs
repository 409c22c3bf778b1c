/*
 * Reads active housekeeping locations and visible, active room products from the database, and
 * records room status changes. GetLocations and GetRooms each open their own database handle and
 * read rows into value-type structs. On any exception they log it and return whatever rows were
 * collected before the failure, which may be none. UpdateProductStatus treats the ProductStatusID
 * carried in the item as the room's status before the change, so the activity log can name both
 * the old and the new status.
 */
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace BelraBex
{
    public class Housekeeping
    {
        /// <summary>
        /// One room row: LocationID and LocationName come from the room query, and every other
        /// field comes from the per-room status lookup.
        /// </summary>
        public struct HousekeepingItem
        {
            public int ProductID;
            public string Name;
            public string Description;
            /// <summary>
            /// UpdateProductStatus reads this as the old status, so the item should be passed as
            /// loaded, before this field is changed.
            /// </summary>
            public int ProductStatusID;
            public string BackgroundColor;
            public string ForeColor;
            public int LocationID;
            public string LocationName;
        }

        public struct Location
        {
            public int LocationID;
            public string Name;
            public bool IsActive;
        }

        /// <summary>
        /// Get the available locations
        /// </summary>
        /// <returns>A list of locations</returns>
        public static List<Location> GetLocations()
        {
            List<Location> Locations = new List<Location>();
            try
            {
                string SQL = "SELECT " +
                    " HC.LocationID, " +
                    " HC.Name, " +
                    " HC.IsActive " +
                    " FROM SdlHousekeepingLocations AS HC " +
                    " WHERE HC.IsActive=" + DatabaseHandler.SQLBoolean(true);

                // The using block disposes the handle even when reading throws, before the catch
                // logs the exception.
                using (IDatabase Database = DatabaseHandler.GetDatabaseHandler(""))
                {
                    Database.CreateCommand(SQL, (DbTransaction)null);
                    using (DbDataReader Reader = Database.ExecuteReader())
                    {
                        // With no rows, the loop is skipped and the list stays empty.
                        if (Reader.HasRows)
                            while (Reader.Read())
                            {
                                Location Loc = new Location();
                                // Columns are read by position in SELECT order (0 LocationID, 1
                                // Name, 2 IsActive), so reordering the query breaks this mapping.
                                Loc.LocationID = Database.SQLGetId(Reader, 0);
                                Loc.Name = Database.SQLGetString(Reader, 1);
                                // The WHERE clause keeps only active locations, so this reads true
                                // for every returned row.
                                Loc.IsActive = Database.SQLGetBoolean(Reader, 2);
                                Locations.Add(Loc);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
            }
            return Locations;
        }

       

        /// <summary>
        /// Get the rooms for housekeeping
        /// </summary>
        public static List<HousekeepingItem> GetRooms()
        {
            List<HousekeepingItem> Rooms = new List<HousekeepingItem>();
            try
            {
                // The LEFT JOIN keeps rooms with no matching housekeeping location. The room type
                // is matched by the enum's integer value, and DispSequence sets the order of the
                // returned list.
                string SQL = " SELECT " +
                    " P.ProductID, " +
                    " P.LocationID, " +
                    " H.Name " +
                    " FROM SdlProducts AS P " +
                    " INNER JOIN SdlProductTypes AS PT ON PT.ProductTypeID = P.ProductTypeID " +
                    " LEFT JOIN SdlHousekeepingLocations AS H ON H.LocationID = P.LocationID " +
                    " WHERE PT.ProductTypeType=" + ((int)Enums.ProductTypeType.Room).ToString() +
                    " AND P.IsActive=" + DatabaseHandler.SQLBoolean(true) +
                    " AND P.IsHidden=" + DatabaseHandler.SQLBoolean(false) +
                    " ORDER BY P.DispSequence ASC";

                using (IDatabase Database = DatabaseHandler.GetDatabaseHandler(""))
                {
                    Database.CreateCommand(SQL, (DbTransaction)null);
                    using (DbDataReader Reader = Database.ExecuteReader())
                    {
                        if (Reader.HasRows)
                            while (Reader.Read())
                            {
                                // This makes one status lookup per row, keyed by the ProductID in
                                // column 0. Name, description, status and colours come from that
                                // result, not from the reader.
                                Structs.RoomStatusStruct RoomStatus = SdhProductStatuses.LoadRoomStatus(Database.SQLGetId(Reader, 0));
                                HousekeepingItem r = new HousekeepingItem()
                                {
                                    ProductID = RoomStatus.ProductID,
                                    Name = RoomStatus.ProductName,
                                    Description = RoomStatus.ProductDescription,
                                    ProductStatusID = RoomStatus.ProductStatusID,
                                    BackgroundColor = RoomStatus.ProductStatusBackColor.ToHtmlColor(),
                                    ForeColor = RoomStatus.ProductStatusForeColor.ToHtmlColor(),
                                    LocationID = Database.SQLGetId(Reader,1),
                                    LocationName = Database.SQLGetString(Reader,2)
                                };
                                Rooms.Add(r);
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.Error);
            }

            return Rooms;
        }


        /// <summary>
        /// Updates the product status
        /// </summary>
        public static bool UpdateProductStatus(HousekeepingItem pRoom, int pProductStatusID, int pUserID)
        {
            // The status is written first, and the activity entry is added only when this reports
            // success.
            var Success = SdhProduct.UpdateProductStatus(pRoom.ProductID, pProductStatusID); 

            if (Success)
            {
                // The old status is found by the ID held in pRoom and the new one by the requested
                // ID. For example, a room loaded with status 2 and moved to 5 is logged as going
                // from status 2's name to status 5's name.
                var OldStatus = SdlCache.ProductStatuses.FirstOrDefault(ps => ps.ProductStatusID == pRoom.ProductStatusID);
                var NewStatus = SdlCache.ProductStatuses.FirstOrDefault(ps => ps.ProductStatusID == pProductStatusID);
                string OldStatusName = OldStatus.Name;
                string NewStatusName = NewStatus.Name;

                SdlActivityLog.AddActivity("User updated room (" + pRoom.Name + ") status from '" + OldStatusName + "' to '" + NewStatusName+"'", Enums.ActivityCategory.Housekeeping, pRoom.ProductID, pUserID); 
            }
            // The caller gets the update result, not the result of logging.
            return Success; 
        }



    }
}
