// Stand-in for the game server: the request handlers, one per (command, sub-command).
// Each reads the request as network/GameService.cs writes it and answers from the world's state
// in the layout network/MessageHandler*.cs reads. To add a job: write a handler, register it in
// the static constructor with On(cmd, sub, ...) (sub = 999 for a plain command).
using System;
using System.Collections.Generic;
using System.Linq;

namespace StubServer
{
	public static partial class Handlers
	{
		public static readonly Dictionary<int, Action<Session, R>> Table = new Dictionary<int, Action<Session, R>>();
		public static int Key(int cmd, int sub) { return (cmd << 16) | (sub & 0xFFFF); }
		static void On(int cmd, int sub, Action<Session, R> h) { Table[Key(cmd, sub)] = h; }
		static void InGame(int cmd, int sub, Action<Session, R> h) { On(cmd, sub, (s, r) => { if (s.Me != null && s.Map != null) h(s, r); }); }
		static readonly Random Rnd = new Random();
		const int Plain = 999;

		static partial void RegisterMoving();
		static partial void RegisterCombat();
		static partial void RegisterItems();
		static partial void RegisterShops();
		static partial void RegisterCharacter();
		static partial void RegisterSocial();
		static partial void RegisterAccount();
		static partial void RegisterSafety();

		static Handlers()
		{
			// account, data, characters
			On(-29, -125, (s, r) => { });                         // client info; nothing to answer
			On(-29, -127, Login);
			On(-29, -123, (s, r) => Register(s, r.U(), r.U(), r.U()));
			On(-29, 120, (s, r) => Register(s, r.U(), r.U(), r.U()));
			On(118, Plain, (s, r) => Register(s, r.U(), r.U(), r.U()));
			On(-28, -122, (s, r) => s.Send(new W(-28, -122).Raw(World.DataBlob())));
			On(-28, -121, (s, r) => s.Send(new W(-28, -121).Raw(World.MapBlob())));
			On(-28, -120, (s, r) => s.Send(new W(-28, -120).Raw(World.SkillBlob())));
			On(-28, -119, (s, r) => s.Send(new W(-28, -119).Raw(World.ItemBlob())));
			On(-28, -101, (s, r) => { if (s.Acc != null) s.Send(s.CharList()); });
			On(-28, -125, CreateChar);
			On(-28, -126, SelectChar);
			On(-28, -109, (s, r) => { MapI m; if (!World.Maps.TryGetValue(r.UB(), out m)) m = s.Map; if (m != null) s.Send(new W(-28, -109).Raw(World.Layout(m))); });
			On(-28, -108, MobImage);
			On(-28, -115, (s, r) => { int id = r.I(); s.Send(new W(-28, -115).I(id).Blob(Png.Make(id < 200 ? 16 : 24, id < 200 ? 16 : 24, 0x8090A0FFu + (uint)(id % 7) * 0x10000000u))); });
			// payments answer unpaid: nothing is credited
			On(-28, -99, (s, r) => { r.U(); r.U(); s.Say("Nap the khong thanh cong: giao dich chua duoc thanh toan, khong cong gi."); });
			On(-28, -78, (s, r) => s.Say("Giao dich chua duoc thanh toan, khong cong gi."));
			On(113, Plain, (s, r) => s.Say("Giao dich chua duoc thanh toan, khong cong gi."));

			// map
			InGame(1, Plain, Move);
			InGame(-17, Plain, ChangeMap);
			InGame(25, Plain, Refresh);
			InGame(-23, Plain, (s, r) => s.ToMap(new W(-23).I(s.Me.Id).U(r.U())));
			// combat
			InGame(41, Plain, (s, r) => { int info = r.S(); int id = s.Me.Skills.FirstOrDefault(k => World.Skills[k].Info == info); if (World.Skills[id].Info == info) s.Me.ActSkill = id; });
			InGame(60, Plain, (s, r) => { var l = new List<int>(); while (r.Left > 0) l.Add(r.UB()); Attack(s, l, 60); });
			InGame(-9, Plain, (s, r) => Revive(s, true));
			InGame(-10, Plain, (s, r) => Revive(s, false));
			// items
			InGame(-14, Plain, PickUp);
			InGame(-12, Plain, Drop);
			InGame(-30, -107, (s, r) => { Compact(s.Me.Bag); s.Send(new W(-30, -107)); });
			InGame(-30, -106, (s, r) => { Compact(s.Me.Box); s.Send(new W(-30, -106)); });
			InGame(-30, -105, (s, r) => { int n = r.I(); if (n <= 0 || n > s.Me.Xu) { s.Say("Khong du xu."); return; } s.Me.Xu -= n; s.Me.BoxXu += n; s.Send(new W(-30, -105).I(n)); });
			InGame(-30, -104, (s, r) => { int n = r.I(); if (n <= 0 || n > s.Me.BoxXu) { s.Say("Ruong khong du xu."); return; } s.Me.BoxXu -= n; s.Me.Xu += n; s.Send(new W(-30, -104).I(n)); });
			// NPC, shop
			InGame(40, Plain, TalkNpc);
			InGame(29, Plain, NpcMenu);
			InGame(-30, -103, ListPanel);
			InGame(13, Plain, Buy);
			InGame(14, Plain, Sell);
			// character points
			InGame(-30, -109, (s, r) => { int st = r.B(), n = r.S(); if (st < 0 || st > 3 || n <= 0 || n > s.Me.Pot) { s.Say("Khong du diem tiem nang."); return; } s.Me.Pot -= n; s.Me.Stats[st] += n; var c = s.Me; s.Send(new W(-30, -109).S(c.Pot).S(c.Stats[0]).S(c.Stats[1]).I(c.Stats[2]).I(c.Stats[3])); });
			// trade
			InGame(43, Plain, TradeAsk);
			InGame(44, Plain, TradeAccept);
			InGame(56, Plain, (s, r) => { foreach (int id in s.TradeAsks) { var o = World.FindOnline(id); if (o != null) o.Say(s.Me.Name + " tu choi giao dich."); } s.TradeAsks.Clear(); });
			InGame(45, Plain, TradeOffer);
			InGame(57, Plain, (s, r) => { if (s.Trade != null) EndTrade(s.Trade, true); });
			// chat
			InGame(-21, Plain, (s, r) => { var m = new W(-21).U(s.Me.Name).U(r.U()); foreach (var o in World.Online.ToList()) if (o.Me != null) o.Send(m); });
			InGame(-20, Plain, (s, r) => { string t = r.U(); if (s.Party == null) { s.Say("Ban chua co nhom."); return; } foreach (var o in s.Party.Members) o.Send(new W(-20).U(s.Me.Name).U(t)); });
			InGame(-22, Plain, (s, r) => { string to = r.U(), t = r.U(); var o = World.FindOnline(to); if (o == null) s.Say(to + " khong truc tuyen."); else o.Send(new W(-22).U(s.Me.Name).U(t)); });
			// party
			InGame(79, Plain, PartyInvite);
			InGame(81, Plain, (s, r) => { int id = r.I(); s.Invites.Remove(id); var o = World.FindOnline(id); if (o != null) o.Say(s.Me.Name + " tu choi vao nhom."); });
			InGame(23, Plain, AskJoin);
			InGame(-30, -77, (s, r) => { var w = new W(-30, -77); foreach (var o in s.Map.Players) if (o.Party != null && o.Party.Members[0] == o) w.B(o.Me.Cls).B(o.Me.Level).U(o.Me.Name).B(o.Party.Members.Count); s.Send(w); });
			InGame(-30, -87, (s, r) => { int i = r.B(); var p = s.Party; if (p == null || p.Members[0] != s || i <= 0 || i >= p.Members.Count) return; var t = p.Members[i]; p.Members[i] = p.Members[0]; p.Members[0] = t; foreach (var m in p.Members) m.Send(new W(-30, -87).B(i)); });
			// duel (65 ask, 66 accept) and attacks on characters (61, and the char part of 4/73)
			InGame(65, Plain, (s, r) => { int id = r.I(); var o = s.Map.Players.FirstOrDefault(p => p.Me.Id == id); if (o == null || o == s || o.Duel != null || s.Duel != null) { s.Say("Khong the thach dau luc nay."); return; } o.DuelAsks.Add(s.Me.Id); o.Send(new W(65).I(s.Me.Id)); });
			InGame(66, Plain, (s, r) => { int id = r.I(); var o = s.Map.Players.FirstOrDefault(p => p.Me.Id == id); if (!s.DuelAsks.Remove(id) || o == null || o.Duel != null || s.Duel != null) { s.Say("Loi thach dau da het han."); return; } o.Duel = s; s.Duel = o; s.ToMap(new W(66).I(o.Me.Id).I(s.Me.Id)); });
			InGame(93, Plain, ViewInfo);
			// friends
			InGame(59, Plain, AddFriend);
			InGame(-30, -85, (s, r) => { var w = new W(-30, -85); foreach (var f in s.Me.Friends) w.U(f).B(World.FindOnline(f) != null ? 1 : 0); s.Send(w); });
			// each job area registers its own handlers last, so it may replace one above
			RegisterMoving(); RegisterCombat(); RegisterItems(); RegisterShops(); RegisterCharacter(); RegisterSocial(); RegisterAccount(); RegisterSafety();
		}

