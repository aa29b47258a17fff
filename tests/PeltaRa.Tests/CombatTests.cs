using System;
using System.Reflection;
using Game3;
using Library;
using Maps;
using model;
using network;
using screen;
using Xunit;
using Char = player.Char;

namespace PeltaRa.Tests
{
	/// <summary>Target, attack, skills, player versus player, die and revive.</summary>
	[Collection("Game")]
	public class CombatTests
	{
		static Char Me { get { return Char.myChar(); } }

		static void Call(string method, params object[] args)
		{
			typeof(CCanvas).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Harness.Game, args);
		}

		static void Fire()
		{
			Harness.Key(-5);
		}

		/// <summary>Holds the arrow key toward x until the player stands within 16 px of it.</summary>
		static void WalkTo(int x)
		{
			int key = Harness.Run(() => Me.x < x) ? -4 : -3;
			Harness.Run(() => Call("onKeyPressed", key));
			Harness.Until(() => Math.Abs(Me.x - x) < 16, 20, "the player at x " + x);
			Harness.Run(() => Call("onKeyReleased", key));
			Harness.Until(() => Me.state == 1, 5, "the player standing");
		}

		/// <summary>The sword of a new character (bag slot 2) is worn (op 11, the items job).</summary>
		static void Equip()
		{
			Harness.Run(() => GameService.GetInstance().UseBagPotion(2));
			Harness.Until(() => Me.itemBodys[1] != null, 10, "the sword worn");
			// as the bag panel it is worn from closes
			Harness.Run(() => GameScr.gI().ClearState());
		}

		static Boss Mob(int index)
		{
			return Harness.Run(() => Boss.getBoss(index));
		}

		/// <summary>The monster, once it is alive (an earlier test may have killed it: -5 brings it back).</summary>
		static Boss Living(int index)
		{
			Harness.Until(() => Boss.getBoss(index).state == 5 && !Boss.getBoss(index).isDying, 15, "monster " + index + " alive");
			return Mob(index);
		}

