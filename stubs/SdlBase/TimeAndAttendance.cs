// Stands in for the data contract of the desktop's data service (SdlBase.LordaliaWCF, which some
// callers spell SdlBase.SemperWCF): one clock-in and clock-out of a user, a row of SdTimeAndAttendance.
using System;
using System.Runtime.Serialization;

namespace SdlBase.LordaliaWCF
{
    /// <summary>
    /// A shift. An open shift's clock-out, and an unchanged OriginalClockOutDate, are
    /// SqlDateTime.MaxValue; an unchanged OriginalClockInDate is SqlDateTime.MinValue; a user id
    /// not set is -1.
    /// </summary>
    [DataContract]
    public class TimeAndAttendance
    {
        [DataMember] public int TimeAndAttendanceID { get; set; }
        [DataMember] public int UserID { get; set; }
        [DataMember] public DateTime DateTimeClockin { get; set; }
        [DataMember] public DateTime DateTimeClockout { get; set; }
        [DataMember] public int ClockOutUserID { get; set; }
        [DataMember] public DateTime OriginalClockInDate { get; set; }
        [DataMember] public DateTime OriginalClockOutDate { get; set; }
        [DataMember] public int ChangedClockInUserID { get; set; }
        [DataMember] public int ChangedClockOutUserID { get; set; }
    }
}
