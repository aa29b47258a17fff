using System;
using System.Linq;
using Game3;
using Library;
using model;
using network;
using player;
using screen;
using Xunit;
using Char = player.Char;

namespace PeltaRa.Tests
{
	/// <summary>
	/// Account safety and payment prompts, local settings, automatic play, log out,
	/// against the stand-in (stubs/Handlers.Safety.cs).
	/// </summary>
	[Collection("Game")]
	public class SafetyTests
	{
		static void Do(int id, object p = null) { Harness.Run(() => GameScr.gI().DispatchCommand(id, p)); Harness.Frames(2); }
		static void Center() { Harness.Run(() => CCanvas.ActiveDialog.CenterCommand.Perform()); Harness.Frames(2); }
		static void WaitSay(string text) { Harness.Until(() => Harness.DialogText().Contains(text), 10, "the message " + text); Harness.Run(() => { CCanvas.ActiveDialog = null; }); }
		static int Role() { return Harness.Run(() => GameScr.TradeRole); }

		// The seven verification fields as the form sends them (op 123), answered "thanh cong".
		static void Verify()
		{
			Harness.Run(() => GameService.GetInstance().SendSevenStringsOp123(AccountData.fa, AccountData.fb, "pw2nd", "123456789", "Ha Noi", "Nguyen Van A", "01/01/2020"));
			WaitSay("thanh cong");
		}

		[Fact]
		public void Job45_VerificationForm()
		{
			Harness.NewPlayer();
			// Setting an account code on an account that is not verified brings the server's demand.
			Do(11000671);
			Harness.Type("123456");
			Center();
			Harness.Until(() => CCanvas.curScr is SecondaryScreen && CCanvas.ShowSecondaryInfo, 10, "the verification screen");
			Assert.Null(Harness.Run(() => CCanvas.curScr.right));
			// an empty field is named and nothing is sent; a wrong password is refused by the server
			Harness.Run(() => CCanvas.curScr.center.Perform());
			Assert.Contains("Bạn chưa nhập", Harness.Run(() => Harness.DialogText()));
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			string[] values = { Harness.Run(() => AccountData.fa), "wrong", "pw2nd", "123456789", "Ha Noi", "Nguyen Van A", "01/01/2020" };
			for (int i = 0; i < values.Length; i++)
			{
				Harness.Type(values[i], 40);
				Harness.Key(-2);
			}
			Harness.Run(() => CCanvas.curScr.center.Perform());
			WaitSay("Sai ten tai khoan");
			Assert.True(Harness.Run(() => CCanvas.curScr is SecondaryScreen));
			Harness.Key(-2);
			Harness.Type("pw123", 40);
			Harness.Run(() => CCanvas.curScr.center.Perform());
			Harness.Until(() => CCanvas.curScr is GameScr && !CCanvas.ShowSecondaryInfo, 10, "the game back after the verification");
			// the menu opens the form too, with a way back
			Do(1100181);
			Assert.True(Harness.Run(() => CCanvas.curScr is SecondaryScreen && CCanvas.curScr.right != null));
			Harness.Run(() => CCanvas.curScr.right.Perform());
			Assert.True(Harness.Run(() => CCanvas.curScr is GameScr));
		}

		[Fact]
		public void Job43_AccountCode()
		{
			Harness.NewPlayer();
			Verify();
			Assert.Equal(0, Role());
			Do(1100067);
			Assert.True(Harness.Run(() => CCanvas.MenuScreen.IsActive));
			Harness.Run(() => { CCanvas.MenuScreen.IsActive = false; });
			// a short code is refused by the form and not sent
			Do(11000671);
			Assert.Equal(6, Harness.Run(() => CCanvas.InputDialog.Field.MaxTextLength));
			Harness.Type("12345");
			Center();
			Assert.Equal(CString.gL, Harness.Run(() => Harness.DialogText()));
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			Do(11000671);
			Harness.Type("123456");
			Center();
			WaitSay("Da tao");
			Assert.Equal(2, Role());
			// change: a wrong old code is refused, the right one changes it
			Do(11000674);
			Harness.Type("111111");
			Harness.Key(-2);
			Harness.Type("654321");
			Center();
			WaitSay("Sai ma bao ve cu");
			Do(11000674);
			Harness.Type("123456");
			Harness.Key(-2);
			Harness.Type("654321");
			Center();
			WaitSay("Da doi");
			// remove: asked again in a confirmation, then the code is gone
			Do(11000673);
			Harness.Type("123456");
			Center();
			Harness.Run(() => CCanvas.ActiveDialog.LeftCommand.Perform());
			WaitSay("Sai ma bao ve");
			Do(11000673);
			Harness.Type("654321");
			Center();
			Harness.Run(() => CCanvas.ActiveDialog.LeftCommand.Perform());
			WaitSay("Da huy");
			Assert.Equal(0, Role());
		}

