using System;
using Library;
using Game3;
using Maps;
using model;
using network;
using screen;
using effect;

namespace player
{
	/// <summary>
	/// A player on the map: the local player (myChar) and every other player the server lists,
	/// and the base of NonPlayerCharacter. Message handlers fill the fields from the wire;
	/// update moves the character over the tile map and paint draws it from the body parts.
	/// </summary>
	public class Char
	{
		public Char()
		{
		}

		/// <summary>
		/// The local player. A fresh one is made after g() dropped the old one.
		/// </summary>
		public static Char myChar()
		{
			if (Char.myCharz == null)
			{
				Char.myCharz = new Char();
			}
			return Char.myCharz;
		}

		/// <summary>
		/// Drops the local player, so the next login starts from a new one.
		/// </summary>
		public static void g()
		{
			Char.myCharz = null;
			Char.x2 = false;
			Char.w2 = false;
			Char.isLoadingMap = false;
		}

		/// <summary>
		/// Quest progress changed: the NPC quest marks are chosen again.
		/// </summary>
		public static void my()
		{
			NonPlayerCharacter.ResetNpcTargets();
		}

		/// <summary>
		/// Slot in GameScr.charVector of the character whose id is charId, or -1.
		/// </summary>
		public static int d(int charId)
		{
			for (int i = 0; i < GameScr.charVector.size(); i++)
			{
				Char c = GameScr.charVector.elementAt(i);
				if (c != null && c.playerId == charId)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// A character can be picked as a target only while it is shown on the screen and not
		/// hidden (state 15).
		/// </summary>
		public static bool a(Char c)
		{
			return c != null && c.state != 15 && c.m2();
		}

		/// <summary>
		/// Index into CString.dM for the own side in a clan fight: 0 without a clan role, else 1.
		/// </summary>
		public static int c2()
		{
			return (Char.myChar().giaToc == null || Char.myChar().giaToc.Equals("") || Char.myChar().ae < 0) ? 0 : 1;
		}

		/// <summary>
		/// The default body for a gender or class (sex): the first body parts of nj_part. Used when
		/// the worn body is not loaded.
		/// </summary>
		public static BodyPart c2(int gender)
		{
			return GameScr.BodyParts[gender];
		}

		/// <summary>
		/// Moves several items at once. toBox true: n × (bag index, box index) from bag to box;
		/// false: n × (box index, bag index) from box to bag.
		/// </summary>
		public static void itemBagToBox(Message msg, bool toBox)
		{
			Char me = Char.myChar();
			int count = msg.reader().readByte();
			for (int i = 0; i < count; i++)
			{
				int from = msg.reader().readByte();
				int to = msg.reader().readByte();
				if (toBox)
				{
					me.boxItems[to] = me.bagItems[from];
					me.bagItems[from] = null;
					me.boxItems[to].index = to;
					me.boxItems[to].KindCode = 4;
				}
				else
				{
					me.bagItems[to] = me.boxItems[from];
					me.boxItems[from] = null;
					me.bagItems[to].index = to;
					me.bagItems[to].KindCode = 3;
				}
			}
		}

		/// <summary>
		/// Stat block sent after level, equipment or potential changes:
		/// i hpmax, i mpmax, b speed. hp and mp are cut down to the new maxima.
		/// </summary>
		public void readParam(Message msg)
		{
			this.hpmax = msg.reader().readInt();
			this.mpmax = msg.reader().readInt();
			this.speed = msg.reader().readByte();
			if (this.hp > this.hpmax)
			{
				this.hp = this.hpmax;
			}
			if (this.mp > this.mpmax)
			{
				this.mp = this.mpmax;
			}
		}

		/// <summary>
		/// S→C 108, the answer to C→S 108 (take a mount item off, from the mount tab): b mount
		/// slot, b bag index. The item in mountItems goes into the bag, as 15 does for itemBodys.
		/// </summary>
		public void b(Message msg)
		{
			int slot = msg.reader().readByte();
			int bagIndex = msg.reader().readByte();
			Item item = this.mountItems[slot];
			this.mountItems[slot] = null;
			if (item != null)
			{
				item.index = bagIndex;
				item.KindCode = 3;
				this.bagItems[bagIndex] = item;
			}
		}

		/// <summary>
		/// Puts the equipment at bagIndex on: it goes to itemBodys[kind] and what was worn there
		/// goes back to the bag slot. False when the item is not equipment.
		/// </summary>
		public bool a(int bagIndex)
		{
			Item item = this.bagItems[bagIndex];
			if (item == null || !item.info.Eqiup)
			{
				return false;
			}
			int slot = item.info.Kind;
			Item worn = this.itemBodys[slot];
			this.itemBodys[slot] = item;
			item.index = slot;
			item.KindCode = 5;
			this.bagItems[bagIndex] = worn;
			if (worn != null)
			{
				worn.index = bagIndex;
				worn.KindCode = 3;
			}
			this.w();
			return true;
		}

		/// <summary>
		/// S→C 15: b body slot, b bag index. The worn item goes into the bag.
		/// </summary>
		public void itemBodyToBag(Message msg)
		{
			int slot = msg.reader().readByte();
			int bagIndex = msg.reader().readByte();
			Item item = this.itemBodys[slot];
			this.itemBodys[slot] = null;
			if (item != null)
			{
				item.index = bagIndex;
				item.KindCode = 3;
				this.bagItems[bagIndex] = item;
			}
			this.w();
		}

		/// <summary>
		/// S→C 16: b box index, b bag index.
		/// </summary>
		public void itemBoxToBag(Message msg)
		{
			int boxIndex = msg.reader().readByte();
			int bagIndex = msg.reader().readByte();
			Item item = this.boxItems[boxIndex];
			this.boxItems[boxIndex] = null;
			if (item != null)
			{
				item.index = bagIndex;
				item.KindCode = 3;
				this.bagItems[bagIndex] = item;
			}
		}

		/// <summary>
		/// S→C 17: b bag index, b box index.
		/// </summary>
		public void itemBagToBox(Message msg)
		{
			int bagIndex = msg.reader().readByte();
			int boxIndex = msg.reader().readByte();
			Item item = this.bagItems[bagIndex];
			this.bagItems[bagIndex] = null;
			if (item != null)
			{
				item.index = boxIndex;
				item.KindCode = 4;
				this.boxItems[boxIndex] = item;
			}
		}

		public void bagSort()
		{
			Char.Compact(this.bagItems);
		}

		public void boxSort()
		{
			Char.Compact(this.boxItems);
		}

		/// <summary>
		/// Moves the filled slots to the front in their order and renumbers them.
		/// </summary>
		private static void Compact(Item[] items)
		{
			int next = 0;
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] != null)
				{
					Item item = items[i];
					items[i] = null;
					items[next] = item;
					item.index = next;
					next++;
				}
			}
		}

