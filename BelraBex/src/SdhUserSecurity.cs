/*
 * Reads a user's permission IDs from SxUserPermissions, and copies one user's permission rows over
 * another's by first deleting the target's rows and then inserting the source's.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// The permissions of a user (SxUserPermissions).
    /// </summary>
    public partial class SdhUserSecurity
    {
        public static List<int> GetUsersSecurityIDValues(int pUserID)
        {
            return SdlCache.LoadList("SELECT PermissionID FROM SxUserPermissions WHERE UserID=@UserID ORDER BY PermissionID", (db, r) => db.SQLGetId(r, 0), "@UserID", pUserID);
        }

        /// <summary>
        /// pToUserID gets exactly pFromUserID's permissions.
        /// </summary>
        public static bool CopyUsers(int pFromUserID, int pToUserID)
        {
            // Copying a user onto itself would delete its rows before the insert reads them,
            // leaving it with no permissions.
            if (pFromUserID == pToUserID)
                return false;
            // Clearing the target first leaves exactly the source's set, with no leftover or
            // doubled rows.
            SdlCache.Execute("DELETE FROM SxUserPermissions WHERE UserID=@To", "@To", pToUserID);
            SdlCache.Execute("INSERT INTO SxUserPermissions (UserID,PermissionID) SELECT @To,PermissionID FROM SxUserPermissions WHERE UserID=@From", "@To", pToUserID, "@From", pFromUserID);
            return true;
        }
    }
}
