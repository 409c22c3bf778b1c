// Stand-in for Microsoft SQL Server: runs parsed T-SQL batches, procedures and RPCs against PostgreSQL.
using System.Collections.Concurrent;
using Npgsql;

namespace SqlServerStub;

/// <summary>A T-SQL variable or parameter: PostgreSQL type name and value (null for NULL).</summary>
sealed class Var
{
	public string Type; public object Val;
	public Var(string type, object val) { Type = type; Val = val; }
}

sealed class ResultSet
{
	public string[] Names; public Type[] Types; public uint[] Tables; public short[] Attrs; public List<object[]> Rows = new();
}

sealed class Engine
{
	public readonly NpgsqlConnection Pg;
	public string Db, LastSql;
	public TdsWriter Out;
	public volatile NpgsqlCommand Current;
	public volatile bool Cancelled;
	Dictionary<string, Var> vars = new();
	Dictionary<string, string> names = new();
	bool rpc, nocount, returned;
	static readonly ConcurrentDictionary<(uint, short), (string Type, char Kind)> attrs = new();

	public Engine(NpgsqlConnection pg, TdsWriter o) { Pg = pg; Out = o; }

	static string Key(string v) => v.TrimStart('@').ToLowerInvariant();

	public void Use(string db, bool check)
	{
		if (check && !db.Equals("master", StringComparison.OrdinalIgnoreCase) && Scalar("SELECT 1 FROM pg_namespace WHERE nspname = $1", new Var("text", db.ToLowerInvariant())) == null)
			throw new TSqlException(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
		Scalar($"SET search_path TO {TSql.Schema(db)}, public");
		Out?.EnvChange(1, db, Db ?? "master");
		Db = db;
	}

	public void Reset(string db)
	{
		vars = new(); nocount = false;
		if (!string.Equals(db, Db, StringComparison.OrdinalIgnoreCase)) { var o = Out; Out = null; Use(db, false); Out = o; }
	}

	/// <summary>A SQL batch, or the statement of sp_executesql (rpc) with its parameters.</summary>
	public void Batch(string sql, Dictionary<string, Var> parameters, bool isRpc)
	{
		vars = parameters ?? new(); rpc = isRpc; returned = false; Cancelled = false; names = TSql.Names(sql);
		Run(new Parser(sql).All());
	}

	void Run(List<Stmt> l) { foreach (var s in l) { if (returned) return; Run(s); } }

	void Run(Stmt s)
	{
		if (Cancelled) throw new TSqlException(3621, "The statement has been terminated.");
		switch (s.Kind)
		{
			case "Block": Run(s.Body); break;
			case "Declare": foreach (var d in s.Decls) vars[Key(d.Var)] = new Var(d.Type, d.Init == null ? null : Eval(d.Init, d.Type)); break;
			case "Set": { var v = Lookup(s.Name); v.Val = Eval(s.A, v.Type); break; }
			// Only NOCOUNT takes effect here; any other SET option is accepted and ignored,
			// whereas SQL Server applies it.
			case "SetOpt": if (s.A.Count > 2 && s.A[1].Is("NOCOUNT")) nocount = s.A[2].Is("ON"); break;
			case "While": while (!returned && Cond(s.A)) Run(s.Then); break;
			case "If": if (Cond(s.A)) Run(s.Then); else if (s.Else != null) Run(s.Else); break;
			case "Use": Use(s.Name, true); break;
			// The parser drops RETURN's value, so a procedure reports no return status, unlike in
			// SQL Server.
			case "Return": returned = true; break;
			case "Exec": ExecStmt(s); break;
			case "CreateProc": SaveProc(s); break;
			// Dropping a procedure that does not exist succeeds quietly here, while SQL Server
			// raises an error unless IF EXISTS is given.
			case "DropProc":
				if (Scalar($"SELECT to_regclass('{TSql.Schema(Db)}.tsql_procedures')::text") != null)
					Scalar($"DELETE FROM {TSql.Schema(Db)}.tsql_procedures WHERE name = $1", new Var("text", ProcName(s.Name).Proc));
				break;
			// IF NOT EXISTS and IF EXISTS mean that creating a database that exists, or dropping
			// one that does not, gives no error, unlike in SQL Server.
			case "CreateDb": Scalar($"CREATE SCHEMA IF NOT EXISTS {TSql.Schema(s.Name)}"); break;
			case "DropDb": Scalar($"DROP SCHEMA IF EXISTS {TSql.Schema(s.Name)} CASCADE"); break;
			// The file holds a plain SQL dump from pg_dump, not a SQL Server backup, and the
			// parser leaves out any WITH options.
			case "Backup": Backup(s.Name.Trim('[', ']'), (string)Eval(s.A, "text")); break;
			case "Sql": Sql(s); break;
		}
	}

	/// <summary>BACKUP DATABASE: pg_dump writes the database's schema and rows (plain SQL) to the file named.</summary>
	void Backup(string db, string file)
	{
		if (Scalar("SELECT 1 FROM pg_namespace WHERE nspname = $1", new Var("text", db.ToLowerInvariant())) == null)
			throw new TSqlException(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
		var b = new NpgsqlConnectionStringBuilder(Program.PgConn);
		var psi = new System.Diagnostics.ProcessStartInfo("pg_dump") { RedirectStandardError = true };
		foreach (var a in new[] { "-h", b.Host, "-p", b.Port.ToString(), "-U", b.Username, "-d", b.Database, "-n", TSql.Schema(db), "-f", file.Replace('\\', '/') })
			psi.ArgumentList.Add(a);
		psi.Environment["PGPASSWORD"] = b.Password ?? "";
		using var p = System.Diagnostics.Process.Start(psi);
		string err = p.StandardError.ReadToEnd();
		p.WaitForExit();
		if (p.ExitCode != 0)
			throw new TSqlException(3201, $"Cannot open backup device '{file}'. {err.Trim()}\nBACKUP DATABASE is terminating abnormally.");
	}

	Var Lookup(string name) => vars.TryGetValue(Key(name), out var v) ? v : throw new TSqlException(137, $"Must declare the scalar variable \"{name}\".");

	/// <summary>Binds the variables a statement names to $1, $2, ...</summary>
	sealed class Binder
	{
		readonly Engine e; readonly Dictionary<string, string> refs = new();
		public readonly List<Var> Ps = new();
		public Binder(Engine engine) { e = engine; }
		/// <summary>Strings go in as literals, which PostgreSQL types from each use, like T-SQL's implicit conversions (SqlClient also sends every NULL as nvarchar).</summary>
		public string Ref(string name)
		{
			if (refs.TryGetValue(Key(name), out var r)) return r;
			var v = e.Lookup(name);
			if (BaseType(v.Type) == "citext") return v.Val == null ? "NULL" : "'" + ((string)v.Val).Replace("'", "''") + "'";
			Ps.Add(v);
			return refs[Key(name)] = "$" + Ps.Count;
		}
	}

	static string BaseType(string t)
	{
		int k = t.IndexOf('(');
		t = (k < 0 ? t : t[..k]).Trim().ToLowerInvariant();
		return t switch
		{
			"tinyint" => "smallint",
			"timestamp" => "timestamp without time zone", "timestamptz" => "timestamp with time zone", "time" => "time without time zone",
			_ => t
		};
	}

	NpgsqlCommand Cmd(string sql, IEnumerable<Var> ps)
	{
		var cmd = new NpgsqlCommand(sql, Pg) { CommandTimeout = 0 };
		foreach (var v in ps)
		{
			var p = new NpgsqlParameter { Value = v.Val ?? DBNull.Value };
			p.DataTypeName = BaseType(v.Type);
			cmd.Parameters.Add(p);
		}
		LastSql = sql + (cmd.Parameters.Count > 0 ? "  -- " + string.Join(", ", cmd.Parameters.Select(x => x.DataTypeName)) : "");
		return cmd;
	}

	object Scalar(string sql, params Var[] ps)
	{
		using var cmd = Cmd(sql, ps);
		Current = cmd;
		try { var r = cmd.ExecuteScalar(); return r is DBNull ? null : r; } finally { Current = null; }
	}

	object Eval(List<Tok> e, string type)
	{
		var b = new Binder(this);
		var sql = "SELECT CAST((" + TSql.Emit(TSql.Fix(e, false), b.Ref) + ") AS " + type + ")";
		return Scalar(sql, b.Ps.ToArray());
	}

	bool Cond(List<Tok> e)
	{
		var b = new Binder(this);
		var sql = "SELECT CASE WHEN " + TSql.Emit(TSql.Fix(e, false), b.Ref) + " THEN 1 ELSE 0 END";
		return Convert.ToInt32(Scalar(sql, b.Ps.ToArray())) == 1;
	}

	void Done(int cmd, long count)
	{
		bool counted = count >= 0 && !nocount;
		Out?.Done(rpc ? TdsWriter.DoneInProc : TdsWriter.DoneTok, 0x01 | (counted ? 0x10 : 0), cmd, counted ? count : 0);
	}

	void Sql(Stmt s)
	{
		s.B ??= TSql.Fix(s.A, true);
		var b = new Binder(this);
		string sql = TSql.Emit(s.B, b.Ref);
		// Every result set is read in full before the first one is sent, whereas SQL Server
		// streams rows as they are produced.
		var sets = new List<ResultSet>(); int affected;
		using (var cmd = Cmd(sql, b.Ps))
		{
			Current = cmd;
			try
			{
				using var r = cmd.ExecuteReader();
				do if (r.FieldCount > 0) sets.Add(Read(r)); while (r.NextResult());
				affected = r.RecordsAffected;
			}
			finally { Current = null; }
		}
		foreach (var rs in sets)
		{
			Out?.Result(rs, Describe(rs));
			Done(0xC1, rs.Rows.Count);
		}
		if (sets.Count > 0) return;
		var verb = s.B.Select(t => t.U).FirstOrDefault(u => u is "INSERT" or "UPDATE" or "DELETE");
		Done(verb switch { "INSERT" => 0xC3, "UPDATE" => 0xC5, "DELETE" => 0xC4, _ => 0 }, verb == null ? -1 : affected);
	}

	ResultSet Read(NpgsqlDataReader r)
	{
		int n = r.FieldCount;
		var rs = new ResultSet { Names = new string[n], Types = new Type[n], Tables = new uint[n], Attrs = new short[n] };
		var cs = r.GetColumnSchema();
		for (int i = 0; i < n; i++)
		{
			var name = r.GetName(i);
			rs.Types[i] = r.GetFieldType(i); rs.Tables[i] = cs[i].TableOID; rs.Attrs[i] = cs[i].ColumnAttributeNumber ?? 0;
			rs.Names[i] = names.TryGetValue(name, out var orig) ? orig : rs.Tables[i] == 0 ? "" : name;
		}
		while (r.Read()) { var row = new object[n]; r.GetValues(row); rs.Rows.Add(row); }
		return rs;
	}

	/// <summary>The TDS type of each column: tinyint through the column's domain, int8 as INT unless it is a bigint table column.</summary>
	Col[] Describe(ResultSet rs)
	{
		var cols = new Col[rs.Names.Length];
		for (int i = 0; i < cols.Length; i++)
		{
			var t = rs.Types[i];
			(string Type, char Kind) a = default;
			if ((t == typeof(short) || t == typeof(long)) && rs.Tables[i] != 0)
				a = attrs.GetOrAdd((rs.Tables[i], rs.Attrs[i]), k =>
				{
					using var cmd = Cmd("SELECT t.typname::text, c.relkind::text FROM pg_attribute a JOIN pg_type t ON t.oid = a.atttypid JOIN pg_class c ON c.oid = a.attrelid WHERE a.attrelid = $1 AND a.attnum = $2",
						new[] { new Var("oid", k.Item1), new Var("smallint", k.Item2) });
					using var r = cmd.ExecuteReader();
					return r.Read() ? (r.GetString(0), r.GetString(1)[0]) : ("", ' ');
				});
			cols[i] = Col.For(rs.Names[i], t, rs.Rows.Select(r => r[i]), a.Type == "tinyint", a.Kind == 'r');
		}
		return cols;
	}

	static (string Db, string Proc) ProcName(string name)
	{
		var parts = TSql.Lex(name).Where(t => t.Kind is K.Word or K.QIdent).Select(t => t.S).ToList();
		return (parts.Count >= 3 ? parts[0] : null, parts.Count > 0 ? parts[^1].ToLowerInvariant() : "");
	}

	void SaveProc(Stmt s)
	{
		string tbl = TSql.Schema(Db) + ".tsql_procedures";
		Scalar($"CREATE TABLE IF NOT EXISTS {tbl} (name text PRIMARY KEY, params text, body text)");
		// A CREATE for a name that already exists replaces that procedure here, where SQL Server
		// raises an error unless ALTER is used.
		Scalar($"INSERT INTO {tbl} VALUES ($1, $2, $3) ON CONFLICT (name) DO UPDATE SET params = EXCLUDED.params, body = EXCLUDED.body",
			new Var("text", ProcName(s.Name).Proc), new Var("text", s.Text), new Var("text", s.Text2));
		Done(0, -1);
	}

	void ExecStmt(Stmt s)
	{
		var args = new List<(string, Var)>();
		foreach (var a in TSql.Split(s.A, ","))
		{
			if (a.Count == 0) continue;
			string n = null; var e = a;
			if (a.Count > 2 && a[0].Kind == K.Var && a[1].IsOp("=")) { n = a[0].S; e = a.GetRange(2, a.Count - 2); }
			// OUTPUT markers are removed and nothing is written back, so output parameters never
			// reach the caller's variables, unlike in SQL Server.
			e.RemoveAll(t => t.Is("OUTPUT") || t.Is("OUT"));
			var b = new Binder(this);
			using var cmd = Cmd("SELECT " + TSql.Emit(TSql.Fix(e, false), b.Ref), b.Ps);
			using var r = cmd.ExecuteReader();
			r.Read();
			args.Add((n, new Var(r.GetDataTypeName(0), r.IsDBNull(0) ? null : r.GetValue(0))));
		}
		CallProc(s.Name, args);
	}

	/// <summary>Runs a stored procedure: its T-SQL body, kept in the schema's tsql_procedures table, with the parameters bound.</summary>
	public void CallProc(string name, List<(string Name, Var Val)> args)
	{
		var (db, proc) = ProcName(name);
		string tbl = TSql.Schema(db ?? Db) + ".tsql_procedures";
		string ps = null, body = null;
		if (Scalar($"SELECT to_regclass('{tbl}')::text") != null)
		{
			using var cmd = Cmd($"SELECT params, body FROM {tbl} WHERE name = $1", new[] { new Var("text", proc) });
			using var r = cmd.ExecuteReader();
			if (r.Read()) { ps = r.GetString(0); body = r.GetString(1); }
		}
		if (body == null) throw new TSqlException(2812, $"Could not find stored procedure '{name}'.");
		var pv = new Dictionary<string, Var>();
		var decl = TSql.Nest(TSql.Lex(ps));
		if (decl.Count == 1 && decl[0].Kind == K.Group) decl = decl[0].Sub;
		int w = decl.FindIndex(t => t.Is("WITH"));
		if (w >= 0) decl = decl.GetRange(0, w);
		int pos = 0;
		foreach (var d in TSql.Split(decl, ","))
		{
			if (d.Count == 0 || d[0].Kind != K.Var) continue;
			int k = d.Count > 1 && d[1].Is("AS") ? 2 : 1;
			string type = TSql.MapType(d, k, out int used);
			int eq = d.FindIndex(t => t.IsOp("="));
			// An argument whose name matches no parameter, or a positional one beyond the last
			// parameter, is ignored here, whereas SQL Server rejects the call.
			var a = args.FirstOrDefault(x => x.Name != null && Key(x.Name) == Key(d[0].S));
			if (a.Val == null && pos < args.Count && args[pos].Name == null) a = args[pos];
			pos++;
			object val;
			if (a.Val != null) val = a.Val.Val == null || BaseType(a.Val.Type) == BaseType(type) ? a.Val.Val : Scalar($"SELECT CAST($1 AS {type})", a.Val);
			else if (eq > 0) val = Eval(d.GetRange(eq + 1, d.Count - eq - 1).Where(t => !t.Is("OUTPUT") && !t.Is("OUT") && !t.Is("READONLY")).ToList(), type);
			else throw new TSqlException(201, $"Procedure or function '{proc}' expects parameter '{d[0].S}', which was not supplied.");
			pv[Key(d[0].S)] = new Var(type, val);
		}
		var saved = (vars, nocount, names, rpc);
		vars = pv; names = TSql.Names(body); rpc = true;
		try { Run(new Parser(body).All()); }
		finally { (vars, nocount, names, rpc) = saved; returned = false; }
	}
}
