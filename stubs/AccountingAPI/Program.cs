// Stand-in for the accounting system's web API (Pastel / Sage online) at the venue's WebService address, which
// BelraBex.SdlAccountingExports.getWebResponse and SdlPastelSageExport post documents to:
// POST <any prefix>/<Kind>/Save?companyid=N with a JSON document keeps the document for company N under a new id
// and answers {"ID": id}. A document naming a CustomerId (or SupplierId) that company N was never sent as a
// Customer/Save (Supplier/Save) is refused with 400 and a message, and nothing is kept.
// GET <any prefix>/Documents?companyid=N answers what company N keeps: [{"ID", "Kind", "Document"}, ...].
// Usage: AccountingAPI [port]   (port also from ACCOUNTINGAPI_PORT; default 19102; listens on 127.0.0.1). Kept in memory.
using System.Text.Json.Nodes;

int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("ACCOUNTINGAPI_PORT"), out var p) ? p : 19102;
var json = new System.Text.Json.JsonSerializerOptions();
var kept = new List<(int Company, int ID, string Kind, JsonNode Document)>();
int lastID = 0;

var app = WebApplication.Create();
app.MapPost("/{**path}", async (string path, int companyid, HttpRequest request) =>
{
	var parts = path.Trim('/').Split('/');
	if (parts.Length < 2 || !parts[^1].Equals("Save", StringComparison.OrdinalIgnoreCase))
		return Results.NotFound();
	string kind = parts[^2];
	JsonNode doc;
	try { doc = await JsonNode.ParseAsync(request.Body); }
	catch (Exception) { return Results.Json(new { Message = "The document is not JSON." }, json, statusCode: 400); }
	if (doc is not JsonObject)
		return Results.Json(new { Message = "The document is not a JSON object." }, json, statusCode: 400);
	lock (kept)
	{
		foreach (var (field, owner) in new[] { ("CustomerId", "Customer"), ("SupplierId", "Supplier") })
		{
			if (kind.Equals(owner, StringComparison.OrdinalIgnoreCase) || doc[field] == null)
				continue;
			int id = (int)doc[field].AsValue().GetValue<decimal>();
			if (!kept.Exists(k => k.Company == companyid && k.ID == id && k.Kind.Equals(owner, StringComparison.OrdinalIgnoreCase)))
				return Results.Json(new { Message = $"Unknown {owner.ToLowerInvariant()} {id}." }, json, statusCode: 400);
		}
		int newID = ++lastID;
		kept.Add((companyid, newID, kind, doc));
		Console.WriteLine($"{DateTime.Now:HH:mm:ss} company {companyid}: {kind} {newID}");
		return Results.Json(new { ID = newID }, json);
	}
});
app.MapGet("/{**path}", (string path, int companyid) =>
{
	if (!path.TrimEnd('/').EndsWith("Documents", StringComparison.OrdinalIgnoreCase))
		return Results.NotFound();
	lock (kept)
		return Results.Json(kept.Where(k => k.Company == companyid).Select(k => new { k.ID, k.Kind, k.Document }).ToList(), json);
});
app.Run($"http://127.0.0.1:{port}");
