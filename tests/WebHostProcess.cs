using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;

// The web host's tests and the forms' share one database and some count rows across it: one collection runs at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs WEBHOST.exe under Mono as its users start it, keeping its standard input open until
    /// disposed.
    /// </summary>
    public sealed class WebHostProcess : IDisposable
    {
        public Process Process { get; private set; }
        public readonly string Url;
        public readonly string FirstLine;
        public static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };

        public WebHostProcess(string url)
        {
            Url = url;
            Process = Start(url);
            FirstLine = Process.StandardOutput.ReadLine();
            // Mono's self host now and then fails to open its listener (a race in
            // HttpSelfHostServer.BeginAcceptChannel, logged); the host then ends at once, and a user starts it again.
            if (FirstLine == null)
            {
                Process = Start(url);
                FirstLine = Process.StandardOutput.ReadLine();
            }
        }

        public static Process Start(string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "WEBHOST.exe " + args)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        public string Get(string action)
        {
            var response = Http.GetAsync(Url + "/SemperServer/WEB/" + action).Result;
            string body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException((int)response.StatusCode + " " + body);
            return body;
        }

        public string Post(string action, string json)
        {
            var response = Http.PostAsync(Url + "/SemperServer/WEB/" + action, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result;
            string body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException((int)response.StatusCode + " " + body);
            return body;
        }

        public void Dispose()
        {
            if (!Process.HasExited)
            {
                Process.StandardInput.Close();
                if (!Process.WaitForExit(10000))
                    Process.Kill();
            }
        }
    }
}

namespace Tests
{
    /// <summary>
    /// One web host for the HTTP tests, started against the venue database with venue 1 in it.
    /// </summary>
    public sealed class WebHostFixture : IDisposable
    {
        public readonly WebHostProcess Host;

        public WebHostFixture()
        {
            if (!Seed.Exists("SELECT COUNT(*) FROM SdVenues WHERE VenueID = 1"))
            {
                BelraBex.SdlVenueInfo venue = new BelraBex.SdlVenueInfo(0);
                venue.Name = "Test Venue";
                venue.Create(1);
            }
            Host = new WebHostProcess("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("WEBHOST_TEST_PORT") ?? "18092"));
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }

    [Xunit.CollectionDefinition("WebHost")]
    public class WebHostCollection : Xunit.ICollectionFixture<WebHostFixture>
    {
    }

    /// <summary>
    /// Rows put in through the program's own data layer.
    /// </summary>
    public static class Seed
    {
        public static int Sql(string pSql, params object[] pValues)
        {
            using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(pSql);
                for (int i = 0; i < pValues.Length; i++)
                    db.AddParameter("@p" + i, new System.Data.SqlClient.SqlParameter("@p" + i, pValues[i] ?? DBNull.Value).DbType, pValues[i] ?? DBNull.Value);
                return db.ExecuteNonQuery();
            }
        }

        public static bool Exists(string pSql)
        {
            using (var db = DatabaseHandlers.DatabaseHandler.GetDatabaseHandler())
            {
                db.CreateCommand(pSql);
                using (var reader = db.ExecuteReader())
                    return reader.Read() && Convert.ToInt32(reader[0]) > 0;
            }
        }
    }
}
