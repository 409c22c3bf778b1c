/*
 * Static database lookups for point-of-sale setup. LoadPOSRevenues returns the active revenue
 * centres as ID and name pairs. CountTerminalsInDB counts rows for one terminal whose terminal
 * number appears in SdTransactions. CountTerminalsInfoInDB checks a terminal's name and number
 * against other terminals before it is stored. Each method builds SQL text and queries through
 * DatabaseHandler or Utils.CountRows.
 */
using System;
using System.Collections.Generic;

using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;
using System.Data.Common;

namespace BelraBex
{
    public class SdhPosTerminals
    {
        public static List<Structs.POSItem> LoadPOSRevenues()
        {
            List<Structs.POSItem> ldto = new List<Structs.POSItem>();

            try
            {
                // DatabaseHandler.SQLBoolean supplies the database's literal for true, so only
                // active centres are listed.
                string sql = "SELECT POSRevenueID, Name FROM GarletorPOSRevenueCentres WHERE IsActive=" + DatabaseHandler.SQLBoolean(true);

                using (IDatabase lDatabase = DatabaseHandler.GetDatabaseHandler(""))
                {
                    lDatabase.CreateCommand(sql);
                    using (DbDataReader lDataReader = lDatabase.ExecuteReader())
                    {
                        // Each row becomes one POSItem. No rows gives an empty list, not null.
                        while (lDataReader.Read())
                        {
                            Structs.POSItem ret = new Structs.POSItem();
                            int id = lDatabase.SQLGetId(lDataReader, 0);
                            ret.ID = Convert.ToInt32(id);
                            ret.Name = lDatabase.SQLGetString(lDataReader, 1);

                            ldto.Add(ret);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is wrapped with its message prefixed and the original kept as
                // InnerException.
                throw new Exception("Could not load info: " + ex.Message, ex);
            }

            return ldto;
        }

        public static int CountTerminalsInDB(int pTerminalID)
        {
            // A nonzero count means this terminal's number has been used in a transaction.
            int recTerminals = Utils.CountRows("SdPosTerminals", "WHERE POSTerminalID = " + pTerminalID.ToString() + " AND TerminalNo IN (SELECT POSTerminalIDs FROM SdTransactions)");
            return recTerminals;
        }

        public static Structs.ResponseStruct CountTerminalsInfoInDB(int pPosTerminalID, string pTerminalName, string pTerminalNo)
        {
            // Result starts true and stays true unless a duplicate is found. CaptionText is never
            // set.
            Structs.ResponseStruct lreturn = new Structs.ResponseStruct() { ID = -1, Result = true, CaptionText = "", MessageText = "" };

            //Duplicate Terminal Name
            int recTerminalsName = Utils.CountRows("SdPosTerminals", "WHERE TerminalName=" + Utils.SQLString(pTerminalName, false)
                + " AND PosTerminalID<>" + Utils.SQLSetIdStr(pPosTerminalID));
            if (recTerminalsName != 0)
            {
                lreturn.MessageText = "Terminal name already exists !\nPlease change terminal name first !";
                lreturn.Result = false;
                // Returning here means the number check is skipped, so at most one message comes
                // back, and a name clash wins.
                return lreturn;
            }

            //Duplicate Terminal No
            int recTerminalsNo = Utils.CountRows("SdPosTerminals", "WHERE TerminalNo = " + Utils.SQLString(pTerminalNo, false)
                + " AND PosTerminalID <> " + Utils.SQLSetIdStr(pPosTerminalID));

            if (recTerminalsNo != 0)
            {
                lreturn.MessageText = "Terminal number already exists !\nPlease change terminal number first !";
                lreturn.Result = false;
                return lreturn;
            }

            return lreturn;
        }
    }
}
