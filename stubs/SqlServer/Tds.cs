// Stand-in for Microsoft SQL Server: the TDS protocol side (packets, login, SQL batches, RPCs, result tokens).
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;

namespace SqlServerStub;

/// <summary>
/// Speaks the server side of TDS over one TCP stream. TdsIO splits replies into packets and joins
/// incoming packets back into messages. Connection runs PRELOGIN and LOGIN7, then runs each SQL
/// batch or RPC through an Engine on a worker task while it polls for an attention. Rd and Value
/// decode RPC parameters into Var values, and Col with TdsWriter turns result sets and errors into
/// the token stream. Replies collect in the one TdsWriter buffer and go out when Take is called at
/// the end of each request.
/// </summary>
sealed class TdsIO
{
	public const int Size = 4096;
	readonly Stream s; byte pid;
	public TdsIO(Stream stream) { s = stream; }

	/// <summary>One message (all packets up to end-of-message); Status is the first packet's status; Data is null at end of stream.</summary>
	public (byte Type, byte Status, byte[] Data) Read()
	{
		var ms = new MemoryStream(); var h = new byte[8]; byte status = 0; bool first = true;
		while (true)
		{
			if (!Fill(h)) return (0, 0, null);
			if (first) status = h[1];
			first = false;
			var body = new byte[(h[2] << 8 | h[3]) - 8];
			if (!Fill(body)) return (0, 0, null);
			ms.Write(body);
			if ((h[1] & 1) != 0) return (h[0], status, ms.ToArray());
		}
	}

	bool Fill(byte[] b)
	{
		for (int o = 0, k; o < b.Length; o += k) if ((k = s.Read(b, o, b.Length - o)) <= 0) return false;
		return true;
	}

	public void Send(byte[] data)
	{
		int o = 0;
		do
		{
			int n = Math.Min(Size - 8, data.Length - o);
			var p = new byte[n + 8];
			// Bytes 4 and 5 of the header stay zero, so no SPID is sent, whereas SQL Server puts
			// the session's SPID there.
			p[0] = 4; p[1] = (byte)(o + n >= data.Length ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = ++pid;
			Buffer.BlockCopy(data, o, p, 8, n);
			s.Write(p);
			o += n;
		} while (o < data.Length);
	}
}

/// <summary>A result column with the TDS type that SqlDataReader's typed getters expect.</summary>
sealed class Col
{
	public string Name; public byte Type, Len, Prec, Scale;

	public static Col For(string name, Type t, IEnumerable<object> vals, bool tinyint, bool bigintColumn)
	{
		var c = new Col { Name = name };
		if (t == typeof(bool)) { c.Type = 0x68; c.Len = 1; }
		else if (t == typeof(short) || t == typeof(byte)) { c.Type = 0x26; c.Len = (byte)(tinyint || t == typeof(byte) ? 1 : 2); }
		else if (t == typeof(int)) { c.Type = 0x26; c.Len = 4; }
		else if (t == typeof(long)) { c.Type = 0x26; c.Len = (byte)(!bigintColumn && vals.All(v => v is not long l || (l >= int.MinValue && l <= int.MaxValue)) ? 4 : 8); }
		else if (t == typeof(float)) { c.Type = 0x6D; c.Len = 4; }
		else if (t == typeof(double)) { c.Type = 0x6D; c.Len = 8; }
		else if (t == typeof(decimal))
		{
			int sc = 0, ip = 1;
			foreach (var v in vals)
				if (v is decimal d)
				{
					sc = Math.Max(sc, (decimal.GetBits(d)[3] >> 16) & 0xFF);
					ip = Math.Max(ip, Math.Truncate(Math.Abs(d)).ToString(CultureInfo.InvariantCulture).Length);
				}
			sc = Math.Min(sc, 38 - ip);
			c.Type = 0x6A; c.Prec = (byte)(ip + sc); c.Scale = (byte)sc;
			c.Len = (byte)(c.Prec <= 9 ? 5 : c.Prec <= 19 ? 9 : c.Prec <= 28 ? 13 : 17);
		}
		else if (t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(DateOnly)) { c.Type = 0x6F; c.Len = 8; }
		else if (t == typeof(Guid)) { c.Type = 0x24; c.Len = 16; }
		else if (t == typeof(byte[])) c.Type = 0xA5;
		else c.Type = 0xE7;
		return c;
	}
}

/// <summary>Token stream of one response.</summary>
sealed class TdsWriter
{
	public const byte DoneTok = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
	static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
	static readonly DateTime Base = new(1900, 1, 1);
	readonly MemoryStream ms = new(); readonly BinaryWriter w;

