// Stand-in for Microsoft SQL Server: reads T-SQL (tokens, statements) and rewrites it into PostgreSQL.
using System.Text;

namespace SqlServerStub;

enum K { Word, QIdent, Str, Num, Var, Op, Group, Raw }

sealed class Tok
{
	public K Kind; public string S; public int Pos, End; public List<Tok> Sub;
	public Tok(K kind, string s, int pos = 0, int end = 0) { Kind = kind; S = s; Pos = pos; End = end; }
	public bool Is(string w) => Kind == K.Word && string.Equals(S, w, StringComparison.OrdinalIgnoreCase);
	public bool IsOp(string o) => Kind == K.Op && S == o;
	public string U => Kind == K.Word ? S.ToUpperInvariant() : "";
	public static Tok Raw(string s) => new Tok(K.Raw, s);
	public static Tok G(params object[] parts)
	{
		var g = new Tok(K.Group, "()") { Sub = new List<Tok>() };
		foreach (var p in parts)
			if (p is string s) g.Sub.Add(Raw(s)); else if (p is Tok t) g.Sub.Add(t); else g.Sub.AddRange((IEnumerable<Tok>)p);
		return g;
	}
	public Tok Copy() { var t = (Tok)MemberwiseClone(); if (Sub != null) t.Sub = Sub.Select(x => x.Copy()).ToList(); return t; }
}

/// <summary>An error with a SQL Server error number, sent to the client as an ERROR token.</summary>
sealed class TSqlException : Exception
{
	public int Number;
	public TSqlException(int n, string m) : base(m) { Number = n; }
}

/// <summary>One parsed T-SQL statement. Kind: Block, Declare, Set, SetOpt, While, If, Use, Exec, Return, CreateProc, DropProc, CreateDb, DropDb, Backup, Nop, Sql.</summary>
sealed class Stmt
{
	public string Kind, Name, Text, Text2; public List<Tok> A, B; public Stmt Then, Else; public List<Stmt> Body;
	public List<(string Var, string Type, List<Tok> Init)> Decls;
}

