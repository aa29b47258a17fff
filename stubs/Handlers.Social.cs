// Stand-in for the game server: social jobs (chat channels, friends, party, clan).
// Requests are read as network/GameService.cs writes them; answers are written as
// network/MessageHandler*.cs reads them. Registered last, so handlers here replace those of
// Handlers.cs for the same (command, sub-command).
using System;
using System.Collections.Generic;
using System.Linq;

namespace StubServer
{
	public sealed class Clan
	{
		public string Name, Notice = "";
		public int Xu, Level = 1, Slots;
		public readonly List<Ch> Members = new List<Ch>();
		public readonly Dictionary<Ch, int> Roles = new Dictionary<Ch, int>();
		public readonly List<string> Log = new List<string>();
		// the clan store (-28/-111): a new clan holds its founding gift
		public readonly List<Slot> Store = new List<Slot> { new Slot { Tpl = 24, Qty = 10 }, new Slot { Tpl = 26, Qty = 10 } };
	}

	public static partial class Handlers
	{
		// the client's ranks (Char.ae): 4 leader, 3 deputy, 2 elder, any other value a member
		const int ClanLeader = 4, ClanMember = 0;
		static readonly Dictionary<string, Clan> Clans = new Dictionary<string, Clan>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<Party> LockedParties = new HashSet<Party>();
		// the founding prompt (-28/-97) this session was sent, and the clan log lines it has seen (-28/-114)
		static readonly Dictionary<Session, int> Foundings = new Dictionary<Session, int>();
		static readonly Dictionary<Session, int> LogSeen = new Dictionary<Session, int>();
		// who asked to join whose clan (-30/-61), by the asker's id
		static readonly Dictionary<Session, HashSet<int>> ClanAsks = new Dictionary<Session, HashSet<int>>();
		static readonly Dictionary<Session, HashSet<int>> ClanInvites = new Dictionary<Session, HashSet<int>>();
		// who invited whom to war (-28/-70), by the inviter's id
		static readonly Dictionary<Session, HashSet<int>> WarInvites = new Dictionary<Session, HashSet<int>>();

		static Clan ClanOf(Ch c) { return Clans.Values.FirstOrDefault(k => k.Members.Contains(c)); }
		static IEnumerable<Session> OnlineOf(Clan k) { return World.Online.Where(o => o.Me != null && k.Members.Contains(o.Me)).ToList(); }
		static HashSet<int> Set(Dictionary<Session, HashSet<int>> d, Session s) { HashSet<int> h; if (!d.TryGetValue(s, out h)) d[s] = h = new HashSet<int>(); return h; }

