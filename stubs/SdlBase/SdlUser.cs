// Stands in for the desktop back office's user (SdlBase.SdlUser): a row of SdUsers as its data
// service hands it out.
namespace SdlBase
{
    /// <summary>
    /// A user of SdUsers, with the time and attendance settings: whether the user clocks in and out,
    /// and the pay per hour.
    /// </summary>
    public class SdlUser
    {
        public int UserID { get; set; }
        public string LoginName { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public bool IsActive { get; set; }
        public bool TimeAndAttendance { get; set; }
        public decimal PerHourRate { get; set; }
    }
}
