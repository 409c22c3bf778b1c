using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// A housekeeping status of SdlProductStatuses (clean, dirty, ...), with the colours a room in
    /// it is shown in (stored as ARGB numbers).
    /// </summary>
    public partial class SdhProductStatus
    {
        public int ProductStatusID { get; set; }
        public string Name { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
    }

    public class SdhProductStatuses
    {
        public static List<SdhProductStatus> LoadAll()
        {
            return SdlCache.LoadList("SELECT ProductStatusID,Name,BackColor,ForeColor FROM SdlProductStatuses ORDER BY ProductStatusID",
                (db, r) => new SdhProductStatus
                {
                    ProductStatusID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    BackColor = Color.FromArgb(db.SQLGetZeroId(r, 2)),
                    ForeColor = Color.FromArgb(db.SQLGetZeroId(r, 3))
                });
        }

        /// <summary>
        /// The room with its status and the status colours; a room without a status gets white
        /// on black text. A product that does not exist gives a struct with ProductID -1.
        /// </summary>
        public static Structs.RoomStatusStruct LoadRoomStatus(int pProductID)
        {
            Structs.RoomStatusStruct lStatus = new Structs.RoomStatusStruct { ProductID = -1, ProductStatusID = -1, ProductStatusBackColor = Color.White, ProductStatusForeColor = Color.Black };
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand("SELECT P.ProductID,P.Name,P.Description,P.ProductStatusID,S.BackColor,S.ForeColor FROM SdlProducts P " +
                        "LEFT JOIN SdlProductStatuses S ON S.ProductStatusID=P.ProductStatusID WHERE P.ProductID=@ProductID");
                    db.AddParameter("@ProductID", DbType.Int32, pProductID);
                    using (DbDataReader reader = db.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            lStatus.ProductID = db.SQLGetId(reader, 0);
                            lStatus.ProductName = db.SQLGetString(reader, 1);
                            lStatus.ProductDescription = db.SQLGetString(reader, 2);
                            lStatus.ProductStatusID = db.SQLGetId(reader, 3);
                            if (!reader.IsDBNull(4))
                            {
                                lStatus.ProductStatusBackColor = Color.FromArgb(reader.GetInt32(4));
                            }
                            if (!reader.IsDBNull(5))
                            {
                                lStatus.ProductStatusForeColor = Color.FromArgb(reader.GetInt32(5));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not load the room status of ProductID=" + pProductID.ToString(), ex);
            }
            return lStatus;
        }
    }

    public static class HtmlColorExtensions
    {
        /// <summary>
        /// The colour as HTML writes it: "#RRGGBB", or its name for a named colour.
        /// </summary>
        public static string ToHtmlColor(this Color pColor)
        {
            return ColorTranslator.ToHtml(pColor);
        }
    }
}
