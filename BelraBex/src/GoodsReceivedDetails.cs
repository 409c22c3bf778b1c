/*
 * Reads goods-received lines for a batch of supplier order numbers from SdGoodsReceivedDetails in
 * one parameterized IN query and maps each row into a Structs.DetailsStruct. The single static
 * method keeps no state: it opens its own database handle, binds one parameter per order number,
 * and reads the rows in GoodsReceivedDetailID order. Any database failure comes back as one
 * wrapped exception instead of a partial list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;

namespace BelraBex
{
    /// <summary>
    /// The lines of goods-received notes (SdGoodsReceivedDetails), each under the order number of
    /// its supplier invoice.
    /// </summary>
    public class GoodsReceivedDetails
    {
        /// <summary>
        /// All lines of the given order numbers in one query, in the order they were entered. No
        /// order numbers gives an empty list.
        /// </summary>
        public static List<Structs.DetailsStruct> LoadGoodsReceivedDetails(List<string> pOrderNumbers)
        {
            // The list is made before the guard, so null or empty input returns an empty list
            // instead of null. It also avoids building an empty "IN ()", which is not valid SQL.
            List<Structs.DetailsStruct> lDetails = new List<Structs.DetailsStruct>();
            if (pOrderNumbers == null || pOrderNumbers.Count == 0)
                return lDetails;
            try
            {
                using (IDatabase lDB = DatabaseHandler.GetDatabaseHandler())
                {
                    // Each order number gets its own named parameter. Three numbers give
                    // @Order0,@Order1,@Order2, joined into "IN (@Order0,@Order1,@Order2)", so the
                    // values never enter the SQL text.
                    List<string> lNames = new List<string>();
                    for (int i = 0; i < pOrderNumbers.Count; i++)
                        lNames.Add("@Order" + i.ToString());
                    lDB.CreateCommand("SELECT OrderNumber,ProductID,UnitPrice,UnitsReceived,UnitsReturned,Discount,TaxPercentage FROM SdGoodsReceivedDetails WHERE OrderNumber IN (" + string.Join(",", lNames) + ") ORDER BY GoodsReceivedDetailID");
                    // Parameters are added in the same index order as the names, so lNames[i]
                    // binds pOrderNumbers[i]. A null order number is bound as an empty string, not
                    // as null.
                    for (int i = 0; i < pOrderNumbers.Count; i++)
                        lDB.AddParameter(lNames[i], DbType.String, pOrderNumbers[i] ?? "");
                    using (DbDataReader lReader = lDB.ExecuteReader())
                    {
                        while (lReader.Read())
                        {
                            // The reader indexes follow the SELECT list order. TaxPercentage is
                            // read directly from the reader: NULL becomes 0, and any other value
                            // is converted to double, while the other numeric columns come through
                            // the decimal helpers.
                            lDetails.Add(new Structs.DetailsStruct
                            {
                                OrderNumber = lDB.SQLGetString(lReader, 0),
                                ProductID = lDB.SQLGetId(lReader, 1),
                                UnitPrice = lDB.SQLGetDecimal(lReader, 2),
                                UnitsReceived = lDB.SQLGetDecimal(lReader, 3),
                                UnitsReturned = lDB.SQLGetDecimal(lReader, 4),
                                Discount = lDB.SQLGetDecimal(lReader, 5),
                                TaxPercentage = lReader.IsDBNull(6) ? 0 : Convert.ToDouble(lReader.GetValue(6))
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including opening the handle, is rethrown with this message and the
                // original as the inner exception.
                throw new Exception("Could not load the goods received details", ex);
            }
            return lDetails;
        }
    }
}
