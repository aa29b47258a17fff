// Stand-in for the game server: wire helpers (big-endian fields, Java modified UTF-8,
// the -27 key exchange and XOR stream framing as network/Session_ME.cs reads and writes them)
// and a tiny PNG writer for blank images.
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;

namespace StubServer
{
	// Message body writer, like Java DataOutputStream.
	public sealed class W
	{
		readonly MemoryStream ms = new MemoryStream();
		public readonly sbyte Cmd;
		public W(int cmd) { Cmd = (sbyte)cmd; }
		public W(int cmd, int sub) : this(cmd) { B(sub); }
		public W B(int v) { ms.WriteByte((byte)v); return this; }
		public W Bo(bool v) { return B(v ? 1 : 0); }
		public W S(int v) { B(v >> 8); return B(v); }
		public W I(int v) { S(v >> 16); return S(v); }
		public W L(long v) { I((int)(v >> 32)); return I((int)v); }
		public W Raw(byte[] b) { ms.Write(b, 0, b.Length); return this; }
		public W Blob(byte[] b) { I(b.Length); return Raw(b); }
		public W U(string s)
		{
			var o = new MemoryStream();
			foreach (char c in s ?? "")
			{
				if (c >= 1 && c <= 0x7f) o.WriteByte((byte)c);
				else if (c <= 0x7ff) { o.WriteByte((byte)(0xc0 | (c >> 6))); o.WriteByte((byte)(0x80 | (c & 0x3f))); }
				else { o.WriteByte((byte)(0xe0 | (c >> 12))); o.WriteByte((byte)(0x80 | ((c >> 6) & 0x3f))); o.WriteByte((byte)(0x80 | (c & 0x3f))); }
			}
			// Java's writeUTF throws NullPointerException on a null string and
			// UTFDataFormatException when the encoded text is longer than 65535 bytes. Here, by
			// contrast, a null string is written as an empty one, and a longer length keeps only
			// its low 16 bits with no error.
			S((int)o.Length);
			return Raw(o.ToArray());
		}
		public byte[] Data { get { return ms.ToArray(); } }
	}

	// Message body reader, like Java DataInputStream; throws EndOfStreamException at the end.
	public sealed class R
	{
		readonly byte[] d; int p;
		public R(byte[] data) { d = data; }
		public int Left { get { return d.Length - p; } }
		public int UB() { if (p >= d.Length) throw new EndOfStreamException(); return d[p++]; }
		public int B() { return (sbyte)UB(); }
		public bool Bo() { return UB() != 0; }
		public int S() { return (short)((UB() << 8) | UB()); }
		public int US() { return (UB() << 8) | UB(); }
		public int I() { return (US() << 16) | US(); }
		public long L() { return ((long)I() << 32) | (uint)I(); }
		public string U()
		{
			int n = US(), end = p + n;
			if (end > d.Length) throw new EndOfStreamException();
			var sb = new StringBuilder();
			// Java's readUTF throws UTFDataFormatException on a malformed lead or continuation
			// byte, or on a character cut off by the end of the counted length. This loop checks
			// for neither.
			while (p < end)
			{
				int a = d[p++];
				if (a < 0x80) sb.Append((char)a);
				else if ((a & 0xe0) == 0xc0) sb.Append((char)(((a & 0x1f) << 6) | (d[p++] & 0x3f)));
				else { int b = d[p++], c = d[p++]; sb.Append((char)(((a & 0x0f) << 12) | ((b & 0x3f) << 6) | (c & 0x3f))); }
			}
			return sb.ToString();
		}
	}

	// One TCP connection with the client's framing and key.
	public sealed class Conn
	{
		readonly NetworkStream ns;
		readonly object wlock = new object();
		byte[] key; int rIdx, wIdx;

		public Conn(TcpClient c) { ns = c.GetStream(); }

