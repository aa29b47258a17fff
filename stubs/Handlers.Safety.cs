// Stand-in for the game server: account safety and payment prompts (the account code, the
// server's code check, the account verification, the card form and the SMS / web offers) and the
// automatic play panels. Registered last (Handlers.cs), so a handler here replaces an earlier one
// for the same command; where it takes over only part of a command it passes the rest on.
// Nothing here credits money: every purchase is answered unpaid.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;

namespace StubServer
{
	public static partial class Handlers
	{
		// Per account: the account code (0 = none) and the verification. Per connection: the code
		// unlocked, and the code check (the six expected inputs while one is pending).
		sealed class AccSafety { public int Code; public bool Verified; }
		sealed class ConnSafety { public bool Unlocked; public int[] Ma; public List<int> MaIn = new List<int>(); public int Kills; }
		static readonly ConditionalWeakTable<Account, AccSafety> accSafety = new ConditionalWeakTable<Account, AccSafety>();
		static readonly ConditionalWeakTable<Session, ConnSafety> connSafety = new ConditionalWeakTable<Session, ConnSafety>();
		static AccSafety Safe(Account a) { return accSafety.GetOrCreateValue(a); }
		static ConnSafety Safe(Session s) { return connSafety.GetOrCreateValue(s); }

		// monsters killed between two code checks; the auto panels' NPC row (village chief, 4th row)
		public const int KillsPerMa = 10, AutoNpc = 3, AutoRow = 3;