		static partial void RegisterSocial()
		{
			// channels: party needs a party, clan needs a clan; private chat needs the name online
			InGame(-19, Plain, (s, r) =>
			{
				string t = r.U(); var k = ClanOf(s.Me);
				if (k == null) { s.Say("Ban chua co gia toc."); return; }
				var m = new W(-19).U(s.Me.Name).U(t);
				foreach (var o in OnlineOf(k)) o.Send(m);
			});

			// friends: -30/-85 the list (b code: 0 added by me only, 1 mutual and online, 3 mutual;
			// the client adds the requests it had with op 59 as code 4), -30/-83 delete
			InGame(-30, -85, (s, r) =>
			{
				var w = new W(-30, -85);
				foreach (var f in s.Me.Friends)
				{
					var c = World.FindChar(f);
					bool mutual = c != null && c.Friends.Contains(s.Me.Name, StringComparer.OrdinalIgnoreCase);
					w.U(f).B(!mutual ? 0 : World.FindOnline(f) != null ? 1 : 3);
				}
				s.Send(w);
			});
			InGame(-30, -83, (s, r) =>
			{
				string name = r.U();
				int i = s.Me.Friends.FindIndex(f => f.Equals(name, StringComparison.OrdinalIgnoreCase));
				var c = World.FindChar(name);
				if (i >= 0) s.Me.Friends.RemoveAt(i);
				else if (c != null && c.Friends.RemoveAll(f => f.Equals(s.Me.Name, StringComparison.OrdinalIgnoreCase)) > 0) { }   // a request to me: refused
				else { s.Say(name + " khong co trong danh sach ban."); return; }
				s.Send(new W(-30, -83).U(name));
			});
			// enemies: -30/-84 the players who killed me (b code: 1 online, 0 not), -30/-82 delete
			InGame(-30, -84, (s, r) =>
			{
				var w = new W(-30, -84);
				foreach (var e in s.Me.Enemies) w.U(e).B(World.FindOnline(e) != null ? 1 : 0);
				s.Send(w);
			});
			InGame(-30, -82, (s, r) =>
			{
				string name = r.U();
				if (s.Me.Enemies.RemoveAll(e => e.Equals(name, StringComparison.OrdinalIgnoreCase)) == 0) { s.Say(name + " khong co trong danh sach ke thu."); return; }
				s.Send(new W(-30, -82).U(name));
			});

			// party: -30/-88 new party, -30/-76 lock; 82 carries the lock flag, so the senders that
			// change a party are replaced here
			InGame(-30, -88, (s, r) =>
			{
				if (s.Party != null) { s.Say("Ban da co nhom."); return; }
				s.Party = new Party(); s.Party.Members.Add(s);
				PartyMsg(s.Party);
			});
			InGame(-30, -76, (s, r) =>
			{
				bool locked = r.Bo(); var p = s.Party;
				if (p == null || p.Members[0] != s) { s.Say("Ban khong phai truong nhom."); return; }
				if (locked) LockedParties.Add(p); else LockedParties.Remove(p);
				foreach (var m in p.Members) m.Send(new W(-30, -76).Bo(locked));
			});
			Wrap(79, Plain, (s, r, next) =>
			{
				string name = r.U();
				if (s.Party != null && LockedParties.Contains(s.Party)) { s.Say("Nhom dang khoa."); return; }
				next(s, new R(new W(0).U(name).Data));
			});
			Wrap(23, Plain, (s, r, next) =>
			{
				string name = r.U(); var o = World.FindOnline(name);
				if (o != null && o.Party != null && LockedParties.Contains(o.Party)) { s.Say("Nhom cua " + o.Me.Name + " dang khoa."); return; }
				next(s, new R(new W(0).U(name).Data));
			});
			InGame(80, Plain, (s, r) =>
			{
				int id = r.I(); var o = World.FindOnline(id);
				if (!s.Invites.Remove(id) || o == null) { s.Say("Loi moi da het han."); return; }
				if (s.Party != null) { s.Say("Ban da co nhom."); return; }
				if (o.Party == null) { o.Party = new Party(); o.Party.Members.Add(o); }
				if (o.Party.Members.Count >= 6) { s.Say("Nhom da du 6 nguoi."); return; }
				if (LockedParties.Contains(o.Party)) { s.Say("Nhom dang khoa."); return; }
				o.Party.Members.Add(s); s.Party = o.Party;
				PartyMsg(s.Party);
			});
			InGame(24, Plain, (s, r) =>
			{
				var o = World.FindOnline(r.U());
				if (o == null || !s.JoinAsks.Remove(o.Me.Id) || o.Party != null) { s.Say("Yeu cau da het han."); return; }
				var p = s.Party;
				if (p == null || p.Members[0] != s) { s.Say("Ban khong phai truong nhom."); return; }
				if (p.Members.Count >= 6) { s.Say("Nhom da du 6 nguoi."); return; }
				p.Members.Add(o); o.Party = p;
				PartyMsg(p);
			});
			InGame(83, Plain, (s, r) => Leave(s));
			InGame(-30, -86, (s, r) =>
			{
				int i = r.B(); var p = s.Party;
				if (p == null || p.Members[0] != s) { s.Say("Ban khong phai truong nhom."); return; }
				if (i <= 0 || i >= p.Members.Count) return;
				var k = p.Members[i];
				p.Members.RemoveAt(i); k.Party = null;
				k.Send(new W(-30, -86));
				if (p.Members.Count == 1) { s.Party = null; LockedParties.Remove(p); s.Send(new W(83)); }
				else PartyMsg(p);
			});

			// clan: the screen (-28/-113 info, -112 members, -111 store, -114 log), founding (the
			// -28/-113 of a player without a clan is answered with the name prompt -28/-97, its
			// answer with -28/-96), invitations (-30/-63 -> -30/-62), requests (-30/-61 -> -30/-60),
			// notice (-28/-95), donation (-28/-90), expulsion (-28/-93), the next icon slot of the info
			// tab (-28/-62, Char.af.e), ranks (-28/-94), leaving (-28/-92), disbanding (-28/-91), the war
			// invitation (-28/-70 -> -28/-68) and the fight invitation of maps 98 and 104 (-28/-87)
			InGame(-28, -113, (s, r) =>
			{
				var k = ClanOf(s.Me);
				if (k == null)
				{
					int id = Rnd.Next(1, 1 << 30);
					Foundings[s] = id;
					s.Send(new W(-28, -97).I(id));
					return;
				}
				var lead = k.Members.FirstOrDefault(m => k.Roles[m] == ClanLeader);
				s.Send(new W(-28, -113).U(k.Name).U(lead != null ? lead.Name : "").U("").S(k.Members.Count).B(0).B(k.Level)
					.I(0).I(0).I(k.Xu).I(0).I(0).U("").U(k.Notice).I(0).B(k.Slots));
			});
			Wrap(-28, -97, (s, r, next) =>
			{
				int id = r.I(); string text = r.U(); int want;
				if (!Foundings.TryGetValue(s, out want) || want != id) { next(s, new R(new W(0).I(id).U(text).Data)); return; }
				Foundings.Remove(s);
				string name = text.Trim();
				if (ClanOf(s.Me) != null) { s.Say("Ban da co gia toc."); return; }
				if (name.Length < 3 || name.Length > 15 || !name.All(ch => char.IsLetterOrDigit(ch) || ch == ' ')) { s.Say("Ten gia toc phai tu 3 den 15 chu cai hoac chu so."); return; }
				if (Clans.ContainsKey(name)) { s.Say("Gia toc " + name + " da co."); return; }
				var k = new Clan { Name = name };
				k.Members.Add(s.Me); k.Roles[s.Me] = ClanLeader;
				k.Log.Add(s.Me.Name + " lap gia toc " + name);
				Clans[name] = k;
				s.Send(new W(-28, -96).U(name).I(s.Me.Luong));
				s.Say("Lap gia toc " + name + " thanh cong.");   // in place of the wait notice
				s.ToOthers(new W(-30, -62).I(s.Me.Id).U(name).B(ClanLeader));
			});
			InGame(-28, -112, (s, r) =>
			{
				var k = ClanOf(s.Me);
				if (k == null) { s.Say("Ban chua co gia toc."); return; }
				s.Send(MemberList(k));
			});
			InGame(-28, -111, (s, r) => { var k = ClanOf(s.Me); if (k == null) { s.Say("Ban chua co gia toc."); return; } var w = new W(-28, -111).B(k.Store.Count); foreach (var it in k.Store) w.S(it.Qty).S(it.Tpl); s.Send(w.B(0)); });
			InGame(-28, -114, (s, r) =>
			{
				var k = ClanOf(s.Me);
				if (k == null) { s.Say("Ban chua co gia toc."); return; }
				int seen; LogSeen.TryGetValue(s, out seen);
				for (int i = Math.Min(seen, k.Log.Count); i < k.Log.Count; i++) s.Send(new W(-28, -114).U(k.Log[i]));
				LogSeen[s] = k.Log.Count;
			});
			InGame(-30, -63, (s, r) =>
			{
				int id = r.I(); var k = ClanOf(s.Me); var o = s.Map.Players.FirstOrDefault(p => p.Me.Id == id);
				if (k == null) { s.Say("Ban chua co gia toc."); return; }
				if (o == null || o == s) { s.Say("Nguoi choi khong o gan day."); return; }
				if (ClanOf(o.Me) != null) { s.Say(o.Me.Name + " da co gia toc."); return; }
				Set(ClanInvites, o).Add(s.Me.Id);
				o.Send(new W(-30, -63).I(s.Me.Id).U(k.Name));
			});
			InGame(-30, -62, (s, r) =>
			{
				int id = r.I(); var o = World.FindOnline(id);
				if (!Set(ClanInvites, s).Remove(id) || o == null || ClanOf(o.Me) == null) { s.Say("Loi moi da het han."); return; }
				JoinClan(s, ClanOf(o.Me));
			});
			InGame(-30, -61, (s, r) =>
			{
				int id = r.I(); var o = s.Map.Players.FirstOrDefault(p => p.Me.Id == id);
				if (ClanOf(s.Me) != null) { s.Say("Ban da co gia toc."); return; }
				if (o == null || ClanOf(o.Me) == null) { s.Say("Nguoi choi chua co gia toc."); return; }
				Set(ClanAsks, o).Add(s.Me.Id);
				o.Send(new W(-30, -61).I(s.Me.Id));
			});
			InGame(-30, -60, (s, r) =>
			{
				int id = r.I(); var o = World.FindOnline(id); var k = ClanOf(s.Me);
				if (!Set(ClanAsks, s).Remove(id) || o == null || k == null) { s.Say("Yeu cau da het han."); return; }
				if (ClanOf(o.Me) != null) { s.Say(o.Me.Name + " da co gia toc."); return; }
				JoinClan(o, k);
			});
			InGame(-28, -95, (s, r) =>
			{
				string t = r.U(); var k = ClanOf(s.Me);
				if (k == null || k.Roles[s.Me] < 3) { s.Say("Chi toc truong hoac toc pho duoc viet thong bao."); return; }
				k.Notice = t; k.Log.Add(s.Me.Name + ": " + t);
				foreach (var o in OnlineOf(k)) o.Send(new W(-28, -95).U(t));
			});
			InGame(-28, -90, (s, r) =>
			{
				int n = r.I(); var k = ClanOf(s.Me);
				if (k == null) { s.Say("Ban chua co gia toc."); return; }
				if (n <= 0 || n > s.Me.Xu) { s.Say("Khong du xu."); return; }
				s.Me.Xu -= n; k.Xu += n; k.Log.Add(s.Me.Name + " dong gop " + n + " xu");
				s.Send(new W(-28, -90).I(s.Me.Xu));
			});
			InGame(-28, -62, (s, r) =>
			{
				var k = ClanOf(s.Me);
				if (k == null || k.Roles[s.Me] < 3) { s.Say("Chi toc truong hoac toc pho duoc nang cap."); return; }
				// the client reads e up to 4 (its five texts of CString.hS on the info tab)
				if (k.Slots >= 4) { s.Say("Gia toc da mo het o."); return; }
				k.Slots++; k.Log.Add(s.Me.Name + " mo o thu " + k.Slots);
				s.Send(new W(-28, -62).B(k.Slots));
			});
			InGame(-28, -93, (s, r) =>
			{
				string name = r.U(); var k = ClanOf(s.Me); var c = World.FindChar(name);
				if (k == null || k.Roles[s.Me] < 3) { s.Say("Chi toc truong hoac toc pho duoc duoi thanh vien."); return; }
				if (c == null || !k.Members.Contains(c) || c == s.Me || k.Roles[c] >= k.Roles[s.Me]) { s.Say("Khong the duoi " + name + "."); return; }
				k.Log.Add(s.Me.Name + " duoi " + c.Name);
				Drop(k, c);
			});
			// a rank set by the leader: the member's ae (-30/-62, as on joining) and the leader's member list
			InGame(-28, -94, (s, r) =>
			{
				string name = r.U(); int rank = r.B(); var k = ClanOf(s.Me); var c = World.FindChar(name);
				if (k == null || k.Roles[s.Me] != ClanLeader) { s.Say("Chi toc truong duoc phong chuc."); return; }
				if (c == null || !k.Members.Contains(c) || c == s.Me || rank < 0 || rank >= ClanLeader) { s.Say("Khong the phong chuc " + name + "."); return; }
				k.Roles[c] = rank; k.Log.Add(s.Me.Name + " dat chuc " + rank + " cho " + c.Name);
				var o = World.FindOnline(c.Id);
				if (o != null) o.ToMap(new W(-30, -62).I(c.Id).U(k.Name).B(rank));
				s.Send(MemberList(k));
			});
			InGame(-28, -92, (s, r) =>
			{
				var k = ClanOf(s.Me);
				if (k == null) { s.Say("Ban chua co gia toc."); return; }
				if (k.Roles[s.Me] == ClanLeader) { s.Say("Toc truong khong the roi gia toc."); return; }
				k.Log.Add(s.Me.Name + " roi gia toc");
				Drop(k, s.Me);
			});
			InGame(-28, -91, (s, r) =>
			{
				var k = ClanOf(s.Me);
				if (k == null || k.Roles[s.Me] != ClanLeader) { s.Say("Chi toc truong duoc giai tan gia toc."); return; }
				foreach (var c in k.Members.ToList()) Drop(k, c);
				Clans.Remove(k.Name);
			});
			InGame(-28, -70, (s, r) =>
			{
				string name = r.U(); var k = ClanOf(s.Me); var o = World.FindOnline(name);
				if (k == null || k.Roles[s.Me] < 3) { s.Say("Chi toc truong hoac toc pho duoc moi."); return; }
				if (o == null || o == s || !k.Members.Contains(o.Me)) { s.Say(name + " khong truc tuyen trong gia toc."); return; }
				Set(WarInvites, o).Add(s.Me.Id);
				o.Send(new W(-28, -70).U(s.Me.Name));
			});
			// the war is fought on maps 98 and 104, which this world has not
			InGame(-28, -68, (s, r) =>
			{
				var from = Set(WarInvites, s);
				if (from.Count == 0) { s.Say("Loi moi da het han."); return; }
				from.Clear();
				s.Say("Ban do 98 va 104 chua mo.");
			});
			InGame(-28, -87, (s, r) => { r.U(); s.Say("Ban do " + s.Map.Id + " khong co tran dau gia toc."); });
		}

