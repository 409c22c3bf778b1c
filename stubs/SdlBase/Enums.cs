// Stands in for the desktop back office's enumerations (SdlBase.Enums) that its forms use.
namespace SdlBase
{
    public class Enums
    {
        /// <summary>
        /// What a user may do: SxUserPermissions.PermissionID.
        /// </summary>
        public enum SystemPermissions
        {
            T_AND_A_ACCESS = 1,
            T_AND_A_MODIFY = 2,
            T_AND_A_SAVE = 3
        }

        /// <summary>
        /// SdActivityLog.ActivityCategoryID; the log is shared with the web host's categories.
        /// </summary>
        public enum ActivityCategory
        {
            TIMEANDATTENDANCE = 100
        }
    }
}
