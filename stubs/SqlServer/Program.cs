// Stand-in for Microsoft SQL Server: listens on 127.0.0.1 for TDS clients, or (re)creates a database from T-SQL files.
// Usage: SqlServer [port]                       (port also from SQLSTUB_PORT; default 1433)
//        SqlServer --create <database> <dir>    (runs <dir>/*.sql, batches split on GO lines)
// PostgreSQL: SQLSTUB_PG (an Npgsql connection string); each SQL Server database is a PostgreSQL schema of that name, lower case.
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStub;

static class Program
{
	public static readonly string PgConn = Environment.GetEnvironmentVariable("SQLSTUB_PG") ?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";

	static int Main(string[] args)
	{
		if (args.Length >= 2 && args[0] == "--create") return Create(args[1], args.Length > 2 ? args[2] : ".");
		int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("SQLSTUB_PORT"), out var p) ? p : 1433;
		var l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
		while (true)
		{
			var c = l.AcceptTcpClient();
			c.NoDelay = true;
			new Thread(() => new Connection(c).Serve()) { IsBackground = true }.Start();
		}
	}

	static int Create(string db, string dir)
	{
		using var pg = new NpgsqlConnection(PgConn);
		pg.Open();
		new NpgsqlCommand($"DROP SCHEMA IF EXISTS {TSql.Schema(db)} CASCADE", pg).ExecuteNonQuery();
		new NpgsqlCommand($"CREATE SCHEMA {TSql.Schema(db)}", pg).ExecuteNonQuery();
		var e = new Engine(pg, null);
		e.Use(db, false);
		foreach (var f in Directory.GetFiles(dir, "*.sql").OrderBy(x => x, StringComparer.Ordinal))
			foreach (var batch in Regex.Split(File.ReadAllText(f), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
			{
				if (batch.Trim() == "") continue;
				try { e.Batch(batch, null, false); }
				catch (Exception x)
				{
					Console.Error.WriteLine($"{Path.GetFileName(f)}: {x.Message}\n  in batch: {batch.Trim()}\n  last PostgreSQL statement: {e.LastSql}");
					return 1;
				}
			}
		Console.WriteLine($"database {db} created from {dir}");
		return 0;
	}
}