		static partial void RegisterSafety()
		{
			// entering the game: the account code state (-28/-106)
			Wrap(-28, -126, (s, r, next) =>
			{
				bool before = s.Me != null;
				next(s, r);
				if (!before && s.Me != null) s.Send(new W(-28, -106).B(Role(s)));
			});

			// account code: create -105 (an account that is not verified is asked to verify first,
			// 123 type 0), unlock -103, change -104, remove -102
			On(-28, -105, (s, r) => { int code = r.I(); if (s.Acc == null) return; var a = Safe(s.Acc); if (!a.Verified) { s.Send(new W(123).B(0)); return; } if (a.Code != 0) { s.Say("Tai khoan da co ma bao ve."); return; } if (code < 100000) { s.Say("Ma bao ve phai co 6 chu so."); return; } a.Code = code; Safe(s).Unlocked = true; CodeState(s, "Da tao ma bao ve."); });
			On(-28, -103, (s, r) => { int code = r.I(); if (s.Acc == null) return; var a = Safe(s.Acc); if (a.Code == 0) { s.Say("Tai khoan chua co ma bao ve."); return; } if (code != a.Code) { s.Say("Sai ma bao ve."); return; } Safe(s).Unlocked = true; CodeState(s, "Da mo khoa."); });
			On(-28, -104, (s, r) => { int old = r.I(), code = r.I(); if (s.Acc == null) return; var a = Safe(s.Acc); if (a.Code == 0) { s.Say("Tai khoan chua co ma bao ve."); return; } if (old != a.Code) { s.Say("Sai ma bao ve cu."); return; } a.Code = code; CodeState(s, "Da doi ma bao ve."); });
			On(-28, -102, (s, r) => { int code = r.I(); if (s.Acc == null) return; var a = Safe(s.Acc); if (a.Code == 0) { s.Say("Tai khoan chua co ma bao ve."); return; } if (code != a.Code) { s.Say("Sai ma bao ve."); return; } a.Code = 0; Safe(s).Unlocked = false; CodeState(s, "Da huy ma bao ve."); });

			// code check: every KillsPerMa monsters killed the server asks for the code; attacks
			// wait until it is answered
			foreach (int cmd in new[] { 60, 4, 73 })
				Wrap(cmd, Plain, (s, r, next) =>
				{
					var c = Safe(s);
					if (s.Me == null || s.Map == null || c.Ma != null) return;
					int alive = s.Map.Mobs.Count(m => m.Alive);
					next(s, r);
					if (s.Map == null) return;
					c.Kills += Math.Max(0, alive - s.Map.Mobs.Count(m => m.Alive));
					if (c.Kills >= KillsPerMa) { c.Kills = 0; StartMa(s); }
				});
			Wrap(-28, 122, (s, r, next) =>
			{
				int action = r.B();
				if (action != 4) { var rest = new List<byte> { (byte)action }; while (r.Left > 0) rest.Add((byte)r.UB()); next(s, new R(rest.ToArray())); return; }
				var c = Safe(s); int v = r.B();
				if (c.Ma == null || s.Me == null) return;
				c.MaIn.Add(v);
				if (c.MaIn.Count > c.Ma.Length) c.MaIn.RemoveAt(0);
				if (!c.MaIn.SequenceEqual(c.Ma)) return;
				c.Ma = null; c.MaIn.Clear();
				s.Send(MaMsg(s, false));
				s.Say("Xac nhan thanh cong.");
			});
			// the code image is the monster image of template World.MaMob
			Wrap(-28, -108, (s, r, next) =>
			{
				int id = r.UB();
				if (id == World.MaMob) { if (s.Me != null) s.Send(MaImage(Safe(s).Ma ?? new int[0])); return; }
				next(s, new R(new[] { (byte)id }));
			});

			// account verification: a temporary account gets its own name (118), the others send
			// the seven fields (123)
			Wrap(118, Plain, (s, r, next) =>
			{
				string user = r.U(), pass = r.U(), mail = r.U();
				if (s.Acc == null || s.Me == null || !s.Acc.User.StartsWith("tmpusr")) { next(s, new R(new W(0).U(user).U(pass).U(mail).Data)); return; }
				user = user.Trim();
				if (user.Length < 3 || user.StartsWith("tmpusr") || pass.Length < 1) { s.Say("Ten tai khoan hoac mat khau khong hop le."); return; }
				if (World.Accounts.ContainsKey(user)) { s.Say("Tai khoan " + user + " da ton tai."); return; }
				World.Accounts.Remove(s.Acc.User);
				s.Acc.User = user; s.Acc.Pass = pass; s.Acc.Email = mail;
				World.Accounts[user] = s.Acc;
				Safe(s.Acc).Verified = true;
				s.Send(new W(118).U(user).U(pass));
				s.Say("Xac thuc tai khoan " + user + " thanh cong.");   // in place of the wait notice, as 123 does
			});
			On(123, Plain, (s, r) =>
			{
				string user = r.U(), pass = r.U(), pass2 = r.U(), id = r.U(), place = r.U(), name = r.U(), day = r.U();
				if (s.Acc == null) return;
				if (!user.Trim().Equals(s.Acc.User, StringComparison.OrdinalIgnoreCase) || pass != s.Acc.Pass) { s.Say("Sai ten tai khoan hoac mat khau."); return; }
				if (pass2 == pass) { s.Say("Mat khau cap 2 phai khac mat khau."); return; }
				if (id.Length < 9 || !id.All(char.IsDigit)) { s.Say("So CMND khong hop le."); return; }
				Safe(s.Acc).Verified = true;
				s.Send(new W(123).B(1));
				s.Say("Xac thuc tai khoan " + s.Acc.User + " thanh cong.");
			});

			// card form: unpaid. Empty fields get the server's own card form again, a code that is
			// not digits the web offer (54), a card the SMS offer (55); neither credits anything.
			On(-28, -99, (s, r) =>
			{
				string serial = r.U().Trim(), code = r.U().Trim();
				if (s.Acc == null) return;
				if (serial.Length == 0 || code.Length == 0) { s.Send(new W(-28, -99).U("Hay nhap so seri va ma the.")); return; }
				if (!code.All(char.IsDigit)) { s.Send(new W(54).U("Mo trang").U("Dong").U("http://127.0.0.1/napthe").U("Ma the khong hop le. Nap tren trang web?")); return; }
				s.Send(new W(55).U("Nap SMS").U("Dong").S(8785).U("NAP " + s.Acc.User).U("The " + serial + " chua duoc thanh toan, khong cong gi. Nap qua SMS?"));
			});

			// automatic play panels (op 30 type 40 options, 46 pick-up list), from the village
			// chief's row "Tu dong"
			Wrap(29, Plain, (s, r, next) =>
			{
				int tpl = r.B(), menu = r.B(), sub = r.Left > 0 ? r.B() : -1;
				if (s.Me == null || s.Map == null) return;
				if (tpl == AutoNpc && menu == AutoRow && NearNpc(s, tpl) != null) { s.Send(new W(30).B(sub == 1 ? 46 : 40)); return; }
				next(s, new R(sub < 0 ? new[] { (byte)tpl, (byte)menu } : new[] { (byte)tpl, (byte)menu, (byte)sub }));
			});
		}

