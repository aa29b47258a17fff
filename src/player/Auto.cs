using System;
using Library;
using Maps;
using model;
using network;
using screen;

namespace player
{
	/// <summary>
	/// The automatic play task that AutoMNG runs (AutoMNG.currAuto): it keeps hp and mp up,
	/// spends points, picks up wanted items, chooses monsters and keeps GameScr's auto-attack
	/// armed. The static part is the auto-attack state of the map: the elite monsters
	/// (currTATL), the skill to use and the hit flags.
	/// </summary>
	public class Auto
	{
		/// <summary>
		/// Elite monsters of the map (typeBoss 1 or 2), marked on the mini map.
		/// </summary>
		public static void refreshTATL()
		{
			Auto.currTATL.removeAllElements();
			for (int i = 0; i < GameScr.bosses.size(); i++)
			{
				Boss boss = GameScr.bosses.elementAt(i);
				if (boss.typeBoss == 1 || boss.typeBoss == 2)
				{
					Auto.currTATL.addElement(boss);
				}
			}
		}

		public void update()
		{
			Char me = Char.myChar();
			this.tick++;
			if (me.state == 5 || me.state == 14 || me.hp <= 0)
			{
				AutoMNG.waitHoiSinh = Char.hoisinh;
				return;
			}
			AutoMNG.waitHoiSinh = false;
			if (me.maAm)
			{
				this.waitMa = true;
			}
			if (this.waitMa)
			{
				return;
			}
			if (this.tick % 20 == 0)
			{
				this.UsePotions(me);
				this.SpendPoints(me);
			}
			this.SelectSkill();
			Auto.hetMP = me.actSkill != null && me.mp < me.actSkill.mpUse;
			if (Auto.hetMP && Char.tuSatHetMP)
			{
				return;
			}
			if (!Char.koNhat && me.actItemRoi == null)
			{
				ItemRoi item = this.FindItem(me);
				if (item != null)
				{
					me.actBossTD = null;
					me.q2();
					me.actChar = null;
					me.actItemRoi = item;
					Char.x2 = true;
				}
			}
			if (me.actItemRoi != null && !GameScr.itemRoiVector.contains(me.actItemRoi))
			{
				me.actItemRoi = null;
			}
			if (me.actItemRoi == null && (me.actBossTD == null || me.actBossTD.state == 0 || me.actBossTD.state == 1))
			{
				me.actBossTD = this.FindBoss(me);
				if (me.actBossTD != null)
				{
					me.q2();
					me.actChar = null;
					Char.x2 = true;
					this.idleTicks = 0;
				}
				else if (AutoMNG.attackOnPositionChange && AutoMNG.positionXList.size() > 0 && ++this.idleTicks > 50)
				{
					// Nothing left here: go on to the next patrol position.
					this.idleTicks = 0;
					AutoMNG.currVT = (AutoMNG.currVT + 1) % AutoMNG.positionXList.size();
					me.myMove = new MoveAct(AutoMNG.positionXList.elementAt(AutoMNG.currVT), me.y);
				}
			}
			if ((me.actBossTD != null || me.actItemRoi != null) && GameScr.itemPickupState == 0)
			{
				GameScr.itemPickupState = 10;
			}
		}

		/// <summary>
		/// Makes the skill chosen for auto play (currSkillId) the active one.
		/// </summary>
		public void SelectSkill()
		{
			Char me = Char.myChar();
			if (Auto.currSkillId < 0 || (me.actSkill != null && me.actSkill.info.id == Auto.currSkillId))
			{
				return;
			}
			for (int i = 0; i < me.myActSkills.size(); i++)
			{
				Skill skill = me.myActSkills.elementAt(i);
				if (skill.info.id == Auto.currSkillId)
				{
					me.actSkill = skill;
					return;
				}
			}
		}