		// ---------------- account ----------------
		// Login: a wrong password gets -26 and no list; the first login of an unknown name creates
		// that account, so a new user can play without the register forms.
		static void Login(Session s, R r)
		{
			string user = r.U().Trim(), pass = r.U();
			if (user.Length == 0 || pass.Length == 0) { s.Say("Hay nhap ten tai khoan va mat khau."); return; }
			Account a;
			if (!World.Accounts.TryGetValue(user, out a))
			{
				a = new Account { User = user, Pass = pass };
				World.Accounts[user] = a;
			}
			else if (a.Pass != pass) { s.Say("Sai mat khau."); return; }
			var old = World.Online.FirstOrDefault(o => o.Acc == a && o != s);
			if (old != null) { s.Say("Tai khoan dang duoc su dung."); return; }
			s.Acc = a;
			if (!World.Online.Contains(s)) World.Online.Add(s);
			s.Send(new W(-28, -123).B(World.DataVer).B(World.MapVer).B(World.SkillVer).B(World.ItemVer));
		}

		static void Register(Session s, string user, string pass, string extra)
		{
			user = user.Trim();
			if (user.Length < 3 || pass.Length < 1) { s.Say("Ten tai khoan hoac mat khau khong hop le."); return; }
			if (World.Accounts.ContainsKey(user)) { s.Say("Tai khoan " + user + " da ton tai."); return; }
			World.Accounts[user] = new Account { User = user, Pass = pass, Email = extra };
			s.Say("Dang ky tai khoan " + user + " thanh cong.");
		}

