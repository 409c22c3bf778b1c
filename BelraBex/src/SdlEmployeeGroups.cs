/*
 * Loads employee groups from SdlEmployeeGroups through SdlCache.LoadList, ordered by name, and
 * fills each group's UserIDs from SxEmployeeGroupUsers; it can also mark a group inactive.
 * LoadGroups and LoadAll both go through load.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    public partial class SdlEmployeeGroups
    {
        internal static List<SdlEmployeeGroup> load(string pWhere, params object[] pParams)
        {
            // pWhere is pasted in before ORDER BY, so it must be empty or start with WHERE.
            // pParams are name/value pairs handed on to LoadList.
            List<SdlEmployeeGroup> lGroups = SdlCache.LoadList("SELECT EmployeeGroupID,Name,IsActive FROM SdlEmployeeGroups " + pWhere + " ORDER BY Name",
                (db, r) => new SdlEmployeeGroup { EmployeeGroupID = db.SQLGetId(r, 0), Name = db.SQLGetString(r, 1), IsActive = db.SQLGetBoolean(r, 2) }, pParams);
            // Runs one more query per group, so with no groups no user query runs.
            foreach (SdlEmployeeGroup lGroup in lGroups)
                lGroup.UserIDs = SdlCache.LoadList("SELECT UserID FROM SxEmployeeGroupUsers WHERE EmployeeGroupID=@ID ORDER BY UserID", (db, r) => db.SQLGetId(r, 0), "@ID", lGroup.EmployeeGroupID);
            return lGroups;
        }

        /// <summary>
        /// The groups that are active, or inactive, as pIsActive says.
        /// </summary>
        public static List<SdlEmployeeGroup> LoadGroups(bool pIsActive)
        {
            return load("WHERE IsActive=@IsActive", "@IsActive", pIsActive);
        }

        /// <summary>
        /// Every group, or only the active ones.
        /// </summary>
        public static List<SdlEmployeeGroup> LoadAll(bool pOnlyActive)
        {
            // An empty pWhere with no parameters returns every group, active or not.
            return pOnlyActive ? LoadGroups(true) : load("");
        }

        public static bool Deactivate(int pEmployeeGroupID, int pActiveUserID)
        {
            // Records pActiveUserID as the changing user. The result is true only when exactly one
            // row changed, so an unknown ID gives false.
            return SdlCache.Execute("UPDATE SdlEmployeeGroups SET IsActive=@No,Change_UserID=@UserID WHERE EmployeeGroupID=@ID", "@No", false, "@UserID", pActiveUserID, "@ID", pEmployeeGroupID) == 1;
        }
    }
}
