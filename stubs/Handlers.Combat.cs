// Stand-in for the game server: the combat jobs (target, attack, skills, player versus player,
// die and revive). Registered after the built-in handlers (Handlers.cs), so a handler here
// replaces the built-in one for the same command. Monster attacks, drops, respawn and experience
// are the built-in Attack/MobDies/Tick/GainExp.
using System;
using System.Collections.Generic;
using System.Linq;

namespace StubServer
{
	public static partial class Handlers
	{
		// per character: the skill slots the client saved (-30/-67), its fight mode (-30/-93),
		// and the player it fights without a duel (68 "Cừu sát")
		static readonly Dictionary<Ch, Dictionary<string, byte[]>> SkillFiles = new Dictionary<Ch, Dictionary<string, byte[]>>();
		static readonly Dictionary<Ch, int> FightMode = new Dictionary<Ch, int>();
		static readonly Dictionary<Session, Session> Foe = new Dictionary<Session, Session>();
		// open match / team fight invitations (99 / 106): invitee -> set of (inviter id, op)
		static readonly Dictionary<Session, HashSet<(int, int)>> MatchAsks = new Dictionary<Session, HashSet<(int, int)>>();
		const int ReviveInfo = 5;

		static partial void RegisterCombat()
		{
			// the revive skill (useType 4: on a player lying dead) of the second class
			var si = new SkillInfoT { Id = ReviveInfo, Name = "Hoi sinh", LvMax = 2, UseType = 4, Icon = 2000 + ReviveInfo, Detail = "Hoi sinh nguoi choi khac" };
			for (int i = 0; i < 2; i++)
			{
				var k = new SkillT { Id = 50 + i, Info = ReviveInfo, Level = i + 1, Req = 1 + i * 5, Mp = 10 + i * 5, Time = 1000, RangeX = 60, RangeY = 40, Dmg = 40 + i * 30, Opt = 0 };
				si.Levels.Add(k); World.Skills[k.Id] = k;
			}
			World.Classes[2].Skills.Add(si);

			InGame(-30, -67, SaveSkillFile);
			InGame(-30, -65, SendSkillFile);
			InGame(-30, -93, (s, r) => { int m = r.B(); if (m != 0 && m != 1 && m != 3) return; FightMode[s.Me] = m; s.ToMap(new W(-30, -92).I(s.Me.Id).B(m)); });
			InGame(68, Plain, Hostile);
			InGame(99, Plain, (s, r) => Match(s, r.I(), 99));
			InGame(106, Plain, (s, r) => Match(s, r.I(), 106));
			InGame(61, Plain, (s, r) => { var l = new List<int>(); while (r.Left >= 4) l.Add(r.I()); HitPlayers(s, l); });
			InGame(4, Plain, (s, r) => AttackBoth(s, r, 4));
			InGame(73, Plain, (s, r) => AttackBoth(s, r, 73));
			InGame(-30, -79, ReviveOther);
			// 119 (GameService.actBoss): talk to the monster at that index, or enter its gate; no
			// monster of this world has either, so the answer names it
			InGame(119, Plain, (s, r) => { int i = r.UB(); var b = s.Map.Mobs.FirstOrDefault(m => m.Idx == i); if (b != null) s.Say(World.MobTs[b.Tpl].Name + " khong co gi de noi."); });
		}

		// ---------------- skill keys and bars ----------------
		static void SaveSkillFile(Session s, R r)
		{
			string name = r.U(); int n = r.I();
			if (n < 0 || n > 64) return;
			var data = new byte[n];
			for (int i = 0; i < n; i++) data[i] = (byte)r.UB();
			if (!SkillFiles.ContainsKey(s.Me)) SkillFiles[s.Me] = new Dictionary<string, byte[]>();
			SkillFiles[s.Me][name] = data;
		}

		// What was saved; for the number keys of a character that saved none, its usable skills
		// (use types 1-4) in order. 255 is an empty slot; nothing saved is an empty file.
		static void SendSkillFile(Session s, R r)
		{
			string name = r.U();
			Dictionary<string, byte[]> files; byte[] data;
			if (!SkillFiles.TryGetValue(s.Me, out files) || !files.TryGetValue(name, out data))
			{
				data = new byte[0];
				if (name == "KSkill")
				{
					var ids = s.Me.Skills.Select(k => World.Skills[k].Info).Where(i => World.Classes.SelectMany(c => c.Skills).First(x => x.Id == i).UseType != 0).ToList();
					data = Enumerable.Range(0, 5).Select(i => i < ids.Count ? (byte)ids[i] : (byte)255).ToArray();
				}
			}
			s.Send(new W(-30, -65).U(name).Blob(data).B(0));
		}

		// ---------------- player versus player ----------------
		// 68: attack a player outside a duel; only in fight mode 3. The attacker learns its foe
		// (69), the target is told who attacks it (68).
		static void Hostile(Session s, R r)
		{
			int id = r.I();
			var o = s.Map.Players.FirstOrDefault(p => p.Me.Id == id);
			int mode;
			if (o == null || o == s || o.Me.Hp <= 0) { s.Say("Nguoi choi khong o gan day."); return; }
			if (!FightMode.TryGetValue(s.Me, out mode) || mode != 3) { s.Say("Hay bat che do cuu sat truoc."); return; }
			if (s.Duel != null || Foe.ContainsKey(s) || Foe.ContainsValue(s)) { s.Say("Ban dang giao dau."); return; }
			Foe[s] = o;
			s.Send(new W(69).I(o.Me.Id));
			o.Send(new W(68).I(s.Me.Id));
		}

