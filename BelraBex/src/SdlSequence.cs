using System;
using System.Data;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// Numbers for the tables whose IDs are not identity columns. Each name (by custom the table
    /// name) has one row in SdlSequences holding the last number handed out.
    /// </summary>
    public class SdlSequence
    {
        /// <summary>
        /// Returns the next number of the named sequence, starting at 1. The row is moved on with a
        /// compare-and-set UPDATE, so two callers never get the same number.
        /// </summary>
        public static int GetNextValue(string pSequenceName)
        {
            try
            {
                for (int lTry = 0; lTry < 100; lTry++)
                {
                    using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                    {
                        lDB.CreateCommand("SELECT SequenceValue FROM SdlSequences WHERE SequenceName=@Name");
                        lDB.AddParameter("@Name", DbType.String, pSequenceName);
                        object lValue = lDB.ExecuteScalar();
                        if (lValue == null || lValue == DBNull.Value)
                        {
                            // A second caller inserting the same name at the same time fails on
                            // the key and simply tries again.
                            try
                            {
                                lDB.CreateCommand("INSERT INTO SdlSequences (SequenceName,SequenceValue) VALUES (@Name,1)");
                                lDB.AddParameter("@Name", DbType.String, pSequenceName);
                                if (lDB.ExecuteNonQuery() == 1)
                                    return 1;
                            }
                            catch (Exception)
                            {
                            }
                            continue;
                        }

                        int lNext = Convert.ToInt32(lValue) + 1;
                        lDB.CreateCommand("UPDATE SdlSequences SET SequenceValue=@Next WHERE SequenceName=@Name AND SequenceValue=@Current");
                        lDB.AddParameter("@Next", DbType.Int32, lNext);
                        lDB.AddParameter("@Name", DbType.String, pSequenceName);
                        lDB.AddParameter("@Current", DbType.Int32, lNext - 1);
                        if (lDB.ExecuteNonQuery() == 1)
                            return lNext;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not get the next value of sequence " + pSequenceName, ex);
            }
            throw new Exception("Could not get the next value of sequence " + pSequenceName);
        }
    }

    /// <summary>
    /// The same sequences under the other name the code uses.
    /// </summary>
    public class GarletorSequence : SdlSequence
    {
    }
}