		private void UsePotions(Char me)
		{
			if (Char.tuDungHP && me.hpmax > 0 && (long)me.hp * 100L < (long)me.hpmax * (long)Auto.Percent(Char.hpMin))
			{
				me.e(16);
			}
			if (Char.tuDungMP && me.mpmax > 0 && (long)me.mp * 100L < (long)me.mpmax * (long)Auto.Percent(Char.mpMin))
			{
				me.e(17);
			}
		}

		/// <summary>
		/// One point at a time, each after the server answered the last one.
		/// </summary>
		private void SpendPoints(Char me)
		{
			if (Char.tiemNang && me.G > 0 && !this.waitTN)
			{
				this.waitTN = true;
				GameService.GetInstance().SendByteAndShortOp109(0, 1);
			}
			if (Char.kiNang && me.H > 0 && me.actSkill != null && !this.waitSkill)
			{
				this.waitSkill = true;
				GameService.GetInstance().SendShortAndByteOp108(me.actSkill.info.id, 1);
			}
		}

		private static int Percent(string text)
		{
			try
			{
				return int.Parse(text);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// The nearest living monster; with tinhAnh or thuLinh set only the elite ones of that
		/// kind count. With nextBossNull an empty map gives null.
		/// </summary>
		private Boss FindBoss(Char me)
		{
			Boss best = null;
			int bestDistance = int.MaxValue;
			for (int i = 0; i < GameScr.bosses.size(); i++)
			{
				Boss boss = GameScr.bosses.elementAt(i);
				if (boss.state == 0 || boss.state == 1)
				{
					continue;
				}
				if ((Char.tinhAnh || Char.thuLinh) && !((Char.tinhAnh && boss.typeBoss == 1) || (Char.thuLinh && boss.typeBoss == 2)))
				{
					continue;
				}
				int distance = Math.Abs(boss.x - me.x) + Math.Abs(boss.y - me.y);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = boss;
				}
			}
			return best;
		}

		/// <summary>
		/// The nearest ground item within a screen that the pick-up options or the pick-up list
		/// (AutoMNG.itemNhat) want.
		/// </summary>
		private ItemRoi FindItem(Char me)
		{
			ItemRoi best = null;
			int bestDistance = Game3.CCanvas.ScreenWidth;
			for (int i = 0; i < GameScr.itemRoiVector.size(); i++)
			{
				ItemRoi item = GameScr.itemRoiVector.elementAt(i);
				int distance = Math.Abs(item.x - me.x) + Math.Abs(item.y - me.y);
				if (item.info != null && distance < bestDistance && Auto.Wanted(item.info))
				{
					bestDistance = distance;
					best = item;
				}
			}
			return best;
		}

		private static bool Wanted(ItemInfo info)
		{
			for (int i = 0; i < AutoMNG.itemNhat.Length; i++)
			{
				if (AutoMNG.itemNhat[i] > 0 && AutoMNG.itemNhat[i] == info.index)
				{
					return true;
				}
			}
			if (Char.nhatYen && info.Kind == 19)
			{
				return true;
			}
			if (Char.nhatHPMP && (info.Kind == 16 || info.Kind == 17) && info.lvRequire >= Auto.Percent(Char.nhatHMLv))
			{
				return true;
			}
			if (Char.nhatTB && info.Eqiup && info.lvRequire >= Auto.Percent(Char.nhatTBLv))
			{
				return true;
			}
			return false;
		}

		public override string ToString()
		{
			return "Auto" + (AutoMNG.attackOnPositionChange ? " (" + (AutoMNG.currVT + 1) + ")" : "");
		}

		public static ElementVector<Boss> currTATL = new ElementVector<Boss>();

		public static sbyte currSkillId = -1;

		public static bool hetMP;

		public static bool hitByTA;

		public static bool hitByTL;

		public static bool hitByTT;

		public bool waitMa;

		public bool waitSkill;

		public bool waitTN;

		private int tick;

		private int idleTicks;
	}
}