	public TdsWriter() { w = new BinaryWriter(ms); }

	public byte[] Take() { var b = ms.ToArray(); ms.SetLength(0); return b; }

	static void BVar(BinaryWriter b, string s) { b.Write((byte)s.Length); b.Write(Encoding.Unicode.GetBytes(s)); }

	void Token(byte tok, Action<BinaryWriter> body)
	{
		var m = new MemoryStream(); body(new BinaryWriter(m));
		w.Write(tok); w.Write((ushort)m.Length); w.Write(m.ToArray());
	}

	public void Done(byte tok, int status, int cmd, long count) { w.Write(tok); w.Write((ushort)status); w.Write((ushort)cmd); w.Write(count); }

	public void EnvChange(byte type, string nv, string ov) => Token(0xE3, b => { b.Write(type); BVar(b, nv); BVar(b, ov); });

	public void CollationChange() => Token(0xE3, b => { b.Write((byte)7); b.Write((byte)5); b.Write(Collation); b.Write((byte)0); });

	public void LoginAck() => Token(0xAD, b => { b.Write((byte)1); b.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(b, "Microsoft SQL Server"); b.Write(new byte[] { 11, 0, 0x08, 0x34 }); });

	public void ReturnStatus(int v) { w.Write((byte)0x79); w.Write(v); }

	public void Error(int number, string msg, byte cls)
	{
		if (msg.Length > 4000) msg = msg[..4000];
		Token(0xAA, b => { b.Write(number); b.Write((byte)1); b.Write(cls); b.Write((ushort)msg.Length); b.Write(Encoding.Unicode.GetBytes(msg)); BVar(b, "SQLSTUB"); BVar(b, ""); b.Write(1); });
	}

	public void Result(ResultSet rs, Col[] cols)
	{
		w.Write((byte)0x81); w.Write((ushort)cols.Length);
		foreach (var c in cols)
		{
			// Every column is flagged nullable with user type 0, whereas SQL Server reports each
			// column's real nullability.
			w.Write(0u); w.Write((ushort)1); w.Write(c.Type);
			if (c.Type == 0xE7) { w.Write((ushort)0xFFFF); w.Write(Collation); }
			else if (c.Type == 0xA5) w.Write((ushort)0xFFFF);
			else if (c.Type == 0x6A) { w.Write(c.Len); w.Write(c.Prec); w.Write(c.Scale); }
			else w.Write(c.Len);
			BVar(w, c.Name.Length > 128 ? c.Name[..128] : c.Name);
		}
		foreach (var row in rs.Rows)
		{
			w.Write((byte)0xD1);
			for (int i = 0; i < cols.Length; i++) Value(cols[i], row[i]);
		}
	}

	void Plp(byte[] b)
	{
		w.Write((ulong)b.Length);
		if (b.Length > 0) { w.Write((uint)b.Length); w.Write(b); }
		w.Write(0u);
	}

