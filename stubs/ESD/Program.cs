// Stand-in for the Inspur ESD fiscal device (the tax authority's signing device) that
// BelraBex.InspurESDInterface reaches over TCP at the venue's ESDHostName/ESDPort.
// It answers command 0x01 (device status, with the tax labels it is registered for) and 0x02 (sign an
// invoice or credit note: invoice code, running invoice number, fiscal code, tax totals, verification).
// Usage: ESD [port]   (port also from ESDSTUB_PORT; default 19100; listens on 127.0.0.1)
// Settings: ESDSTUB_TAXLABELS (registered labels, default A,B,C1,C2,C3,D,I,T), ESDSTUB_TPIN,
// ESDSTUB_TERMINAL; the last invoice number is kept in esd-counter.txt beside the program.
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace ESDStub;

static class Program
{
	// label -> (category name, rate)
	static readonly Dictionary<string, (string Name, decimal Rate)> Categories = new()
	{
		["A"] = ("STANDARD RATED", 0.16m), ["B"] = ("MTVs", 0.16m), ["C1"] = ("EXPORT", 0m),
		["C2"] = ("PRIVILEGED PERSONS", 0m), ["C3"] = ("ZERO RATED", 0m), ["D"] = ("EXEMPT", 0m),
		["I"] = ("INSURANCE PREMIUM LEVY", 0.03m), ["T"] = ("TOURISM LEVY", 0.015m),
	};
	static readonly string[] Registered = (Environment.GetEnvironmentVariable("ESDSTUB_TAXLABELS") ?? "A,B,C1,C2,C3,D,I,T")
		.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Where(Categories.ContainsKey).ToArray();
	static readonly string Tpin = Environment.GetEnvironmentVariable("ESDSTUB_TPIN") ?? "1000000001";
	static readonly string TerminalID = Environment.GetEnvironmentVariable("ESDSTUB_TERMINAL") ?? "010300000075";
	static readonly string CounterFile = Path.Combine(AppContext.BaseDirectory, "esd-counter.txt");
	static readonly object Lock = new();

	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("ESDSTUB_PORT"), out var p) ? p : 19100;
		var l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		Console.WriteLine($"ESD stand-in listening on 127.0.0.1:{port}, tax labels {string.Join(",", Registered)}");
		while (true)
		{
			var c = l.AcceptTcpClient();
			new Thread(() => Serve(c)) { IsBackground = true }.Start();
		}
	}

	static void Serve(TcpClient c)
	{
		using (c)
		{
			try
			{
				var s = c.GetStream();
				s.ReadTimeout = 10000;
				var frame = Frame.Read(s);
				if (frame == null)
					return;
				var (cmd, json, crcOk) = frame.Value;
				Console.WriteLine($"{DateTime.Now:HH:mm:ss} <- 0x{cmd:X2} {json}");
				string reply = !crcOk ? Error(2, "Checksum error")
					: cmd == 0x01 ? Status()
					: cmd == 0x02 ? Sign(JsonNode.Parse(json).AsObject())
					: Error(3, "Unknown command");
				Console.WriteLine($"{DateTime.Now:HH:mm:ss} -> 0x{cmd:X2} {reply}");
				s.Write(Frame.BuildReply(cmd, reply));
				// let the POS read the reply and close its end first
				try { while (s.Read(new byte[256]) > 0) { } } catch (IOException) { }
			}
			catch (Exception x)
			{
				Console.WriteLine($"{DateTime.Now:HH:mm:ss} error: {x.Message}");
			}
		}
	}

	static string Error(int code, string message) => new JsonObject { ["Code"] = code, ["Message"] = message }.ToJsonString();

	static string Status()
	{
		var category = new JsonArray();
		int id = 1;
		foreach (string label in Registered)
			category.Add(new JsonObject
			{
				["CategoryId"] = id++, ["TaxLabel"] = label, ["TaxName"] = Categories[label].Name, ["TaxRate"] = Categories[label].Rate,
				["EffectiveDate"] = "2018-01-01", ["ExpiredDate"] = ""
			});
		return new JsonObject
		{
			["HardwareVersion"] = "2.0", ["SoftwareVersion"] = "stand-in", ["SerialNumber"] = TerminalID, ["Manufacture"] = "Inspur",
			["Model"] = "IS-100", ["TPIN"] = Tpin, ["TaxpayerName"] = "ESD STAND-IN", ["Addreess"] = "127.0.0.1",
			["ESDTime"] = DateTime.Now.ToString("yyyyMMddHHmmss"), ["TerminalID"] = TerminalID, ["isInitialized"] = true, ["isLocked"] = false,
			["MonitoringInfo"] = new JsonObject { ["OfflineNum"] = 0, ["InvoiceHoldingQuantity"] = 0 },
			["TaxInfo"] = new JsonArray(new JsonObject { ["TaxType"] = "01", ["Category"] = category })
		}.ToJsonString();
	}

	static string Sign(JsonObject req)
	{
		int tranType = (int?)req["TransactionType"] ?? 0;
		if (tranType != 0 && (string.IsNullOrEmpty((string)req["OriginalInvoiceCode"]) || string.IsNullOrEmpty((string)req["OriginalInvoiceNumber"])))
			return Error(4, "Credit and debit notes need OriginalInvoiceCode and OriginalInvoiceNumber");
		if (req["Items"] is not JsonArray items || items.Count == 0)
			return Error(5, "No items");

		// net amount per tax label, in the order the labels appear
		var byLabel = new Dictionary<string, decimal>();
		decimal net = 0;
		foreach (JsonNode item in items)
		{
			decimal total = (decimal)item["TotalAmount"];
			net += total;
			foreach (JsonNode l in item["TaxLabels"].AsArray())
			{
				string label = (string)l;
				if (!Registered.Contains(label))
					return Error(6, "Tax label " + label + " is not registered on this device");
				byLabel[label] = byLabel.GetValueOrDefault(label) + total;
			}
		}
		var taxItems = new JsonArray();
		decimal tax = 0;
		foreach (var (label, amount) in byLabel)
		{
			decimal t = decimal.Round(amount * Categories[label].Rate, 2, MidpointRounding.AwayFromZero);
			tax += t;
			taxItems.Add(new JsonObject { ["TaxLabel"] = label, ["CategoryName"] = Categories[label].Name, ["Rate"] = Categories[label].Rate, ["TaxAmount"] = t });
		}
		decimal grand = net + tax;

		string time = DateTime.Now.ToString("yyyyMMddHHmmss");
		// one invoice roll per month: the code joins the month and the terminal
		string code = time.Substring(0, 6) + TerminalID.Substring(TerminalID.Length - 6);
		string number = NextNumber().ToString("D8");
		// the fiscal code signs what was sent: 20 digits of a hash over the device, the number and the content
		byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(string.Join("|", Tpin, TerminalID, code, number, (string)req["IssueTime"], grand.ToString("0.00"), req.ToJsonString())));
		string fiscal = (new BigInteger(hash, isUnsigned: true) % BigInteger.Pow(10, 20)).ToString("D20");
		var inv = new JsonObject { ["IC"] = code, ["IN"] = number, ["TPIN"] = Tpin, ["MACH"] = TerminalID, ["DATE"] = time, ["AMT"] = grand.ToString("0000000000.00"), ["FSC"] = fiscal };
		string url = "http://127.0.0.1/search/invoiceInspection/invoiceVerification?x=" + Uri.EscapeDataString(new JsonObject { ["INV"] = inv }.ToJsonString());
		return new JsonObject
		{
			["TPIN"] = Tpin, ["TaxpayerName"] = "ESD STAND-IN", ["BuyerTPIN"] = "", ["BuyerName"] = "", ["Addreess"] = "",
			["ESDTime"] = time, ["TerminalID"] = TerminalID, ["InvoiceCode"] = code, ["InvoiceNumber"] = number, ["FiscalCode"] = fiscal,
			["TalkTime"] = "", ["Operator"] = (string)req["Cashier"] ?? "", ["TaxItems"] = taxItems, ["TotalAmount"] = grand,
			// a real device sends the verification address as a QR image; the stand-in sends the address itself, base64-encoded
			["VerificationUrl"] = url, ["VerificationQRCode"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(url))
		}.ToJsonString();
	}

	static int NextNumber()
	{
		lock (Lock)
		{
			int last = File.Exists(CounterFile) && int.TryParse(File.ReadAllText(CounterFile).Trim(), out var n) ? n : 0;
			File.WriteAllText(CounterFile, (last + 1).ToString());
			return last + 1;
		}
	}
}