		static string Banner()
		{
			return Harness.Run(() =>
			{
				var t = typeof(ScrollBanner);
				var cur = (BannerText) t.GetField("current", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				var q = (ElementVector<BannerText>) t.GetField("queue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				string s = cur == null ? "" : cur.text;
				for (int i = 0; i < q.size(); i++) s += "|" + q.elementAt(i).text;
				return s;
			});
		}

		static bool MenuHas(int id)
		{
			return Harness.Run(() =>
			{
				if (!CCanvas.MenuScreen.IsActive) return false;
				var rows = Harness.MenuRows();
				for (int i = 0; i < rows.size(); i++) if (rows.elementAt(i).ActionId == id) return true;
				return false;
			});
		}

		static Char Other(RawPlayer two)
		{
			Harness.Until(() => GameScr.charVector.size() > 0, 10, "the second player on the map");
			return Harness.Run(() => { for (int i = 0; i < GameScr.charVector.size(); i++) if (GameScr.charVector.elementAt(i).name == two.Name) return GameScr.charVector.elementAt(i); return null; });
		}

		/// <summary>Holds the pointer on a point past the 800 ms press timeout.</summary>
		static void LongPress(int x, int y)
		{
			Harness.Run(() => Call("onPointerPressed", x, y));
			var until = DateTime.Now.AddMilliseconds(900);
			while (DateTime.Now < until) Harness.Frames(1);
			Harness.Frames(2);
			Harness.Run(() => Call("onPointerReleased", x, y));
			Harness.Frames(3);
		}

		/// <summary>Fire at the targeted player near by: the player-action menu opens (a number key
		/// pressed earlier skips one opening, so a second fire may be needed).</summary>
		static void OpenPlayerMenu()
		{
			Fire();
			if (!Harness.Run(() => CCanvas.MenuScreen.IsActive)) Fire();
			Harness.Until(() => CCanvas.MenuScreen.IsActive, 5, "the player-action menu");
		}

		/// <summary>The second player hits the client's player (op 61) until the condition holds.</summary>
		internal static void HitMeUntil(RawPlayer two, Func<bool> done)
		{
			int me = MyId;
			for (int i = 0; i < 60 && !Harness.Run(done); i++)
			{
				two.Send(61, o => o.writeInt(me));
				System.Threading.Thread.Sleep(60);
			}
			Harness.Until(done, 5, "the hits of the second player");
		}

		static string Said()
		{
			Harness.Until(() => CCanvas.ActiveDialog != null, 10, "a message");
			string text = Harness.Run(() => Harness.DialogText());
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			return text;
		}

		/// <summary>A new player in the game, the camera settled on it.</summary>
		static string Start()
		{
			string name = Harness.NewPlayer();
			Harness.Until(() => GameScr.CameraX == GameScr.SkillTargetX, 5, "the camera on the player");
			return name;
		}

		static int MyId { get { return Harness.Run(() => Me.playerId); } }

		/// <summary>Taps a world object where it is drawn (feet at y, body above).</summary>
		static void TapAt(int x, int y)
		{
			var p = Harness.StillOnScreen(() => new[] { x, y });
			Harness.Tap(p[0], p[1]);
		}

		// ---------------- select a target ----------------

		[Fact]
		public void TargetsAreChosenByTapTheFocusKeyAndThePlayerList()
		{
			Start();
			using (var two = new RawPlayer().Join())
			{
				var other = Other(two);
				// a tap on the NPC, then on the other player, then on nothing changes nothing
				var npc = Harness.Run(() => GameScr.npcVector.elementAt(0));
				TapAt(npc.x, npc.y);
				Assert.True(Harness.Run(() => Me.actNPC == npc && Me.actChar == null));
				TapAt(other.x, other.y);
				Assert.True(Harness.Run(() => Me.actChar == other && Me.actNPC == null));

				// the Focus key (right soft key, F2) goes through the monsters on the screen, nearest first
				WalkTo(1000);
				Living(0); Living(1); Living(2);
				Harness.Key(-7);
				Assert.Equal(1, Harness.Run(() => Me.actBossTD == null ? -1 : Me.actBossTD.index));
				Assert.Null(Harness.Run(() => Me.actChar));
				Harness.Key(-7);
				Assert.Equal(0, Harness.Run(() => Me.actBossTD.index));
				Harness.Key(-7);
				Assert.Equal(2, Harness.Run(() => Me.actBossTD.index));
				Harness.Key(-7);
				Assert.Equal(1, Harness.Run(() => Me.actBossTD.index));
				// the talk row of a boss (151301 -> 119) goes to the focused monster
				Harness.Run(() => GameScr.gI().DispatchCommand(151301, null));
				Harness.Until(() => Harness.DialogText().Contains("khong co gi de noi"), 10, "the answer to 119");
				Harness.Run(() => { CCanvas.ActiveDialog = null; });

				// the Focus box (shown after the second main quest, Char.s > 1): a tap focuses, a long
				// press opens the list of the players on the map; its select key targets the row
				Harness.Run(() => { Me.s = 2; Me.actBossTD = null; });
				var box = Harness.Run(() => new[] { GameScr.eM + 17, GameScr.eN + 17 });
				Harness.Tap(box[0], box[1]);
				Assert.Equal(1, Harness.Run(() => Me.actBossTD == null ? -1 : Me.actBossTD.index));
				LongPress(box[0], box[1]);
				Assert.True(Harness.Run(() => GameScr.HasTarget), "the player list");
				Assert.Equal(14003, Harness.Run(() => CCanvas.curScr.left.ActionId));
				Harness.Run(() => CCanvas.curScr.left.Perform());
				Harness.Frames(2);
				Assert.True(Harness.Run(() => Me.actChar == other && Me.actBossTD == null && !GameScr.HasTarget));
				// on the list again the targeted row offers to drop the target (14002)
				LongPress(box[0], box[1]);
				Assert.Equal(14002, Harness.Run(() => CCanvas.curScr.left.ActionId));
				Harness.Run(() => CCanvas.curScr.left.Perform());
				Harness.Frames(2);
				Assert.Null(Harness.Run(() => Me.actChar));
			}
		}

		// ---------------- attack ----------------

		[Fact]
		public void FireWalksIntoRangeHitsKillsAndTheMonsterComesBack()
		{
			Start();
			Equip();
			WalkTo(770);
			var mob = Living(0);
			Harness.Key(-7);
			Assert.True(Harness.Run(() => Me.actBossTD == mob), "the first monster focused");
			int hpMax = Harness.Run(() => mob.hpmax);
			// out of range: the first fire walks up to the monster
			Fire();
			Assert.NotNull(Harness.Run(() => Me.myMove));
			Harness.Until(() => Me.myMove == null && Me.state == 1, 10, "the player beside the monster");
			Assert.True(Harness.Run(() => Math.Abs(Me.x - mob.x) <= Me.actSkill.RangeX));
			// in range: each fire is a hit (60); the stand-in answers the hp (-1), then the death (-4)
			Fire();
			Harness.Until(() => mob.hp < hpMax, 5, "the hit (-1)");
			// the monster hits back (-3, taken off as its attack lands): the hp drawn is then the
			// stand-in's, as the others get it (-2)
			using (var two = new RawPlayer().Join())
			{
				var hit = two.WaitFor(-2);
				hit.reader().readUnsignedByte(); hit.reader().readInt();
				int hp = hit.reader().readInt();
				Harness.Until(() => Me.hp == hp, 5, "the monster's hit (-3)");
				Harness.Until(() => !mob.pendingAttack, 5, "the monster's attack landed");
				Assert.Equal(hp, Harness.Run(() => Me.hp));
			}
			long exp = Harness.Run(() => Me.h);
			for (int i = 0; i < 20 && Harness.Run(() => !mob.isDying); i++)
			{
				Fire();
				Harness.Frames(8);
			}
			Harness.Until(() => mob.isDying && mob.hp == 0, 5, "the death (-4)");
			Harness.Until(() => Me.h > exp, 5, "the experience (5)");
			// the monster comes back later with full hp (-5)
			Harness.Until(() => mob.state == 5 && !mob.isDying && mob.hp == hpMax, 15, "the respawn (-5)");
		}

		[Fact]
		public void WithoutAWeaponOrMpTheAttackIsRefusedAndTwoQuickFiresArmAutoAttack()
		{
			Start();
			WalkTo(880);
			var mob = Living(0);
			Harness.Key(-7);
			Assert.True(Harness.Run(() => Me.actBossTD == mob));
			// no weapon: the banner, no walk, no hit
			Assert.DoesNotContain(Harness.Run(() => CString.gw), Banner());
			Fire();
			Assert.Contains(Harness.Run(() => CString.gw), Banner());
			Assert.Null(Harness.Run(() => Me.myMove));
			Equip();
			// a skill costing more MP than left: CanUseSkill's banner
			player.Skill costly = Harness.Run(() => Auth.SkillManager.a((short) 10));
			Harness.Run(() => { Me.actSkill = costly; Me.mp = costly.mpUse - 1; });
			Assert.DoesNotContain(Harness.Run(() => CString.dZ), Banner());
			Fire();
			Assert.Contains(Harness.Run(() => CString.dZ), Banner());
			Harness.Run(() => { Me.actSkill = Me.mySkills.elementAt(0); Me.mp = Me.mpmax; });
			// two fires within 800 ms arm auto-attack; the next fire switches it on, and it hits
			// without more keys until the monster dies
			System.Threading.Thread.Sleep(900);
			Harness.Run(() => { Call("onKeyPressed", -5); Call("onKeyReleased", -5); });
			Harness.Frames(1);
			Harness.Run(() => { Call("onKeyPressed", -5); Call("onKeyReleased", -5); });
			Harness.Frames(1);
			Assert.True(Harness.Run(() => GameScr.itemPickupState > 0), "auto-attack armed");
			// (a key pressed during an attack stroke stays held until the stroke ends)
			Harness.Until(() => { if (Me.attackEffect != null) return false; Call("onKeyPressed", -5); Call("onKeyReleased", -5); return true; }, 5, "the stroke over");
			Harness.Frames(1);
			Assert.True(Harness.Run(() => Me.bD2), "auto-attack on");
			Harness.Until(() => mob.isDying, 20, "the monster killed by auto-attack");
		}

		// ---------------- skills ----------------

		[Fact]
		public void TheNumberKeysFireTheirSkillsAndTheSkillPanelPlacesSkillsKeptAtTheServer()
		{
			string user = Harness.Login();
			string name = Harness.CreateChar();
			Harness.EnterGame(name);
			// the number keys saved at the stand-in come with the login (-30/-65 "KSkill")
			Harness.Until(() => GameScr.gI().em[0] != null, 5, "the skill on key 1");
			Assert.Null(Harness.Run(() => GameScr.gI().em[1]));
			Equip();
			WalkTo(900);
			var mob = Living(0);
			Harness.Key(-7);
			int hp = Harness.Run(() => mob.hp);
			// key 2 holds nothing: no skill, no hit; key 1 chooses its skill (op 41) and fires it
			Harness.Run(() => { Me.actSkill = null; });
			Harness.Key('2');
			Assert.Null(Harness.Run(() => Me.actSkill));
			Harness.Key('1');
			Assert.True(Harness.Run(() => Me.actSkill == GameScr.gI().em[0]));
			Harness.Until(() => mob.hp < hp, 5, "the hit of key 1");

			// the skill tab's centre key (11081) puts the skill on the screen's skill bar (110812),
			// which is saved at the server (-30/-67) and comes back at the next login
			Assert.Null(Harness.Run(() => GameScr.SkillList[0]));
			Harness.Run(() => GameScr.gI().DispatchCommand(1100012, null));
			Harness.Run(() => { GameScr.FocusDepth = 1; GameScr.select = 0; GameScr.gI().UpdateSoftKeys(); });
			Assert.Equal(11081, Harness.Run(() => CCanvas.curScr.center.ActionId));
			Harness.Run(() => CCanvas.curScr.center.Perform());
			Harness.PickMenu(110812);
			Assert.True(Harness.Run(() => GameScr.SkillList[0] == Me.mySkills.elementAt(0)));
			Harness.Run(() => GameScr.gI().ClearState());
			Harness.Run(() => { GameScr.SkillList = new player.Skill[5]; });
			Harness.Login(user);
			Harness.EnterGame(name);
			Harness.Until(() => GameScr.SkillList[0] != null && GameScr.SkillList[0].info.id == 0, 5, "the bar from the server (-30/-65 \"OSkill\")");
		}

		// ---------------- player versus player ----------------

		[Fact]
		public void ThePlayerMenuChallengesAndAttacksAndIncomingChallengesAreAnswered()
		{
			Start();
			Equip();
			using (var two = new RawPlayer().Join())
			{
				var other = Other(two);
				int otherId = Harness.Run(() => other.playerId), me = MyId;
				TapAt(other.x, other.y);
				Assert.True(Harness.Run(() => Me.actChar == other));
				// fire at a living player near by: the menu, without the revive entry
				OpenPlayerMenu();
				foreach (int id in new[] { 110391, 110392, 110393, 110394, 110396, 110397 }) Assert.True(MenuHas(id), "menu entry " + id);
				Assert.False(MenuHas(110395));
				// the challenge (65), accepted by the other side (66): fire now hits (61) until the
				// loser is left with 1 HP and the result comes (67, the winner first)
				Harness.PickMenu(110393);
				two.WaitFor(65, match: m => m.reader().readInt() == me);
				two.Send(66, o => o.writeInt(me));
				Harness.Until(() => Me.duelOpponentId == otherId, 5, "the duel (66)");
				for (int i = 0; i < 40 && Harness.Run(() => Me.duelOpponentId == otherId); i++)
				{
					Fire();
					Harness.Frames(6);
				}
				Harness.Until(() => Me.duelOpponentId == -9999, 5, "the end of the duel (67)");
				var result = two.WaitFor(67);
				Assert.Equal(me, result.reader().readInt());
				Assert.Contains(Harness.Run(() => CString.getString(CString.dT, other.name)), Banner());

				// the other side challenges (65): the dialog's accept answers 66, and the other wins
				two.Send(65, o => o.writeInt(me));
				Harness.Until(() => CCanvas.ActiveDialog != null, 5, "the challenge dialog");
				Harness.Run(() => CCanvas.ActiveDialog.LeftCommand.Perform());
				two.WaitFor(66);
				Harness.Until(() => Me.duelOpponentId == otherId, 5, "the duel (66)");
				HitMeUntil(two, () => Me.duelOpponentId == -9999);
				Assert.Equal(1, Harness.Run(() => Me.hp));
				Assert.Contains(Harness.Run(() => CString.getString(CString.dS, other.name)), Banner());

				// "Cừu sát" (68) needs fight mode 3 first: the stand-in refuses it
				TapAt(other.x, other.y);
				OpenPlayerMenu();
				Harness.PickMenu(110394);
				Assert.Contains("cuu sat", Said());
				Assert.Equal(-9999, Harness.Run(() => Me.foeId));
				// the fight mode menu (1100065): mode 3 goes out as -30/-93 and comes back as -30/-92
				Harness.Run(() => GameScr.gI().DispatchCommand(1100065, null));
				Harness.PickMenu(11000653);
				Harness.Until(() => Me.fightMode == 3, 5, "fight mode 3 (-30/-92)");
				OpenPlayerMenu();
				Harness.PickMenu(110394);
				Harness.Until(() => Me.foeId == otherId, 5, "the foe (69)");
				two.WaitFor(68, match: m => m.reader().readInt() == me);
				// the other was left with 1 HP: one hit kills it (-11 to it, 0 to the map), 70 ends it
				Fire();
				two.WaitFor(-11);
				Harness.Until(() => Me.foeId == -9999 && other.hp == 0 && (other.state == 5 || other.state == 14), 5, "the foe dead (0) and the fight over (70)");
			}
		}

		[Fact]
		public void InvitationsToAMatchOrATeamFightAreAcceptedOrRefused()
		{
			Start();
			using (var two = new RawPlayer().Join())
			{
				var other = Other(two);
				int otherId = Harness.Run(() => other.playerId), me = MyId;
				// a team fight (106) refused: the dialog closes, nothing is answered
				two.Send(106, o => o.writeInt(me));
				Harness.Until(() => CCanvas.ActiveDialog != null, 5, "the team fight dialog");
				Harness.Run(() => CCanvas.ActiveDialog.RightCommand.Perform());
				Harness.Frames(3);
				Assert.Null(Harness.Run(() => CCanvas.ActiveDialog));
				Assert.Equal(-9999, Harness.Run(() => Me.duelOpponentId));
				// a match (99) accepted: the answer pairs the two (66)
				two.Send(99, o => o.writeInt(me));
				Harness.Until(() => CCanvas.ActiveDialog != null, 5, "the match dialog");
				Harness.Run(() => CCanvas.ActiveDialog.LeftCommand.Perform());
				var pair = two.WaitFor(66);
				Assert.Equal(otherId, pair.reader().readInt());
				Harness.Until(() => Me.duelOpponentId == otherId, 5, "the match (66)");
			}
		}

		// ---------------- die and revive ----------------

		[Fact]
		public void APlayerKilledGetsTheReviveMenuAndComesBack()
		{
			Start();
			using (var two = new RawPlayer().Join())
			{
				var other = Other(two);
				int me = MyId, hpMax = Harness.Run(() => Me.hpmax);
				// the other player turns on fight mode 3 and attacks (68) until the client's player dies (-11)
				two.Send(-30, o => o.writeByte(3), -93);
				two.Send(68, o => o.writeInt(me));
				Harness.Until(() => Me.actChar == other, 5, "the attacker targeted (68)");
				HitMeUntil(two, () => Me.state == 14);
				Assert.Equal(0, Harness.Run(() => Me.hp));
				// dead: the centre key is the revive command, fire opens its menu
				Assert.Equal(11038, Harness.Run(() => CCanvas.curScr.center.ActionId));
				Fire();
				foreach (int id in new[] { 110381, 110382, 110383 }) Assert.True(MenuHas(id), "menu entry " + id);
				// revive here (-9) costs 1 luong, which a new character lacks
				Harness.PickMenu(110381);
				Assert.Contains("luong", Said());
				Assert.Equal(14, Harness.Run(() => Me.state));
				// back at the map's entrance (-10): full hp (88), seen by the other player too
				Fire();
				Harness.PickMenu(110382);
				Harness.Until(() => Me.hp == hpMax && Me.state == 1, 5, "the revive (88)");
				two.WaitFor(88, match: m => m.reader().readInt() == me);
				Assert.Null(Harness.Run(() => CCanvas.curScr.center));
			}
		}

		[Fact]
		public void TheReviveSkillBringsADeadPlayerBack()
		{
			Start();
			Equip();
			using (var two = new RawPlayer().Join())
			{
				var other = Other(two);
				int otherId = Harness.Run(() => other.playerId);
				// level 2 by the first main quest (the chief, op 29; Ong Do, op 40; the chief again),
				// then the second class from the chief, whose skills include the revive (useType 4)
				WalkTo(750);
				Harness.Run(() => GameService.GetInstance().SendThreeBytesOp29(3, 0, 0));
				WalkTo(130);
				Harness.Run(() => GameService.GetInstance().SendShortOp40(4));
				Harness.Frames(10);
				Harness.Run(() => { CCanvas.MenuScreen.IsActive = false; CCanvas.ActiveDialog = null; });
				WalkTo(750);
				Harness.Run(() => GameService.GetInstance().SendThreeBytesOp29(3, 0, 0));
				Harness.Until(() => Me.level >= 2, 5, "level 2");
				Harness.Run(() => GameService.GetInstance().SendThreeBytesOp29(3, 1, 1));
				Harness.Until(() => Me.mInfo.clazzId == 2, 5, "the second class (-30/115)");
				// the skill tab puts the revive skill on the first free number key (110811)
				int row = Harness.Run(() => { for (int k = 0; k < Me.mInfo.skills.Length; k++) if (Me.mInfo.skills[k].useType == 4) return k; return -1; });
				Harness.Run(() => GameScr.gI().DispatchCommand(1100012, null));
				Harness.Run(() => { GameScr.FocusDepth = 1; GameScr.select = row; GameScr.gI().UpdateSoftKeys(); });
				Harness.Run(() => CCanvas.curScr.center.Perform());
				Harness.PickMenu(110811);
				Assert.Equal(4, Harness.Run(() => GameScr.gI().em[1].info.useType));
				Harness.Run(() => GameScr.gI().ClearState());

				// the client kills the other (fight mode 3, "Cừu sát")
				WalkTo(220);
				Harness.Run(() => GameScr.gI().DispatchCommand(1100065, null));
				Harness.PickMenu(11000653);
				Harness.Until(() => Me.fightMode == 3, 5, "fight mode 3");
				TapAt(other.x, other.y);
				OpenPlayerMenu();
				Harness.PickMenu(110394);
				Harness.Until(() => Me.foeId == otherId, 5, "the foe (69)");
				for (int i = 0; i < 40 && Harness.Run(() => other.hp > 0); i++)
				{
					Fire();
					Harness.Frames(6);
				}
				two.WaitFor(-11);
				Harness.Until(() => other.state == 14, 5, "the other lying dead");
				// key 2 chooses the revive skill (the dead one is no longer targeted); with the dead
				// player targeted, fire opens the menu with the revive entry (110395): -30/-79
				Assert.Null(Harness.Run(() => Me.actChar));
				Harness.Key('2');
				Assert.True(Harness.Run(() => Me.actSkill.info.useType == 4));
				TapAt(other.x, other.y);
				OpenPlayerMenu();
				Harness.PickMenu(110395);
				two.WaitFor(-10);
				Harness.Until(() => other.state == 1 && other.hp > 0, 5, "the other revived (-30/-110)");
			}
		}
	}
}
