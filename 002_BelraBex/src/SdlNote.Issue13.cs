using System.Collections.Generic;
using System.Linq;
using System;

namespace BelraBex
{
    /// <summary>
    /// A note (SdNotes) sent to an employee group; a master note's copies name it in MasterNoteID.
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
        public static bool RemoveGroupNote(int pEmployeeGroupID, int pMasterNoteID, int pNoteID)
        {
            return SdlCache.Execute("DELETE FROM SdNotes WHERE NoteID=@NoteID AND EmployeeGroupID=@GroupID AND " + (pMasterNoteID > 0 ? "MasterNoteID=@MasterID" : "MasterNoteID IS NULL"),
                "@NoteID", pNoteID, "@GroupID", pEmployeeGroupID, "@MasterID", pMasterNoteID) == 1;
        }
    }
}
