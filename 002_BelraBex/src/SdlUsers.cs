using System.Collections.Generic;

namespace BelraBex
{
    /// <summary>
    /// A user of SdUsers.
    /// </summary>
    public partial class SdlUser
    {
        public int UserID { get; set; }
        public string LoginName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsActive { get; set; }
        public bool IsSuperUser { get; set; }
    }

    public partial class SdlUsers
    {
        public static List<SdlUser> LoadAll()
        {
            return SdlCache.LoadList("SELECT UserID,Username,Firstname,Lastname,IsActive,IsSuperUser FROM SdUsers ORDER BY UserID",
                (db, r) => new SdlUser
                {
                    UserID = db.SQLGetId(r, 0),
                    LoginName = db.SQLGetString(r, 1),
                    FirstName = db.SQLGetString(r, 2),
                    LastName = db.SQLGetString(r, 3),
                    IsActive = db.SQLGetBoolean(r, 4),
                    IsSuperUser = db.SQLGetBoolean(r, 5)
                });
        }

        /// <summary>
        /// The super users, active or not, read afresh, in UserID order.
        /// </summary>
        public static List<SdlUser> LoadAllSuperUsers()
        {
            return LoadAll().FindAll(u => u.IsSuperUser);
        }
    }
}
