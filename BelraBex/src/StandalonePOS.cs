/*
 * Loads the reference data a standalone POS works from: terminals, rates, categories,
 * sub-categories, products, modifiers and users. Each loader runs one query of its own, and no
 * call order is needed. GetPOSCategories opens its own database handler, while every other loader
 * goes through SdlCache.LoadList. The lists link by ID: a product's CategoryID holds its
 * ProductTypeID, so it matches POSCategory.CategoryID and POSSubCategory.CategoryID. Modifiers
 * point at products through ProductID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DatabaseHandlers;
using DatabaseHandlers.DatabaseInterface;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// POSTerminalID is the value GetPOSCategories takes to pick the categories sold at this
    /// terminal.
    /// </summary>
    public class POSTerminal
    {
        public int POSTerminalID { get; set; }
        public string TerminalNo { get; set; }
        public string TerminalName { get; set; }
    }

    /// <summary>
    /// IsPackage is read as it is stored in SdlRateNames, with no further check.
    /// </summary>
    public class POSRate
    {
        public int RateNameID { get; set; }
        public string Name { get; set; }
        public bool IsPackage { get; set; }
    }

    /// <summary>
    /// A sales category: a product type (SdlProductTypes), as SdTransactions.CategoryID names it.
    /// </summary>
    public class POSCategory
    {
        public int CategoryID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// CategoryID links the sub-category to a POSCategory and to the products that carry the same
    /// CategoryID.
    /// </summary>
    public class POSSubCategory
    {
        public int SubCategoryID { get; set; }
        public int CategoryID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// CategoryID holds the product's ProductTypeID, and SubCategoryID matches
    /// POSSubCategory.SubCategoryID.
    /// </summary>
    public class POSProduct
    {
        public int ProductID { get; set; }
        public int CategoryID { get; set; }
        public int SubCategoryID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
        public bool StockItem { get; set; }
    }

    /// <summary>
    /// A modifier is tied to its product only through ProductID.
    /// </summary>
    public class POSModifier
    {
        public int ModifierID { get; set; }
        public int ProductID { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
    }

    /// <summary>
    /// Only the ID and name columns of SdUsers are carried.
    /// </summary>
    public class POSUser
    {
        public int UserID { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    /// <summary>
    /// What a standalone POS loads from the venue: its terminals, the active rates, the sales
    /// categories of a terminal, sub-categories, products for sale with their modifiers, and the
    /// active users.
    /// </summary>
    public class StandalonePOS
    {
        /// <summary>
        /// No IsActive filter is applied, so inactive terminals are listed too, sorted by
        /// TerminalName.
        /// </summary>
        public static List<POSTerminal> GetPOSTerminals()
        {
            return SdlCache.LoadList("SELECT POSTerminalID, TerminalNo, TerminalName FROM SdPosTerminals ORDER BY TerminalName",
                (db, r) => new POSTerminal
                {
                    POSTerminalID = db.SQLGetId(r, 0),
                    TerminalNo = db.SQLGetString(r, 1),
                    TerminalName = db.SQLGetString(r, 2)
                });
        }

        public static List<POSRate> GetPOSRates()
        {
            // The true literal is built into the SQL text by DatabaseHandler.SQLBoolean instead of
            // being bound as a parameter.
            return SdlCache.LoadList("SELECT RateNameID, Name, IsPackage FROM SdlRateNames WHERE IsActive=" + DatabaseHandler.SQLBoolean(true) + " ORDER BY Name",
                (db, r) => new POSRate
                {
                    RateNameID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    IsPackage = db.SQLGetBoolean(r, 2)
                });
        }

        /// <summary>
        /// The active categories that the terminal sells (SdPosTerminalCategories).
        /// </summary>
        public static List<POSCategory> GetPOSCategories(int pPOSTerminalID)
        {
            List<POSCategory> lList = new List<POSCategory>();
            try
            {
                // This loader manages its own handler, and the using blocks dispose the reader and
                // the handler on success and on error alike.
                using (IDatabase db = DatabaseHandler.GetDatabaseHandler(""))
                {
                    // A category must be active and listed for the terminal in
                    // SdPosTerminalCategories. A terminal with no rows there gives an empty list,
                    // not an error.
                    db.CreateCommand("SELECT PT.ProductTypeID, PT.Name, PT.Description FROM SdlProductTypes PT " +
                        "WHERE PT.IsActive=" + DatabaseHandler.SQLBoolean(true) +
                        " AND PT.ProductTypeID IN (SELECT TC.CategoryID FROM SdPosTerminalCategories TC WHERE TC.POSTerminalID=@POSTerminalID) ORDER BY PT.Name");
                    // The terminal ID is bound as a parameter, while the boolean is part of the
                    // SQL text.
                    db.AddParameter("@POSTerminalID", DbType.Int32, pPOSTerminalID);
                    using (DbDataReader r = db.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            lList.Add(new POSCategory { CategoryID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), Description = db.SQLGetString(r, 2) });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in opening, querying or reading is logged as a data access error and
                // rethrown, wrapped with the terminal ID. The caller therefore never receives a
                // partly filled list.
                Utils.WriteLog(ex, Utils.LogType.DataAccess);
                throw new Exception("Could not load the categories of POSTerminalID=" + pPOSTerminalID.ToString(), ex);
            }
            return lList;
        }

        public static List<POSSubCategory> GetPOSSubCategories()
        {
            // Ordered by DispSequence first, so sub-categories with the same sequence fall back to
            // alphabetical order.
            return SdlCache.LoadList("SELECT SubCategoryID, CategoryID, Name FROM SdlSubCategories WHERE IsActive=" + DatabaseHandler.SQLBoolean(true) + " ORDER BY DispSequence, Name",
                (db, r) => new POSSubCategory
                {
                    SubCategoryID = db.SQLGetId(r, 0),
                    CategoryID = db.SQLGetId(r, 1),
                    Name = db.SQLGetString(r, 2)
                });
        }

        /// <summary>
        /// Active products of active sales categories (ProductTypeType 1), leaving out those never sold.
        /// </summary>
        public static List<POSProduct> GetPOSProducts()
        {
            // A NULL in NeverSold counts as sellable. The product's type must be active as well,
            // so deactivating a category hides all of its products from the POS.
            return SdlCache.LoadList("SELECT P.ProductID, P.ProductTypeID, P.SubCategoryID, P.Name, P.Description, P.Price, P.StockItem FROM SdlProducts P " +
                "WHERE P.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND (P.NeverSold IS NULL OR P.NeverSold=" + DatabaseHandler.SQLBoolean(false) + ")" +
                " AND P.ProductTypeID IN (SELECT PT.ProductTypeID FROM SdlProductTypes PT WHERE PT.ProductTypeType=1 AND PT.IsActive=" + DatabaseHandler.SQLBoolean(true) + ")" +
                " ORDER BY P.DispSequence, P.Name",
                (db, r) => new POSProduct
                {
                    ProductID = db.SQLGetId(r, 0),
                    CategoryID = db.SQLGetId(r, 1),
                    SubCategoryID = db.SQLGetId(r, 2),
                    Name = db.SQLGetString(r, 3),
                    Description = db.SQLGetString(r, 4),
                    Price = db.SQLGetDecimal(r, 5),
                    StockItem = db.SQLGetBoolean(r, 6)
                });
        }

        public static List<POSModifier> GetPOSModifiers()
        {
            // Ordering by ProductID first returns the modifiers grouped by product, with names
            // sorted inside each group.
            return SdlCache.LoadList("SELECT ModifierID, ProductID, Name, Price FROM SdlProductModifiers WHERE IsActive=" + DatabaseHandler.SQLBoolean(true) + " ORDER BY ProductID, Name",
                (db, r) => new POSModifier
                {
                    ModifierID = db.SQLGetId(r, 0),
                    ProductID = db.SQLGetId(r, 1),
                    Name = db.SQLGetString(r, 2),
                    Price = db.SQLGetDecimal(r, 3)
                });
        }

        public static List<POSUser> GetPOSUsers()
        {
            // Inactive users are left out, so a deactivated user no longer appears at the POS.
            return SdlCache.LoadList("SELECT UserID, Username, Firstname, Lastname FROM SdUsers WHERE IsActive=" + DatabaseHandler.SQLBoolean(true) + " ORDER BY Username",
                (db, r) => new POSUser
                {
                    UserID = db.SQLGetId(r, 0),
                    Username = db.SQLGetString(r, 1),
                    FirstName = db.SQLGetString(r, 2),
                    LastName = db.SQLGetString(r, 3)
                });
        }
    }
}