		// Replaces the handler of (cmd, sub) with h, which gets the one it replaced as next.
		static void Wrap(int cmd, int sub, Action<Session, R, Action<Session, R>> h)
		{
			Action<Session, R> prev;
			if (!Table.TryGetValue(Key(cmd, sub), out prev)) prev = (s, r) => { };
			On(cmd, sub, (s, r) => h(s, r, prev));
		}

		// 0 no code, 1 code set and locked, 2 unlocked on this connection
		static int Role(Session s) { return Safe(s.Acc).Code == 0 ? 0 : Safe(s).Unlocked ? 2 : 1; }
		static void CodeState(Session s, string text) { s.Send(new W(-28, -106).B(Role(s))); s.Say(text); }

		static void StartMa(Session s)
		{
			var c = Safe(s);
			c.Ma = Enumerable.Range(0, 6).Select(i => Rnd.Next(3)).ToArray();
			c.MaIn.Clear();
			s.Send(MaImage(c.Ma));
			s.Send(MaMsg(s, true));
		}

		// -30/-123: money, hp, mp as they are, then the code check flag
		static W MaMsg(Session s, bool on) { var m = s.Me; return new W(-30, -123).I(m.Xu).I(m.Yen).I(m.Luong).I(m.Hp).I(m.Mp).B(on ? 1 : 0); }

		// -28/-108 for the code monster: one image showing the expected inputs (0 left, 1 up, 2 right)
		static W MaImage(int[] ma)
		{
			const int cell = 12;
			int w = Math.Max(1, ma.Length) * cell, h = cell;
			var px = new uint[w * h];
			for (int i = 0; i < px.Length; i++) px[i] = 0x202020FFu;
			for (int k = 0; k < ma.Length; k++)
				for (int y = 2; y < cell - 2; y++)
					for (int x = 2; x < cell - 2; x++)
					{
						int dx = x - 2, dy = y - 2, n = cell - 5;   // triangle inside an n x n box
						bool on = ma[k] == 0 ? Math.Abs(dy - n / 2) * 2 <= dx : ma[k] == 2 ? Math.Abs(dy - n / 2) * 2 <= n - dx : Math.Abs(dx - n / 2) * 2 <= dy;
						if (on) px[y * w + k * cell + x] = 0xFFE040FFu;
					}
			return new W(-28, -108).S(World.MaMob).B(0).B(1).Blob(PngOf(w, h, px)).Bo(false).I(0);
		}

		static byte[] PngOf(int w, int h, uint[] px)
		{
			var raw = new MemoryStream();
			for (int y = 0; y < h; y++) { raw.WriteByte(0); for (int x = 0; x < w; x++) { uint c = px[y * w + x]; raw.WriteByte((byte)(c >> 24)); raw.WriteByte((byte)(c >> 16)); raw.WriteByte((byte)(c >> 8)); raw.WriteByte((byte)c); } }
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) { var b = raw.ToArray(); zs.Write(b, 0, b.Length); }
			var o = new MemoryStream();
			o.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			PngChunk(o, "IHDR", new W(0).I(w).I(h).B(8).B(6).B(0).B(0).B(0).Data);
			PngChunk(o, "IDAT", z.ToArray());
			PngChunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static void PngChunk(MemoryStream o, string type, byte[] data)
		{
			byte[] b = new W(0).I(data.Length).Raw(System.Text.Encoding.ASCII.GetBytes(type)).Raw(data).Data;
			o.Write(b, 0, b.Length);
			uint c = 0xFFFFFFFF;
			for (int i = 4; i < b.Length; i++) { c ^= b[i]; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1; }
			o.Write(new W(0).I((int)~c).Data, 0, 4);
		}
	}
}