static class TSql
{
	public static List<Tok> Lex(string s)
	{
		var r = new List<Tok>(); int i = 0, n = s.Length;
		while (i < n)
		{
			char c = s[i]; int st = i;
			if (char.IsWhiteSpace(c)) { i++; continue; }
			if (c == '-' && At(s, i + 1) == '-') { while (i < n && s[i] != '\n') i++; continue; }
			if (c == '/' && At(s, i + 1) == '*') { int e = s.IndexOf("*/", i + 2, StringComparison.Ordinal); i = e < 0 ? n : e + 2; continue; }
			if (c == '\'' || ((c == 'N' || c == 'n') && At(s, i + 1) == '\''))
			{
				if (c != '\'') i++;
				int j = i + 1;
				while (j < n && (s[j] != '\'' || At(s, j + 1) == '\'')) j += s[j] == '\'' ? 2 : 1;
				if (j >= n) throw new TSqlException(105, "Unclosed quotation mark after the character string '" + s.Substring(i + 1) + "'.");
				r.Add(new Tok(K.Str, s.Substring(i, j + 1 - i), st, j + 1)); i = j + 1; continue;
			}
			if (c == '[' || c == '"')
			{
				char q = c == '[' ? ']' : '"'; var sb = new StringBuilder(); int j = i + 1;
				while (j < n && (s[j] != q || At(s, j + 1) == q)) { sb.Append(s[j]); j += s[j] == q ? 2 : 1; }
				r.Add(new Tok(K.QIdent, sb.ToString(), st, j + 1)); i = j + 1; continue;
			}
			if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(s, i + 1))))
			{
				if (c == '0' && (At(s, i + 1) == 'x' || At(s, i + 1) == 'X'))
				{
					i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++;
					r.Add(new Tok(K.Raw, "'\\x" + s.Substring(st + 2, i - st - 2) + "'::bytea", st, i)); continue;
				}
				while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
				if ((At(s, i) == 'e' || At(s, i) == 'E') && (char.IsDigit(At(s, i + 1)) || ("+-".Contains(At(s, i + 1)) && char.IsDigit(At(s, i + 2)))))
					for (i += 2; i < n && char.IsDigit(s[i]); i++) { }
				r.Add(new Tok(K.Num, s.Substring(st, i - st), st, i)); continue;   // "1AND" ends here: the word is a new token
			}
			if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
			{
				for (i++; i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '@' || s[i] == '$'); i++) { }
				r.Add(new Tok(c == '@' ? K.Var : K.Word, s.Substring(st, i - st), st, i)); continue;
			}
			string two = i + 1 < n ? s.Substring(i, 2) : "";
			// Of the compound assignments only += and -= are read as one operator, while SQL
			// Server also accepts *=, /=, %=, &=, ^= and |=.
			int len = two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "::" or "||" or "+=" or "-=" ? 2 : 1;
			r.Add(new Tok(K.Op, s.Substring(i, len), st, i + len)); i += len;
		}
		return r;
	}

	static char At(string s, int i) => i < s.Length ? s[i] : '\0';

	/// <summary>Turns parentheses into groups and drops table hints such as (NOLOCK) and WITH (NOLOCK).</summary>
	public static List<Tok> Nest(List<Tok> flat)
	{
		var stack = new Stack<(List<Tok>, Tok)>(); var cur = new List<Tok>(); Tok open = null;
		foreach (var t in flat)
		{
			if (t.IsOp("(")) { var g = new Tok(K.Group, "()", t.Pos) { Sub = new List<Tok>() }; cur.Add(g); stack.Push((cur, open)); open = g; cur = g.Sub; }
			else if (t.IsOp(")"))
			{
				if (stack.Count == 0) throw new TSqlException(102, "Incorrect syntax near ')'.");
				open.End = t.End; (cur, open) = stack.Pop();
			}
			else cur.Add(t);
		}
		if (stack.Count > 0) throw new TSqlException(102, "Incorrect syntax near '('.");
		// Table hints and OPTION (...) query hints are dropped, so none of the locking or plan
		// choices they ask of SQL Server take effect.
		StripHints(cur);
		return cur;
	}

	static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase) { "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "READUNCOMMITTED", "READCOMMITTED", "TABLOCK", "TABLOCKX", "PAGLOCK", "XLOCK", "NOWAIT", "SERIALIZABLE", "REPEATABLEREAD" };

	static void StripHints(List<Tok> L)
	{
		for (int i = 0; i < L.Count; i++)
		{
			var t = L[i];
			if (t.Kind != K.Group) continue;
			if (t.Sub.Count > 0 && t.Sub.All(x => x.IsOp(",") || (x.Kind == K.Word && Hints.Contains(x.S))))
			{
				L.RemoveAt(i);
				if (i > 0 && L[i - 1].Is("WITH")) L.RemoveAt(--i);
				i--; continue;
			}
			if (i > 0 && L[i - 1].Is("OPTION")) { L.RemoveRange(i - 1, 2); i -= 2; continue; }
			StripHints(t.Sub);
		}
	}

	public static List<List<Tok>> Split(List<Tok> L, string op)
	{
		var r = new List<List<Tok>> { new() };
		foreach (var t in L) if (t.IsOp(op)) r.Add(new()); else r[^1].Add(t);
		return r;
	}

	static List<Tok> Join(IEnumerable<List<Tok>> parts)
	{
		var r = new List<Tok>();
		foreach (var p in parts) { if (r.Count > 0) r.Add(new Tok(K.Op, ",")); r.AddRange(p); }
		return r;
	}

	public static string Text(List<Tok> L) => string.Join("", L.Select(t => t.S));

	/// <summary>Original spelling of every identifier other than function names, so result columns keep the case the query used.</summary>
	public static Dictionary<string, string> Names(string sql)
	{
		var d = new Dictionary<string, string>();
		try
		{
			var l = Lex(sql);
			for (int i = 0; i < l.Count; i++)
				if (l[i].Kind is K.Word or K.QIdent && !(i + 1 < l.Count && l[i + 1].IsOp("("))) d.TryAdd(l[i].S.ToLowerInvariant(), l[i].S);
		}
		catch (TSqlException) { }
		return d;
	}

	public static string MapType(string name, string args)
	{
		switch (name.ToLowerInvariant())
		{
			case "int": case "integer": return "integer";
			case "smallint": return "smallint";
			case "tinyint": return "tinyint";
			case "bigint": return "bigint";
			case "bit": return "boolean";
			case "decimal": case "numeric": case "dec": return "numeric(" + (args ?? "18,0") + ")";
			case "money": return "numeric(19,4)";
			case "smallmoney": return "numeric(10,4)";
			case "float": return args != null && int.TryParse(args, out var p) && p <= 24 ? "real" : "double precision";
			case "real": return "real";
			// All three map to one timestamp type with microsecond precision, so neither
			// datetime's rounding to 1/300 second nor smalldatetime's rounding to the minute
			// happens here.
			case "datetime": case "datetime2": case "smalldatetime": return "timestamp";
			case "date": return "date";
			case "time": return "time";
			case "datetimeoffset": return "timestamptz";
			// Every character type becomes citext, which compares case-insensitively and drops the
			// declared length, so an over-long string is neither cut nor rejected as SQL Server
			// would do.
			case "char": case "nchar": case "varchar": case "nvarchar": case "text": case "ntext": case "sysname": return "citext";
			case "uniqueidentifier": return "uuid";
			// rowversion and timestamp become plain bytea, so the column is not filled or updated
			// automatically as it is in SQL Server.
			case "binary": case "varbinary": case "image": case "timestamp": case "rowversion": return "bytea";
			default: return name;
		}
	}

	/// <summary>Maps the type at the start of L (a word, maybe followed by its arguments); returns how many tokens it took.</summary>
	public static string MapType(List<Tok> L, int k, out int used)
	{
		used = k + 1 < L.Count && L[k + 1].Kind == K.Group ? 2 : 1;
		return MapType(L[k].S, used == 2 ? Text(L[k + 1].Sub) : null);
	}

	static readonly HashSet<string> PgReserved = new("all analyse analyze and any array as asc asymmetric authorization binary both case cast check collate collation column concurrently constraint create cross current_catalog current_date current_role current_schema current_time current_timestamp current_user default deferrable desc distinct do else end except false fetch for foreign freeze from full grant group having ilike in initially inner intersect into is isnull join lateral leading left like limit localtime localtimestamp natural not notnull null offset on only or order outer overlaps placing primary references returning right select session_user similar some symmetric table tablesample then to trailing true union unique user using variadic verbose when where window with".Split(' '));

	public static string Ident(string s)
	{
		var l = s.ToLowerInvariant();
		bool plain = l.Length > 0 && (char.IsLetter(l[0]) || l[0] == '_') && l.All(c => char.IsLetterOrDigit(c) || c == '_') && !PgReserved.Contains(l);
		return plain ? l : "\"" + l.Replace("\"", "\"\"") + "\"";
	}

	public static string Schema(string db) => "\"" + db.ToLowerInvariant().Replace("\"", "") + "\"";

	/// <summary>Rewrites a copy of a statement (top) or an expression into PostgreSQL tokens.</summary>
	public static List<Tok> Fix(List<Tok> src, bool top)
	{
		var L = src.Select(t => t.Copy()).ToList();
		FixList(L, top);
		return L;
	}

	static void FixList(List<Tok> L, bool top)
	{
		Names(L);
		foreach (var t in L) if (t.Kind == K.Group) FixList(t.Sub, false);
		Funcs(L);
		ForXml(L);
		Top(L);
		if (top) Statement(L);
	}

	static bool IsName(Tok t) => t.Kind == K.QIdent || (t.Kind == K.Word && !PgReserved.Contains(t.S.ToLowerInvariant()));

	/// <summary>db.dbo.t, [db].[dbo].[t], db..t -> "db".t (one schema per database); dbo.t -> t.</summary>
	static void Names(List<Tok> L)
	{
		for (int i = 0; i < L.Count; i++)
		{
			if (!IsName(L[i]) || (i > 0 && L[i - 1].IsOp("."))) continue;
			var parts = new List<Tok> { L[i] }; int j = i + 1;
			while (j + 1 < L.Count && L[j].IsOp("."))
			{
				if (IsName(L[j + 1])) { parts.Add(L[j + 1]); j += 2; }
				else if (L[j + 1].IsOp(".")) { parts.Add(null); j++; }
				else break;
			}
			if (parts.Count < 2) continue;
			bool changed = false;
			if (parts[0] != null && parts[0].S.Equals("dbo", StringComparison.OrdinalIgnoreCase)) { parts.RemoveAt(0); changed = true; }
			else if (parts.Count >= 3 && (parts[1] == null || parts[1].S.Equals("dbo", StringComparison.OrdinalIgnoreCase)))
			{ parts[0] = Tok.Raw(Schema(parts[0].S)); parts.RemoveAt(1); changed = true; }
			if (!changed) continue;
			var repl = new List<Tok>();
			foreach (var p in parts) { if (repl.Count > 0) repl.Add(new Tok(K.Op, ".")); repl.Add(p); }
			L.RemoveRange(i, j - i); L.InsertRange(i, repl); i += repl.Count - 1;
		}
	}

	static void Funcs(List<Tok> L)
	{
		for (int i = 0; i + 1 < L.Count; i++)
		{
			if (L[i].Kind != K.Word || L[i + 1].Kind != K.Group) continue;
			var g = L[i + 1].Sub;
			switch (L[i].U)
			{
				// COALESCE takes its type from all of its arguments, whereas SQL Server's ISNULL
				// returns the first argument's type, so results can differ in type and length.
				case "ISNULL": L[i] = new Tok(K.Word, "COALESCE"); break;
				case "DATEADD": case "DATEDIFF": case "DATEPART":
				{
					// the unit becomes a string; a number in place of a date counts days from 1900-01-01
					var args = Split(g, ",");
					if (args[0].Count == 1 && args[0][0].Kind == K.Word) args[0][0] = new Tok(K.Str, "'" + args[0][0].S.ToLowerInvariant() + "'");
					for (int a = L[i].U == "DATEADD" ? 2 : 1; a < args.Count; a++)
						if (args[a].Count == 1 && args[a][0].Kind == K.Num) args[a][0] = Tok.Raw($"(timestamp '1900-01-01' + {args[a][0].S} * interval '1 day')");
					L[i + 1].Sub = Join(args);
					break;
				}
				case "CONVERT":
				{
					// A third argument, the style, is dropped, so CONVERT's date and number
					// formatting styles have no effect here.
					var args = Split(g, ",");
					if (args.Count < 2) break;
					var type = MapType(args[0], 0, out _);
					L[i] = new Tok(K.Word, "CAST");
					L[i + 1] = Tok.G(args[1], new Tok(K.Word, "AS"), type);
					break;
				}
				case "CAST":
				{
					int a = g.FindLastIndex(t => t.Is("AS"));
					if (a < 0 || a + 1 >= g.Count) break;
					var type = MapType(g, a + 1, out _);
					g.RemoveRange(a + 1, g.Count - a - 1); g.Add(Tok.Raw(type));
					break;
				}
			}
		}
	}

	/// <summary>(SELECT expr FROM ... ORDER BY o FOR XML PATH('')) -> string_agg over the rows in that order.</summary>
	static void ForXml(List<Tok> L)
	{
		int f = L.FindIndex(t => t.Is("FOR"));
		if (f < 1 || f + 1 >= L.Count || !L[f + 1].Is("XML") || !L[0].Is("SELECT")) return;
		int from = L.FindIndex(t => t.Is("FROM")), ob = L.FindIndex(t => t.Is("ORDER"));
		if (from > f) from = -1;
		if (ob > f) ob = -1;
		int selEnd = from >= 0 ? from : ob >= 0 ? ob : f;
		var items = new List<Tok>();
		foreach (var it in Split(L.GetRange(1, selEnd - 1), ","))
		{
			if (it.Count >= 2 && it[^2].Is("AS")) it.RemoveRange(it.Count - 2, 2);
			else if (it.Count >= 2 && it[^1].Kind == K.QIdent) it.RemoveAt(it.Count - 1);
			if (items.Count > 0) items.Add(Tok.Raw("||"));
			// Values are joined as text without the escaping of characters such as & and < that
			// SQL Server's FOR XML PATH('') applies.
			items.Add(Tok.G("COALESCE(CAST(", Tok.G(it), "AS text), '')"));
		}
		var rest = from >= 0 ? L.GetRange(from, (ob >= 0 ? ob : f) - from) : new List<Tok>();
		var order = ob >= 0 ? L.GetRange(ob, f - ob) : new List<Tok>();
		var inner = Tok.G("SELECT", items, "AS v, row_number() OVER", Tok.G(order), "AS n", rest);
		L.Clear();
		L.Add(Tok.Raw("SELECT string_agg(_x.v, '' ORDER BY _x.n) FROM")); L.Add(inner); L.Add(Tok.Raw("_x"));
	}

	/// <summary>SELECT TOP n / TOP (n) -> LIMIT n at the end of the same (sub)query; DELETE TOP (n) -> ctid subquery.</summary>
	static void Top(List<Tok> L)
	{
		for (int i = 1; i + 1 < L.Count; i++)
		{
			if (!L[i].Is("TOP") || L[i - 1].U is not ("SELECT" or "DISTINCT" or "ALL" or "DELETE")) continue;
			var n = L[i + 1]; int cnt = 2;
			bool pct = i + 2 < L.Count && L[i + 2].Is("PERCENT");
			if (pct) cnt++;
			if (i + cnt + 1 < L.Count && L[i + cnt].Is("WITH") && L[i + cnt + 1].Is("TIES")) cnt += 2;
			// With PERCENT the whole TOP clause is dropped, so every row comes back; WITH TIES is
			// dropped too, so rows tied with the last one are not added.
			L.RemoveRange(i, cnt);
			if (pct) return;
			if (L[i - 1].Is("DELETE"))
			{
				int k = i < L.Count && L[i].Is("FROM") ? i + 1 : i, e = k + 1;
				while (e + 1 < L.Count && L[e].IsOp(".")) e += 2;
				var table = L.GetRange(k, e - k); var rest = L.GetRange(e, L.Count - e);
				L.RemoveRange(i, L.Count - i);
				L.Add(new Tok(K.Word, "FROM")); L.AddRange(table);
				L.Add(Tok.Raw("WHERE ctid IN")); L.Add(Tok.G("SELECT ctid FROM", table.Select(t => t.Copy()).ToList(), rest, "LIMIT", n));
				return;
			}
			L.Add(Tok.Raw("LIMIT")); L.Add(n);
			return;
		}
	}

	static readonly HashSet<string> DdlDrop = new(StringComparer.OrdinalIgnoreCase) { "CLUSTERED", "NONCLUSTERED", "ROWGUIDCOL" };

	static void Statement(List<Tok> L)
	{
		if (L.Count < 2) return;
		string w = L[0].U;
		if (w == "INSERT" && !L[1].Is("INTO")) L.Insert(1, new Tok(K.Word, "INTO"));
		if (w == "DELETE" && !L[1].Is("FROM")) L.Insert(1, new Tok(K.Word, "FROM"));
		if (w == "WITH" && L.Count > 3)
		{
			// a CTE that names itself in its body needs RECURSIVE in PostgreSQL
			for (int i = 1; i + 2 < L.Count; i++)
				if (L[i].Kind is K.Word or K.QIdent && (L[i + 1].Is("AS") || (L[i + 1].Kind == K.Group && L[i + 2].Is("AS"))))
				{
					var body = L[i + 1].Is("AS") ? L[i + 2] : i + 3 < L.Count ? L[i + 3] : null;
					if (body?.Kind == K.Group && Mentions(body.Sub, L[i].S)) { L.Insert(1, new Tok(K.Word, "RECURSIVE")); break; }
				}
		}
		if (w is not ("CREATE" or "ALTER")) return;
		if (w == "ALTER" && L[1].Is("VIEW")) { L[0] = Tok.Raw("CREATE OR REPLACE"); return; }
		bool table = L[1].Is("TABLE");
		if (!table && !L.Take(4).Any(t => t.Is("INDEX"))) return;
		DropWords(L);
		for (int i = 0; i < L.Count; i++)
		{
			if ((L[i].Is("ON") || L[i].Is("TEXTIMAGE_ON")) && i + 1 < L.Count && (L[i + 1].Is("PRIMARY") || L[i + 1].QIdentIs("PRIMARY"))) { L.RemoveRange(i, 2); i--; }
			else if (L[i].Is("WITH") && i + 1 < L.Count && L[i + 1].Kind == K.Group) { L.RemoveRange(i, 2); i--; }
		}
		if (table && w == "CREATE")
		{
			var g = L.FirstOrDefault(t => t.Kind == K.Group);
			if (g != null) g.Sub = Join(Split(g.Sub, ",").Select(ColDef));
		}
		else if (table)
		{
			int add = L.FindIndex(t => t.Is("ADD"));
			if (add > 0 && add + 1 < L.Count && !L[add + 1].Is("CONSTRAINT"))
			{
				var defs = Split(L.GetRange(add + 1, L.Count - add - 1), ",").Select(ColDef).ToList();
				L.RemoveRange(add, L.Count - add);
				for (int k = 0; k < defs.Count; k++) { if (k > 0) L.Add(new Tok(K.Op, ",")); L.Add(new Tok(K.Word, "ADD")); L.AddRange(defs[k]); }
			}
		}
	}

	static bool QIdentIs(this Tok t, string s) => t.Kind == K.QIdent && t.S.Equals(s, StringComparison.OrdinalIgnoreCase);

	static bool Mentions(List<Tok> L, string name) => L.Any(t => (t.Kind is K.Word or K.QIdent && t.S.Equals(name, StringComparison.OrdinalIgnoreCase)) || (t.Kind == K.Group && Mentions(t.Sub, name)));

	static void DropWords(List<Tok> L)
	{
		L.RemoveAll(t => t.Kind == K.Word && DdlDrop.Contains(t.S));
		foreach (var t in L) if (t.Kind == K.Group) DropWords(t.Sub);
	}

	static List<Tok> ColDef(List<Tok> d)
	{
		if (d.Count < 2 || d[0].U is "CONSTRAINT" or "PRIMARY" or "UNIQUE" or "FOREIGN" or "CHECK" or "INDEX" || d[1].Is("AS"))
		{
			foreach (var g in d.Where(t => t.Kind == K.Group)) g.Sub.RemoveAll(t => t.Is("ASC") || t.Is("DESC"));
			return d;
		}
		var r = new List<Tok> { d[0], Tok.Raw(MapType(d, 1, out int used)) };
		for (int k = 1 + used; k < d.Count; k++)
		{
			// The IDENTITY seed and increment are dropped, so numbering starts at 1 and steps by
			// 1, and BY DEFAULT lets an INSERT supply explicit values, which SQL Server allows
			// only with IDENTITY_INSERT ON; COLLATE clauses are skipped as well, so citext's
			// case-insensitive comparison applies whatever collation was named.
			if (d[k].Is("IDENTITY")) { if (k + 1 < d.Count && d[k + 1].Kind == K.Group) k++; r.Add(Tok.Raw("GENERATED BY DEFAULT AS IDENTITY")); }
			else if (d[k].Is("COLLATE")) k++;
			else r.Add(d[k]);
		}
		return r;
	}

	/// <summary>Writes PostgreSQL text; variables become $n through the binder.</summary>
	public static string Emit(List<Tok> L, Func<string, string> var)
	{
		var sb = new StringBuilder();
		Emit(L, sb, var);
		return sb.ToString();
	}

	static void Emit(List<Tok> L, StringBuilder sb, Func<string, string> var)
	{
		for (int i = 0; i < L.Count; i++)
		{
			var t = L[i];
			if (i > 0 && !t.IsOp(".") && !L[i - 1].IsOp(".")) sb.Append(' ');
			switch (t.Kind)
			{
				case K.Group: sb.Append('('); Emit(t.Sub, sb, var); sb.Append(')'); break;
				case K.QIdent: sb.Append(Ident(t.S)); break;
				case K.Var: sb.Append(var(t.S)); break;
				case K.Op when t.S is "+=" or "-=": sb.Append(t.S[0]).Append(" ="); break;
				default: sb.Append(t.S); break;
			}
		}
	}
}