		[Fact]
		public void AccountCode_ChangeNeedsTwoLongCodes_RemoveNeedsDigits()
		{
			Harness.NewPlayer();
			Harness.Run(() =>
			{
				CCanvas.TextDialog.FirstField.Text = "12345";
				CCanvas.TextDialog.SecondField.Text = "654321";
				CCanvas.instance.perform(88838, null);
			});
			Assert.Equal(CString.gL, Harness.Run(() => Harness.DialogText()));
			Harness.Run(() =>
			{
				CCanvas.TextDialog.FirstField.Text = "012345";
				CCanvas.TextDialog.SecondField.Text = "654321";
				CCanvas.instance.perform(88838, null);
			});
			Assert.Equal(CString.gN, Harness.Run(() => Harness.DialogText()));
			Harness.Run(() => { CCanvas.ActiveDialog = null; CCanvas.InputDialog.Field.Text = "12a"; CCanvas.instance.perform(88839, null); });
			Assert.Null(Harness.Run(() => CCanvas.ActiveDialog));
		}

		[Fact]
		public void Job44_ServerCodeCheck()
		{
			Harness.NewPlayer();
			int y = Harness.Run(() => Char.myChar().y);
			Harness.Run(() => GameService.GetInstance().moveTo(1000, y));
			Harness.Run(() => GameScr.gI().ClearState());
			Harness.Frames(3);
			// the stand-in asks after ten kills (its monsters come back after 8 s)
			for (int i = 0; i < 250 && !Harness.Run(() => Char.myChar().maAm); i++)
			{
				Harness.Run(() => GameService.GetInstance().SendHitBosses(GameScr.bosses, new ElementVector<Char>(), 1));
				Harness.Frames(5);
			}
			Harness.Until(() => Char.myChar().maAm && GameScr.MaImage != null, 10, "the code check");
			int[] code = Harness.Run(() => ReadMa(GameScr.MaImage));
			try
			{
				// a wrong sequence leaves the check on; the buffer keeps the last six inputs
				foreach (int v in code) MaTap((v + 1) % 3);
				Harness.Frames(10);
				Assert.True(Harness.Run(() => Char.myChar().maAm));
				Assert.Equal(code.Select(v => (sbyte)((v + 1) % 3)).ToArray(), Harness.Run(() => GameScr.gI().MagicCodeBuffer));
				foreach (int v in code) MaTap(v);
				Harness.Until(() => !Char.myChar().maAm, 10, "the check to end");
				WaitSay("thanh cong");
			}
			finally
			{
				Harness.Run(() => { Char.myChar().maAm = false; });
			}
		}

