/*
 * Sends booking confirmations by email and SMS for a TempBooking. EmailGuest and EmailVenue each
 * load the booking's venue and build an HTML body through getGuestEmailBody or getVenueEmailBody,
 * which may also return a PDF attachment through a ref parameter. They then address the mail and
 * send it over SMTP. If the venue is authorised for the SRAE_CRS product and has the matching SMS
 * flag set, they also pass a recipient number to sendConfirmationSMS. The body builders and the
 * SMS sender catch and log their own exceptions, but the SMTP send is not wrapped, so a send
 * failure reaches the caller and skips the SMS step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.IO;

namespace SPMS2CRS.BookingEngine
{
    /// <summary>
    /// Send email confirmations for online bookings.
    /// </summary>
    public class BookingNotification
    {
        /// <summary>
        /// Mails the guest-facing confirmation to the first guest of the first room, sent from the
        /// venue's admin address when one is known. Rooms[0].Guests[0] is read before anything
        /// else, so the booking needs at least one room with at least one guest or this throws
        /// before any mail is built.
        /// </summary>
        public static void EmailGuest(TempBooking pBooking)
        {
            // The symbol is resolved from the booking's venue and channel and passed to the body
            // builder, which looks it up again only when it arrives empty.
            var currencyFormat = SdlVenues.GetCurrencySymbol(pBooking.VenueID, pBooking.ChannelID);
            var guest = pBooking.Rooms[0].Guests[0];

            // The loaded venue serves as the sender address source and feeds the SMS settings
            // check. It is also passed to the body builder, which reuses it for rooms at this
            // venue instead of loading them again.
            var venue = new SdlVenue();
            venue.load(pBooking.VenueID, SdlDB.newConnection());
            // Stays null unless the body builder finds a matching PDF for the venue; null means
            // the mail goes out without an attachment.
            Attachment docInfo = null;
            var message = getGuestEmailBody(pBooking, currencyFormat, venue, ref docInfo).ToString();

            MailMessage mail = null;
            var mailTo = default(MailAddress);
            // Default sender, kept only when neither the venue's AdminEmail nor SdlVenues.getEmail
            // yields an address.
            var mailFrom = new MailAddress("info@lordalia.example");
            var replyTo = default(MailAddress);
            var bcc = new MailAddressCollection();
            // Cleared when the guest has no email, because the mail is then addressed to the info
            // mailbox itself and a BCC to it would duplicate the copy.
            var sendToInfo = true;

            // AdminEmail is preferred; the SdlVenues.getEmail lookup is only a fallback when
            // AdminEmail is null or empty.
            var venueEmailAddress = string.IsNullOrEmpty(venue.AdminEmail) ? SdlVenues.getEmail(pBooking.VenueID) : venue.AdminEmail;
            if (!string.IsNullOrEmpty(venueEmailAddress))
            {
                mailFrom = new MailAddress(venueEmailAddress);
            }

            // A guest without an email address gets no mail. The message goes to the info mailbox
            // instead, with a note appended to the HTML body so staff can see the client was not
            // reached.
            if (!string.IsNullOrEmpty(guest.Email))
            {
                mailTo = new MailAddress(guest.Email);
            }
            else
            {
                mailTo = new MailAddress("info@lordalia.example");
                message += "<br />Client could not receive this email.<br />";
                sendToInfo = false;
            }

            if (sendToInfo)
            {
                bcc.Add("info@lordalia.example");
            }
            // The accounts mailbox is BCC'd on every mail this method sends, whether or not the
            // guest had an address.
            bcc.Add("accounts@lordalia.example");
            mail = new MailMessage(mailFrom, mailTo);
            // The addresses collected above are copied into the message's own Bcc list, since
            // MailMessage is only created once sender and recipient are settled.
            foreach (var bccItem in bcc)
            {
                mail.Bcc.Add(bccItem);
            }
            if (replyTo != null)
            {
                mail.CC.Add(replyTo);
                mail.ReplyTo = replyTo;
            }
            mail.Subject = "Booking Confirmation";
            mail.Body = message;
            mail.IsBodyHtml = true;

            // Attached only when the body builder found a matching file; the body builder also
            // adds a line pointing to it in that case.
            if (docInfo != null)
            {
                mail.Attachments.Add(docInfo);
            }

            // Uses a fixed mail host with the API credentials held by SdlDB; EmailVenue differs
            // only in taking the host from SdlDB.APIHost.
            var client = new SmtpClient
            {
                Host = "mail.lordalia.example",
                Credentials = new NetworkCredential(SdlDB.APIUser, SdlDB.APIPass)
            };
            // Send is not inside a try block, so an SMTP failure propagates to the caller and the
            // SMS step below is never reached.
            client.Send(mail);


            // The SMS needs both the SRAE_CRS product authorisation and the venue's
            // SendGuestConfirmationSMS flag.
            if (SHDClasses.Client.VenueAuthorisedForProduct(venue.VenueID, SHDClasses.SdlSerial.ShAppTypes.SRAE_CRS))
            {
                if (venue.SendGuestConfirmationSMS)
                {
                    // The mobile number is preferred over the landline. When both are empty, no
                    // SMS is attempted.
                    var recipientNumber = "";
                    if (!string.IsNullOrEmpty(guest.MobileNumber))
                    {
                        recipientNumber = guest.MobileNumber;
                    }
                    else if (!string.IsNullOrEmpty(guest.PhoneNumber))
                    {
                        recipientNumber = guest.PhoneNumber;
                    }

                    if (!string.IsNullOrEmpty(recipientNumber))
                    {
                        // The recipient name is the guest's full name and the sender is the venue
                        // name. Because that name normally differs from venue.Name,
                        // sendConfirmationSMS writes the guest variant with the venue's query
                        // contacts.
                        sendConfirmationSMS(pBooking, venue, guest.FirstName + " " + guest.LastName, recipientNumber, venue.Name);
                    }
                }
            }
        }


        /// <summary>
        /// Mails the venue-facing confirmation, following the same steps as EmailGuest but with the
        /// venue as recipient. In this method the sender is never changed from the default address.
        /// </summary>
        public static void EmailVenue(TempBooking pBooking)
        {
            var currencyFormat = SdlVenues.GetCurrencySymbol(pBooking.VenueID, pBooking.ChannelID);
            var guest = pBooking.Rooms[0].Guests[0];

            var venue = new SdlVenue();
            venue.load(pBooking.VenueID, SdlDB.newConnection());
            Attachment docInfo = null;
            var message = getVenueEmailBody(pBooking, currencyFormat, venue, ref docInfo).ToString();

            MailMessage mail = null;
            var mailTo = default(MailAddress);
            var mailFrom = new MailAddress("info@lordalia.example");
            var replyTo = default(MailAddress);
            var bcc = new MailAddressCollection();
            var sendToInfo = true;

            // The lookup is the same as in EmailGuest, but here the result becomes the recipient
            // rather than the sender.
            var venueEmailAddress = string.IsNullOrEmpty(venue.AdminEmail) ? SdlVenues.getEmail(pBooking.VenueID) : venue.AdminEmail;
            if (!string.IsNullOrEmpty(venueEmailAddress))
            {
                mailTo = new MailAddress(venueEmailAddress);
            }
            else if (string.IsNullOrEmpty(venueEmailAddress))
            {
                mailTo = new MailAddress("api@lordalia.example");
                message += "<br />Venue could not receive this email.<br />";
                sendToInfo = false;
            }

            if (sendToInfo)
            {
                bcc.Add("api@lordalia.example");
            }
            // As in EmailGuest, the accounts mailbox is BCC'd in every case.
            bcc.Add("accounts@lordalia.example");

            mail = new MailMessage(mailFrom, mailTo);
            foreach (var bccItem in bcc)
            {
                mail.Bcc.Add(bccItem);
            }
            if (replyTo != null)
            {
                mail.CC.Add(replyTo);
                mail.ReplyTo = replyTo;
            }
            mail.Subject = "Booking Confirmation";
            mail.Body = message;
            mail.IsBodyHtml = true;

            if (docInfo != null)
            {
                mail.Attachments.Add(docInfo);
            }

            // The host comes from SdlDB.APIHost here, while EmailGuest uses a fixed host name; the
            // credentials are the same.
            var client = new SmtpClient
            {
                Host = SdlDB.APIHost,
                Credentials = new NetworkCredential(SdlDB.APIUser, SdlDB.APIPass)
            };
            client.Send(mail);

            // The venue SMS is gated by the same product authorisation as the guest SMS, plus
            // SendVenueConfirmationSMS. AdminCell is preferred over AdminTell.
            if (SHDClasses.Client.VenueAuthorisedForProduct(venue.VenueID,SHDClasses.SdlSerial.ShAppTypes.SRAE_CRS))
            {
                if (venue.SendVenueConfirmationSMS)
                {
                    var recipientNumber = "";
                    if (!string.IsNullOrEmpty(venue.AdminCell))
                    {
                        recipientNumber = venue.AdminCell;
                    }
                    else if (!string.IsNullOrEmpty(venue.AdminTell))
                    {
                        recipientNumber = venue.AdminTell;
                    }

                    if (!string.IsNullOrEmpty(recipientNumber))
                    {
                        // Passing venue.Name as the recipient name makes it equal
                        // pVenueDetails.Name, which switches sendConfirmationSMS to the venue
                        // variant listing the guest's contact details. The sender is a fixed brand
                        // name.
                        sendConfirmationSMS(pBooking, venue, venue.Name, recipientNumber, "Lordalia");
                    }
                }
            }
        }
        /// <summary>
        /// Builds the guest email body. Text is produced only when the booking has rooms and a
        /// reference number. Otherwise the builder comes back
        /// empty. Any exception is logged, and the text built up to that point is still returned,
        /// so the caller sends a partial body rather than failing.
        /// </summary>
        private static StringBuilder getGuestEmailBody(TempBooking pBooking, string pCurrencyFormat, SdlVenue pVenue, ref Attachment pAttachment)
        {
            // Placeholders ensure the catch block can read VenueID and Email even when the failure
            // happens before the real room and guest are assigned.
            var tempRoom = new TempRoom();
            var tempGuest = new TempGuest();

            var Strings = new StringBuilder();
            var RoomString = new StringBuilder();
            var ExtrasString = new StringBuilder();

            try
            {
                var filePath = string.Empty;
                var fileName = string.Empty;
                var amount = new decimal();
                var amountExtras = new decimal();
                var amountDeposit = new decimal();
                var roomList = string.Empty;
                var doc = string.Empty;

                // A null booking or one without rooms skips all output, and the empty builder is
                // returned.
                if (pBooking != null && pBooking.Rooms.Count > 0)
                {
                    tempRoom = pBooking.Rooms[0];
                    // If the first room has no guests, this line throws. The catch then logs the
                    // failure and the empty builder is returned.
                    tempGuest = tempRoom.Guests[0];

                    if (!string.IsNullOrEmpty(pBooking.ReferenceNumber))
                    {
                        if (tempGuest != null)
                        {
                            // The fallback lookup uses the first room's venue, and the resulting
                            // symbol is used for every price row below.
                            if (string.IsNullOrEmpty(pCurrencyFormat))
                            {
                                pCurrencyFormat = SdlVenues.GetCurrencySymbol(tempRoom.VenueID, pBooking.ChannelID);
                            }
                            // This is the fixed attachments folder and the default display name.
                            // filePath is later overwritten with the full path of the chosen file.
                            filePath = @"C:\Websites\BookNow\Attachments";
                            fileName = "More Info.pdf";

                            // If the folder does not exist, the mail simply has no attachment;
                            // this is not treated as an error.
                            if (Directory.Exists(filePath))
                            {
                                var directory = new DirectoryInfo(filePath);
                                // Only the first PDF whose name starts with LO followed by exactly
                                // the venue id is attached. The part after the first underscore
                                // becomes the display name, e.g. "LO12_Map.pdf" is attached as
                                // "Map.pdf". Without an underscore past index 1 the name stays
                                // "More Info.pdf".
                                foreach (var file in directory.GetFiles("LO" + tempRoom.VenueID + "*.pdf"))
                                {
                                    // The wildcard for venue 12, "LO12*.pdf", also matches
                                    // "LO123_x.pdf". Checking whether the character right after
                                    // "LO12" is a digit skips such files belonging to venue 123.
                                    if (char.IsDigit(file.Name, ("LO" + tempRoom.VenueID).Length))
                                    {
                                        continue;
                                    }
                                    filePath = file.FullName;
                                    if (file.Name.IndexOf("_", System.StringComparison.Ordinal) > 1)
                                    {
                                        fileName = file.Name.Substring(file.Name.IndexOf("_", System.StringComparison.Ordinal) + 1);
                                    }

                                    // The attachment is handed back through the ref parameter so
                                    // the caller adds it to the MailMessage. It is set before the
                                    // body text below checks it.
                                    pAttachment = new Attachment(filePath);
                                    pAttachment.Name = fileName;
                                    break;
                                }
                            }

                            // An empty FirstName gives the LastName alone; otherwise both are
                            // joined with a space. A null FirstName fails the == "" test and takes
                            // the second branch.
                            doc = tempGuest.FirstName == "" ? tempGuest.LastName : tempGuest.FirstName + " " + tempGuest.LastName;

                            Strings.AppendLine("Dear " + WebUtility.HtmlEncode(doc) + "<br /><br />");

                            // A DepositAmount of zero or less marks the booking as provisional.
                            // The same test picks the reference label, whether a Total row is
                            // shown and whether the paid sentence appears.
                            if (pBooking.DepositAmount <= 0)
                            {
                                Strings.AppendLine("A provisional booking has been created.<br /><br />");
                            }
                            else
                            {
                                Strings.AppendLine("Your booking has been confirmed.<br /><br />");
                            }

                            Strings.AppendLine("Lordalia References :<br />");
                            // The reference is printed twice: once with the "S-" prefix, then
                            // plain under the booking or payment label.
                            Strings.AppendLine("S-" + pBooking.ReferenceNumber + "<br />");
                            Strings.AppendLine("<br />");
                            Strings.AppendLine((pBooking.DepositAmount <= 0
                                ? "Booking Reference :<br /> "
                                : "Payment Reference : <br />") + pBooking.ReferenceNumber + "<br /><br />");

                            if (pAttachment != null)
                            {
                                Strings.AppendLine("<b>Please refer to the attached document for additional information.</b> <br /><br />");
                            }

                            Strings.AppendLine("The details are as follows :<br />");

                            Strings.AppendLine("<table width=\"550px\" style=\"font-size : small;\"><tr style=\"background-color:#D9F9FF\" >");

                            Strings.AppendLine(
                                "<td width=\"85%\">Product Description</td><td width=\"15%\" style=\"text-align: right;\">Price</td>");

                            Strings.AppendLine("</td></tr>");

                            // The builders and totals are reset before the room loop.
                            // amountDeposit is not reset here but still holds its initial zero.
                            RoomString = new StringBuilder();
                            ExtrasString = new StringBuilder();
                            amount = new decimal();
                            amountExtras = new decimal();
                            // Room rows go into RoomString and extras rows into ExtrasString, so
                            // all room rows print first, followed by all extras rows. Both
                            // per-room Amount and per-room DepositAmount are summed along the way.
                            foreach (TempRoom item in pBooking.Rooms)
                            {
                                amount += item.Amount;
                                amountDeposit += item.DepositAmount;
                                RoomString.AppendLine("<tr style=\"background-color:#E8E8E8\">");
                                // The guest count adds adults and the three child counts; for
                                // example, 2 adults and 1 Child1 give "(3 guests)". Dates use the
                                // day, the full month name and the four-digit year.
                                RoomString.AppendLine("<td>" + getRoomDescription(item.ProductID, item.VenueID) + " from " + item.DateArrive.ToString("dd MMMM yyyy") + " to " + item.DateDepart.ToString("dd MMMM yyyy") + " (" + (item.Adults + item.Child1 + item.Child2 + item.Child3) + " guests)" + "</td>");
                                RoomString.AppendLine("<td style=\"text-align: right;\">" + pCurrencyFormat + " " + item.Amount.ToString("0.00") + "</td>");
                                RoomString.AppendLine("</tr>");
                                foreach (TempExtra extra in item.Extras)
                                {
                                    // Each extra's Price is added once as it stands. Quantity is
                                    // only printed and is not multiplied into the total.
                                    amountExtras += extra.Price;
                                    ExtrasString.AppendLine("<tr style=\"background-color:#E8E8E8\">");
                                    ExtrasString.AppendLine("<td>" + extra.Quantity + " of " + extra.Description + "</td>");
                                    ExtrasString.AppendLine("<td style=\"text-align: right;\">" + pCurrencyFormat + " " + extra.Price.ToString("0.00") + "</td>");
                                    ExtrasString.AppendLine("</tr>");
                                }
                            }

                            Strings.AppendLine(RoomString.ToString());
                            Strings.AppendLine(ExtrasString.ToString());

                            // The Total row appears only for provisional bookings; confirmed
                            // bookings get the paid sentence below instead.
                            if (pBooking.DepositAmount <= 0)
                            {
                                Strings.AppendLine("<tr style=\"background-color:#E8E8E8; font-weight:bold;\"><td align='right;'>Total</td><td>" + pCurrencyFormat + " " + (amount + amountExtras).ToString("0.00") + "</td>");
                            }

                            Strings.AppendLine("</table><br /><br />");

                            // The paid sentence compares summed room deposits with room plus
                            // extras totals. For example, rooms 1000.00 plus extras 200.00 make
                            // 1200.00. Deposits of 1200.00 print "Your payment of", while deposits
                            // of 300.00 print "Your deposit of".
                            if (pBooking.DepositAmount > 0)
                            {
                                Strings.AppendLine((amountDeposit == amount + amountExtras
                                    ? "Your payment of " + pCurrencyFormat + " " + amountDeposit.ToString("0.00") +
                                      " has been paid."
                                    : "Your deposit of " + pCurrencyFormat + " " + amountDeposit.ToString("0.00") + " has been paid.") +
                                    "<br /><br />");
                            }

                            // Room remarks and guest special requirements are HTML-encoded.
                            // Newlines in requirements become <br />. Requirements from several
                            // guests are joined with no separator between them.
                            roomList = string.Empty;
                            foreach (TempRoom item in pBooking.Rooms)
                            {
                                if (!string.IsNullOrEmpty(item.Remarks))
                                {
                                    roomList = roomList + WebUtility.HtmlEncode(item.Remarks) + "<br /><br />";
                                }

                                foreach (TempGuest guest in item.Guests)
                                {
                                    if (!string.IsNullOrEmpty(guest.SpecialRequirements))
                                    {
                                        roomList += WebUtility.HtmlEncode(guest.SpecialRequirements).Replace("\n", "<br />");
                                    }
                                }
                            }

                            // The Remarks heading is left out entirely when no room remark or
                            // requirement was found.
                            if (!string.IsNullOrEmpty(roomList))
                            {
                                Strings.AppendLine("Remarks :<br />" + roomList + "<br /><br />");
                            }

                            Strings.AppendLine("Please use the following details if you have a query or wish to change the booking in any way:<br /><br />");

                            // One contact block is written per room, so two rooms at the same
                            // venue repeat that venue's block. Rooms at pVenue reuse the loaded
                            // object, while other venues are loaded on a new connection.
                            foreach (TempRoom item in pBooking.Rooms)
                            {
                                var venueInfo = new SdlVenue();
                                if (item.VenueID == pVenue.VenueID)
                                {
                                    venueInfo = pVenue;
                                }
                                else
                                {
                                    venueInfo.load(item.VenueID ,SdlDB.newConnection());
                                }

                                // A block is written only when the venue has a mobile number or an
                                // email. The name line uses the full admin name, otherwise
                                // whichever part is present.
                                if (!string.IsNullOrEmpty(venueInfo.AdminCell) || !string.IsNullOrEmpty(venueInfo.AdminEmail))
                                {
                                    Strings.AppendLine(venueInfo.Name + ":<br />");
                                    if (!string.IsNullOrEmpty(venueInfo.AdminFirstname) && !string.IsNullOrEmpty(venueInfo.AdminLastname))
                                    {
                                        Strings.AppendLine(venueInfo.AdminFirstname + " " + venueInfo.AdminLastname + "<br />");
                                    }
                                    else if (!string.IsNullOrEmpty(venueInfo.AdminFirstname))
                                    {
                                        Strings.AppendLine(venueInfo.AdminFirstname + "<br />");
                                    }
                                    else if (!string.IsNullOrEmpty(venueInfo.AdminLastname))
                                    {
                                        Strings.AppendLine(venueInfo.AdminLastname + "<br />");
                                    }
                                    if (!string.IsNullOrEmpty(venueInfo.AdminTell))
                                    {
                                        Strings.AppendLine("Tel: " + venueInfo.AdminTell + "<br />");
                                    }
                                    if (!string.IsNullOrEmpty(venueInfo.AdminCell))
                                    {
                                        Strings.AppendLine("After hours / Mobile: " + venueInfo.AdminCell + "<br />");
                                    }
                                    if (!string.IsNullOrEmpty(venueInfo.AdminEmail))
                                    {
                                        Strings.AppendLine("Email: " + venueInfo.AdminEmail + "<br />");
                                    }

                                    Strings.AppendLine("<br />");
                                }
                            }

                            Strings.AppendLine("We thank you for your reservation.<br /><b></b>");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The log entry records the first room's venue, the reference and the guest email,
                // plus the exception message. pBooking being non-null is assumed here.
                SdlDB.WriteLog(
                    "Guest Email could not be sent! VenueID: " + tempRoom.VenueID + " VCSReference: " + pBooking.ReferenceNumber + " Email: " +
                    tempGuest.Email + " | " + ex.Message, -1, SdlDB.LogType.System);
            }

            // Whatever was built before any failure is returned, which may be empty; the caller
            // still sends it.
            return Strings;
        }

        /// <summary>
        /// Builds the venue email body as one section per distinct venue in the booking, all
        /// appended to one builder. Error handling matches getGuestEmailBody.
        /// </summary>
        public static StringBuilder getVenueEmailBody(TempBooking pBooking, string pCurrencyFormat, SdlVenue pVenue, ref Attachment pAttachment)
        {
            var tempRoom = new TempRoom();
            var tempGuest = new TempGuest();

            var Strings = new StringBuilder();
            var RoomString = new StringBuilder();
            var ExtrasString = new StringBuilder();

            try
            {
                // Venue ids are collected in first-seen order without duplicates. For example,
                // rooms at venues 5, 7, 5 give [5, 7], so the body has two sections.
                var listVenues = new List<int>();
                var amount = new decimal();
                var amountExtras = new decimal();
                var amountDeposit = new decimal();

                if (pBooking != null && pBooking.Rooms.Count > 0)
                {
                    tempRoom = pBooking.Rooms[0];
                    tempGuest = tempRoom.Guests[0];

                    if (!string.IsNullOrEmpty(pBooking.ReferenceNumber))
                    {
                        foreach (TempRoom item in pBooking.Rooms)
                        {
                            if (!listVenues.Contains(item.VenueID))
                            {
                                listVenues.Add(item.VenueID);
                            }
                        }

                        foreach (var venueId in listVenues)
                        {
                            var venueInfo = new SdlVenue();
                            // Every section loads its venue afresh; pVenue is not consulted here.
                            venueInfo.load(venueId, SdlDB.newConnection());

                            // The symbol is resolved from the first room's venue on the first pass
                            // only. Later sections find it set and reuse it, even for a different
                            // venue.
                            if (string.IsNullOrEmpty(pCurrencyFormat))
                            {
                                pCurrencyFormat = SdlVenues.GetCurrencySymbol(tempRoom.VenueID, pBooking.ChannelID);
                            }
                            var filePath = @"C:\Websites\BookNow\Attachments";
                            var fileName = "More Info.pdf";

                            if (Directory.Exists(filePath))
                            {
                                DirectoryInfo directory = new DirectoryInfo(filePath);
                                // The file selection is the same as in getGuestEmailBody. Each
                                // venue with a matching file reassigns pAttachment, so the last
                                // such venue's file is the one attached. Once any file is found,
                                // later sections also print the attachment line.
                                foreach (FileInfo file in directory.GetFiles("LO" + venueInfo.VenueID + "*.pdf"))
                                {
                                    if (char.IsDigit(file.Name, ("LO" + venueInfo.VenueID).Length))
                                    {
                                        continue;
                                    }
                                    filePath = file.FullName;
                                    if (file.Name.IndexOf("_", System.StringComparison.Ordinal) > 1)
                                    {
                                        fileName = file.Name.Substring(file.Name.IndexOf("_", System.StringComparison.Ordinal) + 1);
                                    }

                                    pAttachment = new Attachment(filePath);
                                    pAttachment.Name = fileName;
                                    break;
                                }
                            }
                            // Each section opens with the first guest's name and the same status
                            // wording as the guest email.
                            var doc = tempGuest.FirstName == "" ? tempGuest.LastName : tempGuest.FirstName + " " + tempGuest.LastName;
                            Strings.AppendLine("Dear " + WebUtility.HtmlEncode(doc) + "<br /><br />");
                            if (pBooking.DepositAmount <= 0)
                            {
                                Strings.AppendLine("A provisional booking has been created.<br /><br />");
                            }
                            else
                            {
                                Strings.AppendLine("Your booking has been confirmed.<br /><br />");
                            }

                            Strings.AppendLine("Lordalia References :<br />");
                            Strings.AppendLine("S-" + pBooking.ReferenceNumber + "<br />");
                            Strings.AppendLine("<br />");
                            // Unlike the guest body, the label and the plain reference share one
                            // line here.
                            Strings.AppendLine((pBooking.DepositAmount <= 0 ? "Booking Reference : " : "Payment Reference : ") + pBooking.ReferenceNumber + "<br /><br />");

                            if (pAttachment != null)
                            {
                                Strings.AppendLine("<b>Please refer to the attached document for additional information.</b> <br /><br />");
                            }

                            Strings.AppendLine("The details are as follows :<br />");

                            Strings.AppendLine("<table width=\"550px\" style=\"font-size : small;\"><tr style=\"background-color:#D9F9FF\" >");

                            Strings.AppendLine(
                                "<td width=\"85%\">Product Description</td><td width=\"15%\" style=\"text-align: right;\">Price</td>");

                            Strings.AppendLine("</td></tr>");
                            RoomString = new StringBuilder();
                            ExtrasString = new StringBuilder();
                            amount = new decimal();
                            amountExtras = new decimal();
                            // Totals are reset for each section. The table below lists every room
                            // and extra in the booking, not only those at the current venue.
                            amountDeposit = new decimal();
                            foreach (TempRoom item in pBooking.Rooms)
                            {
                                amount += item.Amount;
                                amountDeposit += item.DepositAmount;
                                RoomString.AppendLine("<tr style=\"background-color:#E8E8E8\">");
                                RoomString.AppendLine("<td>" + getRoomDescription(item.ProductID, item.VenueID) + " from " + item.DateArrive.ToString("dd MMMM yyyy") + " to " + item.DateDepart.ToString("dd MMMM yyyy") + " (" + (item.Adults + item.Child1 + item.Child2 + item.Child3) + " guests)" + "</td>");
                                RoomString.AppendLine("<td style=\"text-align: right;\">" + pCurrencyFormat + " " + item.Amount.ToString("0.00") + "</td>");
                                RoomString.AppendLine("</tr>");
                                foreach (TempExtra extra in item.Extras)
                                {
                                    amountExtras += extra.Price;
                                    ExtrasString.AppendLine("<tr style=\"background-color:#E8E8E8\">");
                                    ExtrasString.AppendLine("<td>" + extra.Quantity + " of " + extra.Description + "</td>");
                                    ExtrasString.AppendLine("<td style=\"text-align: right;\">" + pCurrencyFormat + " " + extra.Price.ToString("0.00") + "</td>");
                                    ExtrasString.AppendLine("</tr>");
                                }
                            }

                            Strings.AppendLine(RoomString.ToString());
                            Strings.AppendLine(ExtrasString.ToString());

                            if (pBooking.DepositAmount <= 0)
                            {
                                Strings.AppendLine("<tr style=\"background-color:#E8E8E8; font-weight:bold;\"><td align='right;'>Total</td><td>" + pCurrencyFormat + " " + (amount + amountExtras).ToString("0.00") + "</td>");
                            }
                            Strings.AppendLine("</table><br /><br />");
                            if (pBooking.DepositAmount > 0)
                            {
                                Strings.AppendLine((amountDeposit == amount + amountExtras
                                        ? "Your payment of " + pCurrencyFormat + " " + amountDeposit.ToString("0.00") + " has been paid."
                                        : "Your deposit of " + pCurrencyFormat + " " + amountDeposit.ToString("0.00") +
                                         " has been paid.") + "<br /><br />");
                            }
                            var roomList = string.Empty;
                            foreach (TempRoom item in pBooking.Rooms)
                            {
                                // Unlike the table, remarks and special requirements are filtered
                                // to rooms at the current section's venue.
                                if (item.VenueID == venueId)
                                {
                                    if (!string.IsNullOrEmpty(item.Remarks))
                                    {
                                        roomList = roomList + WebUtility.HtmlEncode(item.Remarks) + "<br /><br />";
                                    }

                                    foreach (TempGuest guest in item.Guests)
                                    {
                                        if (!string.IsNullOrEmpty(guest.SpecialRequirements))
                                        {
                                            roomList += WebUtility.HtmlEncode(guest.SpecialRequirements).Replace("\n", "<br />");
                                        }
                                    }
                                }
                            }

                            if (!string.IsNullOrEmpty(roomList))
                            {
                                Strings.AppendLine("Remarks :<br />" + roomList + "<br /><br />");
                            }

                            // These checks compare against "" only, unlike the IsNullOrEmpty
                            // checks used in getGuestEmailBody.
                            if (venueInfo.AdminCell != "" || venueInfo.AdminEmail != "")
                            {
                                Strings.AppendLine("Please use the following details if you have a query or wish to change the booking in any way:<br />");
                                if (venueInfo.AdminFirstname != "" && venueInfo.AdminLastname != "")
                                {
                                    Strings.AppendLine(venueInfo.AdminFirstname + " " + venueInfo.AdminLastname + "<br />");
                                }
                                else if (venueInfo.AdminFirstname != "")
                                {
                                    Strings.AppendLine(venueInfo.AdminFirstname + "<br />");
                                }
                                else if (venueInfo.AdminLastname != "")
                                {
                                    Strings.AppendLine(venueInfo.AdminLastname + "<br />");
                                }
                                if (venueInfo.AdminTell != "")
                                {
                                    Strings.AppendLine("Tel: " + venueInfo.AdminTell + "<br />");
                                }
                                if (venueInfo.AdminCell != "")
                                {
                                    Strings.AppendLine("After hours / Mobile: " + venueInfo.AdminCell + "<br />");
                                }
                                if (venueInfo.AdminEmail != "")
                                {
                                    Strings.AppendLine("Email: " + venueInfo.AdminEmail + "<br />");
                                }
                            }

                            Strings.AppendLine("<br />");
                            // Each section closes with the thank-you line and a do-not-reply note.
                            Strings.AppendLine("We thank you for your reservation.<br /><b>(Please do not reply to this email as it is computer generated)</b>");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The log text mirrors getGuestEmailBody but is labelled as the venue email.
                SdlDB.WriteLog(
                    "Venue Email could not be sent! VenueID: " + tempRoom.VenueID + " VCSReference: " + pBooking.ReferenceNumber + " Email: " +
                    tempGuest.Email + " | " + ex.Message, -1, SdlDB.LogType.System);
            }

            return Strings;
        }

        /// <summary>
        /// Builds and sends a plain-text confirmation SMS, then records it once the send succeeds.
        /// Whether the recipient name equals the venue name selects the venue variant (guest
        /// details) or the guest variant (venue query contacts).
        /// </summary>
        public static void sendConfirmationSMS(TempBooking pBooking, SdlVenue pVenueDetails, string pRecipientName, string pRecipientNumber, string pSenderName)
        {
            // The first room and guest are read before the try block, so a booking without them
            // throws to the caller instead of being logged.
            var tempRoom = pBooking.Rooms[0];
            var tempGuest = pBooking.Rooms[0].Guests[0];

            try
            {
                if (string.IsNullOrEmpty(pRecipientNumber))
                {
                    return;
                }

                // string.Compare with two arguments is case-sensitive. EmailVenue passes
                // venue.Name as the recipient name, which makes this true.
                var displayVenueDetails = string.Compare(pVenueDetails.Name, pRecipientName) == 0;
                if (pBooking.Rooms.Count < 1)
                {
                    return;
                }

                var txtBody = new StringBuilder();
                txtBody.Append("Dear " + pRecipientName + ",");
                txtBody.AppendLine().AppendLine();

                // The deposit test mirrors the email: zero or less reads "provisionally
                // confirmed". The venue variant starts with "A", the guest variant with "Your".
                if (pBooking.DepositAmount <= decimal.Zero)
                {
                    txtBody.Append((displayVenueDetails ? "A" : "Your") + " reservation has been provisionally confirmed.");
                }
                else
                {
                    txtBody.Append((displayVenueDetails ? "A" : "Your") +" reservation has been confirmed.");
                }

                txtBody.AppendLine().AppendLine();
                txtBody.Append("Ref #: ").AppendLine();
                txtBody.Append("S-" + pBooking.ReferenceNumber).AppendLine();

                // Dates, adults, children and room type come from the first room only. Further
                // rooms show up only through the Total Rooms count.
                txtBody.Append("Arrival Date: " + tempRoom.DateArrive.ToString("dd MMMM yyyy"));
                txtBody.AppendLine();

                txtBody.Append("Departure Date: " +tempRoom.DateDepart.ToString("dd MMMM yyyy"));
                txtBody.AppendLine();

                txtBody.Append("Adults: " +tempRoom.Adults);
                txtBody.AppendLine();

                // The three child counts are added together, and the line is left out when the sum
                // is zero; for example, 1, 1 and 0 print "Children: 2".
                if ((tempRoom.Child1 + tempRoom.Child2 + tempRoom.Child3) > 0)
                {
                    txtBody.Append("Children: " + (tempRoom.Child1 + tempRoom.Child2 + tempRoom.Child3));
                    txtBody.AppendLine();
                }

                txtBody.Append("Room: " + getRoomDescription(tempRoom.ProductID, tempRoom.VenueID));
                txtBody.AppendLine();

                if (pBooking.Rooms.Count > 1)
                {
                    txtBody.Append("Total Rooms: " + pBooking.Rooms.Count);
                    txtBody.AppendLine();
                }

                // Price and deposit come from the booking-level totals, printed to two decimals
                // with no currency symbol.
                txtBody.Append("Total Price: " + pBooking.Amount.ToString("0.00"));
                txtBody.AppendLine();

                txtBody.Append("Deposit Paid: " + pBooking.DepositAmount.ToString("0.00"));
                txtBody.AppendLine();

                // The venue variant lists the guest's name and a phone number, falling back from
                // mobile to landline to "n/a". The email is added when present.
                if (displayVenueDetails)
                {
                    txtBody.AppendLine();
                    txtBody.Append("Guest’s Details: ").AppendLine();

                    txtBody.Append("Name: " + tempGuest.FirstName + " " + tempGuest.LastName).AppendLine();
                    txtBody.Append("Phone: " + (string.IsNullOrEmpty(tempGuest.MobileNumber)
                        ? string.IsNullOrEmpty(tempGuest.PhoneNumber) ? "n/a" : tempGuest.PhoneNumber
                        : tempGuest.MobileNumber)).AppendLine();

                    if (!string.IsNullOrEmpty(tempGuest.Email))
                    {
                        txtBody.Append("Email: " + tempGuest.Email).AppendLine();
                    }
                }
                else
                {
                    // The guest variant lists whichever of the venue's landline, mobile and email
                    // are set.
                    txtBody.AppendLine();
                    txtBody.Append("For Queries:").AppendLine();
                    if (!string.IsNullOrEmpty(pVenueDetails.AdminTell))
                    {
                        txtBody.Append("Tel: " + pVenueDetails.AdminTell).AppendLine();
                    }
                    if (!string.IsNullOrEmpty(pVenueDetails.AdminCell))
                    {
                        txtBody.Append("After hours / Mobile: " + pVenueDetails.AdminCell).AppendLine();
                    }
                    if (!string.IsNullOrEmpty(pVenueDetails.AdminEmail))
                    {
                        txtBody.Append("Email: " + pVenueDetails.AdminEmail).AppendLine();
                    }
                }

                // The message is saved against the booking's VenueID only when SendSMS reports
                // success.
                if (SdlSMS.SendSMS(pRecipientName, pRecipientNumber, pSenderName, txtBody.ToString()))
                {
                    SdlSMS.SaveSMS(pBooking.VenueID, pRecipientName, pRecipientNumber, txtBody.ToString());
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or sending is logged with the venue, reference and
                // guest email, and is not rethrown.
                SdlDB.WriteLog("Confirmation SMS could not be sent! VenueID: " + pBooking.VenueID + " VCSReference: " + pBooking.ReferenceNumber + " Email: " + tempGuest.Email + " | " + ex.Message, -1, SdlDB.LogType.System);
            }
        }

        /// <summary>
        /// Joins the product type name and the venue name with " @ "; for example, a product named
        /// "Double" at venue "X" gives "Double @ X".
        /// </summary>
        public static string getRoomDescription(int pProductID, int pVenueID)
        {
            return SdlRoomType.getProductTypeName(pProductID, pVenueID) + " @ " + SdlVenue.GetVenueName(pVenueID);
        }
    }
}