/// <summary>Splits a batch into statements: ';' is optional, as in T-SQL.</summary>
sealed class Parser
{
	readonly List<Tok> t; readonly string src; int i;
	static readonly HashSet<string> Starters = new() { "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "WHILE", "IF", "BEGIN", "END", "ELSE", "USE", "EXEC", "EXECUTE", "PRINT", "RETURN", "CREATE", "ALTER", "DROP", "TRUNCATE", "COMMIT", "ROLLBACK", "BACKUP" };

	public Parser(string sql) { src = sql; t = TSql.Nest(TSql.Lex(sql)); }

	public List<Stmt> All() { var l = new List<Stmt>(); while (More()) l.Add(One()); return l; }

	bool More() { while (i < t.Count && t[i].IsOp(";")) i++; return i < t.Count; }

	string U(int k) => k < t.Count ? t[k].U : "";

	Stmt One()
	{
		string w = U(i);
		switch (w)
		{
			case "BEGIN":
				// Transactions are not kept: BEGIN TRAN, COMMIT and ROLLBACK do nothing here, so a
				// ROLLBACK undoes no change, unlike in SQL Server.
				if (U(i + 1) is "TRAN" or "TRANSACTION") { i += 2; return new Stmt { Kind = "Nop" }; }
				i++;
				var b = new Stmt { Kind = "Block", Body = new() };
				while (More() && U(i) != "END") b.Body.Add(One());
				i++;
				return b;
			// PRINT is parsed and dropped, so no informational message reaches the client as it
			// would from SQL Server.
			case "COMMIT": case "ROLLBACK": case "PRINT":
				Until(false, w); return new Stmt { Kind = "Nop" };
			case "DECLARE":
				i++;
				var d = new Stmt { Kind = "Declare", Decls = new() };
				while (true)
				{
					string v = t[i++].S;
					if (U(i) == "AS") i++;
					string type = TSql.MapType(t, i, out int used); i += used;
					List<Tok> init = null;
					if (i < t.Count && t[i].IsOp("=")) { i++; init = Until(true, null); }
					d.Decls.Add((v, type, init));
					if (i < t.Count && t[i].IsOp(",")) { i++; continue; }
					return d;
				}
			case "SET":
				if (i + 1 < t.Count && t[i + 1].Kind == K.Var)
				{
					var s = new Stmt { Kind = "Set", Name = t[i + 1].S }; i += 2;
					string op = t[i++].S;
					s.A = Until(false, null);
					if (op.Length == 2) s.A = new List<Tok> { new Tok(K.Var, s.Name), new Tok(K.Op, op[..1]), Tok.G(s.A) };
					return s;
				}
				return new Stmt { Kind = "SetOpt", A = Until(false, w) };
			case "WHILE":
			{
				i++;
				var s = new Stmt { Kind = "While", A = Until(false, null) };
				More(); s.Then = One();
				return s;
			}
			case "IF":
			{
				i++;
				var s = new Stmt { Kind = "If", A = Until(false, null) };
				More(); s.Then = One();
				if (More() && U(i) == "ELSE") { i++; More(); s.Else = One(); }
				return s;
			}
			case "USE": i++; return new Stmt { Kind = "Use", Name = NameAt() };
			case "BACKUP":
			{
				// BACKUP DATABASE name TO DISK = file [WITH ...]: A is the file's expression; the options are left out.
				i++;
				if (U(i) == "DATABASE") i++;
				var s = new Stmt { Kind = "Backup", Name = NameAt() };
				while (i < t.Count && (U(i) is "TO" or "DISK" || t[i].IsOp("="))) i++;
				if (i >= t.Count) throw new TSqlException(102, "Incorrect syntax near 'BACKUP'.");
				s.A = new List<Tok> { t[i++] };
				Until(false, null);
				return s;
			}
			case "EXEC": case "EXECUTE": i++; return new Stmt { Kind = "Exec", Name = NameAt(), A = Until(false, null) };
			case "RETURN": i++; Until(false, null); return new Stmt { Kind = "Return" };
			case "CREATE": case "ALTER": case "DROP":
			{
				int k = i + 1;
				if (U(k) == "OR") k += 2;
				if (U(k) is "PROC" or "PROCEDURE")
				{
					i = k + 1;
					if (w == "DROP" && U(i) == "IF") i += 2;
					string name = NameAt();
					if (w == "DROP") return new Stmt { Kind = "DropProc", Name = name };
					int ps = i < t.Count ? t[i].Pos : src.Length;
					while (i < t.Count && (U(i) != "AS" || t[i - 1].Kind == K.Var)) i++;
					if (i >= t.Count) throw new TSqlException(102, "Incorrect syntax near '" + name + "'.");
					var cp = new Stmt { Kind = "CreateProc", Name = name, Text = src[ps..t[i].Pos], Text2 = src[t[i].End..] };
					i = t.Count;
					return cp;
				}
				if (U(k) == "DATABASE") { i = k + 1; return new Stmt { Kind = w == "DROP" ? "DropDb" : "CreateDb", Name = NameAt() }; }
				if (w != "DROP" && U(k) is "VIEW" or "FUNCTION" or "TRIGGER")
				{
					var rest = t.GetRange(i, t.Count - i); i = t.Count;
					return new Stmt { Kind = "Sql", A = rest };
				}
				break;
			}
		}
		return new Stmt { Kind = "Sql", A = Until(false, w) };
	}

	string NameAt()
	{
		var sb = new StringBuilder();
		while (i < t.Count && (t[i].Kind is K.Word or K.QIdent || t[i].IsOp(".")))
		{
			if (t[i].Kind != K.Op && sb.Length > 0 && sb[^1] != '.') break;
			sb.Append(t[i++].S);
		}
		return sb.ToString();
	}

	/// <summary>Tokens up to the next statement (or ',' when asked); first is the statement's own keyword, if any.</summary>
	List<Tok> Until(bool comma, string first)
	{
		int s = i, cases = 0; bool verb = false, set = false;
		if (first != null) i++;
		for (; i < t.Count; i++)
		{
			var k = t[i];
			if (k.IsOp(";") || (comma && k.IsOp(","))) break;
			var u = k.U;
			if (u == "CASE") cases++;
			else if (u == "END" && cases > 0) cases--;
			else if (u == "VALUES") verb = true;
			else if (cases == 0 && Starters.Contains(u))
			{
				string p = i > s ? t[i - 1].U : "";
				if (u == "SELECT" && p is "UNION" or "ALL" or "EXCEPT" or "INTERSECT") continue;
				if (!verb && ((first == "INSERT" && u == "SELECT") || (first == "WITH" && u is "SELECT" or "INSERT" or "UPDATE" or "DELETE"))) { verb = true; continue; }
				if (first == "UPDATE" && u == "SET" && !set) { set = true; continue; }
				if ((first == "DROP" && u == "IF") || (first == "ALTER" && u is "ALTER" or "DROP")) continue;
				break;
			}
		}
		return t.GetRange(s, i - s);
	}
}