	void Value(Col c, object v)
	{
		if (v == null || v is DBNull) { if (c.Type is 0xE7 or 0xA5) w.Write(ulong.MaxValue); else w.Write((byte)0); return; }
		switch (c.Type)
		{
			case 0x68: w.Write((byte)1); w.Write((byte)((bool)v ? 1 : 0)); break;
			case 0x26:
				long x = Convert.ToInt64(v);
				w.Write(c.Len);
				if (c.Len == 1) w.Write((byte)x); else if (c.Len == 2) w.Write((short)x); else if (c.Len == 4) w.Write((int)x); else w.Write(x);
				break;
			case 0x6D: w.Write(c.Len); if (c.Len == 4) w.Write(Convert.ToSingle(v)); else w.Write(Convert.ToDouble(v)); break;
			case 0x6A:
			{
				var d = Math.Round((decimal)v, c.Scale, MidpointRounding.AwayFromZero);
				var bits = decimal.GetBits(d);
				var m = (((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0]) * BigInteger.Pow(10, c.Scale - ((bits[3] >> 16) & 0xFF));
				var buf = new byte[c.Len - 1]; var mb = m.ToByteArray(true, false);
				Array.Copy(mb, buf, Math.Min(mb.Length, buf.Length));
				w.Write(c.Len); w.Write((byte)(d < 0 ? 0 : 1)); w.Write(buf);
				break;
			}
			case 0x6F:
			{
				// Every date and time value goes out as datetime in 1/300-second steps, and a
				// DateTimeOffset loses its offset; SQL Server would send date, datetime2 or
				// datetimeoffset for such columns.
				var dt = v switch { DateTimeOffset o => o.DateTime, DateOnly o => o.ToDateTime(TimeOnly.MinValue), _ => (DateTime)v };
				int days = (dt.Date - Base).Days; long t = (long)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
				if (t >= 300L * 86400) { days++; t = 0; }
				w.Write((byte)8); w.Write(days); w.Write((uint)t);
				break;
			}
			case 0x24: w.Write((byte)16); w.Write(((Guid)v).ToByteArray()); break;
			case 0xA5: Plp((byte[])v); break;
			default:
				Plp(Encoding.Unicode.GetBytes(v switch { string s => s, TimeSpan ts => ts.ToString(@"hh\:mm\:ss"), TimeOnly to => to.ToString("HH:mm:ss"), IFormattable f => f.ToString(null, CultureInfo.InvariantCulture), _ => v.ToString() }));
				break;
		}
	}
}

sealed class Rd
{
	readonly byte[] b; public int P;
	public Rd(byte[] data, int p) { b = data; P = p; }
	public bool End => P >= b.Length;
	public byte Peek => b[P];
	public byte U8() => b[P++];
	public byte[] Bytes(int n) { var r = b.AsSpan(P, n).ToArray(); P += n; return r; }
	public ushort U16() => BitConverter.ToUInt16(Bytes(2));
	public int I32() => BitConverter.ToInt32(Bytes(4));
	public uint U32() => BitConverter.ToUInt32(Bytes(4));
	public long I64() => BitConverter.ToInt64(Bytes(8));
	public string Ucs(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
	public long Int(int n) { long v = 0; for (int i = 0; i < n; i++) v |= (long)U8() << (8 * i); return v; }
}

/// <summary>One client connection: PRELOGIN, LOGIN7, then SQL batches, RPCs and attentions.</summary>
sealed class Connection
{
	readonly TcpClient client; readonly TdsIO io; readonly TdsWriter o = new();
	Engine e; string loginDb;

	public Connection(TcpClient c) { client = c; io = new TdsIO(c.GetStream()); }

	public void Serve()
	{
		try
		{
			if (Login())
				for (var m = io.Read(); m.Data != null; m = io.Read()) Request(m.Type, m.Status, m.Data);
		}
		catch (Exception x) when (x is IOException or SocketException or ObjectDisposedException) { }
		catch (Exception x) { Console.Error.WriteLine("connection: " + x); }
		finally { e?.Pg.Dispose(); client.Dispose(); }
	}

	static byte[] Prelogin()
	{
		// VERSION 11.0.2100, ENCRYPTION not supported, INSTOPT, MARS off
		var opts = new (byte, byte[])[] { (0, new byte[] { 11, 0, 0x08, 0x34, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { 0 }) };
		var ms = new MemoryStream(); int off = opts.Length * 5 + 1;
		foreach (var (t, d) in opts) { ms.Write(new[] { t, (byte)(off >> 8), (byte)off, (byte)0, (byte)d.Length }); off += d.Length; }
		ms.WriteByte(0xFF);
		foreach (var (_, d) in opts) ms.Write(d);
		return ms.ToArray();
	}

	bool Login()
	{
		var m = io.Read();
		if (m.Type == 0x12) { io.Send(Prelogin()); m = io.Read(); }
		if (m.Type != 0x10 || m.Data == null) return false;
		var d = m.Data;
		string Str(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), BitConverter.ToUInt16(d, at + 2) * 2);
		string user = Str(40);
		loginDb = Str(68);
		if (loginDb == "") loginDb = "master";
		// Only the user sa is let in, and the password in LOGIN7 is never read, unlike SQL Server,
		// which checks the login's password.
		if (!user.Equals("sa", StringComparison.OrdinalIgnoreCase)) return Fail(18456, $"Login failed for user '{user}'.");
		var pg = new NpgsqlConnection(Program.PgConn);
		pg.Open();
		e = new Engine(pg, o);
		try { e.Use(loginDb, true); }
		catch (TSqlException) { return Fail(4060, $"Cannot open database \"{loginDb}\" requested by the login. The login failed."); }
		// The packet size is fixed at 4096 whatever size the client asked for in LOGIN7, while SQL
		// Server takes the requested size.
		o.CollationChange(); o.LoginAck(); o.EnvChange(4, TdsIO.Size.ToString(), TdsIO.Size.ToString()); o.Done(TdsWriter.DoneTok, 0, 0, 0);
		io.Send(o.Take());
		return true;
	}

