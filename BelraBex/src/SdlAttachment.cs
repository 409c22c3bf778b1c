using System.IO;
using System;
using System.Collections.Generic;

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

        public struct ResAttachmentsDatatableView
        {
            public int AttachmentID { get; set; }
            public string FileName { get; set; }
            public DateTime DateCreated { get; set; }
            public string UserName { get; set; }
        }

        /// <summary>
        /// A file sent from the browser: its name and its content as base64.
        /// </summary>
        public class PostedFile
        {
            public string FileName { get; set; }
            public string Content { get; set; }
        }

        public int AttachmentID { get; set; } = -1;
        public string FileName { get; set; }

        /// <summary>
        /// The attachments of the reservation, else of the account, else of the contact (the first
        /// ID above 0); only pAtt's own when an attachment is given (not pAttachmentIsNull). Newest first.
        /// </summary>
        public static List<ResAttachmentsDatatableView> LoadLordaliaWebAttachments(int pResID, int pAccountID, int pContactID, bool pAttachmentIsNull, SdlAttachment pAtt)
        {
            string lWhere = pResID > 0 ? "ReservationID=@ID" : pAccountID > 0 ? "AccountID=@ID" : pContactID > 0 ? "ContactID=@ID" : "1=0";
            if (!pAttachmentIsNull && pAtt != null)
            {
                lWhere += " AND AttachmentID=@AttID";
            }
            return SdlCache.LoadList("SELECT AttachmentID,FileName,DateCreated,UserID FROM SdAttachments WHERE " + lWhere + " ORDER BY DateCreated DESC,AttachmentID DESC",
                (db, r) => new ResAttachmentsDatatableView { AttachmentID = db.SQLGetId(r, 0), FileName = db.SQLGetString(r, 1), DateCreated = db.SQLGetDateTime(r, 2), UserName = SdlCache.GetUserFirstLastName(db.SQLGetId(r, 3)) },
                "@ID", pResID > 0 ? pResID : pAccountID > 0 ? pAccountID : pContactID, "@AttID", pAtt == null ? -1 : pAtt.AttachmentID);
        }

        /// <summary>
        /// Keeps the file in the venue's attachment folder (SdVenues.AttachmentPath) and records it
        /// against the reservation, account and contact given (IDs above 0).
        /// </summary>
        public static bool PostLordaliaWebAttachmentFile(int pAccountID, int pContactID, int pReservationID, int pActiveUserID, PostedFile pFile)
        {
            object lFolder = SdlCache.Scalar("SELECT AttachmentPath FROM SdVenues WHERE VenueID=@ID", "@ID", SdlCache.ActiveVenue.VenueID);
            if (lFolder == null || lFolder.ToString().Trim().Length == 0)
            {
                throw new ApplicationException("No attachment folder is set for the venue.");
            }
            int lID = SdlCache.NewID("SdAttachments", "AttachmentID");
            string lName = Path.GetFileName(pFile.FileName ?? "");
            string lPath = Path.Combine(lFolder.ToString().Trim(), lID + "_" + lName);
            Directory.CreateDirectory(lFolder.ToString().Trim());
            File.WriteAllBytes(lPath, Convert.FromBase64String(pFile.Content ?? ""));
            return SdlCache.Execute("INSERT INTO SdAttachments (AttachmentID,ReservationID,AccountID,ContactID,FileName,FilePath,DateCreated,UserID) VALUES (@ID,@Res,@Acc,@Contact,@Name,@Path,@Now,@User)",
                "@ID", lID, "@Res", SdhReservation.Id(pReservationID), "@Acc", SdhReservation.Id(pAccountID), "@Contact", SdhReservation.Id(pContactID), "@Name", lName, "@Path", lPath,
                "@Now", DateTime.Now, "@User", SdhReservation.Id(pActiveUserID)) == 1;
        }
    }
}