		int Rd()
		{
			int v = ns.ReadByte();
			if (v < 0) throw new EndOfStreamException();
			return v;
		}
		int RdK() { int v = Rd(); if (key == null) return v; v ^= key[rIdx]; rIdx = (rIdx + 1) % key.Length; return v; }

		// Reads one client frame. Before the key only the clear -27 is valid.
		public void Read(out sbyte cmd, out byte[] body)
		{
			cmd = (sbyte)RdK();
			int len;
			if (key != null && cmd == -31) len = (Rd() << 8) | Rd(); // -31 sends its length in clear
			else len = (RdK() << 8) | RdK();
			body = new byte[len];
			for (int i = 0; i < len; i++) body[i] = (byte)RdK();
		}

		// Answers the client's -27 with a fresh random key; every later byte is XORed.
		public void SendKey()
		{
			var raw = new byte[8];
			new Random().NextBytes(raw);
			for (int i = 0; i < raw.Length; i++) if (raw[i] == 0) raw[i] = (byte)(i + 1);
			var buf = new byte[] { 0xE5, 0, (byte)(raw.Length + 1), (byte)raw.Length };
			lock (wlock)
			{
				ns.Write(buf, 0, buf.Length);
				ns.Write(raw, 0, raw.Length);
				var k = (byte[])raw.Clone();
				for (int i = 0; i < k.Length - 1; i++) k[i + 1] ^= k[i];
				key = k;
			}
		}

		public void Send(W m)
		{
			byte[] p = m.Data;
			lock (wlock)
			{
				var o = new MemoryStream(p.Length + 7);
				if (p.Length > 65535)
				{
					o.WriteByte(0xE0); o.WriteByte((byte)m.Cmd);
					o.WriteByte((byte)(p.Length >> 24)); o.WriteByte((byte)(p.Length >> 16));
				}
				else o.WriteByte((byte)m.Cmd);
				o.WriteByte((byte)(p.Length >> 8)); o.WriteByte((byte)p.Length);
				o.Write(p, 0, p.Length);
				byte[] b = o.ToArray();
				for (int i = 0; i < b.Length; i++) { b[i] ^= key[wIdx]; wIdx = (wIdx + 1) % key.Length; }
				ns.Write(b, 0, b.Length);
			}
		}
	}

	// Writes a plain grey-ish RGBA PNG of the given size (stored with zlib from System.IO.Compression).
	public static class Png
	{
		static readonly uint[] crcT = MakeCrc();
		static uint[] MakeCrc()
		{
			var t = new uint[256];
			for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; t[n] = c; }
			return t;
		}
		static void Chunk(MemoryStream o, string type, byte[] data)
		{
			var w = new W(0).I(data.Length).Raw(Encoding.ASCII.GetBytes(type)).Raw(data);
			byte[] b = w.Data; o.Write(b, 0, b.Length);
			uint c = 0xFFFFFFFF;
			for (int i = 4; i < b.Length; i++) c = crcT[(c ^ b[i]) & 0xff] ^ (c >> 8);
			byte[] cb = new W(0).I((int)~c).Data; o.Write(cb, 0, 4);
		}
		public static byte[] Make(int w, int h, uint rgba)
		{
			var raw = new MemoryStream();
			for (int y = 0; y < h; y++)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					bool edge = x == 0 || y == 0 || x == w - 1 || y == h - 1;
					uint c = edge ? (rgba & 0x000000FF) : rgba;
					raw.WriteByte((byte)(c >> 24)); raw.WriteByte((byte)(c >> 16)); raw.WriteByte((byte)(c >> 8)); raw.WriteByte((byte)c);
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) { var r = raw.ToArray(); zs.Write(r, 0, r.Length); }
			var o = new MemoryStream();
			o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			Chunk(o, "IHDR", new W(0).I(w).I(h).B(8).B(6).B(0).B(0).B(0).Data);
			Chunk(o, "IDAT", z.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}
	}
}
