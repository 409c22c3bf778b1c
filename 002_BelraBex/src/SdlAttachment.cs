using System.IO;

namespace BelraBex
{
    /// <summary>
    /// A file attached to a reservation, account or contact: its row in SdAttachments names the
    /// file by FileName and where it is kept by FilePath.
    /// </summary>
    public partial class SdlAttachment
    {
        /// <summary>
        /// Removes the attachment's row and its file (kept at FilePath, else at pFileName); false
        /// when the reservation (when given) has no such attachment.
        /// </summary>
        public static bool Delete(int pAttachmentID, int pReservationID, string pFileName, int pActiveUserID)
        {
            string lWhere = " WHERE AttachmentID=@ID" + (pReservationID > 0 ? " AND ReservationID=@ResID" : "");
            object lPath = SdlCache.Scalar("SELECT ISNULL(FilePath, '') FROM SdAttachments" + lWhere, "@ID", pAttachmentID, "@ResID", pReservationID);
            if (lPath == null)
            {
                return false;
            }
            SdlCache.Execute("DELETE FROM SdAttachments" + lWhere, "@ID", pAttachmentID, "@ResID", pReservationID);
            string lFile = lPath.ToString().Length > 0 ? lPath.ToString() : pFileName;
            if (!string.IsNullOrEmpty(lFile) && File.Exists(lFile))
            {
                File.Delete(lFile);
            }
            return true;
        }
    }
}
