// Stands in for the SMS gateway behind SPMS2CRS.SdlSMS.SendSMS: instead of sending, it keeps each
// message it is given as a text file in the SMS folder beside the executable and accepts it.
using System;
using System.IO;

namespace SMSGateway
{
    public static class Gateway
    {
        /// <summary>
        /// Keeps the message as SMS/&lt;time&gt;-&lt;number&gt;.txt (sender on the first line, then
        /// the text) and returns true.
        /// </summary>
        public static bool Send(string pNumber, string pSender, string pText)
        {
            string lDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SMS");
            Directory.CreateDirectory(lDir);
            File.WriteAllText(Path.Combine(lDir, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "-" + pNumber + ".txt"), "From: " + pSender + Environment.NewLine + pText);
            return true;
        }
    }
}
