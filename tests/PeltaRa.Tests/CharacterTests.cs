using System;
using System.Linq;
using System.Reflection;
using Game3;
using Library;
using model;
using player;
using screen;
using Xunit;
using Char = player.Char;

namespace PeltaRa.Tests
{
	/// <summary>Potential points, skill points, own panels, another player's info, NPCs, quests, server lists.</summary>
	[Collection("Game")]
	public class CharacterTests : IDisposable
	{
		/// <summary>Leaves no menu, dialog, panel or target behind for the next test.</summary>
		public void Dispose()
		{
			Harness.Run(() =>
			{
				CCanvas.MenuScreen.IsActive = false;
				CCanvas.ActiveDialog = null;
				if (CCanvas.curScr is GameScr) GameScr.gI().ClearState();
				Char.myChar().actNPC = null; Char.myChar().actBossTD = null; Char.myChar().actChar = null;
			});
			Harness.Frames(2);
		}

		// ---------------- helpers: the menus, dialogs and NPCs as a user meets them ----------------

		/// <summary>Picks the row of the open menu whose caption starts with text, as the menu does when it closes on it.</summary>
		internal static void Pick(string text)
		{
			Harness.Until(() => CCanvas.MenuScreen.IsActive, 10, "a menu with " + text);
			Harness.Run(() =>
			{
				var l = Harness.MenuRows();
				int row = Enumerable.Range(0, l.size()).FirstOrDefault(i => l.elementAt(i).Caption.StartsWith(text), -1);
				Assert.True(row >= 0, "no row " + text + " in " + string.Join(", ", Enumerable.Range(0, l.size()).Select(i => l.elementAt(i).Caption)));
				CCanvas.MenuScreen.indexRow = row;
				CCanvas.MenuScreen.IsActive = false;
				l.elementAt(row).Perform();
			});
			Harness.Frames(2);
		}

		/// <summary>The left soft key's menu (11000), then its entries by dispatcher id.</summary>
		static void MainMenu(params int[] ids)
		{
			Harness.Key(-6);
			foreach (int id in ids) Harness.PickMenu(id);
		}

		/// <summary>Waits for a message box, returns its text and closes it.</summary>
		static string Dialog()
		{
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.DialogBox, 10, "a message");
			string text = Harness.Run(() => Harness.DialogText());
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			return text;
		}

		static NonPlayerCharacter Npc(int tpl)
		{
			for (int i = 0; i < GameScr.npcVector.size(); i++)
			{
				if (GameScr.npcVector.elementAt(i).myInfo.id == tpl) return GameScr.npcVector.elementAt(i);
			}
			return null;
		}

		/// <summary>What the NPC's speech bubble says now (38/39).</summary>
		static string Said(int tpl)
		{
			return Harness.Run(() =>
			{
				var b = Npc(tpl).chatBubble;
				return b == null ? "" : string.Join(" ", (string[]) typeof(effect.ChatEff).GetField("lines", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b));
			});
		}

		/// <summary>Taps the NPC, fire walks to it, fire again talks (op 40); returns when its menu is open.</summary>
		internal static void Talk(int tpl)
		{
			Harness.Run(() => { CCanvas.MenuScreen.IsActive = false; CCanvas.ActiveDialog = null; });
			var pos = Harness.Run(() => new[] { Npc(tpl).x - GameScr.CameraX, Npc(tpl).y - GameScr.CameraY - 10 });
			if (pos[0] < 10 || pos[0] > 310)
			{
				// off screen: walk there first with the focus on it
				Harness.Run(() => { Char.myChar().actBossTD = null; Char.myChar().actChar = null; Char.myChar().actNPC = Npc(tpl); });
				Harness.Key(-5);
				Harness.Until(() => Char.myChar().myMove == null, 30, "the walk to the NPC");
			}
			pos = Harness.StillOnScreen(() => new int[] { Npc(tpl).x, Npc(tpl).y });
			Harness.Tap(pos[0], pos[1]);
			Assert.True(Harness.Run(() => Char.myChar().actNPC == Npc(tpl)), "the tap did not focus NPC " + tpl);
			if (Harness.Run(() => Math.Abs(Char.myChar().x - Npc(tpl).x) >= 60))
			{
				Harness.Key(-5);
				Harness.Until(() => Char.myChar().myMove == null, 30, "the walk to the NPC");
			}
			Harness.Key(-5);
			Harness.Until(() => CCanvas.MenuScreen.IsActive, 10, "the menu of NPC " + tpl);
		}