		static void CreateChar(Session s, R r)
		{
			if (s.Acc == null) return;
			string name = r.U().Trim(); int gender = r.B(), head = r.B();
			if (name.Length < 3 || name.Length > 15 || !name.All(char.IsLetterOrDigit)) { s.Say("Ten nhan vat phai tu 3 den 15 chu cai hoac chu so."); return; }
			if (World.FindChar(name) != null) { s.Say("Ten " + name + " da co nguoi dung."); return; }
			if (s.Acc.Chars.Count >= 3) { s.Say("Moi tai khoan chi co toi da 3 nhan vat."); return; }
			gender = gender == 0 ? 0 : 1;
			head = head >= 0 && head < World.PartTypes.Length && World.PartTypes[head] == 0 ? head : (gender == 0 ? 10 : 1);
			s.Acc.Chars.Add(World.NewChar(name, gender, head));
			s.Send(s.CharList());
		}

		static void SelectChar(Session s, R r)
		{
			if (s.Acc == null || s.Me != null) return;
			string name = r.U();
			var c = s.Acc.Chars.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
			if (c == null) { s.Say("Khong tim thay nhan vat " + name + "."); return; }
			s.Me = c;
			if (c.Hp <= 0) c.Hp = 1;
			MapI m;
			if (!World.Maps.TryGetValue(c.Map, out m)) { m = World.Maps[8]; c.X = 200; c.Y = m.GroundY; }
			s.Send(s.MeMsg(-127));
			s.EnterMap(m, c.X, c.Y);
		}

		static void MobImage(Session s, R r)
		{
			int id = r.B();
			var w = new W(-28, -108).S(id).B(0).B(6);
			byte[] png = Png.Make(24, 24, 0xC08040FFu - (uint)(id & 3) * 0x30000000u);
			for (int i = 0; i < 6; i++) w.Blob(png);
			s.Send(w.Bo(false).I(0));
		}

		// ---------------- map ----------------
		static void Move(Session s, R r)
		{
			int x = r.S(), y = r.S();
			if (s.Me.Hp <= 0) return;
			s.Me.X = Math.Clamp(x, 0, s.Map.W * 24); s.Me.Y = Math.Clamp(y, 0, s.Map.H * 24);
			s.ToOthers(new W(1).I(s.Me.Id).S(s.Me.X).S(s.Me.Y));
		}

