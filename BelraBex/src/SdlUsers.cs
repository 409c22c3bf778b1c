using System.Collections.Generic;
using System.Linq;
using System;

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

        /// <summary>
        /// The users (those pWhere selects, when given) with their passwords, in UserID order.
        /// </summary>
        public static List<SdlUser> LoadAll(string pWhere)
        {
            return SdlCache.LoadList("SELECT UserID,Username,Firstname,Lastname,IsActive,IsSuperUser,Password FROM SdUsers" + (string.IsNullOrEmpty(pWhere) ? "" : " WHERE " + pWhere) + " ORDER BY UserID",
                (db, r) => new SdlUser
                {
                    UserID = db.SQLGetId(r, 0),
                    LoginName = db.SQLGetString(r, 1),
                    FirstName = db.SQLGetString(r, 2),
                    LastName = db.SQLGetString(r, 3),
                    IsActive = db.SQLGetBoolean(r, 4),
                    IsSuperUser = db.SQLGetBoolean(r, 5),
                    Password = db.SQLGetString(r, 6)
                });
        }

        /// <summary>
        /// The UserID of the active user of SdlCache.Users with this login name (letter case aside)
        /// and password; -1 when there is none.
        /// </summary>
        public static int Exist(string pName, string pPassword)
        {
            SdlUser lUser = SdlCache.Users.Find(u => u.IsActive && string.Equals(u.LoginName, pName, System.StringComparison.OrdinalIgnoreCase) && (u.Password ?? "") == (pPassword ?? ""));
            return lUser == null ? -1 : lUser.UserID;
        }

        /// <summary>
        /// "First Last" of the user; "" for an unknown user.
        /// </summary>
        public static string getUserFirstLastName(int pUserID)
        {
            return SdlCache.GetUserFirstLastName(pUserID);
        }
    }

    public partial class SdlUser
    {
        public string Password { get; set; }

        /// <summary>
        /// Writes the user to SdUsers; a new one (UserID 0 or less) gets the next number. A login
        /// name another user has is refused.
        /// </summary>
        public bool Save()
        {
            if (SdlCache.Scalar("SELECT UserID FROM SdUsers WHERE UPPER(Username)=UPPER(@Name) AND UserID<>@ID", "@Name", LoginName ?? "", "@ID", UserID) != null)
            {
                return false;
            }
            bool lNew = UserID <= 0 || SdlCache.Scalar("SELECT UserID FROM SdUsers WHERE UserID=@ID", "@ID", UserID) == null;
            if (UserID <= 0)
            {
                UserID = SdlCache.NewID("SdUsers", "UserID");
            }
            object[] lParams = { "@ID", UserID, "@Name", LoginName, "@First", FirstName, "@Last", LastName, "@Active", IsActive, "@Super", IsSuperUser, "@Password", Password };
            bool lSaved = SdlCache.Execute(lNew ? "INSERT INTO SdUsers (UserID,Username,Firstname,Lastname,IsActive,IsSuperUser,Password) VALUES (@ID,@Name,@First,@Last,@Active,@Super,@Password)"
                : "UPDATE SdUsers SET Username=@Name,Firstname=@First,Lastname=@Last,IsActive=@Active,IsSuperUser=@Super" + (Password == null ? "" : ",Password=@Password") + " WHERE UserID=@ID", lParams) == 1;
            SdlCache.Users = null;
            return lSaved;
        }
    }
}