		// 99 (match) / 106 (team fight): the same op asks, and, from the one asked, accepts.
		// Accepted, the two are paired like a duel (66) and fight until one drops to 1 HP (67).
		static void Match(Session s, int id, int op)
		{
			var o = s.Map.Players.FirstOrDefault(p => p.Me.Id == id);
			if (o == null || o == s) { s.Say("Nguoi choi khong o gan day."); return; }
			HashSet<(int, int)> mine;
			if (MatchAsks.TryGetValue(s, out mine) && mine.Remove((id, op)))
			{
				if (o.Duel != null || s.Duel != null) { s.Say("Nguoi choi dang giao dau."); return; }
				o.Duel = s; s.Duel = o;
				s.ToMap(new W(66).I(o.Me.Id).I(s.Me.Id));
				return;
			}
			if (o.Duel != null || s.Duel != null) { s.Say("Khong the moi luc nay."); return; }
			if (!MatchAsks.ContainsKey(o)) MatchAsks[o] = new HashSet<(int, int)>();
			MatchAsks[o].Add((s.Me.Id, op));
			o.Send(new W(op).I(s.Me.Id));
		}

		static void AttackBoth(Session s, R r, int cmd)
		{
			int n = r.B(); var l = new List<int>();
			for (int i = 0; i < n; i++) l.Add(r.B() & 0xFF);
			var ids = new List<int>();
			while (r.Left >= 4) ids.Add(r.I());
			Attack(s, l, cmd);
			HitPlayers(s, ids);
		}

		// A duel ends at 1 HP (67, the winner first); a fight started with 68 ends when one side
		// dies (-11 to it, 0 to the others), and 70 clears the foe on both sides.
		static void HitPlayers(Session s, List<int> ids)
		{
			if (s.Duel != null) { HitChars(s, ids); return; }
			// the pair is (attacker, target); either side may hit the other
			var pair = Foe.FirstOrDefault(kv => kv.Key == s && ids.Contains(kv.Value.Me != null ? kv.Value.Me.Id : -1) || kv.Value == s && ids.Contains(kv.Key.Me != null ? kv.Key.Me.Id : -1));
			if (pair.Key == null) return;
			var foe = pair.Key == s ? pair.Value : pair.Key;
			if (foe.Map != s.Map || foe.Me.Hp <= 0) { EndFight(pair.Key, pair.Value); return; }
			var c = s.Me; var o = foe.Me; var sk = ActSkill(c);
			if (c.Hp <= 0 || Math.Abs(o.X - c.X) > sk.RangeX + 60) return;
			if (c.Mp < sk.Mp) { s.Say("Khong du MP."); return; }
			if (sk.Mp > 0) { c.Mp -= sk.Mp; s.Send(new W(-30, -121).I(c.Mp)); }
			s.ToOthers(new W(61).I(c.Id).B(sk.Info).I(o.Id));
			int dmg = Math.Max(1, (c.Atk + sk.Dmg) * (90 + Rnd.Next(21)) / 100 - o.Def);
			o.Hp = Math.Max(0, o.Hp - dmg);
			s.ToMap(new W(62).I(o.Id).I(o.Hp).I(dmg));
			if (o.Hp > 0) return;
			if (!o.Enemies.Contains(c.Name)) o.Enemies.Add(c.Name);
			foreach (var b in foe.Map.Mobs) if (b.Target == foe) b.Target = null;
			foe.Send(new W(-11).B(0).S(o.X).S(o.Y));
			foe.ToOthers(new W(0).I(o.Id).B(0).S(o.X).S(o.Y));
			EndFight(pair.Key, pair.Value);
		}

		// The attacker's own foe (69) is cleared by an empty 70; on the target's side the
		// attacker's mark (68) by 70 with the attacker's id.
		static void EndFight(Session attacker, Session target)
		{
			Foe.Remove(attacker);
			attacker.Send(new W(70));
			if (attacker.Me != null) target.Send(new W(70).I(attacker.Me.Id));
		}

		// -30/-79: a caster who knows a useType-4 skill revives a player lying dead near it
		// (the client sends no op 41 for it); the revived one gets its hp (-30/-122) and -10, the
		// others -30/-110.
		static void ReviveOther(Session s, R r)
		{
			int id = r.I();
			var c = s.Me;
			var sk = c.Skills.Select(k => World.Skills[k]).Where(k => k.Info == ReviveInfo).OrderByDescending(k => k.Level).FirstOrDefault();
			var o = s.Map.Players.FirstOrDefault(p => p.Me.Id == id);
			if (sk == null) { s.Say("Ban chua hoc ky nang hoi sinh."); return; }
			if (o == null || o == s || o.Me.Hp > 0) { s.Say("Nguoi choi khong can hoi sinh."); return; }
			if (Math.Abs(o.Me.X - c.X) > sk.RangeX + 60) { s.Say("Hay lai gan hon."); return; }
			if (c.Mp < sk.Mp) { s.Say("Khong du MP."); return; }
			c.Mp -= sk.Mp; s.Send(new W(-30, -121).I(c.Mp));
			var t = o.Me;
			t.Hp = Math.Max(1, t.HpMax * sk.Dmg / 100);
			o.ToOthers(new W(-30, -110).I(t.Id).I(t.Hp).I(t.HpMax).S(t.X).S(t.Y));
			o.Send(new W(-30, -122).I(t.Hp));
			o.Send(new W(-10));
		}
	}
}