		static void ChangeMap(Session s, R r)
		{
			const int near = 48;
			var way = s.Map.Ways.FirstOrDefault(w => s.Me.X >= w.L - near && s.Me.X <= w.R + near && s.Me.Y >= w.T - near && s.Me.Y <= w.B + near);
			MapI dest;
			if (way == null || !World.Maps.TryGetValue(way.To, out dest))
			{
				var back = way ?? s.Map.Ways.OrderBy(w => Math.Abs((w.L + w.R) / 2 - s.Me.X)).First();
				s.Me.X = back.L < 100 ? back.R + 40 : back.L - 40;
				s.Send(new W(52).S(s.Me.X).S(s.Me.Y));
				s.Say(way == null ? "Khong co loi ra o day." : "Duong toi " + (way.To) + " chua mo.");
				return;
			}
			var entry = dest.Ways.First(w => w.To == s.Map.Id);
			int x = entry.L < 100 ? entry.R + 48 : entry.L - 48;
			s.Send(new W(-16));
			s.EnterMap(dest, x, dest.GroundY);
		}

		static void Refresh(Session s, R r)
		{
			int n = r.B();
			for (int i = 0; i < n; i++)
			{
				int id = r.I();
				var o = s.Map.Players.FirstOrDefault(p => p.Me.Id == id);
				s.Send(o != null ? Session.PlayerMsg(-30, o, -120) : new W(2).I(id));
			}
		}

		// ---------------- combat ----------------
		static SkillT ActSkill(Ch c) { SkillT k; return World.Skills.TryGetValue(c.ActSkill, out k) && c.Skills.Contains(c.ActSkill) ? k : World.Skills[c.Skills[0]]; }

		// Characters can be hit only by their duel opponent; the duel ends when one drops to 1 HP.
		static void HitChars(Session s, List<int> ids)
		{
			var o = s.Duel; var c = s.Me;
			if (o == null || c.Hp <= 0 || !ids.Contains(o.Me.Id) || o.Map != s.Map) return;
			var sk = ActSkill(c);
			if (Math.Abs(o.Me.X - c.X) > sk.RangeX + 60) return;
			s.ToOthers(new W(61).I(c.Id).B(sk.Info).I(o.Me.Id));
			int dmg = Math.Max(1, (c.Atk + sk.Dmg) * (90 + Rnd.Next(21)) / 100 - o.Me.Def);
			o.Me.Hp = Math.Max(1, o.Me.Hp - dmg);
			s.ToMap(new W(62).I(o.Me.Id).I(o.Me.Hp).I(dmg));
			if (o.Me.Hp > 1) return;
			s.ToMap(new W(67).I(c.Id).I(o.Me.Id).I(c.Hp));
			s.Duel = o.Duel = null;
		}

		static void ViewInfo(Session s, R r)
		{
			var o = World.FindOnline(r.U());
			if (o == null) { s.Say("Nguoi choi khong truc tuyen."); return; }
			var c = o.Me;
			var w = new W(93).I(c.Id).U(c.Name).S(c.Head).B(c.Gender).B(c.Cls).B(0).I(c.Hp).I(c.HpMax).I(c.Mp).I(c.MpMax).B(4);
			w.S(0).S(0).S(0).I(c.Atk).I(c.Def).S(0).S(0).S(0).S(0).S(0).S(0).B(c.Level).S(0).U("").S(0);
			for (int i = 0; i < 10; i++) w.S(0);
			w.B(0).B(0).B(0).B(0).B(0);
			foreach (var b in c.Body) if (b != null) w.S(b.Tpl).B(b.Level).B(0);
			s.Send(w);
		}

		static void Attack(Session s, List<int> mobs, int cmd)
		{
			var c = s.Me; var sk = ActSkill(c);
			if (c.Hp <= 0) return;
			if (c.Mp < sk.Mp) { s.Say("Khong du MP."); return; }
			if (sk.Mp > 0) { c.Mp -= sk.Mp; s.Send(new W(-30, -121).I(c.Mp)); }
			var hit = mobs.Distinct().Where(i => i < s.Map.Mobs.Count && s.Map.Mobs[i].Alive && Math.Abs(s.Map.Mobs[i].X - c.X) <= sk.RangeX + 60 && Math.Abs(s.Map.Mobs[i].Y - c.Y) <= sk.RangeY + 60).Take(10).ToList();
			var anim = new W(cmd).I(c.Id).B(sk.Info);
			if (cmd != 60) anim.B(hit.Count);
			foreach (int i in hit) anim.B(i);
			if (hit.Count > 0) s.ToOthers(anim);
			foreach (int i in hit)
			{
				var mob = s.Map.Mobs[i];
				bool crit = Rnd.Next(10) == 0;
				int dmg = Math.Max(1, (c.Atk + sk.Dmg) * (90 + Rnd.Next(21)) / 100 * (crit ? 2 : 1));
				mob.Hp = Math.Max(0, mob.Hp - dmg);
				mob.Target = s;
				if (mob.Alive) { s.ToMap(new W(-1).B(i).I(mob.Hp).I(dmg).Bo(crit).B(0).I(mob.HpMax)); continue; }
				MobDies(s, mob, dmg, crit);
			}
		}

