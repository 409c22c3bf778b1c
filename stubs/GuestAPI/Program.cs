// Stand-in for the guest web API at <venue CRSAddress host>/GuestAPI/ that BelraBex.SdlCache.GuestAPI calls:
// POST GuestRegistrationSetup?venueID=N stores the request body (a venue's binary-serialized guest registration
// setup) and GET GuestRegistrationSetup?venueID=N returns the stored bytes (404 when the venue has none).
// Usage: GuestAPI [port]   (port also from GUESTAPI_PORT; default 19101; listens on 127.0.0.1)
// The setups are kept as files venue-N.bin in GUESTAPI_DATA (default: data/ beside the program).
string dataDir = Environment.GetEnvironmentVariable("GUESTAPI_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
Directory.CreateDirectory(dataDir);
int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("GUESTAPI_PORT"), out var p) ? p : 19101;
string file(int venueID) => Path.Combine(dataDir, $"venue-{venueID}.bin");

var app = WebApplication.Create();
app.MapGet("/GuestAPI/GuestRegistrationSetup", (int venueID) =>
	File.Exists(file(venueID)) ? Results.Bytes(File.ReadAllBytes(file(venueID)), "application/octet-stream") : Results.NotFound());
app.MapPost("/GuestAPI/GuestRegistrationSetup", async (int venueID, HttpRequest request) =>
{
	using var body = new MemoryStream();
	await request.Body.CopyToAsync(body);
	if (body.Length == 0)
		return Results.BadRequest("empty setup");
	await File.WriteAllBytesAsync(file(venueID), body.ToArray());
	Console.WriteLine($"{DateTime.Now:HH:mm:ss} venue {venueID}: stored {body.Length} bytes");
	return Results.Ok();
});
app.Run($"http://127.0.0.1:{port}");
