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
		}

		// Char.readParam (player/Char.cs): i hpmax, i mpmax, b speed; the replies below start with it.
		static W Param(W w, Ch c) { return w.I(c.HpMax).I(c.MpMax).B(4); }

		// -30/-109 b stat, s amount: the stat row (0 attack, 1 defence, 2 HP, 3 MP) grows by the
		// amount, paid from the unspent potential points. Reply -30/-109 (MessageHandler.4.cs):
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
		// (MessageHandler.4.cs): readParam, s points left, b n, n x s skill id.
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

		static partial void RegisterNpcs();
	}
}