		/// <summary>
		/// Drinks a potion of the given kind (16 HP, 17 MP) from the bag. False when the bar is
		/// already full or no such potion is in the bag.
		/// </summary>
		public bool e(int kind)
		{
			if ((kind == 16 && this.hp >= this.hpmax) || (kind == 17 && this.mp >= this.mpmax))
			{
				return false;
			}
			for (int i = 0; i < this.bagItems.Length; i++)
			{
				if (this.bagItems[i] != null && this.bagItems[i].info.Kind == kind)
				{
					GameService.GetInstance().UseBagPotion(i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The learned skill for a skill template, or null when it is not learned.
		/// </summary>
		public Skill a(SkillInfo info)
		{
			for (int i = 0; i < this.mySkills.size(); i++)
			{
				Skill skill = this.mySkills.elementAt(i);
				if (skill.info == info)
				{
					return skill;
				}
			}
			return null;
		}

		/// <summary>
		/// Weapon layer back to the bare-hands part 15, as the character list takes a weapon of -1.
		/// </summary>
		public void l()
		{
			this.weaponPartId = 15;
		}

		/// <summary>
		/// Head wear layer back to the gender's own part (10 for sex 0, else 1), as in the character list.
		/// </summary>
		public void m()
		{
			this.headPartId = this.sex == 0 ? 10 : 1;
		}

		/// <summary>
		/// Leg layer back to the gender's own part (9 for sex 0, else 0), as in the character list.
		/// </summary>
		public void n()
		{
			this.legPartId = this.sex == 0 ? 9 : 0;
		}

		/// <summary>
		/// All equipment layers back to their bare parts, before the worn items are read.
		/// </summary>
		public void k()
		{
			this.l();
			this.m();
			this.n();
		}

		/// <summary>
		/// Takes the weapon, head wear and leg parts from the worn items again (slots 1, 2 and 6).
		/// </summary>
		public void w()
		{
			this.k();
			if (this.itemBodys == null)
			{
				return;
			}
			if (this.itemBodys[1] != null)
			{
				this.weaponPartId = this.itemBodys[1].info.Extra;
			}
			if (this.itemBodys[2] != null)
			{
				this.headPartId = this.itemBodys[2].info.Extra;
			}
			if (this.itemBodys[6] != null)
			{
				this.legPartId = this.itemBodys[6].info.Extra;
			}
		}

		/// <summary>
		/// Plays effect id on this character once.
		/// </summary>
		public void c(int effectId)
		{
			MoveEffect.SpawnFollowing(effectId, this, 1);
		}

		/// <summary>
		/// Characters flagged bP2 cannot be listed or targeted.
		/// </summary>
		public bool v2()
		{
			return this.bP2;
		}

		/// <summary>
		/// A vehicle mount (item 485 or 524) is in mount slot 4.
		/// </summary>
		public bool l2()
		{
			return this.mountItems != null && this.mountItems[4] != null && (this.mountItems[4].info.index == 485 || this.mountItems[4].info.index == 524);
		}

		/// <summary>
		/// An animal mount (item 443 or 523) is in mount slot 4.
		/// </summary>
		public bool p()
		{
			return this.mountItems != null && this.mountItems[4] != null && (this.mountItems[4].info.index == 443 || this.mountItems[4].info.index == 523);
		}

		/// <summary>
		/// True while nothing is targeted, so the quest hint can be shown.
		/// </summary>
		public bool A()
		{
			return this.actBossTD == null && this.actChar == null && this.actNPC == null && this.actItemRoi == null;
		}

		/// <summary>
		/// Drops the NPC target when another target is chosen.
		/// </summary>
		public void q2()
		{
			this.actNPC = null;
		}

		/// <summary>
		/// True while the character lies within the camera view (with a margin of one body).
		/// </summary>
		public bool m2()
		{
			return this.x >= GameScr.CameraX - this.ag && this.x <= GameScr.CameraX + GameScr.ScreenWidth + this.ag && this.y >= GameScr.CameraY && this.y <= GameScr.CameraY + GameScr.ScreenHeight + this.bodyHeight;
		}

		/// <summary>
		/// c is an opponent: a duel partner or a fight partner on either side.
		/// </summary>
		public bool b2(Char c)
		{
			return c != null && ((this.duelOpponentId != -9999 && c.playerId == this.duelOpponentId) || (this.foeId != -9999 && c.playerId == this.foeId) || (c.foeId != -9999 && c.foeId == this.playerId));
		}

		/// <summary>
		/// Colour of the target swatch: red for an opponent, green for a party member, else white.
		/// </summary>
		public int o2()
		{
			if (Char.myChar().b2(this))
			{
				return 16711680;
			}
			for (int i = 0; i < GameScr.BagItems.size(); i++)
			{
				if (GameScr.BagItems.elementAt(i).CharId == this.playerId)
				{
					return 65280;
				}
			}
			return 16777215;
		}

		/// <summary>
		/// Images of the mount drawn behind the character, indexed by bn2; null without a mount.
		/// </summary>
		public int[] n2()
		{
			if (this.mountItems == null || this.mountItems[4] == null)
			{
				return null;
			}
			return new int[] { this.mountItems[4].info.idBigImg };
		}

		/// <summary>
		/// The nearest quest of the given kind (index into nvPhus), or null.
		/// </summary>
		public NvPhu getCurrNV(int index)
		{
			if (index < 0 || index >= this.nvPhus.size())
			{
				return null;
			}
			return this.nvPhus.elementAt(index);
		}

		/// <summary>
		/// The Focus key: focuses the living monsters on the screen one after another, nearest
		/// first (the one after the focused one, wrapping), or else the NPCs on the screen the
		/// same way.
		/// </summary>
		public void u()
		{
			Boss best = null;
			Boss after = null;
			int bestDistance = int.MaxValue;
			int afterDistance = int.MaxValue;
			int current = (this.actBossTD != null) ? Math.Abs(this.actBossTD.x - this.x) + Math.Abs(this.actBossTD.y - this.y) : -1;
			for (int i = 0; i < GameScr.bosses.size(); i++)
			{
				Boss boss = GameScr.bosses.elementAt(i);
				if (boss.state == 0 || boss.state == 1 || !boss.IsOnScreen())
				{
					continue;
				}
				int distance = Math.Abs(boss.x - this.x) + Math.Abs(boss.y - this.y);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					best = boss;
				}
				// The next one is the nearest farther than the focused one (ties after it in the list).
				if (boss != this.actBossTD && (distance > current || (distance == current && i > GameScr.bosses.indexOf(this.actBossTD))) && distance < afterDistance)
				{
					afterDistance = distance;
					after = boss;
				}
			}
			if (best != null)
			{
				this.actBossTD = (this.actBossTD != null && after != null) ? after : best;
				this.q2();
				this.actChar = null;
				this.actItemRoi = null;
				Char.x2 = true;
				return;
			}
			NonPlayerCharacter nearNpc = null;
			NonPlayerCharacter nextNpc = null;
			current = (this.actNPC != null) ? Math.Abs(this.actNPC.x - this.x) + Math.Abs(this.actNPC.y - this.y) : -1;
			for (int i = 0; i < GameScr.npcVector.size(); i++)
			{
				NonPlayerCharacter npc = GameScr.npcVector.elementAt(i);
				if (!npc.m2())
				{
					continue;
				}
				int distance = Math.Abs(npc.x - this.x) + Math.Abs(npc.y - this.y);
				if (distance < bestDistance)
				{
					bestDistance = distance;
					nearNpc = npc;
				}
				if (npc != this.actNPC && (distance > current || (distance == current && i > GameScr.npcVector.indexOf(this.actNPC))) && distance < afterDistance)
				{
					afterDistance = distance;
					nextNpc = npc;
				}
			}
			if (nearNpc != null)
			{
				this.actBossTD = null;
				this.q2();
				this.actNPC = (this.actNPC != null && nextNpc != null) ? nextNpc : nearNpc;
				this.actChar = null;
				this.actItemRoi = null;
				Char.x2 = true;
			}
		}

		/// <summary>
		/// Jumps to a point at once and tells the server (op 1). Used for map exits and NPCs.
		/// </summary>
		public void moveTo(int toX, int toY)
		{
			this.myMove = null;
			this.x = toX;
			this.y = toY;
			this.speedX = 0;
			this.speedY = 0;
			this.state = ((TileMap.GetFlagsAtPixel(this.x, this.y) & 2) == 2) ? 1 : 4;
			this.SendPosition();
		}

		/// <summary>
		/// Another player walks to (toX, toY) (S→C 1); a point further than a screen is jumped
		/// to at once.
		/// </summary>
		public void a(int toX, int toY)
		{
			if (Math.Abs(toX - this.x) > CCanvas.ScreenWidth || Math.Abs(toY - this.y) > CCanvas.ScreenHeight)
			{
				this.x = toX;
				this.y = toY;
				this.walking = false;
				this.state = 1;
				return;
			}
			this.walking = true;
		}

		/// <summary>
		/// Killed: the character falls at (deadX, deadY) and lies there until revived.
		/// </summary>
		public void a2(short deadX, short deadY)
		{
			this.x = this.destX = deadX;
			this.y = this.destY = deadY;
			this.hp = 0;
			this.walking = false;
			this.myMove = null;
			this.speedX = 0;
			this.speedY = 0;
			this.attackEffect = null;
			this.bD2 = false;
			this.state = 5;
			if (this == Char.myCharz)
			{
				// The reset puts the revive command (11038) on the centre key of a dead player.
				GameScr.gI().ClearState();
			}
		}

		/// <summary>
		/// Revived: standing again where it is.
		/// </summary>
		public void mx()
		{
			this.destX = this.x;
			this.destY = this.y;
			this.walking = false;
			this.speedX = 0;
			this.speedY = 0;
			this.state = ((TileMap.GetFlagsAtPixel(this.x, this.y) & 2) == 2) ? 1 : 4;
			if (this == Char.myCharz)
			{
				this.preX = this.x;
				this.preY = this.y;
				GameScr.gI().ClearState();
			}
		}

		/// <summary>
		/// Takes a hit: damage + extra is taken off hp and shown over the head. For other players
		/// the hp the server sent (pendingHp) is used when there is one.
		/// </summary>
		public void a(int damage, int extra, bool isSkill, int skillId)
		{
			int total = damage + extra;
			bool isMe = this == Char.myCharz;
			if (!isMe && this.pendingHp >= 0)
			{
				this.hp = this.pendingHp;
				this.pendingHp = -1;
			}
			else
			{
				this.hp -= total;
			}
			if (this.hp < 0)
			{
				this.hp = 0;
			}
			if (total == 0)
			{
				GameScr.AddLabel("", this.x, this.y - this.bodyHeight, 0, -2, isMe ? 7 : 4);
			}
			else
			{
				GameScr.AddLabel("-" + total, this.x, this.y - this.bodyHeight, 0, -2, isMe ? 0 : 5);
			}
			if (isMe && isSkill)
			{
				CCanvas.ShakeFrames = 5;
			}
			this.hurtTicks = 4;
		}

		/// <summary>
		/// Starts the attack animation of a skill (skillEffect is its entry in GameScr.ChatBoxes,
		/// mode 0 on the ground, 1 in the air). For the own character the hit is sent with
		/// GameService.SendHitBosses: the focused monster and the monsters near it that the skill
		/// reaches, and the focused opponent.
		/// </summary>
		public void useSkill(object skillEffect, int mode)
		{
			this.attackEffect = skillEffect;
			this.attackMode = mode;
			this.attackTicks = 6;
			this.speedX = 0;
			if (this != Char.myCharz || this.actSkill == null)
			{
				return;
			}
			ElementVector<Boss> hitBosses = new ElementVector<Boss>();
			ElementVector<Char> hitChars = new ElementVector<Char>();
			if (this.actBossTD != null && this.actBossTD.state != 0 && this.actBossTD.state != 1)
			{
				hitBosses.addElement(this.actBossTD);
				for (int i = 0; i < GameScr.bosses.size() && hitBosses.size() < this.actSkill.Impact; i++)
				{
					Boss boss = GameScr.bosses.elementAt(i);
					if (boss != this.actBossTD && boss.state != 0 && boss.state != 1 && Math.Abs(boss.x - this.actBossTD.x) <= this.actSkill.RangeX && Math.Abs(boss.y - this.actBossTD.y) <= this.actSkill.RangeY)
					{
						hitBosses.addElement(boss);
					}
				}
				this.moveLR = (this.actBossTD.x < this.x) ? -1 : 1;
			}
			if (this.actChar != null && this.actChar.state != 5 && this.actChar.state != 14 && this.b2(this.actChar))
			{
				hitChars.addElement(this.actChar);
				this.moveLR = (this.actChar.x < this.x) ? -1 : 1;
			}
			if (hitBosses.size() == 0 && hitChars.size() == 0)
			{
				return;
			}
			this.targetBosses = hitBosses.ToArray();
			this.targetChars = hitChars.ToArray();
			this.actSkill.lastTimeUse = (DateTime.Now.Ticks - 621355968000000000L) / 10000L;
			this.actSkill.isUse = true;
			GameService.GetInstance().SendHitBosses(hitBosses, hitChars, 1);
		}

		public virtual void update()
		{
			this.tick++;
			if (this.hurtTicks > 0)
			{
				this.hurtTicks--;
			}
			if (this.attackTicks > 0)
			{
				this.attackTicks--;
				if (this.attackTicks == 0)
				{
					this.attackEffect = null;
				}
			}
			if (this is NonPlayerCharacter)
			{
				this.currentPose = (this.tick / 8) % 2;
				return;
			}
			if (this == Char.myCharz)
			{
				if (AutoMNG.currAuto != null)
				{
					AutoMNG.currAuto.update();
				}
				this.UpdateMyMove();
				this.UpdatePhysics();
				// The camera (GameScr.update) eases toward the player, leading it in the facing
				// direction, as GameScr places it when the map loads.
				GameScr.SkillTargetX = this.x - GameScr.ButtonBaseX + GameScr.SixthScreenWidth * this.moveLR;
				GameScr.SkillTargetY = this.y - GameScr.TwoThirdsHeight;
				if (this.state != 5 && this.state != 14 && (this.state == 1 || this.tick % 8 == 0))
				{
					this.SendPosition();
				}
			}
			else
			{
				this.UpdateOther();
			}
			if (this.pullTo != null)
			{
				// Pulled to the point (pullTo[1], pullTo[2]) within a few ticks.
				this.pullTo[0]++;
				this.x += (this.pullTo[1] - this.x) / 2;
				this.y += (this.pullTo[2] - this.y) / 2;
				if (this.pullTo[0] >= 6)
				{
					this.x = this.pullTo[1];
					this.y = this.pullTo[2];
					this.pullTo = null;
				}
			}
			if (this.attackTicks > 0 && this.targetBosses != null && this.targetBosses.Length > 0 && this.targetBosses[0] != null)
			{
				this.moveLR = (this.targetBosses[0].x < this.x) ? -1 : 1;
			}
			if (this.thuCuoi != null)
			{
				// The mount runs its own animation and attacks; while idle (state 5) it flies
				// beside its owner.
				this.thuCuoi.update();
				if (this.thuCuoi != null && this.thuCuoi.state == 5)
				{
					this.thuCuoi.x = this.x - this.moveLR * 20;
					this.thuCuoi.y = this.y - 40 + Char.bL[this.tick % Char.bL.Length];
					this.thuCuoi.facing = this.moveLR;
				}
			}
			this.currentPose = this.Pose();
		}

		/// <summary>
		/// Walks the own character toward its pending walk target (myMove).
		/// </summary>
		private void UpdateMyMove()
		{
			if (this.myMove == null || this.state == 5 || this.state == 14)
			{
				return;
			}
			int dx = this.myMove.x - this.x;
			if (Math.Abs(dx) <= this.Speed)
			{
				this.speedX = 0;
				if (this.state == 1 || this.state == 2)
				{
					this.x = this.myMove.x;
					this.state = 1;
				}
				this.myMove = null;
				return;
			}
			this.moveLR = (dx < 0) ? -1 : 1;
			this.speedX = this.moveLR * this.Speed;
			if (this.state == 1)
			{
				this.state = 2;
			}
			// Blocked by a wall on the last tick: jump over it.
			if (this.state == 2 && this.blocked)
			{
				this.speedY = this.ak ? -10 : -8;
				this.airJumps = 0;
				this.state = 3;
			}
		}

		/// <summary>
		/// Walking, jumping, falling and standing of the own character on the tile map. y is the
		/// feet; a tile with flag bit 2 is ground and its top row is where the character stands.
		/// </summary>
		private void UpdatePhysics()
		{
			this.blocked = false;
			switch (this.state)
			{
				case 1:
				case 10:
				case 11:
					if (!this.OnGround())
					{
						this.speedY = 0;
						this.state = 4;
					}
					break;
				case 2:
				case 7:
					this.MoveSideways(true);
					if (!this.OnGround())
					{
						this.speedY = 0;
						this.state = 4;
					}
					else if (this.myMove == null)
					{
						// Walking goes on only while a direction key sets speedX again.
						if (this.speedX == 0)
						{
							this.state = 1;
						}
						this.speedX = 0;
					}
					break;
				case 3:
					this.MoveSideways(false);
					this.y += this.speedY;
					if (this.y < 0)
					{
						this.y = 0;
					}
					this.speedY++;
					if (this.speedY >= 0)
					{
						this.state = 4;
					}
					break;
				case 4:
				case 5:
					if (this.state == 4)
					{
						this.MoveSideways(false);
					}
					this.Fall();
					break;
			}
		}

		private bool OnGround()
		{
			return (TileMap.GetFlagsAtPixel(this.x, this.y) & 2) == 2 && this.y % TileMap.TileSize == 0;
		}

		/// <summary>
		/// Moves by speedX within the map. On the ground a ground tile at body height is a wall.
		/// </summary>
		private void MoveSideways(bool onGround)
		{
			if (this.speedX == 0)
			{
				return;
			}
			int newX = this.x + this.speedX;
			if (newX < TileMap.TileSize / 2 || newX > TileMap.rWidth - TileMap.TileSize / 2 || (onGround && (TileMap.GetFlagsAtPixel(newX + this.moveLR * (this.ag / 2), this.y - 1) & 2) == 2))
			{
				this.blocked = true;
				return;
			}
			this.x = newX;
		}

		/// <summary>
		/// Falls by speedY pixels (gravity adds one a tick up to 10) and lands on the first ground
		/// tile top it reaches. State 5 (dying) becomes 14 (lying dead) on landing.
		/// </summary>
		private void Fall()
		{
			// Inside a ground tile (jumping up through a platform, or placed there): stand on
			// its top.
			if ((TileMap.GetFlagsAtPixel(this.x, this.y) & 2) == 2)
			{
				this.y = TileMap.SnapYToGrid(this.y);
				this.Land();
				return;
			}
			if (this.speedY < 10)
			{
				this.speedY++;
			}
			for (int i = 0; i < this.speedY; i++)
			{
				this.y++;
				if (this.y >= TileMap.rHeight - 1)
				{
					this.y = TileMap.rHeight - 1;
					this.Land();
					return;
				}
				if ((TileMap.GetFlagsAtPixel(this.x, this.y) & 2) == 2 && this.y % TileMap.TileSize == 0)
				{
					this.Land();
					return;
				}
			}
		}

		private void Land()
		{
			this.speedY = 0;
			this.airJumps = 0;
			if (this.state == 5)
			{
				this.state = 14;
				return;
			}
			this.state = (this.speedX != 0 && this.myMove != null) ? 2 : 1;
			this.speedX = 0;
		}

		/// <summary>
		/// Sends the own position with op 1 when it differs from the last one sent.
		/// </summary>
		private void SendPosition()
		{
			if (this.x == this.preX && this.y == this.preY)
			{
				return;
			}
			this.preX = this.x;
			this.preY = this.y;
			GameService.GetInstance().moveTo(this.x, this.y);
		}

		/// <summary>
		/// Another player walks toward the last point the server sent (destX, destY).
		/// </summary>
		private void UpdateOther()
		{
			if (this.state == 5)
			{
				this.y = TileMap.fixY(this.x, this.y);
				this.state = 14;
				return;
			}
			if (!this.walking || this.state == 14)
			{
				return;
			}
			int dx = this.destX - this.x;
			int dy = this.destY - this.y;
			if (dx != 0)
			{
				this.moveLR = (dx < 0) ? -1 : 1;
				this.x += (Math.Abs(dx) <= this.Speed) ? dx : this.moveLR * this.Speed;
			}
			if (dy != 0)
			{
				this.y += (Math.Abs(dy) <= 8) ? dy : Math.Sign(dy) * 8;
			}
			if (dy < 0)
			{
				this.state = 3;
			}
			else if (dy > 0)
			{
				this.state = 4;
			}
			else
			{
				this.state = 2;
			}
			if (this.x == this.destX && this.y == this.destY)
			{
				this.walking = false;
				this.state = 1;
			}
		}

		/// <summary>
		/// Row of poseTable for the current state: 0-1 standing, 2-5 walking, 6 jumping, 7 falling, 8-10
		/// attacking on the ground, 11 attacking in the air, 12 lying dead.
		/// </summary>
		private int Pose()
		{
			if (this.state == 5 || this.state == 14)
			{
				return 12;
			}
			if (this.attackTicks > 0)
			{
				return (this.attackMode == 1) ? 11 : 8 + (6 - this.attackTicks) / 2;
			}
			switch (this.state)
			{
				case 2:
				case 7:
					return 2 + (this.tick / 2) % 4;
				case 3:
					return 6;
				case 4:
					return 7;
				default:
					return (this.tick / 8) % 2;
			}
		}

		public virtual void paint(mGraphics g)
		{
			if (this.state == 15 || (this.invisible && this != Char.myCharz))
			{
				return;
			}
			if (this.thuCuoi != null)
			{
				this.thuCuoi.paint(g);
			}
			this.c2(g);
			if (this.hurtTicks > 0 && this.hurtTicks % 2 == 0)
			{
				g.setColor(16711680);
				g.drawRect(this.x - this.ag / 2, this.y - this.bodyHeight, this.ag, this.bodyHeight);
			}
			int top = this.y - this.bodyHeight;
			if (this != Char.myCharz)
			{
				if (this.hp < this.hpmax)
				{
					this.a(g, this.x - 13, top - 4);
				}
				bool selected = Char.myChar().actChar == this;
				mFont font = (Char.myChar().b2(this)) ? mFont.Tahoma7Red : ((selected) ? mFont.Tahoma7Yellow : mFont.Tahoma7White);
				font.drawString(g, this.name, this.x, top - 7 - (int)mFont.Tahoma7.Height, 2, mFont.Tahoma7Grey);
				if (this.giaToc != null && !this.giaToc.Equals(""))
				{
					mFont.Tahoma7Green.drawString(g, this.giaToc, this.x, top - 7 - 2 * (int)mFont.Tahoma7.Height, 2, mFont.Tahoma7Grey);
				}
				if (selected)
				{
					BigImage.Draw(g, 988, this.x, top - 2, 0, 33);
				}
			}
		}

		/// <summary>
		/// The figure alone, without name, bars or marks: weapon, body, legs, then head wear on
		/// top. A costume in body slot 11 replaces the body; a body that is not fully loaded is
		/// drawn as the default body of the gender (c2(sex)), as in the equipment preview.
		/// </summary>
		public void c2(mGraphics g)
		{
			int pose = this.currentPose;
			BodyPart body = Char.PartOf((this.itemBodys != null && this.itemBodys[11] != null) ? (int)this.itemBodys[11].info.Extra : this.bodyPartId);
			if (body != null && body.Slots != null)
			{
				for (int i = 0; i < body.Slots.Length; i++)
				{
					if (body.Slots[i] == null || !BigImage.IsReady(body.Slots[i].ImageId))
					{
						body = Char.PartOf(this.sex);
						break;
					}
				}
			}
			this.DrawLayer(g, Char.PartOf(this.weaponPartId), 3, pose);
			this.DrawLayer(g, body, 0, pose);
			this.DrawLayer(g, Char.PartOf(this.legPartId), 1, pose);
			this.DrawLayer(g, Char.PartOf(this.headPartId), 2, pose);
		}

		/// <summary>
		/// The loaded body part with this id; null for a negative id (nothing worn) or a part
		/// that is not loaded.
		/// </summary>
		private static BodyPart PartOf(int partId)
		{
			if (partId < 0 || GameScr.BodyParts == null || partId >= GameScr.BodyParts.Length)
			{
				return null;
			}
			return GameScr.BodyParts[partId];
		}

		/// <summary>
		/// One layer of poseTable[pose]: [0] picks the piece of the part, [1] is added to x and [2] is
		/// taken from y. Facing left mirrors the piece and its offsets.
		/// </summary>
		private void DrawLayer(mGraphics g, BodyPart part, int layer, int pose)
		{
			int[] frame = Char.poseTable[pose][layer];
			if (part == null || part.Slots == null || frame[0] >= part.Slots.Length || part.Slots[frame[0]] == null)
			{
				return;
			}
			ItemOption piece = part.Slots[frame[0]];
			if (this.moveLR == 1)
			{
				BigImage.Draw(g, (int)piece.ImageId, this.x + frame[1] + (int)piece.Dx, this.y - frame[2] + (int)piece.Dy, 0, 0);
			}
			else
			{
				BigImage.Draw(g, (int)piece.ImageId, this.x - frame[1] - (int)piece.Dx, this.y - frame[2] + (int)piece.Dy, 2, 24);
			}
		}

		/// <summary>
		/// A 26 px hp bar with its left end at (barX, barY).
		/// </summary>
		public void a(mGraphics g, int barX, int barY)
		{
			int width = (this.hpmax > 0) ? (int)((long)this.hp * 26L / (long)this.hpmax) : 0;
			g.setColor(0);
			g.fillRect(barX, barY, 27, 3);
			g.setColor(16711680);
			g.fillRect(barX, barY, width, 2);
		}

		/// <summary>
		/// A party member's hp bar over the head.
		/// </summary>
		public void b(mGraphics g)
		{
			if (!this.m2())
			{
				return;
			}
			this.a(g, this.x - 13, this.y - this.bodyHeight - 4);
		}

		/// <summary>
		/// Mount saddle items (mount slots 0 to 3) drawn at (drawX, drawY) in the mount preview.
		/// </summary>
		public void b2(mGraphics g, int drawX, int drawY)
		{
			if (this.mountItems == null)
			{
				return;
			}
			for (int i = 0; i < 4; i++)
			{
				if (this.mountItems[i] != null)
				{
					BigImage.Draw(g, this.mountItems[i].info.idBigImg, drawX, drawY, 0, 3);
				}
			}
		}

		/// <summary>
		/// The mount itself (mount slot 4) drawn at (drawX, drawY) in the mount preview.
		/// </summary>
		public void c2(mGraphics g, int drawX, int drawY)
		{
			if (this.mountItems != null && this.mountItems[4] != null)
			{
				BigImage.Draw(g, this.mountItems[4].info.idBigImg, drawX, drawY, 0, 3);
			}
		}

		public int Speed
		{
			get
			{
				return (int)this.speed;
			}
		}

		private static Char myCharz;

		private int tick;

		private int attackTicks;

		private int attackMode;

		private int hurtTicks;

		private bool walking;

		private bool blocked;

		// Position, facing and movement.
		public int x;

		public int y;

		public int moveLR = 1;

		public int state;

		public int preX;

		public int preY;

		public int destX;

		public int destY;

		public int speedX;

		public int speedY;

		public int airJumps;

		public int bK2;

		public int bL2;

		/// <summary>
		/// The higher jump (-10 instead of -8) and the one extra jump in the air (GameScr.2/3).
		/// No message carries it: it goes with a speed above the base 4 that readParam brings
		/// (a ridden mount), as the fixed-speed states 10 and 11 also jump at -10.
		/// </summary>
		public bool ak
		{
			get
			{
				return this.speed > 4;
			}
		}

		public bool aL2;

		public sbyte speed = 4;

		public MoveAct myMove;

		public short[] pullTo;

		public object attackEffect;

		// Size of the body box.
		public int ag = 24;

		public int bodyHeight = 46;

		public int bodyHalfWidth = 12;

		public int bodyHalfHeight = 23;

		// Identity and stats.
		public int playerId;

		public string name = "";

		public int sex;

		public int School;

		public ClazzInfo mInfo;

		public int level;

		public int hp;

		public int hpmax;

		public int mp;

		public int mpmax;

		public int pendingHp = -1;

		public long h;

		public long i;

		public long F;

		public int G;

		public int H;

		public int[] ab = new int[4];

		public sbyte hchien;

		public int fightMode;

		public int statusMe;

		public short J;

		public short K;

		public short L;

		public short M;

		public short N;

		public short O;

		public short P;

		public short Q;

		public short R;

		public short S;

		public int T;

		public sbyte W;

		public sbyte X;

		public sbyte Y;

		public sbyte Z;

		public short J2_Renamed_Field;

		public short K2_Renamed_Field;

		public short hoaChong;

		public short bangChong;

		public short phongChong;

		public int tanCong;

		public int giamThuong;

		public short chinhXac;

		public short knNe;

		public short crit;

		public short phanDon;

		public short cuongKhac;

		public short haKhac;

		public short diemHoatDong;

		public sbyte nvNgay;

		public sbyte taThuCon;

		public sbyte vaoHangCon;

		public int bl2;

		public int bm2;

		// Money.
		public long xu;

		public long yen;

		public long luong;

		public long xuGui;

		// Items.
		public Item[] bagItems = new Item[0];

		public Item[] boxItems;

		public Item[] itemBodys = new Item[16];

		public Item[] mountItems;

		// Body parts: body, weapon, head wear, legs, and two extra part ids.
		public int bodyPartId;

		public int weaponPartId = -1;

		public int headPartId = -1;

		public int legPartId = -1;

		public short bs2;

		public short bt2;

		public int bn2;

		public int currentPose;

		public int questMarkFrame = -1;

		public ItemGroup2 questMark;

		public Boss thuCuoi;

		// Skills and targets.
		public ElementVector<Skill> mySkills = new ElementVector<Skill>();

		public ElementVector<Skill> myActSkills = new ElementVector<Skill>();

		public Skill actSkill;

		public Skill lastSkill;

		public bool cb;

		public Char actChar;

		public NonPlayerCharacter actNPC;

		public Boss actBossTD;

		public ItemRoi actItemRoi;

		public Boss[] targetBosses;

		public Char[] targetChars;

		public bool bD2;

		public bool bE2;

		public bool bF2;

		public bool NoiCong;

		public int bH2;

		public long aP2;

		public bool X2_Renamed_Field;

		public bool W2;

		public bool Y2;

		// Effects and flags.
		public ElementVector<StatusEffect> statusEffects = new ElementVector<StatusEffect>();

		public ElementVector<object> be2 = new ElementVector<object>();

		public bool invisible;

		public bool c_Renamed_Field;

		public bool bP2;

		public bool maAm;

		public bool bZ;

		public long f;

		public ChatEff chatBubble;

		// Duel and fight partners (-9999 for none) and the duel result effect.
		public int duelOpponentId = -9999;

		public int foeId = -9999;

		public int duelResult;

		// Clan and quests.
		public string giaToc = "";

		public int ae = -1;

		public int s;

		public MainQuest mainNV;

		public ElementVector<NvPhu> nvPhus = new ElementVector<NvPhu>();

		// Shared state.
		public static PartyInfo af;

		public static bool x2;

		public static bool w2;

		public static bool isLoadingMap;

		public static bool isFollowing;

		public static bool m2_Renamed_Field;

		public static int followTargetId;

		public static bool isNhanban;

		public static bool isTeleport;

		public static int bv;

		public static int s2;

		/// <summary>
		/// Up and down bobbing offsets for flying things, one per tick.
		/// </summary>
		public static int[] bL = new int[] { 0, 0, 1, 1, 2, 2, 1, 1, 0, 0, -1, -1, -2, -2, -1, -1 };

		// Auto-play options (the automatic play panel) read by AutoMNG and Auto.
		public static bool tuDungHP;

		public static bool tuDungMP;

		public static string hpMin = "30";

		public static string mpMin = "30";

		public static bool tuAn;

		public static bool tuAnCap;

		public static bool tuSatHetMP;

		public static bool autoReconnect;

		public static bool autoMuaThucAn;

		public static bool dungChieuHoTro;

		public static bool dungPhanThan;

		public static bool hoisinh;

		public static bool kiNang;

		public static bool nextBossNull;

		public static bool thuLinh;

		public static bool tinhAnh;

		public static bool tiemNang;

		public static bool tsMapTrong;

		public static bool luyenDa;

		public static string luyenDaLv = "1";

		public static bool koNhat;

		public static bool nhatYen;

		public static bool nhatHPMP;

		public static string nhatHMLv = "1";

		public static bool nhatDa;

		public static string nhatDaLv = "1";

		public static bool nhatTB;

		public static string nhatTBLv = "1";

		public static bool nhatVPNV;

		/// <summary>
		/// Pose table: poseTable[pose][layer] = { piece of the part, x offset, y lift }. Layers: 0 body
		/// (bodyPartId), 1 legs (legPartId), 2 head wear (headPartId), 3 weapon (weaponPartId). Poses: see Pose().
		/// </summary>
		public static int[][][] poseTable = new int[][][]
		{
			new int[][] { new int[] { 0, 0, 21 }, new int[] { 0, 0, 10 }, new int[] { 0, 0, 33 }, new int[] { 0, 8, 17 } },
			new int[][] { new int[] { 0, 0, 20 }, new int[] { 0, 0, 10 }, new int[] { 0, 0, 32 }, new int[] { 0, 8, 16 } },
			new int[][] { new int[] { 1, 1, 21 }, new int[] { 1, 0, 10 }, new int[] { 0, 1, 33 }, new int[] { 0, 9, 17 } },
			new int[][] { new int[] { 1, 1, 22 }, new int[] { 2, 0, 11 }, new int[] { 0, 1, 34 }, new int[] { 0, 9, 18 } },
			new int[][] { new int[] { 1, 1, 21 }, new int[] { 3, 0, 10 }, new int[] { 0, 1, 33 }, new int[] { 0, 9, 17 } },
			new int[][] { new int[] { 1, 1, 22 }, new int[] { 4, 0, 11 }, new int[] { 0, 1, 34 }, new int[] { 0, 9, 18 } },
			new int[][] { new int[] { 2, 0, 23 }, new int[] { 5, 0, 12 }, new int[] { 1, 0, 35 }, new int[] { 0, 7, 20 } },
			new int[][] { new int[] { 2, 0, 22 }, new int[] { 6, 0, 11 }, new int[] { 1, 0, 34 }, new int[] { 0, 7, 19 } },
			new int[][] { new int[] { 3, 2, 21 }, new int[] { 7, 0, 10 }, new int[] { 2, 1, 33 }, new int[] { 1, 4, 24 } },
			new int[][] { new int[] { 4, 3, 21 }, new int[] { 7, 0, 10 }, new int[] { 2, 2, 33 }, new int[] { 1, 12, 20 } },
			new int[][] { new int[] { 5, 3, 20 }, new int[] { 7, 0, 10 }, new int[] { 2, 2, 32 }, new int[] { 1, 16, 14 } },
			new int[][] { new int[] { 6, 3, 23 }, new int[] { 5, 0, 12 }, new int[] { 2, 2, 35 }, new int[] { 1, 14, 19 } },
			new int[][] { new int[] { 7, -4, 6 }, new int[] { 8, 8, 5 }, new int[] { 3, -16, 8 }, new int[] { 1, 18, 4 } }
		};
	}
}
