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
	/// <summary>Jobs 30-36: points, skill points, own panels, another player's info, NPCs, quests, server lists.</summary>
	[Collection("Game")]
	public class CharacterTests
	{
		// ---------------- helpers: the menus, dialogs and NPCs as a user meets them ----------------

		static ElementVector<Command> Menu()
		{
			return (ElementVector<Command>) typeof(CommandMenu).GetField("listcmd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CCanvas.MenuScreen);
		}

		/// <summary>Picks the row of the open menu whose caption starts with text, as the menu does when it closes on it.</summary>
		static void Pick(string text)
		{
			Harness.Until(() => CCanvas.MenuScreen.IsActive, 10, "a menu with " + text);
			Harness.Run(() =>
			{
				var l = Menu();
				int row = Enumerable.Range(0, l.size()).FirstOrDefault(i => l.elementAt(i).Caption.StartsWith(text), -1);
				Assert.True(row >= 0, "no row " + text + " in " + string.Join(", ", Enumerable.Range(0, l.size()).Select(i => l.elementAt(i).Caption)));
				CCanvas.MenuScreen.indexRow = row;
				CCanvas.MenuScreen.IsActive = false;
				l.elementAt(row).Perform();
			});
			Harness.Frames(2);
		}

		/// <summary>Picks the row of the open menu that runs dispatcher id.</summary>
		static void PickId(int id)
		{
			Harness.Until(() => CCanvas.MenuScreen.IsActive, 10, "the menu with " + id);
			Harness.Run(() =>
			{
				var l = Menu();
				int row = Enumerable.Range(0, l.size()).First(i => l.elementAt(i).ActionId == id);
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
			foreach (int id in ids) PickId(id);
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
				var b = Npc(tpl).bS2;
				return b == null ? "" : string.Join(" ", (string[]) typeof(effect.ChatEff).GetField("lines", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b));
			});
		}

		/// <summary>Taps the NPC, fire walks to it, fire again talks (op 40); returns when its menu is open.</summary>
		static void Talk(int tpl)
		{
			Harness.Run(() => { CCanvas.MenuScreen.IsActive = false; CCanvas.ActiveDialog = null; });
			var pos = Harness.Run(() => new[] { Npc(tpl).x - GameScr.CameraX, Npc(tpl).y - GameScr.CameraY - 10 });
			if (pos[0] < 10 || pos[0] > 310)
			{
				// off screen: walk there first with the focus on it
				Harness.Run(() => { Char.myChar().actNPC = Npc(tpl); });
				Harness.Key(-5);
				Harness.Until(() => Char.myChar().myMove == null, 30, "the walk to the NPC");
				pos = Harness.Run(() => new[] { Npc(tpl).x - GameScr.CameraX, Npc(tpl).y - GameScr.CameraY - 10 });
			}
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
			Assert.Equal(row, Harness.Run(() => GameScr.cG_Renamed_Field));
		}

		static void Close()
		{
			Harness.Run(() => { CCanvas.ActiveDialog = null; CCanvas.MenuScreen.IsActive = false; GameScr.gI().ClearState(); });
			Harness.Frames(2);
		}

		// ---------------- job 30: potential points ----------------

		[Fact]
		public void PotentialPointsGoToTheTappedRowAsTheReplySays()
		{
			Harness.NewPlayer();
			MainMenu(110001, 1100013);
			Assert.True(Harness.Run(() => GameScr.aQ_Renamed_Field && GameScr.TabIndex == 2 && GameScr.CurrentPlayer == Char.myChar()));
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

		// ---------------- job 31: skill points ----------------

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
			MainMenu(110001, 1100012);
			Assert.True(Harness.Run(() => GameScr.aQ_Renamed_Field && GameScr.TabIndex == 1));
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

		// ---------------- job 32: the own panels ----------------

		[Fact]
		public void TheOwnPanelsOpenFromTheMenuAndTheInfoTabAsksTheServer()
		{
			Harness.NewPlayer();
			Assert.Equal(0, Harness.Run(() => Char.myChar().tanCong));
			System.IO.File.AppendAllText("/tmp/chr_dbg.txt", Harness.Run(() => "\nleft=" + (GameScr.gI().left == null ? "-" : GameScr.gI().left.ActionId + "") + " menu=" + CCanvas.MenuScreen.IsActive + " dlg=" + CCanvas.ActiveDialog + " curScr=" + CCanvas.curScr));
			Harness.Key(-6);
			System.IO.File.AppendAllText("/tmp/chr_dbg.txt", Harness.Run(() => "\nleft=" + (GameScr.gI().left == null ? "-" : GameScr.gI().left.ActionId + "") + " menu=" + CCanvas.MenuScreen.IsActive + " dlg=" + CCanvas.ActiveDialog + " curScr=" + CCanvas.curScr));
			PickId(110001);
			for (int tab = 0; tab < 6; tab++)
			{
				PickId(1100011 + tab);
				int t = tab;
				Assert.True(Harness.Run(() => GameScr.aQ_Renamed_Field && GameScr.TabIndex == t && GameScr.CurrentPlayer == Char.myChar()), "tab " + tab);
				// the info tab asks op 93 for the own character: the reply fills its fighting values
				if (tab == 3) Harness.Until(() => Char.myChar().tanCong == 11 && Char.myChar().level == 1, 10, "the own info (93)");
				// the panel's close key (11060) goes back to the own menu
				Harness.TapCommand(() => GameScr.gI().right);
				Assert.False(Harness.Run(() => GameScr.aQ_Renamed_Field));
			}
		}

		// ---------------- job 33: another player's info ----------------

		[Fact]
		public void AnotherPlayersInfoFromThePlayerMenuAndByName()
		{
			Harness.NewPlayer();
			using (var two = new RawPlayer().Join())
			{
				Harness.Until(() => GameScr.charVector.size() > 0 && GameScr.charVector.elementAt(0).name == two.Name, 10, "the second player");
				var pos = Harness.Run(() => { var c = GameScr.charVector.elementAt(0); return new[] { c.x - GameScr.CameraX, c.y - GameScr.CameraY - 10 }; });
				Harness.Tap(pos[0], pos[1]);
				Assert.True(Harness.Run(() => Char.myChar().actChar != null && Char.myChar().actChar.name == two.Name));
				Harness.Key(-5);
				PickId(110397);
				Harness.Until(() => GameScr.aQ_Renamed_Field && GameScr.CurrentPlayer.name == two.Name && GameScr.TabIndex == 3, 10, "the info panel of " + two.Name);
				Assert.Equal(1, Harness.Run(() => GameScr.CurrentPlayer.level));
				// another player's panel keeps to the tabs 3 to 5: left from 3 goes to 5
				Harness.Key(-3);
				Assert.Equal(5, Harness.Run(() => GameScr.TabIndex));
				Close();
				// by name from a list (1108041): a name that is not online gets the server's answer
				Harness.Run(() => new Command("", 1108041, "Khongco" + two.Name).Perform());
				Assert.Contains("khong truc tuyen", Dialog());
				Harness.Run(() => new Command("", 1108041, two.Name).Perform());
				Harness.Until(() => GameScr.aQ_Renamed_Field && GameScr.CurrentPlayer.name == two.Name, 10, "the info panel again");
			}
		}
	}
}
