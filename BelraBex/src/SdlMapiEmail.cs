using System.Net.Mail;

namespace BelraBex
{
    /// <summary>
    /// An e-mail as the back office writes it: addresses separated by ";" or ",".
    /// </summary>
    public partial class Email
    {
        public string From { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool IsBodyHtml { get; set; }
    }

    public partial class SdlMapiEmail
    {
        /// <summary>
        /// Sends the e-mail through the mail server that the program's mail settings name
        /// (system.net/mailSettings of its config), from the e-mail's sender, else the venue's
        /// manager address, else the settings' sender. Throws when the server refuses it.
        /// </summary>
        public static bool SendServer(Email pEmail)
        {
            using (MailMessage lMail = new MailMessage())
            using (SmtpClient lClient = new SmtpClient())
            {
                string lFrom = !string.IsNullOrWhiteSpace(pEmail.From) ? pEmail.From : SdlCache.ActiveVenue != null ? SdlCache.ActiveVenue.EmailManager : "";
                if (!string.IsNullOrWhiteSpace(lFrom))
                {
                    lMail.From = new MailAddress(lFrom.Trim());
                }
                add(lMail.To, pEmail.To);
                add(lMail.CC, pEmail.CC);
                add(lMail.Bcc, pEmail.BCC);
                lMail.Subject = pEmail.Subject ?? "";
                lMail.Body = pEmail.Body ?? "";
                lMail.IsBodyHtml = pEmail.IsBodyHtml;
                lClient.Send(lMail);
            }
            return true;
        }

        static void add(MailAddressCollection pList, string pAddresses)
        {
            foreach (string lAddress in (pAddresses ?? "").Split(';', ','))
            {
                if (lAddress.Trim().Length > 0)
                {
                    pList.Add(lAddress.Trim());
                }
            }
        }
    }
}
