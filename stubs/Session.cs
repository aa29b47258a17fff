// Stand-in for the game server: one connected client. Requests are read exactly as
// network/GameService.cs writes them; answers are written exactly as network/MessageHandler*.cs
// reads them. Dispatch is one small handler per (command, sub-command); see Handlers.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;

namespace StubServer
{
	public sealed class Party { public List<Session> Members = new List<Session>(); }
	public sealed class Trade { public Session A, B; public int XuA, XuB; public int[] ItemsA = new int[0], ItemsB = new int[0]; public bool OkA, OkB, OfferA, OfferB; }

	public sealed partial class Session
	{
		readonly TcpClient tcp;
		readonly Conn conn;
		public Account Acc;
		public Ch Me;
		public MapI Map;
		public Party Party;
		public Trade Trade;
		public readonly HashSet<int> Invites = new HashSet<int>(), TradeAsks = new HashSet<int>(), JoinAsks = new HashSet<int>(), DuelAsks = new HashSet<int>();
		public Session Duel;
		public int Killed, Zone;
		static int nextNo;
		readonly int no = ++nextNo;

		public Session(TcpClient c) { tcp = c; conn = new Conn(c); }

		void Log(string s) { Console.WriteLine("[" + no + (Me != null ? " " + Me.Name : "") + "] " + s); }

