/*
 * Starts the web host as a separate process and checks its console output and HTTP answers. It
 * also checks the origin trust filter against two request hosts, and how the database connection
 * string follows the venue number. The connection-string test changes static state on
 * DatabaseHandler and restores it in its finally block, so later tests see the venue database
 * again.
 */
using System;
using System.Net;
using System.Net.Http;
using DatabaseHandlers;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWithoutUrlSaysSo()
        {
            // An empty url makes the host print a single line. Reading all output before
            // WaitForExit lets the process finish without blocking on a full output pipe.
            var process = WebHostProcess.Start("");
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal("No startup url received !", output.Trim());
        }

        [Fact]
        public void StartWithUrlServesUntilInputEnds()
        {
            // The port is the WEBHOST_TEST_PORT value plus 50, or 18142 when the variable is
            // unset.
            string url = "http://127.0.0.1:" + (int.Parse(Environment.GetEnvironmentVariable("WEBHOST_TEST_PORT") ?? "18092") + 50);
            var host = new WebHostProcess(url);
            Assert.Equal("Web Server running on " + url + "/SemperServer/WEB/", host.FirstLine);
            var response = WebHostProcess.Http.GetAsync(host.Url + "/SemperServer/WEB/NoSuchAction").Result;
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            // After Dispose the process has exited, so the same request must now fail with some
            // exception.
            host.Dispose();
            Assert.True(host.Process.HasExited);
            Assert.ThrowsAny<Exception>(() => WebHostProcess.Http.GetAsync(host.Url + "/SemperServer/WEB/NoSuchAction").Result);
        }

        [Fact]
        public void ARequestWithAnOriginIsTrustedAtATrustedDeploymentOnly()
        {
            foreach (string lHost in new[] { "services.reservations.example", "other.example" })
            {
                var lRequest = new HttpRequestMessage(HttpMethod.Get, "http://" + lHost + "/LordaliaWEB/SemperServer/WEB/GetPOSTerminals");
                lRequest.Headers.Add("Origin", "http://shop.example");
                // With the same Origin header, only the first host is expected to be trusted.
                Assert.Equal(lHost != "other.example", WEBHOST.Attributes.TrustRequestActionFilterEvents.TrustedUserRequest(lRequest));
            }
        }

        [Fact]
        public void ConnectionStringComesFromConfigWithVenueCatalog()
        {
            int venue = DatabaseHandler.VenueID;
            try
            {
                // With VenueID 0 the catalog comes from configuration; with 12 the catalog name
                // ends in the venue number instead, while the login stays the same.
                DatabaseHandler.VenueID = 0;
                Assert.Contains("Initial Catalog=Lordalia0101b", DatabaseHandler.ConnectionString);
                Assert.Contains("Data Source=127.0.0.1,1433", DatabaseHandler.ConnectionString);
                DatabaseHandler.VenueID = 12;
                string venueString = DatabaseHandler.ConnectionString;
                Assert.Contains("Initial Catalog=Lordalia12", venueString);
                Assert.DoesNotContain("Lordalia0101b", venueString);
                Assert.Contains("User ID=sa", venueString);
            }
            finally
            {
                DatabaseHandler.VenueID = venue;
                // The built string is kept while VenueID is 0; clear it so later tests use the venue database again.
                typeof(DatabaseHandler).GetField("mConnectionStr", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "");
            }
        }
    }
}