		static void MobDies(Session s, Mob mob, int dmg, bool crit)
		{
			var t = World.MobTs[mob.Tpl];
			mob.DeadUntil = World.Now + 8000; mob.Target = null;
			var w = new W(-4).B(mob.Idx).I(dmg).Bo(crit);
			int roll = Rnd.Next(100);
			if (roll < 70)
			{
				var g = new Ground { Id = World.NextGroundId++ & 0x7FFF, X = mob.X, Y = mob.Y, Owner = s.Me.Id, Expire = World.Now + 60000 };
				if (roll < 45) { g.Tpl = 28; g.Qty = 5 * t.Lv + Rnd.Next(10); }
				else { g.Tpl = roll < 60 ? 24 : 26; g.Qty = 1; }
				s.Map.Items.Add(g);
				w.S(g.Id).S(g.Tpl).S(g.X).S(g.Y);
			}
			s.ToMap(w);
			// exp: the killer, or every party member on this map shares it
			var group = s.Party != null ? s.Party.Members.Where(p => p.Map == s.Map).ToList() : new List<Session> { s };
			long exp = Math.Max(1, t.Exp * (group.Count > 1 ? 120 : 100) / 100 / group.Count);
			foreach (var p in group) GainExp(p, exp);
			if (mob.Tpl == World.QuestMob) s.Killed++;
		}

		public static void GainExp(Session s, long exp)
		{
			var c = s.Me; int before = c.Level;
			c.Exp += exp;
			s.Send(new W(5).L(exp));
			if (c.Level > before)
			{
				c.Pot += 5 * (c.Level - before); c.SkillPts += c.Level - before;
				c.Hp = c.HpMax; c.Mp = c.MpMax;
				s.Send(s.MeMsg(115));
				s.ToOthers(new W(-30, -128).I(c.Id).I(c.Hp).I(c.HpMax).B(c.Level));
			}
		}

		static void Revive(Session s, bool here)
		{
			var c = s.Me;
			if (c.Hp > 0) return;
			if (here) { if (c.Luong < 1) { s.Say("Can 1 luong de hoi sinh tai cho."); return; } c.Luong--; s.MoneyMsg(); }
			else { c.X = s.Map.Ways[0].R + 60; c.Y = s.Map.GroundY; }
			c.Hp = c.HpMax; c.Mp = c.MpMax;
			s.ToMap(new W(88).I(c.Id).S(c.X).S(c.Y));
		}

		// Called every 500 ms under World.Lock: respawns, monster attacks, ground item expiry.
		public static void Tick()
		{
			long now = World.Now;
			foreach (var m in World.Maps.Values)
			{
				foreach (var mob in m.Mobs)
				{
					if (!mob.Alive)
					{
						if (now < mob.DeadUntil) continue;
						mob.Hp = mob.HpMax;
						foreach (var p in m.Players) p.Send(new W(-5).B(mob.Idx).B(0).B(0).I(mob.Hp));
						continue;
					}
					var s = mob.Target;
					if (s == null || now < mob.NextHit) continue;
					if (s.Map != m || s.Me.Hp <= 0 || Math.Abs(s.Me.X - mob.X) > 200) { mob.Target = null; continue; }
					mob.NextHit = now + 2000;
					var c = s.Me; var t = World.MobTs[mob.Tpl];
					int dmg = Math.Max(1, t.Atk * (100 + Rnd.Next(51)) / 100 - c.Def);
					c.Hp = Math.Max(0, c.Hp - dmg);
					s.Send(new W(-3).B(mob.Idx).I(dmg).I(0).S(-1).B(0).B(0));
					s.ToOthers(new W(-2).B(mob.Idx).I(c.Id).I(c.Hp).I(c.Mp).S(-1).B(0).B(0));
					if (c.Hp == 0)
					{
						foreach (var b in m.Mobs) if (b.Target == s) b.Target = null;
						s.Send(new W(-11).B(0).S(c.X).S(c.Y));
						s.ToOthers(new W(0).I(c.Id).B(0).S(c.X).S(c.Y));
					}
				}
				foreach (var g in m.Items.Where(g => now > g.Expire).ToList())
				{
					m.Items.Remove(g);
					foreach (var p in m.Players) p.Send(new W(-15).S(g.Id));
				}
			}
		}