		// The on-screen buttons that answer the check: left (0), jump (1), right (2).
		static void MaTap(int v)
		{
			var p = Harness.Run(() =>
			{
				int lx = (int)typeof(GameScr).GetField("layoutIndex", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
				return v == 0 ? new[] { GameScr.ey + 17, GameScr.ez + 17 } : v == 1 ? new[] { lx + 17, GameScr.eH + 17 } : new[] { GameScr.eC + 15, GameScr.PendingDelay + 17 };
			});
			Harness.Tap(p[0], p[1]);
		}

		// The code image: cells of 12 px, a right arrow fills the cell's top-left inner pixel, a left
		// arrow only the middle of its left column, an up arrow neither.
		static int[] ReadMa(javax.microedition.lcdui.Image img)
		{
			int n = img.Width / 12;
			var code = new int[n];
			var px = new int[1];
			Func<int, int, bool> on = (x, yy) => { img.getRGB(px, 0, 1, x, yy, 1, 1); return (px[0] & 0xFF) + ((px[0] >> 8) & 0xFF) + ((px[0] >> 16) & 0xFF) > 0x180; };
			for (int k = 0; k < n; k++) code[k] = on(k * 12 + 2, 2) ? 2 : on(k * 12 + 2, 5) ? 0 : 1;
			return code;
		}

		[Fact]
		public void Job46_CardForm_Offers_NothingCredited()
		{
			Harness.NewPlayer();
			var money = Harness.Run(() => new[] { Char.myChar().xu, Char.myChar().yen, Char.myChar().luong });
			Do(12008);
			Assert.True(Harness.Run(() => CCanvas.MenuScreen.IsActive));
			Harness.Run(() => { CCanvas.MenuScreen.IsActive = false; });
			// empty fields: the server sends its own card form back
			Do(12007);
			Assert.Equal(120072, Harness.Run(() => CCanvas.ActiveDialog.CenterCommand.ActionId));
			Center();
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.TextDialog && CCanvas.TextDialog.CenterCommand.ActionId == 88816, 10, "the server's card form");
			// a card: unpaid, the SMS offer, whose send goes nowhere
			Harness.Type("1234567");
			Harness.Key(-2);
			Harness.Type("7654321");
			Center();
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.DialogBox && CCanvas.DialogBox.LeftCommand != null && CCanvas.DialogBox.LeftCommand.ActionId == 8883, 10, "the SMS offer");
			Assert.Contains("chua duoc thanh toan", Harness.Run(() => Harness.DialogText()));
			Harness.Run(() => CCanvas.DialogBox.LeftCommand.Perform());
			Assert.Null(Harness.Run(() => CCanvas.ActiveDialog));
			// a code that is not digits: the web offer, whose link the client ignores
			Do(12008);
			Harness.PickMenu(120081);
			Harness.Type("1234567");
			Harness.Key(-2);
			Harness.Type("abc");
			Center();
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.DialogBox && CCanvas.DialogBox.LeftCommand != null && CCanvas.DialogBox.LeftCommand.ActionId == 8881, 10, "the web offer");
			Harness.Run(() => CCanvas.DialogBox.LeftCommand.Perform());
			Harness.Frames(20);
			Assert.Null(Harness.Run(() => CCanvas.ActiveDialog));
			Assert.Equal(money, Harness.Run(() => new[] { Char.myChar().xu, Char.myChar().yen, Char.myChar().luong }));
		}

		[Fact]
		public void Job47_LocalSettings()
		{
			Harness.NewPlayer();
			int bounds = Harness.Run(() => Rms.loadRMSInt("bounds"));
			bool sound = Harness.Run(() => Music.isSound);
			try
			{
				Harness.Run(() => new Command(CString.R, LoginScr.b(), 1004, null).Perform());
				Assert.True(Harness.Run(() => CCanvas.curScr is LoginScr));
				Center0();
				Assert.Equal(bounds % 3 + 1, Harness.Run(() => Rms.loadRMSInt("bounds")));
				Assert.Contains(new[] { "480x320", "640x480", "1024x768" }[bounds % 3], Harness.Run(() => Harness.DialogText()));
				Harness.Run(() => { CCanvas.ActiveDialog = null; });
				Harness.Key(-2);
				Center0();
				Assert.Equal(!sound, Harness.Run(() => Music.isSound));
				Harness.Run(() => CCanvas.curScr.right.Perform());
				Assert.True(Harness.Run(() => CCanvas.curScr is GameScr));
			}
			finally
			{
				Harness.Run(() => { Rms.saveRMSInt("bounds", bounds); Music.isSound = sound; });
			}
		}

		static void Center0() { Harness.Run(() => CCanvas.curScr.center.Perform()); Harness.Frames(2); }

		// The options panel from the village chief's "Tu dong" row (type 40).
		static void Options()
		{
			if (Harness.Run(() => GameScr.IsNetworkBusy)) return;
			int y = Harness.Run(() => Char.myChar().y);
			Harness.Run(() => GameService.GetInstance().moveTo(750, y));
			Harness.Run(() => GameService.GetInstance().SendThreeBytesOp29(3, 3, 0));
			Harness.Until(() => GameScr.IsNetworkBusy, 10, "the auto play options");
			Harness.Frames(2);
		}

		// A tap on a row, then the panel's Choose key switches it.
		static void SwitchOption(int row)
		{
			Options();
			// drag the list up until the row stands inside it
			Func<int> at = () => Harness.Run(() => GameScr.ContentY + row * 30 + 15 - GameScr.Scroller.ScrollOffset);
			while (at() > 170) Harness.Drag(120, 180, 60);
			while (at() < 60) Harness.Drag(120, 60, 180);
			Harness.Tap(120, at());
			Assert.Equal(row, Harness.Run(() => GameScr.CursorRow));
			Harness.TapCommand(() => GameScr.gI().left);
		}

		// A cell of the pick-up list (type 46) on either tab.
		static void TapCell(int i)
		{
			Harness.Tap(Harness.Run(() => GameScr.ContentX + i % GameScr.Columns * GameScr.CellSize + GameScr.CellSize / 2), Harness.Run(() => GameScr.ContentY + i / GameScr.Columns * GameScr.CellSize + GameScr.CellSize / 2));
		}

		[Fact]
		public void Job48_AutoPanelAndPickupList()
		{
			Harness.NewPlayer();
			int me = Harness.Run(() => Char.myChar().playerId);
			try
			{
				// HP falls: a duel lost down to 1 HP
				using (var two = new RawPlayer().Join())
				{
					two.Send(65, o => o.writeInt(me));
					Harness.Until(() => CCanvas.ActiveDialog != null, 5, "the challenge dialog");
					Harness.Run(() => CCanvas.ActiveDialog.LeftCommand.Perform());
					Harness.Until(() => Char.myChar().duelOpponentId != -9999, 5, "the duel (66)");
					CombatTests.HitMeUntil(two, () => Char.myChar().duelOpponentId == -9999);
				}
				Assert.Equal(1, Harness.Run(() => Char.myChar().hp));
				// automatic MP and HP on by taps, MP off again by the keys (down, Choose); then
				// automatic play ("auto" in the chat) drinks an HP potion of the bag
				SwitchOption(1);
				SwitchOption(0);
				Assert.True(Harness.Run(() => Char.tuDungMP && Char.tuDungHP));
				Harness.Key(-2);
				Assert.Equal(1, Harness.Run(() => GameScr.CursorRow));
				Harness.TapCommand(() => GameScr.gI().left);
				Assert.False(Harness.Run(() => Char.tuDungMP));
				Harness.Run(() => { GameScr.gI().ClearState(); GameScr.gI().SendChat("auto", CString.gC[0]); });
				Harness.Until(() => Char.myChar().hp > 1 && Char.myChar().bagItems[0].numb == 4, 10, "the HP potion drunk");
				Harness.Run(() => { AutoMNG.Instance.end(); GameScr.gI().ClearState(); });
				// the pick-up list: its tab arrows and cells by tap, the keys they give
				Harness.Run(() => GameService.GetInstance().SendThreeBytesOp29(3, 3, 1));
				Harness.Until(() => GameScr.IsCommandOpen, 10, "the pick-up list");
				Harness.Frames(2);
				int arrowX = Harness.Run(() => GameScr.ButtonBaseX), arrowY = Harness.Run(() => GameScr.PopupY + 16);
				Harness.Tap(arrowX + 40, arrowY);
				Assert.Equal(1, Harness.Run(() => GameScr.TabIndex));
				short tpl = Harness.Run(() => Char.myChar().bagItems[0].info.index);
				TapCell(0);
				Harness.TapCommand(() => GameScr.gI().left);
				Harness.TapCommand(() => GameScr.gI().left);
				Assert.Equal(1, Harness.Run(() => AutoMNG.itemNhat.Count(v => v == tpl)));
				int slot = Harness.Run(() => Array.IndexOf(AutoMNG.itemNhat, tpl));
				Harness.Tap(arrowX - 50, arrowY);
				Assert.Equal(0, Harness.Run(() => GameScr.TabIndex));
				TapCell(slot);
				Harness.TapCommand(() => GameScr.gI().left);
				Assert.DoesNotContain(tpl, Harness.Run(() => AutoMNG.itemNhat));
			}
			finally
			{
				Harness.Run(() => { AutoMNG.Instance.end(); GameScr.gI().ClearState(); Char.tuDungHP = Char.tuDungMP = false; });
			}
		}

		[Fact]
		public void AutoOptions_LockedCodeRefusesPotions_PickupFlagsExclude()
		{
			Harness.Start();
			Harness.Run(() =>
			{
				int role = GameScr.TradeRole;
				try
				{
					GameScr.TradeRole = 1;
					GameScr.CursorRow = 0;
					GameScr.gI().DispatchCommand(1510, null);
					Assert.False(Char.tuDungHP);
					GameScr.CursorRow = 5;
					GameScr.gI().DispatchCommand(1510, null);
					Assert.True(Char.nhatYen);
					GameScr.CursorRow = 11;
					GameScr.gI().DispatchCommand(1510, null);
					Assert.True(Char.koNhat);
					Assert.False(Char.nhatYen);
				}
				finally
				{
					GameScr.TradeRole = role;
					Char.koNhat = Char.nhatYen = false;
				}
			});
		}

		[Fact]
		public void Job49_ReconnectLogoutExit()
		{
			string name = Harness.NewPlayer();
			try
			{
				// a dropped connection (the socket goes, the session still counts as connected) with
				// automatic reconnect: logs in again, enters with the same character
				SwitchOption(16);
				Assert.True(Harness.Run(() => Char.autoReconnect));
				Harness.Run(() => { GameScr.gI().ClearState(); Session_ME.GetInstance().socket.close(); });
				Harness.Until(() => !(CCanvas.curScr is GameScr), 10, "the drop");
				Harness.Until(() => CCanvas.curScr is GameScr && Char.myChar().name == name && !CCanvas.IsPaused, 30, "the reconnect with " + name);
			}
			finally
			{
				Harness.Run(() => { Char.autoReconnect = false; });
			}
			// log out through the menu: confirmation, then the login screen
			Do(110004);
			Do(1100041);
			Harness.Until(() => CCanvas.curScr is AccountData, 10, "the login screen after log out");
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			// the exit handler's clean-up
			Harness.Run(() => { Rms.saveRMSInt("inUse", 1); AutoMNG.currAuto = new Auto(); Harness.Game.exitHandler(null, EventArgs.Empty); });
			Assert.True(Harness.Run(() => Rms.loadRMSInt("inUse") < 0 && AutoMNG.currAuto == null));
		}
	}
}
