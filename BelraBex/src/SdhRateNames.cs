using System.Linq;
using System.Collections.Generic;

namespace BelraBex
{
    public partial class SdhRateName
    {
        /// <summary>
        /// A rate used for conferences only, never offered on a channel.
        /// </summary>
        public bool ConfOnlyRate { get; set; }
    }

    /// <summary>
    /// Questions about a rate name, answered from its SdlRateNames row.
    /// </summary>
    public partial class SdhRateNames
    {
        private class Row
        {
            public string Name, Description;
            public bool ConfOnlyRate, PackageInclusive;
        }

        private static Row row(int pRateNameID)
        {
            return SdlCache.LoadList("SELECT Name,Description,ConfOnlyRate,PackageInclusive FROM SdlRateNames WHERE RateNameID=@RateNameID",
                (db, r) => new Row { Name = db.SQLGetString(r, 0), Description = db.SQLGetString(r, 1), ConfOnlyRate = db.SQLGetBoolean(r, 2), PackageInclusive = db.SQLGetBoolean(r, 3) },
                "@RateNameID", pRateNameID).FirstOrDefault() ?? new Row { Name = "", Description = "" };
        }

        /// <summary>
        /// The rate's name, or "" for a rate not stored.
        /// </summary>
        public static string GetRateName(int pRateNameID)
        {
            return row(pRateNameID).Name;
        }

        /// <summary>
        /// The rate's description, or its name when it has none.
        /// </summary>
        public static string getRateDescription(int pRateNameID)
        {
            Row lRow = row(pRateNameID);
            return string.IsNullOrEmpty(lRow.Description) ? lRow.Name : lRow.Description;
        }

        public static bool IsConfOnlyRate(int pRateNameID)
        {
            return row(pRateNameID).ConfOnlyRate;
        }

        /// <summary>
        /// True for a package whose price includes its extras, so it sells as one price.
        /// </summary>
        public static bool IsPackageInclusive(int pRateNameID)
        {
            return row(pRateNameID).PackageInclusive;
        }

        /// <summary>
        /// A package can be offered on the own website, which lists its extras; a channel manager
        /// channel takes only one price, so there only a package that includes its extras.
        /// </summary>
        public static bool IsValidChannelPackage(int pRateNameID, bool pOwnWebsiteChannel)
        {
            return pOwnWebsiteChannel || IsPackageInclusive(pRateNameID);
        }

        private const string listSql = "SELECT RateNameID,Name,Description,IsActive,IsPackage,IsMonthRate,Linked_RuleID FROM SdlRateNames WHERE IsProductRate=@IsProductRate";

        private static List<Structs.RoomRatesListItemStruct> loadList(bool pProductRates, bool pViewDeleted)
        {
            return SdlCache.LoadList(listSql + (pViewDeleted ? "" : " AND IsActive=@IsActive") + " ORDER BY Name",
                (db, r) => new Structs.RoomRatesListItemStruct
                {
                    RateNameID = db.SQLGetId(r, 0),
                    Name = db.SQLGetString(r, 1),
                    Description = db.SQLGetString(r, 2),
                    IsActive = db.SQLGetBoolean(r, 3),
                    IsPackage = db.SQLGetBoolean(r, 4),
                    IsMonthRate = db.SQLGetBoolean(r, 5),
                    LinkedRuleID = db.SQLGetId(r, 6),
                    LinkedRule = new LinkedRateRule(db.SQLGetId(r, 6)).GetRuleDisplayString()
                }, "@IsProductRate", pProductRates, "@IsActive", true);
        }

        /// <summary>
        /// The room rates, the inactive (deleted) ones too when pViewDeleted.
        /// </summary>
        public static List<Structs.RoomRatesListItemStruct> LoadRoomRatesList(bool pViewDeleted)
        {
            return loadList(false, pViewDeleted);
        }

        public static List<Structs.ProductsRatesListItemStruct> LoadProductsRatesList(bool pViewDeleted)
        {
            return loadList(true, pViewDeleted).Select(r => new Structs.ProductsRatesListItemStruct
            {
                RateNameID = r.RateNameID, Name = r.Name, Description = r.Description, IsActive = r.IsActive, LinkedRuleID = r.LinkedRuleID, LinkedRule = r.LinkedRule
            }).ToList();
        }

        /// <summary>
        /// The rate name, or a new one when it is not stored.
        /// </summary>
        public static SdhRateName LoadRateName(int pRateNameID)
        {
            return SdhRateName.LoadAll().FirstOrDefault(r => r.RateNameID == pRateNameID) ?? new SdhRateName();
        }

        /// <summary>
        /// Takes the link to another rate off the rate, which then keeps its own values.
        /// </summary>
        public static bool UnLinkRate(int pRateNameID)
        {
            return SdlCache.Execute("UPDATE SdlRateNames SET Linked_RuleID=NULL WHERE RateNameID=@RateNameID", "@RateNameID", pRateNameID) == 1;
        }

        public static Structs.ResponseStruct SetIsActive(int pRateNameID, bool pIsActive)
        {
            bool lResult = SdlCache.SetIsActive((int)Structs.ActivateDataTableItem.ItemTypes.RateNames, new List<int> { pRateNameID }, pIsActive);
            return new Structs.ResponseStruct { ID = pRateNameID, Result = lResult, MessageText = lResult ? "" : "The rate was not found." };
        }
    }
}
