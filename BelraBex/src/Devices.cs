using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// The devices registered for the venue in SdDevices, each with the kind of application it
    /// runs (Enums.DevicetypeConst).
    /// </summary>
    public class Devices
    {
        /// <summary>
        /// True when an active device of this kind is registered, so its application may run.
        /// </summary>
        public static bool MayExecuteApp(int pDeviceType)
        {
            try
            {
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    db.CreateCommand("SELECT COUNT(*) FROM SdDevices WHERE DeviceType=@DeviceType AND IsActive=" + DatabaseHandler.SQLBoolean(true));
                    db.AddParameter("@DeviceType", DbType.Int32, pDeviceType);
                    return Convert.ToInt32(db.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not check the devices of type " + pDeviceType.ToString(), ex);
            }
        }
    }
}