		// ---------------- items ----------------
		static void PickUp(Session s, R r)
		{
			int id = r.S();
			var g = s.Map.Items.FirstOrDefault(x => x.Id == id);
			if (g == null) return;
			if (Math.Abs(g.X - s.Me.X) > 100 || Math.Abs(g.Y - s.Me.Y) > 100) { s.Say("Ban dung qua xa."); return; }
			if (g.Owner != 0 && g.Owner != s.Me.Id && World.Now < g.Expire - 45000) { s.Say("Vat pham nay khong phai cua ban."); return; }
			var w = new W(-14).S(g.Id);
			if (World.Items[g.Tpl].Kind == 19) { s.Me.Yen += g.Qty; w.S(g.Qty); s.Send(w); }
			else
			{
				if (Array.IndexOf(s.Me.Bag, null) < 0 && !s.Me.Bag.Any(b => b != null && b.Tpl == g.Tpl && b.T.Stack)) { s.Say("Hanh trang da day."); return; }
				s.Send(w);
				s.AddItem(g.Tpl, g.Qty);
			}
			s.Map.Items.Remove(g);
			s.ToOthers(new W(-13).S(g.Id).I(s.Me.Id));
		}

		static void Drop(Session s, R r)
		{
			int i = r.B();
			if (i < 0 || i >= s.Me.Bag.Length || s.Me.Bag[i] == null) return;
			var it = s.Me.Bag[i];
			if (it.Locked) { s.Say("Vat pham da khoa, khong the vut."); return; }
			s.Me.Bag[i] = null;
			var g = new Ground { Id = World.NextGroundId++ & 0x7FFF, Tpl = it.Tpl, Qty = it.Qty, X = s.Me.X, Y = s.Me.Y, Expire = World.Now + 60000 };
			s.Map.Items.Add(g);
			s.Send(new W(-12).B(i).S(g.Id).S(g.X).S(g.Y));
			s.ToOthers(new W(6).S(g.Id).S(g.Tpl).S(g.X).S(g.Y));
		}

		// Full own refresh (-30/115) after equipment changes, and the new look to the others (116).
		static void Restyled(Session s)
		{
			s.Send(s.MeMsg(115));
			s.ToOthers(Session.PlayerMsg(116, s));
		}

		static void Compact(Slot[] a)
		{
			var l = a.Where(x => x != null).ToList();
			for (int i = 0; i < a.Length; i++) a[i] = i < l.Count ? l[i] : null;
		}

		// ---------------- NPC, shop ----------------
		static NpcI NearNpc(Session s, int tpl) { return s.Map.Npcs.FirstOrDefault(n => n.Tpl == tpl && Math.Abs(n.X - s.Me.X) <= 150); }

		static void TalkNpc(Session s, R r)
		{
			int tpl = r.S();
			if (NearNpc(s, tpl) == null) { s.Say("Hay lai gan hon."); return; }
			s.Send(new W(40));
			string[] hello = { "Thuoc tot day, mua di!", "Vu khi sac ben, ao giap chac chan.", "Do dac cu gui o day.", "Chao " + s.Me.Name + ", dang tim viec lam a?" };
			s.Send(new W(38).S(tpl).U(hello[tpl % hello.Length]));
		}

		static void NpcMenu(Session s, R r)
		{
			int tpl = r.B(), menu = r.B(), sub = r.Left > 0 ? r.B() : 0;
			if (NearNpc(s, tpl) == null) { s.Say("Hay lai gan hon."); return; }
			var c = s.Me;
			switch (tpl * 10 + menu)
			{
				case 0: s.Send(new W(30).B(14)); break;
				case 1: case 11: s.Send(new W(30).B(13)); break;
				case 10: s.Send(new W(30).B(15)); break;
				case 20: s.Send(new W(30).B(4)); break;
				case 30: Quest(s); break;
				case 31:
					if (c.Cls != 0) { s.Say("Ban da vao " + World.Classes[c.Cls].Name + "."); break; }
					if (c.Level < 2) { s.Say("Can dat cap 2 de vao truong."); break; }
					c.Cls = sub == 1 ? 2 : 1;
					c.Skills = World.Classes[c.Cls].Skills.Where(k => k.Book == 0).Select(k => k.Levels[0].Id).ToList();
					c.ActSkill = c.Skills[0];
					s.Send(s.MeMsg(115));
					foreach (var k in World.Classes[c.Cls].Skills.Where(k => k.Book != 0)) s.AddItem(k.Book, 1);
					s.ToOthers(Session.PlayerMsg(116, s));
					s.Send(new W(38).S(tpl).U("Chuc mung ban gia nhap " + World.Classes[c.Cls].Name + "!"));
					break;
				case 32: s.Send(new W(38).S(tpl).U("Dan lang co " + World.Online.Count(o => o.Me != null) + " nguoi dang o day.")); break;
				default: s.Say("Chuc nang chua co."); break;
			}
		}