		public void Run()
		{
			try
			{
				sbyte cmd; byte[] body;
				conn.Read(out cmd, out body);
				if (cmd != -27) { Log("first message is not -27"); return; }
				conn.SendKey();
				while (true)
				{
					conn.Read(out cmd, out body);
					var r = new R(body);
					int sub = 999;
					if ((cmd == -28 || cmd == -29 || cmd == -30) && body.Length > 0) sub = r.B();
					Action<Session, R> h;
					lock (World.Lock)
					{
						if (!Handlers.Table.TryGetValue(Handlers.Key(cmd, sub), out h)) { Log("unhandled " + cmd + (sub != 999 ? "/" + sub : "") + " (" + body.Length + " bytes)"); continue; }
						try { h(this, r); }
						catch (EndOfStreamException) { Log("short request " + cmd + "/" + sub); }
						catch (Exception e) { Log("handler " + cmd + "/" + sub + " failed: " + e.Message); }
					}
				}
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
			finally
			{
				lock (World.Lock) Quit();
				tcp.Close();
				Log("closed");
			}
		}

		public void Send(W m) { try { conn.Send(m); } catch (Exception) { } }
		public void Say(string text) { Send(new W(-26).U(text)); }

		void Quit()
		{
			if (Trade != null) Handlers.EndTrade(Trade, true);
			if (Party != null) Handlers.LeaveParty(this);
			if (Duel != null) Duel.Duel = null;
			LeaveMap();
			World.Online.Remove(this);
			Me = null;
		}

		// ---- map presence ----
		public IEnumerable<Session> Others { get { return Map == null ? Enumerable.Empty<Session>() : Map.Players.Where(p => p != this && p.Zone == Zone).ToList(); } }
		public void ToMap(W m) { if (Map != null) foreach (var p in Map.Players.ToList()) if (p.Zone == Zone) p.Send(m); }
		public void ToOthers(W m) { foreach (var p in Others) p.Send(m); }

		public void LeaveMap()
		{
			if (Map == null) return;
			Map.Players.Remove(this);
			if (Duel != null) { Duel.Duel = null; Duel = null; }
			foreach (var mob in Map.Mobs) if (mob.Target == this) mob.Target = null;
			foreach (var p in Map.Players) if (p.Zone == Zone) p.Send(new W(2).I(Me.Id));
			Map = null;
		}

		public void EnterMap(MapI m, int x, int y)
		{
			LeaveMap();
			Map = m; Me.Map = m.Id; Me.X = x; Me.Y = y;
			Send(MapMsg());
			foreach (var p in m.Players) if (p.Zone == Zone) { p.Send(PlayerMsg(3, this)); Send(PlayerMsg(3, p)); }
			m.Players.Add(this);
			Handlers.ShowMounts(this);
		}

		// ---- messages built from state ----
		public W MapMsg()
		{
			var m = Map;
			var w = new W(-18).B(m.Id).B(m.Type).B(0).B(0).U(m.Name).B(Zone).S(Me.X).S(Me.Y);
			w.B(m.Ways.Count); foreach (var way in m.Ways) w.S(way.L).S(way.T).S(way.R).S(way.B);
			w.B(m.Mobs.Count);
			foreach (var b in m.Mobs)
				w.Bo(false).Bo(false).Bo(false).Bo(false).Bo(false).B(b.Tpl).B(0).I(b.Hp).B(b.Lv).I(b.HpMax).S(b.X).S(b.Y).B(b.Alive ? 5 : 0).B(0).Bo(false);
			w.B(0);
			w.B(m.Npcs.Count); foreach (var n in m.Npcs) w.B(1).S(n.X).S(n.Y).B(n.Tpl);
			w.B(m.Items.Count); foreach (var g in m.Items) w.S(g.Id).S(g.Tpl).S(g.X).S(g.Y);
			w.U(m.Name + ": " + m.Players.Count(p => p.Zone == Zone) + " nguoi choi khac").B(0);
			return w;
		}

		static void SlotBody(W w, Slot s, bool level)
		{
			w.S(s.Tpl).Bo(s.Locked);
			if (level && (s.T.Kind <= 15 || s.T.Kind >= 29 && s.T.Kind <= 33)) w.B(s.Level);
			w.Bo(false);
		}

		// -30/-127 (own info, clears the map lists) or -30/115 (refresh without clearing)
		public W MeMsg(int sub)
		{
			var c = Me;
			var w = new W(-30, sub).I(c.Id).U("").B(c.QuestStep).B(c.Gender).S(c.Head).B(c.Speed).U(c.Name).B(0).B(0);
			w.I(c.HpMax).I(c.Hp).I(c.MpMax).I(c.Mp).L(c.Exp).L(0).S(0).S(0).B(c.Cls).S(c.Pot);
			w.S(c.Stats[0]).S(c.Stats[1]).I(c.Stats[2]).I(c.Stats[3]).S(c.SkillPts);
			w.B(c.Skills.Count); foreach (int s in c.Skills) w.S(s);
			w.I(c.Xu).I(c.Yen).I(c.Luong);
			w.B(c.Bag.Length);
			foreach (var s in c.Bag) { if (s == null) { w.S(-1); continue; } SlotBody(w, s, true); w.S(s.Qty); }
			foreach (var s in c.Body) { if (s == null) w.S(-1); else w.S(s.Tpl).B(s.Level).B(0); }
			return w.Bo(false).Bo(false).S(-1).S(-1).S(-1).S(-1);
		}

		static int Part(Ch c, int slot) { return c.Body[slot] != null ? c.Body[slot].T.Extra : -1; }

		// 3 (enter), 116 / -30/-120 (refresh): i charId + ReadPlayerInfo (network/MessageHandler.Readers.cs)
		public static W PlayerMsg(int cmd, Session s, int sub = 999)
		{
			var c = s.Me;
			var w = sub == 999 ? new W(cmd) : new W(cmd, sub);
			w.I(c.Id).U("").Bo(false).B(0).B(c.Cls).B(c.Gender).S(c.Head).U(c.Name).I(c.Hp).I(c.HpMax).B(c.Level);
			w.S(Part(c, 1)).S(Part(c, 2)).S(Part(c, 6)).B(-1).S(c.X).S(c.Y).S(0).S(0).B(0);
			return w.Bo(false).Bo(false).S(-1).S(-1).S(-1).S(-1);
		}

		public W CharList()
		{
			var w = new W(-28, -126).B(Acc.Chars.Count);
			foreach (var c in Acc.Chars)
				w.B(c.Gender).U(c.Name).U(World.Classes[c.Cls].Name).B(c.Level).S(c.Body[2] != null ? Part(c, 2) : 2 + c.Gender).S(Part(c, 1)).S(c.Head).S(Part(c, 6));
			return w;
		}

		// ---- bag helpers: each change goes out as 8 (new slot), 7 (quantity) or 10 (removed) ----
		public void SlotMsg(int i)
		{
			var s = Me.Bag[i];
			if (s == null) { Send(new W(10).B(i)); return; }
			var w = new W(8).B(i);
			SlotBody(w, s, s.T.Kind <= 15);
			Send(w.S(s.Qty));
		}

		// Puts qty of template tpl into the bag; returns false (and changes nothing) when it does not fit.
		public bool AddItem(int tpl, int qty, bool send = true)
		{
			var t = World.Items[tpl];
			var changed = new List<int>();
			if (t.Stack)
			{
				int i = Array.FindIndex(Me.Bag, s => s != null && s.Tpl == tpl && s.Qty + qty <= 30000);
				if (i >= 0)
				{
					Me.Bag[i].Qty += qty;
					if (send) Send(new W(9).B(i).S(qty));
					return true;
				}
				i = Array.IndexOf(Me.Bag, null);
				if (i < 0) return false;
				Me.Bag[i] = new Slot { Tpl = tpl, Qty = qty };
				if (send) SlotMsg(i);
				return true;
			}
			var free = Enumerable.Range(0, Me.Bag.Length).Where(i => Me.Bag[i] == null).Take(qty).ToList();
			if (free.Count < qty) return false;
			foreach (int i in free) { Me.Bag[i] = new Slot { Tpl = tpl }; if (send) SlotMsg(i); }
			return true;
		}

		public void MoneyMsg() { Send(new W(13).I(Me.Xu).I(Me.Yen).I(Me.Luong)); }
	}
}
