// Stand-in for the game server: the character jobs (potential points, skill points, own panel,
// another player's info). Registered after the built-in handlers (Handlers.cs), so a handler
// here replaces the built-in one for the same command.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StubServer
{
	public static partial class Handlers
	{
		static partial void RegisterCharacter()
		{
			InGame(-30, -109, SpendPotential);
			InGame(-30, -108, SpendSkillPoints);
			RegisterNpcs();
			RegisterQuests();
		}

		// Char.readParam (player/Char.cs): i hpmax, i mpmax, b speed; the replies below start with it.
		static W Param(W w, Ch c) { return w.I(c.HpMax).I(c.MpMax).B(c.Speed); }

		// -30/-109 b stat, s amount: the stat row (0 attack, 1 defence, 2 HP, 3 MP) grows by the
		// amount, paid from the unspent potential points. Reply -30/-109 (MessageHandler.InGame.cs):
		// readParam, s points left, s, s, i, i the four stats; the client then refills HP and MP.
		static void SpendPotential(Session s, R r)
		{
			int st = r.B(), n = r.S();
			var c = s.Me;
			if (st < 0 || st > 3 || n <= 0) { s.Say("Chi so khong hop le."); return; }
			if (n > c.Pot) { s.Say("Khong du diem tiem nang: con " + c.Pot + " diem."); return; }
			c.Pot -= n; c.Stats[st] += n;
			if (c.Hp > 0) { c.Hp = c.HpMax; c.Mp = c.MpMax; }
			s.Send(Param(new W(-30, -109), c).S(c.Pot).S(c.Stats[0]).S(c.Stats[1]).I(c.Stats[2]).I(c.Stats[3]));
		}

		// -30/-108 s skill (SkillInfo id of the class), b amount: the learnt skill goes up that many
		// levels, at most to its lvMax, paid from the unspent skill points. Reply -30/-125
		// (MessageHandler.InGame.cs): readParam, s points left, b n, n x s skill id.
		static void SpendSkillPoints(Session s, R r)
		{
			int info = r.S(), n = r.B();
			var c = s.Me;
			var si = World.Classes[c.Cls].Skills.FirstOrDefault(k => k.Id == info);
			int at = c.Skills.FindIndex(id => World.Skills[id].Info == info);
			if (si == null || at < 0 || n <= 0) { s.Say("Ban chua hoc ky nang nay."); return; }
			if (n > c.SkillPts) { s.Say("Khong du diem ky nang: con " + c.SkillPts + " diem."); return; }
			int level = World.Skills[c.Skills[at]].Level + n;
			if (level > si.LvMax) { s.Say(si.Name + " chi toi da cap " + si.LvMax + "."); return; }
			c.SkillPts -= n;
			c.Skills[at] = si.Levels[level - 1].Id;
			SkillsMsg(s);
		}

		public static void SkillsMsg(Session s)
		{
			var c = s.Me;
			if (c.Hp > 0) { c.Hp = c.HpMax; c.Mp = c.MpMax; }
			var w = Param(new W(-30, -125), c).S(c.SkillPts).B(c.Skills.Count);
			foreach (int id in c.Skills) w.S(id);
			s.Send(w);
		}

		// ================ NPCs and quests ================
		// Per character: the main quest in progress, the side quest, the gifts taken, the kills.
		sealed class Progress { public int Step = -1, Has, Side = -1, SideHas, Kills, Claimed; public bool Gift, LevelGift; }
		static readonly Dictionary<Ch, Progress> Progresses = new Dictionary<Ch, Progress>();
		static Progress Prog(Ch c) { Progress p; if (!Progresses.TryGetValue(c, out p)) Progresses[c] = p = new Progress(); return p; }
		// Per connection: what the last NPC offered (the options of 39/63 come back as op 29 rows),
		// the open puzzle (92 / -28/-97), the offered teleport (107), the duel list (100), the time in game.
		static readonly Dictionary<Session, KeyValuePair<int, Action<int>>> Choices = new Dictionary<Session, KeyValuePair<int, Action<int>>>();
		static readonly Dictionary<Session, KeyValuePair<int, string>> Puzzles = new Dictionary<Session, KeyValuePair<int, string>>();
		static readonly Dictionary<Session, int> Offers = new Dictionary<Session, int>();
		static readonly Dictionary<Session, List<Session[]>> Boards = new Dictionary<Session, List<Session[]>>();
		static readonly Dictionary<Session, long> Entered = new Dictionary<Session, long>();
		const int Teacher = 4, Herald = 5, Chief = 3, SideId = 0, SideCount = 3, PuzzleBase = 600;

		// The main quests: Npc[0]/Map[0] where to take it, Npc[k+1]/Map[k+1] where step k is done.
		sealed class MainQ { public string Name, Detail; public string[] Steps; public int[] Require, Npc, Map; public int Mob = -1, Xu, Exp; }
		static readonly MainQ[] Mains =
		{
			new MainQ { Name = "Lam quen", Detail = "Truong Lang muon ban gap Ong Do o dau lang roi quay lai bao cao.", Steps = new[] { "Gap Ong Do", "Bao cao Truong Lang" }, Require = new[] { -1, -1 }, Npc = new[] { Chief, Teacher, Chief }, Map = new[] { 8, 8, 8 }, Xu = 200, Exp = 100 },
			new MainQ { Name = "Diet tho", Detail = "Tho trang pha vuon rau cua lang. Hay diet 5 con roi bao cao Truong Lang.", Steps = new[] { "Diet 5 Tho trang", "Bao cao Truong Lang" }, Require = new[] { 5, -1 }, Npc = new[] { Chief, Chief, Chief }, Map = new[] { 8, 8, 8 }, Mob = 0, Xu = 500, Exp = 200 },
		};

		// The data blob's quest tables (GameScr.bn3 NPC, GameScr.bo map): b n; n x (b steps; steps x (b npc, b map)).
		public static void QuestTables(W w)
		{
			w.B(Mains.Length);
			foreach (var q in Mains) { w.B(q.Npc.Length); for (int i = 0; i < q.Npc.Length; i++) w.B(q.Npc[i]).B(q.Map[i]); }
		}

		static void RegisterQuests()
		{
			// every attack: the monsters it killed count for the quests and the challenge
			foreach (int cmd in new[] { 60, 4, 73 })
				Wrap(cmd, Plain, (s, r, next) =>
				{
					if (s.Me == null || s.Map == null) { next(s, r); return; }
					var alive = s.Map.Mobs.Where(m => m.Alive).ToList();
					next(s, r);
					foreach (var m in alive) if (!m.Alive) Killed(s, m.Tpl);
				});
			// entering the game: the quests in progress come again
			Wrap(-28, -126, (s, r, next) =>
			{
				next(s, r);
				if (s.Me == null) return;
				Entered[s] = World.Now;
				var p = Prog(s.Me);
				if (p.Step >= 0) s.Send(MainMsg(s.Me, p));
				if (p.Side >= 0) s.Send(SideMsg(p));
			});
		}

		static W MainMsg(Ch c, Progress p)
		{
			var q = Mains[c.QuestStep];
			var w = new W(47).S(c.QuestStep).B(p.Step).U(q.Name).U(q.Detail).B(q.Steps.Length);
			foreach (var st in q.Steps) w.U(st);
			w.S(p.Has);
			foreach (int n in q.Require) w.S(n);
			return w;
		}

		static W SideMsg(Progress p)
		{
			var t = World.MobTs[p.Side];
			var map = World.Maps.Values.First(m => m.Mobs.Any(b => b.Tpl == p.Side));
			return new W(96).B(SideId).I(p.SideHas).I(SideCount).U("Nhiem vu Ba Tin").U("Diet " + SideCount + " " + t.Name + " o " + map.Name + ", roi gap Ba Tin.").B(p.Side).B(map.Id);
		}

		// A monster of template tpl died by s: kill steps (50, then 48 when done), side quest (97), challenge.
		static void Killed(Session s, int tpl)
		{
			var c = s.Me; var p = Prog(c);
			p.Kills++;
			if (p.Step >= 0 && c.QuestStep < Mains.Length)
			{
				var q = Mains[c.QuestStep];
				if (q.Mob == tpl && q.Require[p.Step] > 0 && p.Has < q.Require[p.Step])
				{
					p.Has++;
					s.Send(new W(50).S(p.Has));
					if (p.Has >= q.Require[p.Step]) { p.Step++; p.Has = 0; s.Send(new W(48)); }
				}
			}
			if (p.Side == tpl && p.SideHas < SideCount) { p.SideHas++; s.Send(new W(97).B(SideId).I(p.SideHas)); }
		}

		static void Speak(Session s, int tpl, string text) { s.Send(new W(38).S(tpl).U(text)); }

		static void RegisterNpcs()
		{
			// op 40 s npc: the talk steps of the main quest, then the NPC's menu (40 + the template's
			// rows; Ba Tin sends her rows herself with 109)
			Wrap(40, Plain, (s, r, next) =>
			{
				int tpl = r.S();
				Choices.Remove(s);
				if (s.Me == null || s.Map == null) return;
				if (NearNpc(s, tpl) == null) { s.Say("Hay lai gan hon."); return; }
				var c = s.Me; var p = Prog(c);
				if (p.Step >= 0 && c.QuestStep < Mains.Length)
				{
					var q = Mains[c.QuestStep];
					if (p.Step < q.Steps.Length - 1 && q.Require[p.Step] < 0 && q.Npc[p.Step + 1] == tpl && q.Map[p.Step + 1] == s.Map.Id) { p.Step++; p.Has = 0; s.Send(new W(48)); }
				}
				if (tpl == Teacher) { s.Send(new W(40)); Speak(s, tpl, "Chao " + c.Name + ", ta la Ong Do, biet nhieu chuyen lam."); return; }
				if (tpl == Herald)
				{
					var w = new W(109).B(World.NpcTs[tpl].Menu.Length);
					foreach (var row in World.NpcTs[tpl].Menu) { w.B(row.Length); foreach (var t in row) w.U(t); }
					s.Send(w);
					Speak(s, tpl, "Tin moi day, tin moi day!");
					return;
				}
				next(s, new R(new W(0).S(tpl).Data));
			});
			// op 29 b npc, b row, b sub: an option the NPC offered last (39/63), the main quest at the
			// chief, the rows of Ong Do and Ba Tin; anything else to the handler before
			Wrap(29, Plain, (s, r, next) =>
			{
				int tpl = r.B(), menu = r.B(), sub = r.Left > 0 ? r.B() : 0;
				if (s.Me == null || s.Map == null) return;
				KeyValuePair<int, Action<int>> ch;
				if (Choices.TryGetValue(s, out ch) && ch.Key == tpl) { Choices.Remove(s); if (NearNpc(s, tpl) != null) ch.Value(menu); return; }
				if (tpl == Chief && menu == 0) { if (NearNpc(s, tpl) == null) s.Say("Hay lai gan hon."); else MainQuest(s); return; }
				if (tpl != Teacher && tpl != Herald) { next(s, new R(new[] { (byte)tpl, (byte)menu, (byte)sub })); return; }
				if (NearNpc(s, tpl) == null) { s.Say("Hay lai gan hon."); return; }
				if (tpl == Teacher) TeacherRow(s, menu, sub); else HeraldRow(s, menu);
			});
			Wrap(34, Plain, (s, r, next) => { if (s.Me == null || s.Map == null) return; int code = r.S(); if (code < 1 || code > Gifts.Length) { next(s, new R(new W(0).S(code).Data)); return; } Gift(s, code); });
			Wrap(92, Plain, (s, r, next) =>
			{
				int code = r.S(); string text = r.U();
				KeyValuePair<int, string> q;
				if (s.Me == null || code < PuzzleBase || !Puzzles.TryGetValue(s, out q) || q.Key != code) { var w = new W(0).S(code).U(text); while (r.Left > 0) w.B(r.B()); next(s, new R(w.Data)); return; }
				Answer(s, text);
			});
			InGame(-28, -97, (s, r) => { int id = r.I(); string text = r.U(); KeyValuePair<int, string> q; if (!Puzzles.TryGetValue(s, out q) || q.Key != id) { s.Say("Cau do da het han."); return; } Answer(s, text); });
			InGame(107, Plain, (s, r) =>
			{
				int map = r.B(); int offered; MapI m;
				if (!Offers.TryGetValue(s, out offered) || offered != map || !World.Maps.TryGetValue(map, out m)) { s.Say("Loi dich chuyen da het han."); return; }
				Offers.Remove(s);
				if (s.Me.Xu < 50) { s.Say("Can 50 xu de dich chuyen."); return; }
				s.Me.Xu -= 50; s.MoneyMsg();
				Jump(s, m, s.Zone, m.Ways[0].R + 60, m.GroundY);
			});
			InGame(100, Plain, (s, r) =>
			{
				int id = r.B(); List<Session[]> l;
				if (!Boards.TryGetValue(s, out l) || id < 0 || id >= l.Count) { s.Say("Tran dau khong con."); return; }
				var d = l[id];
				if (d[0].Duel != d[1] || d[0].Map == null) { s.Say("Tran " + d[0].Me.Name + " - " + d[1].Me.Name + " da ket thuc."); return; }
				if (d[0].Map == s.Map && d[0].Zone == s.Zone) { s.Say(d[0].Me.Name + " va " + d[1].Me.Name + " dang dau o ngay day."); return; }
				Jump(s, d[0].Map, d[0].Zone, d[0].Me.X, d[0].Me.Y);
			});
			InGame(-28, -82, (s, r) =>
			{
				var p = Prog(s.Me); int bonus = p.Kills / 5 - p.Claimed;
				if (bonus <= 0) { s.Say("Chua co phan thuong thu thach."); return; }
				p.Claimed += bonus; s.Me.Luong += bonus; s.MoneyMsg();
				s.Say("Nhan " + bonus + " luong thuong thu thach.");
			});
			InGame(-28, -79, (s, r) =>
			{
				var p = Prog(s.Me);
				if (p.LevelGift || s.Me.Level < 2) { s.Say(p.LevelGift ? "Ban da nhan qua cap do." : "Can dat cap 2 de nhan qua."); return; }
				p.LevelGift = true; s.Me.Xu += 1000; s.MoneyMsg();
				s.Say("Nhan 1000 xu qua cap do.");
			});
		}

		// Truong Lang, row 0: take the main quest, tell the step, or finish it (49) for xu and exp.
		static void MainQuest(Session s)
		{
			var c = s.Me; var p = Prog(c);
			if (c.QuestStep >= Mains.Length) { Speak(s, Chief, "Hien chua co nhiem vu moi."); return; }
			var q = Mains[c.QuestStep];
			if (p.Step < 0) { p.Step = 0; p.Has = 0; s.Send(MainMsg(c, p)); Speak(s, Chief, q.Detail); return; }
			if (p.Step < q.Steps.Length - 1) { Speak(s, Chief, "Hay " + q.Steps[p.Step] + (q.Require[p.Step] > 0 ? " (" + p.Has + "/" + q.Require[p.Step] + ")" : "") + " truoc da."); return; }
			p.Step = -1; p.Has = 0; c.QuestStep++;
			s.Send(new W(49));
			c.Xu += q.Xu; s.MoneyMsg();
			GainExp(s, q.Exp);
			Speak(s, Chief, "Lam tot lam! Thuong " + q.Xu + " xu va " + q.Exp + " kinh nghiem.");
		}

		// Ong Do: 0 talk (39 and its options), 1 zones (36), 2 gift (34), 3 puzzle (92), 4 teleport (107), 5 riddle (-28/-97).
		static void TeacherRow(Session s, int menu, int sub)
		{
			var c = s.Me;
			switch (menu)
			{
				case 0:
					string[] opts = { "Ve lang nay", "Ve quai vat", "Ve nguoi choi" };
					var w = new W(39).S(Teacher).U("Ban muon hoi ve gi?").B(opts.Length);
					foreach (var o in opts) w.U(o);
					s.Send(w);
					Choices[s] = new KeyValuePair<int, Action<int>>(Teacher, i =>
					{
						var m = s.Map;
						if (i == 0) Speak(s, Teacher, m.Name + " co " + m.Npcs.Count + " nguoi dan va " + m.Players.Count + " nguoi choi.");
						else if (i == 1) { var live = m.Mobs.Where(b => b.Alive).ToList(); Speak(s, Teacher, live.Count == 0 ? "Quanh day khong con con quai nao." : "Quanh day con " + live.Count + " con quai, manh nhat la " + World.MobTs[live.OrderByDescending(b => b.Lv).First().Tpl].Name + "."); }
						else { int n = World.Online.Count(o => o.Me != null); Speak(s, Teacher, "Dang co " + n + " nguoi choi truc tuyen."); }
					});
					break;
				case 1:
					Action<Session, R> zones;
					if (Table.TryGetValue(Key(36, Plain), out zones)) zones(s, new R(new byte[0]));
					else s.Send(new W(36).B(1).B(s.Map.Players.Count).B(0));
					break;
				case 2:
					w = new W(34).U("Qua cua Ong Do, moi nguoi mot lan").B(Gifts.Length);
					for (int i = 0; i < Gifts.Length; i++) w.U(GiftName(Gifts[i])).S(i + 1);
					s.Send(w);
					break;
				case 3:
					int a = Rnd.Next(2, 10), b = Rnd.Next(2, 10), id = PuzzleBase + Rnd.Next(100);
					Puzzles[s] = new KeyValuePair<int, string>(id, (a * b).ToString());
					s.Send(new W(92).U("Do vui: " + a + " x " + b + " bang bao nhieu?").S(id));
					break;
				case 4:
					int to = sub == 1 ? 10 : 9;
					Offers[s] = to;
					s.Send(new W(107).B(to).U("Di toi " + World.Maps[to].Name + " mat 50 xu?"));
					break;
				case 5:
					int rid = Rnd.Next(1, 1 << 30);
					Puzzles[s] = new KeyValuePair<int, string>(rid, s.Map.Name);
					Speak(s, Teacher, "Cau do: ban do ta dang dung ten la gi?");
					s.Send(new W(-28, -97).I(rid));
					break;
				default: s.Say("Chuc nang chua co."); break;
			}
		}

		// The answer to the puzzle (op 92) or the riddle (-28/-97): 50 xu when right.
		static void Answer(Session s, string text)
		{
			var q = Puzzles[s];
			Puzzles.Remove(s);
			if (!text.Trim().Equals(q.Value, StringComparison.OrdinalIgnoreCase)) { Speak(s, Teacher, "Sai roi, dap an la " + q.Value + "."); return; }
			s.Me.Xu += 50; s.MoneyMsg();
			Speak(s, Teacher, "Dung roi! Thuong 50 xu.");
		}

		// Ong Do's gifts (op 34 code = row + 1): yen, an item template (-1 none), its count and level. The
		// last one serves the crafting forms: the charm form's fee at stage 0, and the level-50 sword at
		// +12, which the rune form takes (above +11); their charms and runes are in the store.
		static readonly int[][] Gifts = { new[] { 200, -1, 0, 0 }, new[] { 0, 24, 3, 0 }, new[] { 0, 10, 1, 0 }, new[] { 150000, Craft.GoldSword, 1, 12 } };

		static string GiftName(int[] g)
		{
			string item = g[1] < 0 ? "" : (g[2] > 1 ? g[2] + " " : "") + World.Items[g[1]].Name + (g[3] > 0 ? " +" + g[3] : "");
			return g[0] == 0 ? item : g[0] + " yen" + (item == "" ? "" : ", " + item);
		}

		// op 34: the gift chosen in Ong Do's list, once per character.
		static void Gift(Session s, int code)
		{
			var p = Prog(s.Me); var g = Gifts[code - 1]; int at = Array.IndexOf(s.Me.Bag, null);
			if (p.Gift) { s.Say("Ban da nhan qua cua Ong Do roi."); return; }
			if (g[1] >= 0 && !s.AddItem(g[1], g[2], g[3] == 0)) { s.Say("Hanh trang da day."); return; }
			p.Gift = true;
			if (g[3] > 0) { s.Me.Bag[at].Level = g[3]; s.SlotMsg(at); }
			if (g[0] > 0) { s.Me.Yen += g[0]; s.MoneyMsg(); }
			s.Say("Ban nhan duoc " + GiftName(g) + ".");
		}

		// Ba Tin: 0 side quests (63 and its options; 96/98), 1 duels running (100), 2 ranking (121),
		// 3 challenge (-28/-83), 4 level gift (-28/-80).
		static void HeraldRow(Session s, int menu)
		{
			var c = s.Me; var p = Prog(c);
			switch (menu)
			{
				case 0:
					var rows = new List<string>(); var acts = new List<Action>();
					if (p.Side >= 0)
					{
						string name = World.MobTs[p.Side].Name;
						rows.Add("Tra nhiem vu diet " + name); acts.Add(() =>
						{
							if (p.SideHas < SideCount) { Speak(s, Herald, "Moi diet " + p.SideHas + "/" + SideCount + " " + name + "."); return; }
							p.Side = -1; s.Send(new W(98).B(SideId));
							c.Xu += 4000; s.MoneyMsg(); GainExp(s, 50);
							Speak(s, Herald, "Cam on ban! Thuong 4000 xu va 50 kinh nghiem.");
						});
						rows.Add("Huy nhiem vu"); acts.Add(() => { p.Side = -1; s.Send(new W(98).B(SideId)); Speak(s, Herald, "Da huy nhiem vu diet " + name + "."); });
					}
					else
						foreach (int tpl in World.Maps.Values.SelectMany(m => m.Mobs).Select(b => b.Tpl).Distinct().OrderBy(t => t))
						{
							int t = tpl;
							rows.Add("Diet " + SideCount + " " + World.MobTs[t].Name); acts.Add(() => { p.Side = t; p.SideHas = 0; s.Send(SideMsg(p)); });
						}
					var w = new W(63);
					foreach (var row in rows) w.U(row);
					s.Send(w);
					Choices[s] = new KeyValuePair<int, Action<int>>(Herald, i => { if (i >= 0 && i < acts.Count) acts[i](); });
					break;
				case 1:
					var duels = World.Online.Where(o => o.Me != null && o.Duel != null && o.Me.Id < o.Duel.Me.Id).Select(o => new[] { o, o.Duel }).ToList();
					Boards[s] = duels;
					var l = new W(100).B(duels.Count);
					for (int i = 0; i < duels.Count; i++) l.B(i).U(duels[i][0].Me.Name).U(duels[i][1].Me.Name);
					s.Send(l);
					break;
				case 2:
					var top = World.Accounts.Values.SelectMany(a => a.Chars).OrderByDescending(x => x.Exp).ThenBy(x => x.Name).Take(10).ToList();
					var k = new W(121).B(top.Count);
					foreach (var x in top) k.U(x.Name).I(x.Level).U(World.Classes[x.Cls].Name);
					s.Send(k);
					break;
				case 3:
					long since; Entered.TryGetValue(s, out since);
					int played = since == 0 ? 0 : (int)Math.Min(30000, (World.Now - since) / 1000);
					s.Send(new W(-28, -83).S(p.Kills).S(played).B(p.Kills / 5).S(p.Kills / 5 - p.Claimed));
					break;
				case 4:
					bool can = !p.LevelGift && c.Level >= 2;
					s.Send(new W(-28, -80).U(p.LevelGift ? "Ban da nhan qua cap do." : "Dat cap 2 nhan 1000 xu. Cap cua ban: " + c.Level + ".").Bo(can));
					break;
				default: s.Say("Chuc nang chua co."); break;
			}
		}
	}
}