		// Village quest: kill QuestCount monsters of template QuestMob, then report for xu and exp.
		static void Quest(Session s)
		{
			var c = s.Me; string name = World.MobTs[World.QuestMob].Name;
			if (c.QuestStep == 0) { c.QuestStep = 1; s.Killed = 0; s.Send(new W(38).S(3).U("Hay diet " + World.QuestCount + " " + name + " roi quay lai.")); }
			else if (c.QuestStep == 1 && s.Killed < World.QuestCount) s.Send(new W(38).S(3).U("Moi diet " + s.Killed + "/" + World.QuestCount + " " + name + "."));
			else if (c.QuestStep == 1) { c.QuestStep = 2; c.Xu += 500; s.MoneyMsg(); GainExp(s, 100); s.Send(new W(38).S(3).U("Lam tot lam! Thuong 500 xu va 100 kinh nghiem.")); }
			else s.Send(new W(38).S(3).U("Hien chua co nhiem vu moi."));
		}

		static void ListPanel(Session s, R r)
		{
			int type = r.B();
			if (type == 4)
			{
				var w = new W(31).I(s.Me.BoxXu).B(s.Me.Box.Length);
				foreach (var b in s.Me.Box) { if (b == null) { w.S(-1); continue; } w.S(b.Tpl).Bo(b.Locked); if (b.T.Kind <= 15) w.B(b.Level); w.Bo(false).S(b.Qty); }
				s.Send(w);
				return;
			}
			var shop = World.Shops.FirstOrDefault(x => x.Type == type);
			var l = new W(33).B(type);
			if (shop == null) l.B(0);
			else { l.B(shop.Items.Length); for (int i = 0; i < shop.Items.Length; i++) l.B(i).S(shop.Items[i]); }
			s.Send(l);
		}

		static void Buy(Session s, R r)
		{
			int type = r.B(), idx = r.B(), qty = r.Left >= 2 ? r.S() : 1;
			var shop = World.Shops.FirstOrDefault(x => x.Type == type);
			if (shop == null || idx < 0 || idx >= shop.Items.Length || qty < 1 || qty > 999) { s.Say("Vat pham khong con ban."); return; }
			var c = s.Me; int tpl = shop.Items[idx]; var t = World.Items[tpl];
			long cost = (long)t.Price * qty;
			if (cost > c.Yen + (long)c.Xu) { s.Say("Khong du tien."); return; }
			if (!t.Stack && c.Bag.Count(b => b == null) < qty || t.Stack && Array.IndexOf(c.Bag, null) < 0 && !c.Bag.Any(b => b != null && b.Tpl == tpl)) { s.Say("Hanh trang da day."); return; }
			int fromYen = (int)Math.Min(cost, c.Yen);
			c.Yen -= fromYen; c.Xu -= (int)(cost - fromYen);
			s.MoneyMsg();
			s.AddItem(tpl, qty);
		}

		static void Sell(Session s, R r)
		{
			int i = r.B(), qty = r.Left >= 4 ? r.I() : 1;
			var c = s.Me;
			if (i < 0 || i >= c.Bag.Length || c.Bag[i] == null || qty < 1 || qty > c.Bag[i].Qty) return;
			var it = c.Bag[i];
			if (it.Locked) { s.Say("Vat pham da khoa, khong the ban."); return; }
			c.Yen += Math.Max(1, it.T.Price / 4) * qty;
			if ((it.Qty -= qty) <= 0) c.Bag[i] = null;
			s.Send(new W(14).B(i).I(c.Yen).S(qty));
		}

		// ---------------- trade ----------------
		static void TradeAsk(Session s, R r)
		{
			int id = r.I();
			var o = s.Map.Players.FirstOrDefault(p => p.Me.Id == id);
			if (o == null || o == s) { s.Say("Nguoi choi khong o gan day."); return; }
			if (o.Trade != null || s.Trade != null) { s.Say("Dang giao dich."); return; }
			o.TradeAsks.Add(s.Me.Id);
			o.Send(new W(43).I(s.Me.Id));
		}

