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

		/// <summary>The soft key menu (11000), then its entries by dispatcher id.</summary>
		static void MainMenu(params int[] ids)
		{
			Harness.Key(-6);
			foreach (int id in ids)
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
	}
}