	bool Fail(int n, string msg)
	{
		o.Error(n, msg, 14); o.Done(TdsWriter.DoneTok, 2, 0, 0);
		io.Send(o.Take());
		return false;
	}

	static int Headers(byte[] d) => d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0;

	void Request(byte type, byte status, byte[] data)
	{
		if (type == 6) { o.Done(TdsWriter.DoneTok, 0x20, 0, 0); io.Send(o.Take()); return; }
		if ((status & 0x18) != 0) e.Reset(loginDb);
		e.Cancelled = false;
		byte final = type == 3 ? TdsWriter.DoneProc : TdsWriter.DoneTok;
		// Only SQL batches and RPCs are run; bulk load and transaction manager requests, which SQL
		// Server accepts, get error 40000 here.
		Action work = type switch
		{
			1 => () => e.Batch(Encoding.Unicode.GetString(data, Headers(data), data.Length - Headers(data)), null, false),
			3 => () => Rpc(data),
			_ => () => throw new TSqlException(40000, "This request type is not supported by the SQL Server stand-in.")
		};
		var task = Task.Run(() => Guard(work, final));
		bool attn = false;
		while (!task.Wait(50))
			if (!attn && client.Available > 0 && io.Read().Type == 6)
			{
				attn = true; e.Cancelled = true;
				try { e.Current?.Cancel(); } catch (Exception) { }
			}
		if (attn) { o.Take(); o.Done(TdsWriter.DoneTok, 0x20, 0, 0); }
		io.Send(o.Take());
	}

	static int Number(string state) => state switch
	{
		"42P01" => 208, "42703" => 207, "42601" => 102, "23505" => 2627, "23502" => 515, "23503" => 547,
		"22012" => 8134, "57014" => 3621, "22P02" or "22007" or "22008" => 245, "42804" or "42883" => 206, _ => 50000
	};

	void Guard(Action work, byte final)
	{
		try { work(); o.Done(final, 0, 0, 0); }
		catch (Exception x)
		{
			var (n, msg) = x switch { PostgresException p => (Number(p.SqlState), p.MessageText), TSqlException t => (t.Number, t.Message), _ => (50000, x.Message) };
			Console.Error.WriteLine($"error {n}: {msg}\n  last PostgreSQL statement: {e.LastSql}");
			o.Error(n, msg, 16); o.Done(final, 2, 0, 0);
		}
	}

	void Rpc(byte[] data)
	{
		var r = new Rd(data, Headers(data));
		int nl = r.U16();
		// Of the procedures SQL Server accepts by ID, only ID 10 (sp_executesql) is recognised;
		// any other ID gives the name "?".
		string name = nl == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Ucs(nl);
		r.U16();
		var ps = new List<(string Name, Var Val)>();
		while (!r.End && r.Peek is not (0x80 or 0xFF or 0xFE))
		{
			// The parameter status byte is skipped, so output parameters never come back in
			// RETURNVALUE tokens as they would from SQL Server.
			string pn = r.Ucs(r.U8()); r.U8();
			ps.Add((pn == "" ? null : pn, Value(r)));
		}
		if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
		{
			var vars = new Dictionary<string, Var>();
			foreach (var p in ps.Skip(2)) vars[p.Name.TrimStart('@').ToLowerInvariant()] = p.Val;
			e.Batch((string)ps[0].Val.Val, vars, true);
		}
		else { e.CallProc(name, ps); o.ReturnStatus(0); }
	}