		// -28/-112: per member b class, b level, b rank, utf name, i, bool online
		static W MemberList(Clan k)
		{
			var w = new W(-28, -112).S(k.Members.Count);
			foreach (var m in k.Members) w.B(m.Cls).B(m.Level).B(k.Roles[m]).U(m.Name).I(0).Bo(World.FindOnline(m.Id) != null);
			return w;
		}

		// the client clears the clan of that character if it is on the map (or itself)
		static void Drop(Clan k, Ch c)
		{
			k.Members.Remove(c); k.Roles.Remove(c);
			var gone = World.FindOnline(c.Id);
			if (gone != null) gone.ToMap(new W(-28, -93).I(c.Id));
		}

		static void JoinClan(Session s, Clan k)
		{
			if (k.Members.Count >= k.Level * 5 + 45) { s.Say("Gia toc da du thanh vien."); return; }
			k.Members.Add(s.Me); k.Roles[s.Me] = ClanMember;
			k.Log.Add(s.Me.Name + " vao gia toc");
			s.ToMap(new W(-30, -62).I(s.Me.Id).U(k.Name).B(ClanMember));
		}

		// 82: b locked, then each member: i id, b class, utf name (the leader first)
		static void PartyMsg(Party p)
		{
			var w = new W(82).Bo(LockedParties.Contains(p));
			foreach (var x in p.Members) w.I(x.Me.Id).B(x.Me.Cls).U(x.Me.Name);
			foreach (var m in p.Members) m.Send(w);
		}

		static void Leave(Session s)
		{
			var p = s.Party; if (p == null) return;
			p.Members.Remove(s); s.Party = null;
			s.Send(new W(83));
			if (p.Members.Count == 1) { p.Members[0].Party = null; LockedParties.Remove(p); p.Members[0].Send(new W(83)); }
			else PartyMsg(p);
		}
	}
}
