// Stand-in for the Inspur ESD fiscal device: its frame on the wire, as BelraBex.InspurESDInterface builds it.
// A frame is 0x1A 0x5D, a command byte, the 4-byte big-endian length of the UTF-8 JSON, the JSON, and a
// 2-byte checksum (high byte first) over everything before it.
using System.Text;

namespace ESDStub;

static class Frame
{
	public const byte Lead1 = 0x1A, Lead2 = 0x5D;

	/// <summary>
	/// The device's checksum: CRC-16 with polynomial 0x8005 and start value 0, each byte taken most
	/// significant bit first, the bit XORed in after the shift (as InspurESDInterface.cal_crc does).
	/// </summary>
	public static ushort Crc(ReadOnlySpan<byte> data)
	{
		int crc = 0;
		foreach (byte b in data)
			for (int mask = 0x80; mask != 0; mask >>= 1)
			{
				crc = (crc & 0x8000) != 0 ? (crc << 1) ^ 0x18005 : crc << 1;
				if ((b & mask) != 0)
					crc ^= 0x18005;
			}
		return (ushort)crc;
	}

	public static byte[] Build(byte command, string json)
	{
		byte[] body = Encoding.UTF8.GetBytes(json);
		var frame = new byte[7 + body.Length + 2];
		frame[0] = Lead1;
		frame[1] = Lead2;
		frame[2] = command;
		frame[3] = (byte)(body.Length >> 24);
		frame[4] = (byte)(body.Length >> 16);
		frame[5] = (byte)(body.Length >> 8);
		frame[6] = (byte)body.Length;
		body.CopyTo(frame, 7);
		ushort crc = Crc(frame.AsSpan(0, 7 + body.Length));
		frame[^2] = (byte)(crc >> 8);
		frame[^1] = (byte)crc;
		return frame;
	}

	/// <summary>
	/// The reply frame. The POS finds the JSON between the first '{' and the last '}' of the reply, so
	/// JSON whitespace is added until no length byte reads '{' and no checksum byte reads '}'.
	/// </summary>
	public static byte[] BuildReply(byte command, string json)
	{
		while (true)
		{
			byte[] frame = Build(command, json);
			if (Array.IndexOf(frame, (byte)'{', 0, 7) < 0 && frame[^2] != (byte)'}' && frame[^1] != (byte)'}')
				return frame;
			json += " ";
		}
	}

	/// <summary>
	/// Reads one frame; null when the stream ends or the lead bytes are wrong. crcOk tells whether
	/// the checksum matched.
	/// </summary>
	public static (byte Command, string Json, bool CrcOk)? Read(Stream s)
	{
		byte[] head = ReadExactly(s, 7);
		if (head == null || head[0] != Lead1 || head[1] != Lead2)
			return null;
		int length = (head[3] << 24) | (head[4] << 16) | (head[5] << 8) | head[6];
		if (length < 0 || length > 16 * 1024 * 1024)
			return null;
		byte[] rest = ReadExactly(s, length + 2);
		if (rest == null)
			return null;
		var all = new byte[7 + length];
		head.CopyTo(all, 0);
		Array.Copy(rest, 0, all, 7, length);
		ushort sent = (ushort)((rest[length] << 8) | rest[length + 1]);
		return (head[2], Encoding.UTF8.GetString(rest, 0, length), Crc(all) == sent);
	}

	static byte[] ReadExactly(Stream s, int count)
	{
		var buf = new byte[count];
		int got = 0;
		while (got < count)
		{
			int n = s.Read(buf, got, count - got);
			if (n <= 0)
				return null;
			got += n;
		}
		return buf;
	}
}
