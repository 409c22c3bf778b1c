using System;
using System.IO;

namespace SBase
{
    /// <summary>
    /// Shared helpers of the back office.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Appends the exception, with its inner exceptions, to Logs/Lordalia-MMyyyy.log beside
        /// the executable. Logging never throws back into the caller.
        /// </summary>
        public static void WriteLog(Exception pException)
        {
            try
            {
                string lLogDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                Directory.CreateDirectory(lLogDir);
                using (StreamWriter writer = File.AppendText(Path.Combine(lLogDir, "Lordalia-" + DateTime.Now.ToString("MMyyyy") + ".log")))
                {
                    writer.WriteLine(DateTime.Now.ToString());
                    for (Exception ex = pException; ex != null; ex = ex.InnerException)
                    {
                        writer.WriteLine(ex.Message);
                        writer.WriteLine(ex.StackTrace);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