		/// <summary>Main quest 0 through its NPCs: take it at the chief, meet Ong Do, report: level 2, 5 points, 1 skill point.</summary>
		static void FirstQuest()
		{
			Talk(3);
			Pick("Nhiem vu");
			Harness.Until(() => Char.myChar().mainNV != null, 10, "the quest (47)");
			Talk(4);
			Harness.Until(() => Char.myChar().mainNV.nvStep == 1, 10, "the next step (48)");
			Talk(3);
			Pick("Nhiem vu");
			Harness.Until(() => Char.myChar().s == 1 && Char.myChar().mainNV == null && Char.myChar().G == 5, 10, "the quest done (49), level 2");
		}

		/// <summary>Taps a row of the points tab: the first tap holds it, a tap on the held row offers one point or many.</summary>
		static void TapRow(int row)
		{
			int[] at = Harness.Run(() => new[] { GameScr.PopupX + 20, GameScr.PopupY + 52 + 16 + (row - 1) * 32 });
			Harness.Tap(at[0], at[1]);
			if (!Harness.Run(() => CCanvas.MenuScreen.IsActive)) Harness.Tap(at[0], at[1]);
			Assert.Equal(row, Harness.Run(() => GameScr.FocusDepth));
		}

		/// <summary>The text of the open input dialog.</summary>
		static string Asked()
		{
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.InputDialog, 10, "the input dialog");
			return Harness.Run(() => string.Join(" ", (string[]) typeof(InputDialog).GetField("Lines", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CCanvas.InputDialog)));
		}

		/// <summary>Types the answer into the open input dialog and taps its OK key.</summary>
		static void Answer(string text)
		{
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.InputDialog, 10, "the input dialog");
			Harness.Type(text);
			Harness.TapCommand(() => CCanvas.InputDialog.CenterCommand);
		}

		static int Xu() { return Harness.Run(() => (int) Char.myChar().xu); }

		/// <summary>Wears the sword, walks to monster index and fires until it dies.</summary>
		internal static void Kill(int index)
		{
			if (Harness.Run(() => Char.myChar().itemBodys[1] == null))
			{
				Harness.Run(() => network.GameService.GetInstance().UseBagPotion(2));
				Harness.Until(() => Char.myChar().itemBodys[1] != null, 10, "the sword worn");
				Close();
			}
			Harness.Until(() => Maps.Boss.getBoss(index).state == 5 && !Maps.Boss.getBoss(index).isDying, 20, "monster " + index + " alive");
			Harness.Run(() => { Char.myChar().actNPC = null; Char.myChar().actBossTD = Maps.Boss.getBoss(index); });
			for (int i = 0; i < 40 && Harness.Run(() => !Maps.Boss.getBoss(index).isDying); i++)
			{
				int hp = Harness.Run(() => Maps.Boss.getBoss(index).hp);
				// fires closer than 800 ms would arm the automatic attack
				System.Threading.Thread.Sleep(850);
				Harness.Key(-5);
				Harness.Until(() => Char.myChar().myMove == null, 10, "the walk to the monster");
				for (int f = 0; f < 40 && Harness.Run(() => Maps.Boss.getBoss(index).hp == hp); f++) Harness.Frames(2);
			}
			Harness.Until(() => Maps.Boss.getBoss(index).isDying, 5, "monster " + index + " dead");
		}

		static void Close()
		{
			Harness.Run(() => { CCanvas.ActiveDialog = null; CCanvas.MenuScreen.IsActive = false; GameScr.gI().ClearState(); });
			Harness.Frames(2);
		}

		// ---------------- potential points ----------------

		[Fact]
		public void PotentialPointsGoToTheTappedRowAsTheReplySays()
		{
			Harness.NewPlayer();
			MainMenu(110001, 1100013);
			Assert.True(Harness.Run(() => GameScr.IsCharPanelOpen && GameScr.TabIndex == 2 && GameScr.CurrentPlayer == Char.myChar()));
			// row 1 (attack), one point: none yet, so the client refuses without asking
			TapRow(1);
			Pick(CString.bb);
			Assert.Contains(CString.ek, Dialog());
			Close();

			FirstQuest();
			MainMenu(110001, 1100013);
			TapRow(1);
			Pick(CString.bb);
			Harness.Until(() => Char.myChar().G == 4 && Char.myChar().ab[0] == 1, 10, "one point in attack (-30/-109)");
			// three into row 3 (HP) by the amount dialog: HP max grows, HP is refilled
			int hpMax = Harness.Run(() => Char.myChar().hpmax);
			TapRow(3);
			Pick(CString.bc);
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.InputDialog, 5, "the amount dialog");
			Harness.Type("3");
			Harness.TapCommand(() => CCanvas.InputDialog.CenterCommand);
			Harness.Until(() => Char.myChar().G == 1 && Char.myChar().ab[2] == 3, 10, "three points in HP");
			Assert.Equal(hpMax + 30, Harness.Run(() => Char.myChar().hpmax));
			Assert.Equal(Harness.Run(() => Char.myChar().hpmax), Harness.Run(() => Char.myChar().hp));
			// more than is left: refused by the client
			TapRow(3);
			Pick(CString.bc);
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.InputDialog, 5, "the amount dialog");
			Harness.Type("2");
			Harness.TapCommand(() => CCanvas.InputDialog.CenterCommand);
			Assert.Contains(CString.ek, Dialog());
			Assert.Equal(1, Harness.Run(() => Char.myChar().G));
		}

		// ---------------- skill points ----------------

		[Fact]
		public void SkillPointsRaiseTheSkillChosenOnTheSkillsTab()
		{
			Harness.NewPlayer();
			FirstQuest();
			// the chief takes the character into a class (its skills at level 1)
			Talk(3);
			Pick("Vao truong");
			Pick("Truong Kiem");
			Harness.Until(() => Char.myChar().mInfo.clazzId == 1 && Char.myChar().mySkills.size() == 2, 10, "the class skills");
			// with the class comes its skill book: used from the bag it teaches the third skill (-30/-102)
			int book = -1;
			Harness.Until(() => (book = Array.FindIndex(Char.myChar().bagItems, it => it != null && it.info.index == 16)) >= 0, 10, "the skill book");
			MainMenu(110001, 1100011);
			Harness.Run(() => { GameScr.select = book; GameScr.FocusDepth = 1; GameScr.gI().DispatchCommand(11022, null); });
			Harness.PickMenu(11026);
			Harness.Until(() => Char.myChar().mySkills.size() == 3 && Char.myChar().bagItems[book] == null, 10, "the skill learnt from the book");
			Close();
			MainMenu(110001, 1100012);
			Assert.True(Harness.Run(() => GameScr.IsCharPanelOpen && GameScr.TabIndex == 1));
			// down enters the tab on its first skill, which offers the upgrade
			Harness.Key(-2);
			Assert.Equal(0, Harness.Run(() => GameScr.select));
			Harness.TapCommand(() => GameScr.gI().left);
			Pick(CString.bb);
			Harness.Until(() => Char.myChar().H == 0 && Char.myChar().a(Char.myChar().mInfo.skills[0]).level == 2, 10, "the skill at level 2 (-30/-125)");
			// none left: the amount dialog is refused by the client
			Harness.TapCommand(() => GameScr.gI().left);
			Pick(CString.bc);
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.InputDialog, 5, "the amount dialog");
			Harness.Type("1");
			Harness.TapCommand(() => CCanvas.InputDialog.CenterCommand);
			Assert.Contains(CString.el, Dialog());
			Assert.Equal(2, Harness.Run(() => Char.myChar().a(Char.myChar().mInfo.skills[0]).level));
		}

		// ---------------- the own panels ----------------

		[Fact]
		public void TheOwnPanelsOpenFromTheMenuAndTheInfoTabAsksTheServer()
		{
			Harness.NewPlayer();
			Assert.Equal(0, Harness.Run(() => Char.myChar().tanCong));
			Harness.Key(-6);
			Harness.PickMenu(110001);
			for (int tab = 0; tab < 6; tab++)
			{
				Harness.PickMenu(1100011 + tab);
				int t = tab;
				Assert.True(Harness.Run(() => GameScr.IsCharPanelOpen && GameScr.TabIndex == t && GameScr.CurrentPlayer == Char.myChar()), "tab " + tab);
				// the info tab asks op 93 for the own character: the reply fills its fighting values
				if (tab == 3) Harness.Until(() => Char.myChar().tanCong == 11 && Char.myChar().level == 1, 10, "the own info (93)");
				// the panel's close key (11060) goes back to the own menu
				Harness.TapCommand(() => GameScr.gI().right);
				Assert.False(Harness.Run(() => GameScr.IsCharPanelOpen));
			}
		}

		// ---------------- another player's info ----------------

		[Fact]
		public void AnotherPlayersInfoFromThePlayerMenuAndByName()
		{
			Harness.NewPlayer();
			using (var two = new RawPlayer().Join())
			{
				Harness.Until(() => GameScr.charVector.size() > 0 && GameScr.charVector.elementAt(0).name == two.Name, 10, "the second player");
				var pos = Harness.StillOnScreen(() => new int[] { GameScr.charVector.elementAt(0).x, GameScr.charVector.elementAt(0).y });
				Harness.Tap(pos[0], pos[1]);
				Assert.True(Harness.Run(() => Char.myChar().actChar != null && Char.myChar().actChar.name == two.Name));
				Harness.Key(-5);
				Harness.PickMenu(110397);
				Harness.Until(() => GameScr.IsCharPanelOpen && GameScr.CurrentPlayer.name == two.Name && GameScr.TabIndex == 3, 10, "the info panel of " + two.Name);
				Assert.Equal(1, Harness.Run(() => GameScr.CurrentPlayer.level));
				// another player's panel keeps to the tabs 3 to 5: left from 3 goes to 5
				Harness.Key(-3);
				Assert.Equal(5, Harness.Run(() => GameScr.TabIndex));
				Close();
				// by name from a list (1108041): a name that is not online gets the server's answer
				Harness.Run(() => new Command("", 1108041, "Khongco" + two.Name).Perform());
				Assert.Contains("khong truc tuyen", Dialog());
				Harness.Run(() => new Command("", 1108041, two.Name).Perform());
				Harness.Until(() => GameScr.IsCharPanelOpen && GameScr.CurrentPlayer.name == two.Name, 10, "the info panel again");
				Close();
			}
		}

		// ---------------- talking to NPCs ----------------

		[Fact]
		public void AnNpcsRowsLeadToItsSpeechZonesAndGiftList()
		{
			Harness.NewPlayer();
			Talk(4);
			Assert.Contains("Ong Do", Said(4));
			// a row with options (39): the chosen option comes back as op 29 and gets its answer (38)
			Pick("Hoi chuyen");
			Pick("Ve quai vat");
			Harness.Until(() => Said(4).Contains("con quai") || Said(4).Contains("khong con"), 10, "the answer about the monsters");
			// the zones (36)
			Talk(4);
			Pick("Doi khu");
			Harness.Until(() => GameScr.IsAwaitingReply && GameScr.ReceivedValues.Length == 10, 10, "the zone list");
			Close();
			// the gift list (34): the choice goes back with op 34, once per character
			int yen = Harness.Run(() => (int) Char.myChar().yen);
			Talk(4);
			Pick("Phan thuong");
			Pick("200 yen");
			Assert.Contains("200 yen", Dialog());
			Assert.Equal(yen + 200, Harness.Run(() => (int) Char.myChar().yen));
			Talk(4);
			Pick("Phan thuong");
			Pick("3 ");
			Assert.Contains("da nhan", Dialog());
			Assert.Equal(yen + 200, Harness.Run(() => (int) Char.myChar().yen));
		}

		[Fact]
		public void AnNpcsQuestionsAndTeleportTakeTheAnswers()
		{
			Harness.NewPlayer();
			int xu = Xu();
			// the puzzle (92): its answer goes back with op 92
			Talk(4);
			Pick("Do vui");
			var nums = System.Text.RegularExpressions.Regex.Matches(Asked(), "[0-9]+");
			Answer((int.Parse(nums[0].Value) * int.Parse(nums[1].Value)).ToString());
			Harness.Until(() => Said(4).Contains("Dung roi"), 10, "the right answer");
			Harness.Until(() => Char.myChar().xu == xu + 50, 5, "the 50 xu");
			Talk(4);
			Pick("Do vui");
			Asked();
			Answer("0");
			Harness.Until(() => Said(4).Contains("Sai roi"), 10, "the wrong answer");
			// the riddle (-28/-97): the answer goes back with its id
			Talk(4);
			Pick("Cau do");
			Asked();
			Answer("Lang Tre");
			Harness.Until(() => Said(4).Contains("Dung roi") && Char.myChar().xu == xu + 100, 10, "the riddle answered");
			Close();
			// the teleport: a row with choices, then the confirmation (107) and op 107
			Talk(4);
			Pick("Dich chuyen");
			Pick("Nui Da");
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.DialogBox, 10, "the confirmation");
			Assert.Contains("Nui Da", Harness.Run(() => Harness.DialogText()));
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => Maps.TileMap.mapID == 10 && !CCanvas.IsPaused && Char.myChar().xu == xu + 50, 15, "Nui Da, 50 xu paid");
		}

		// ---------------- quests ----------------

		[Fact]
		public void TheMainQuestIsTakenDoneAndReportedThroughItsNpcs()
		{
			Harness.NewPlayer();
			int xu = Xu();
			// no quest yet: the list tells whom to see (the quest tables bn3/bo)
			Harness.Run(() => new Command("", 1100032).Perform());
			Assert.True(Harness.Run(() => GameScr.IsQuestPanelOpen && GameScr.TabIndex == 0 && Char.myChar().mainNV == null));
			Assert.Equal(3, Harness.Run(() => (int) GameScr.GetNextStepCodeSafe()));
			Assert.Equal(8, Harness.Run(() => (int) GameScr.GetNextStepCode()));
			Harness.TapCommand(() => GameScr.gI().center);
			Assert.Equal(1, Harness.Run(() => GameScr.TabIndex));
			Close();
			Talk(3);
			Pick("Nhiem vu");
			Harness.Until(() => Char.myChar().mainNV != null && Char.myChar().mainNV.nvStep == 0, 10, "the quest (47)");
			Assert.Equal(4, Harness.Run(() => (int) GameScr.GetNextStepCodeSafe()));
			// reporting too early only gets the step named
			Talk(3);
			Pick("Nhiem vu");
			Harness.Until(() => Said(3).Contains("Gap Ong Do"), 10, "the step named");
			Talk(4);
			Harness.Until(() => Char.myChar().mainNV.nvStep == 1, 10, "the next step (48)");
			Talk(3);
			Pick("Nhiem vu");
			Harness.Until(() => Char.myChar().s == 1 && Char.myChar().mainNV == null, 10, "the quest done (49)");
			Harness.Until(() => Char.myChar().level == 2 && Char.myChar().xu == xu + 200, 10, "the reward");
			// the next one counts the kills (50) and moves on by itself (48)
			Talk(3);
			Pick("Nhiem vu");
			Harness.Until(() => Char.myChar().mainNV != null && Char.myChar().mainNV.require[0] == 5, 10, "the second quest");
			Kill(0);
			Harness.Until(() => Char.myChar().mainNV.numHas == 1, 10, "one kill counted (50)");
		}

		[Fact]
		public void SideQuestsAreTakenCountedAndDroppedAtBaTin()
		{
			Harness.NewPlayer();
			// Ba Tin sends her rows herself (109)
			Talk(5);
			Pick("Nhiem vu phu");
			Pick("Diet 3 Tho trang");
			Harness.Until(() => Char.myChar().nvPhus.size() == 1 && Char.myChar().nvPhus.elementAt(0).bossID == 0, 10, "the side quest (96)");
			Kill(2);
			Harness.Until(() => Char.myChar().nvPhus.elementAt(0).num == 1, 10, "one kill counted (97)");
			// not done yet: handing it in only gets the count
			Talk(5);
			Pick("Nhiem vu phu");
			Pick("Tra");
			Harness.Until(() => Said(5).Contains("1/3"), 10, "the count");
			Talk(5);
			Pick("Nhiem vu phu");
			Pick("Huy");
			Harness.Until(() => Char.myChar().nvPhus.size() == 0, 10, "the side quest dropped (98)");
		}

		// ---------------- server lists and dialogs ----------------

		[Fact]
		public void BaTinsListsAndRewardDialogs()
		{
			string name = Harness.NewPlayer();
			// the ranking (121)
			Talk(5);
			Pick("Xep hang");
			Harness.Until(() => GameScr.IsTransitioning && GameScr.Entries.size() > 0, 10, "the ranking");
			// the ten with the most experience, shown with their level
			int[] levels = Harness.Run(() => Enumerable.Range(0, GameScr.Entries.size()).Select(i => ((Auth.ChatLine) GameScr.Entries.elementAt(i)).number).ToArray());
			Assert.InRange(levels.Length, 1, 10);
			Assert.All(levels, l => Assert.True(l >= 1));
			Close();
			// the duels running (100): none
			Talk(5);
			Pick("Loi dai");
			Harness.Until(() => GameScr.IsDuelListOpen, 10, "the duel list");
			Assert.Equal(0, Harness.Run(() => GameScr.Entries.size()));
			Close();
			// the challenge (-28/-83): nothing yet, so no reward key
			Talk(5);
			Pick("Thu thach");
			Harness.Until(() => GameScr.DialogVisible && GameScr.gI().ChatLines.elementAt(0).Contains(CString.gi), 10, "the empty challenge");
			Assert.Null(Harness.Run(() => GameScr.gI().left));
			Close();
			// the level gift (-28/-80): at level 1 no key; at level 2 the key (2000) claims it (-28/-79)
			Talk(5);
			Pick("Qua cap do");
			Harness.Frames(10);
			Assert.False(Harness.Run(() => GameScr.gI().left != null && GameScr.gI().left.ActionId == 2000));
			Close();
			FirstQuest();
			int xu = Xu();
			Talk(5);
			Pick("Qua cap do");
			Harness.Until(() => GameScr.gI().left != null && GameScr.gI().left.ActionId == 2000, 10, "the claim key");
			Harness.TapCommand(() => GameScr.gI().left);
			Assert.Contains("1000 xu", Dialog());
			Assert.Equal(xu + 1000, Xu());
			Harness.Run(() => new Command("", 2000).Perform());
			Assert.Contains("da nhan", Dialog());
		}
	}
}