		static void TradeAccept(Session s, R r)
		{
			int id = r.I();
			var o = World.FindOnline(id);
			if (!s.TradeAsks.Remove(id) || o == null || o.Map != s.Map || o.Trade != null || s.Trade != null) { s.Say("Loi moi giao dich da het han."); return; }
			var t = new Trade { A = o, B = s };
			o.Trade = s.Trade = t;
			o.Send(new W(37).U(s.Me.Name));
			s.Send(new W(37).U(o.Me.Name));
		}

		static void TradeOffer(Session s, R r)
		{
			var t = s.Trade; if (t == null) return;
			int xu = r.I(), n = r.B();
			var idx = new List<int>();
			for (int k = 0; k < n; k++) idx.Add(r.B());
			var c = s.Me;
			if (xu < 0 || xu > c.Xu || idx.Distinct().Count() != idx.Count || idx.Any(i => i < 0 || i >= c.Bag.Length || c.Bag[i] == null || c.Bag[i].Locked)) { s.Say("Vat pham giao dich khong hop le."); EndTrade(t, true); return; }
			bool a = t.A == s;
			if (a) { t.XuA = xu; t.ItemsA = idx.ToArray(); t.OfferA = true; } else { t.XuB = xu; t.ItemsB = idx.ToArray(); t.OfferB = true; }
			var w = new W(45).I(xu).B(idx.Count);
			foreach (int i in idx) { var b = c.Bag[i]; w.S(b.Tpl); if (b.T.Kind <= 15) w.B(b.Level); w.Bo(false).S(b.Qty); }
			(a ? t.B : t.A).Send(w);
		}

		static void Give(Session s, List<Slot> items)
		{
			foreach (var it in items) { int i = Array.IndexOf(s.Me.Bag, null); s.Me.Bag[i] = it; s.SlotMsg(i); }
		}

		public static void EndTrade(Trade t, bool cancelled)
		{
			if (cancelled) { t.A.Send(new W(57)); t.B.Send(new W(57)); }
			t.A.Trade = t.B.Trade = null;
		}

		// ---------------- party ----------------
		static void PartyInvite(Session s, R r)
		{
			var o = World.FindOnline(r.U());
			if (o == null || o == s) { s.Say("Nguoi choi khong truc tuyen."); return; }
			if (o.Party != null) { s.Say(o.Me.Name + " da co nhom."); return; }
			if (s.Party != null && s.Party.Members.Count >= 6) { s.Say("Nhom da du 6 nguoi."); return; }
			o.Invites.Add(s.Me.Id);
			o.Send(new W(79).I(s.Me.Id).U(s.Me.Name));
		}

		static void AskJoin(Session s, R r)
		{
			var o = World.FindOnline(r.U());
			if (o == null || o == s || o.Party == null || o.Party.Members[0] != o) { s.Say("Khong tim thay truong nhom."); return; }
			if (s.Party != null) { s.Say("Ban da co nhom."); return; }
			o.JoinAsks.Add(s.Me.Id);
			o.Send(new W(23).U(s.Me.Name));
		}

		static void PartyList(Party p)
		{
			foreach (var m in p.Members)
			{
				var w = new W(82).Bo(p.Members[0] == m);
				foreach (var x in p.Members) w.I(x.Me.Id).B(x.Me.Cls).U(x.Me.Name);
				m.Send(w);
			}
		}

		public static void LeaveParty(Session s)
		{
			var p = s.Party; if (p == null) return;
			p.Members.Remove(s); s.Party = null;
			s.Send(new W(83));
			if (p.Members.Count == 1) { p.Members[0].Party = null; p.Members[0].Send(new W(83)); }
			else PartyList(p);
		}

		// ---------------- friends ----------------
		static void AddFriend(Session s, R r)
		{
			string name = r.U();
			var c = World.FindChar(name);
			if (c == null || c == s.Me) { s.Say("Khong tim thay " + name + "."); return; }
			if (!s.Me.Friends.Contains(c.Name)) s.Me.Friends.Add(c.Name);
			bool mutual = c.Friends.Contains(s.Me.Name);
			s.Send(new W(84).U(c.Name).B(mutual ? 1 : 0));
			var o = World.FindOnline(c.Id);
			if (o != null && !mutual) o.Send(new W(59).U(s.Me.Name));
		}
	}
}
