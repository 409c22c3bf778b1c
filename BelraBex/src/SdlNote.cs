using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// A note (SdNotes) sent to an employee group; a master note's copies name it in Master_NoteID.
    /// </summary>
    public partial class SdlNote
    {
        public static bool ActiveNotesOnGroup(int pEmployeeGroupID)
        {
            return Convert.ToInt32(SdlCache.Scalar("SELECT COUNT(*) FROM SdNotes WHERE EmployeeGroupID=@ID AND IsActive=@Yes", "@ID", pEmployeeGroupID, "@Yes", true)) > 0;
        }

        /// <summary>
        /// Takes the note off the group.
        /// </summary>
        public static bool RemoveGroupNote(int pEmployeeGroupID, int pMaster_NoteID, int pNoteID)
        {
            return SdlCache.Execute("DELETE FROM SdNotes WHERE NoteID=@NoteID AND EmployeeGroupID=@GroupID AND " + (pMaster_NoteID > 0 ? "Master_NoteID=@MasterID" : "Master_NoteID IS NULL"),
                "@NoteID", pNoteID, "@GroupID", pEmployeeGroupID, "@MasterID", pMaster_NoteID) == 1;
        }
    }
}