	static byte[] Plp(Rd r)
	{
		if ((ulong)r.I64() == ulong.MaxValue) return null;
		var ms = new MemoryStream();
		for (uint n = r.U32(); n > 0; n = r.U32()) ms.Write(r.Bytes((int)n));
		return ms.ToArray();
	}

	/// <summary>Reads one RPC parameter value (TYPE_INFO and value) as a PostgreSQL-typed variable.</summary>
	static Var Value(Rd r)
	{
		byte t = r.U8();
		int max = t switch { 0x30 or 0x32 => 1, 0x34 => 2, 0x38 or 0x3B or 0x3A or 0x7A => 4, 0x7F or 0x3E or 0x3D or 0x3C => 8, _ => 0 }, len = max;
		if (max > 0) t = t switch { 0x32 => 0x68, 0x3B or 0x3E => 0x6D, 0x3D or 0x3A => 0x6F, 0x3C or 0x7A => 0x6E, _ => 0x26 };
		else if (t is 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24) { max = r.U8(); len = r.U8(); }
		switch (t)
		{
			case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
			{
				string type = t switch
				{
					0x26 => max == 8 ? "bigint" : max == 4 ? "integer" : "smallint", 0x68 => "boolean", 0x6D => max == 4 ? "real" : "double precision",
					0x6E => "numeric", 0x6F => "timestamp", _ => "uuid"
				};
				if (len == 0) return new Var(type, null);
				object v = type switch
				{
					"bigint" => r.Int(len), "integer" => (int)r.Int(len), "smallint" => (short)r.Int(len), "boolean" => r.U8() != 0,
					"real" => BitConverter.ToSingle(r.Bytes(4)), "double precision" => BitConverter.ToDouble(r.Bytes(8)),
					"numeric" => len == 4 ? r.I32() / 10000m : ((long)r.I32() << 32 | r.U32()) / 10000m,
					"timestamp" => len == 4 ? new DateTime(1900, 1, 1).AddDays(r.U16()).AddMinutes(r.U16()) : new DateTime(1900, 1, 1).AddDays(r.I32()).AddMilliseconds((long)(r.U32() / 0.3 + 0.5)),
					_ => new Guid(r.Bytes(16))
				};
				return new Var(type, v);
			}
			case 0x6A: case 0x6C:
			{
				r.U8(); r.U8(); byte scale = r.U8(); len = r.U8();
				if (len == 0) return new Var("numeric", null);
				bool neg = r.U8() == 0; var m = new byte[12]; var mag = r.Bytes(len - 1);
				Array.Copy(mag, m, Math.Min(12, mag.Length));
				return new Var("numeric", new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), neg, scale));
			}
			case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD: case 0x63: case 0x23: case 0x22:
			{
				bool bin = t is 0xA5 or 0xAD or 0x22, text = t is 0x63 or 0x23 or 0x22;
				max = text ? r.I32() : r.U16();
				if (!bin) r.Bytes(5);
				byte[] b;
				if (text) { len = r.I32(); b = len < 0 ? null : r.Bytes(len); }
				else if (max == 0xFFFF) b = Plp(r);
				else { len = r.U16(); b = len == 0xFFFF ? null : r.Bytes(len); }
				if (bin) return new Var("bytea", b);
				// Non-Unicode text is decoded as Latin-1 whatever collation came with it, where
				// SQL Server uses that collation's code page.
				return new Var("citext", b == null ? null : (t is 0xE7 or 0xEF or 0x63 ? Encoding.Unicode : Encoding.Latin1).GetString(b));
			}
			case 0x28:
				len = r.U8();
				return new Var("timestamp", len == 0 ? null : new DateTime(1, 1, 1).AddDays(r.Int(3)));
			case 0x29: case 0x2A:
			{
				byte scale = r.U8(); len = r.U8();
				if (len == 0) return new Var(t == 0x29 ? "time" : "timestamp", null);
				var time = new TimeSpan(r.Int(t == 0x29 ? len : len - 3) * (long)Math.Pow(10, 7 - scale));
				return t == 0x29 ? new Var("time", time) : new Var("timestamp", new DateTime(1, 1, 1).AddDays(r.Int(3)).Add(time));
			}
			default: throw new TSqlException(8016, $"The incoming RPC has a parameter of TDS type 0x{t:X2}, which the SQL Server stand-in does not read.");
		}
	}
}
