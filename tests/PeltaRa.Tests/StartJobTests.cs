/*
 * Drives the client through its start-up screens the way a player would: choosing a language,
 * logging in, account forms, play now, creating a character and entering the map. Every step goes
 * through Harness, which runs code on the game side (Run), simulates taps, keys and typing, and
 * polls with Until for a condition within a number of seconds. The tests share one client and its
 * stored records through the "Game" collection, so each begins by bringing the client back to the
 * login screen. Some tests change stored records or settings and restore them before they end.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Game3;
using Library;
using model;
using network;
using screen;
using Xunit;

namespace PeltaRa.Tests
{
	/// <summary>Language, log in, account messages, create, select and enter, through the client's screens.</summary>
	[Collection("Game")]
	public class StartJobTests
	{
		/// <summary>
		/// Counts the lines in the client log that begin with "GET UPDATE_"; the tests compare the
		/// count before and after a login to see how many update requests the login sent.
		/// </summary>
		static int Updates()
		{
			return Harness.ClientLog.Split('\n').Count(l => l.StartsWith("GET UPDATE_"));
		}

		[Fact]
		public void Job1_ChoosingALanguageSavesItSwitchesTheTextsAndWipesTheData()
		{
			Harness.ToLoginScreen();
			// With the saved language record deleted, the splash screen has to lead to the
			// language screen and not the login screen.
			Run(() => { Rms.deleteRMS("indLanguage"); new SplashScr().show(); });
			Harness.Until(() => CCanvas.curScr is LanguageScreen, 10, "the language screen on a start with no language saved");
			Assert.True(Harness.Run(() => File.Exists("Data/data")), "the downloaded data should be stored before the choice");
			// The asserts that follow show this tap picks language 1, whose login caption is "Log
			// in".
			Harness.Tap(160, 124);
			Harness.Until(() => CCanvas.curScr is AccountData, 5, "the login screen");
			Assert.Equal(1, Harness.Run(() => Rms.loadRMSInt("indLanguage")));
			Assert.Equal("Log in", Harness.Run(() => CCanvas.curScr.center.Caption));
			// Choosing a language must delete both stored data records, so the next login
			// downloads them again.
			Assert.False(Harness.Run(() => File.Exists("Data/data") || File.Exists("Data/skillVersion")), "the choice wipes the data records");

			// The next start reads the saved choice before any screen is built.
			Run(() => { CString.isLanguage = 0; CString.init(); typeof(CCanvas).GetMethod("load", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Harness.Game, null); });
			Assert.Equal("Exit", Harness.Run(() => CString.BACK));
			Run(() => { AccountData.fa = null; new SplashScr().show(); });
			Harness.Until(() => CCanvas.curScr is AccountData, 10, "a second start to skip the language screen");

			// Switching back through the server screen puts the texts back to language 0, which
			// the wait on LoginText checks.
			Run(() => CCanvas.ServerScreen.show());
			Harness.Tap(160, 89);
			Harness.Until(() => CCanvas.curScr is AccountData && CString.LoginText == "Đăng nhập", 5, "the switch back to Vietnamese");
		}

		[Fact]
		public void Job2_LoginShowsTheListAndASecondStartFillsInTheAccountAndAsksNoData()
		{
			// A fresh client: no stored data, versions 0, so it asks for every blob and stores it.
			Harness.ToLoginScreen();
			// With every record cleared and all four versions at 0, the login has to request and
			// store each of the four blobs.
			Run(() => { Rms.clearAll(); GameScr.DataVersion = GameScr.MapVersion = GameScr.SkillVersion = GameScr.ItemVersion = 0; });
			int before = Updates();
			string user = Harness.Login(null, "secret1");
			// Four blobs, so exactly four more update requests.
			Assert.Equal(before + 4, Updates());
			Assert.True(Harness.Run(() => new[] { "data", "map", "skill", "item" }.All(r => Rms.loadRMS(r) != null && Rms.loadRMS(r + "Version")[0] > 0)));

			// A second start: the saved account is filled in and the same versions ask for nothing.
			Run(() => { Session_ME.GetInstance().close(); CCanvas.instance.ReturnToCharSelect(); AccountData.fa = null; CCanvas.LoadingScreen.show(); });
			Assert.Equal(user, Harness.Run(() => Rms.loadRMSString("acc")));
			Assert.Equal(user, Harness.Run(() => AccountData.fa));
			before = Updates();
			Harness.TapCommand(() => CCanvas.curScr.center);
			Harness.Until(() => CCanvas.curScr is ChoseCharScr || CCanvas.curScr is CreateCharScr, 10, "the list on the second login");
			Harness.Frames(10);
			// The stored versions already match, so this login adds no update requests.
			Assert.Equal(before, Updates());
		}

		[Fact]
		public void Job2_RefusalsWrongPasswordAndNoServer()
		{
			string user = Harness.Login(null, "right1");

			Harness.ToLoginScreen();
			Harness.Type(user, 40);
			// Key -2 moves input to the next field of the form, here from the name to the
			// password.
			Harness.Key(-2);
			Harness.Type("wrong1", 40);
			Harness.TapCommand(() => CCanvas.curScr.center);
			Harness.Until(() => Harness.DialogText() == "Sai mat khau.", 10, "the server's refusal");
			Assert.True(Harness.Run(() => CCanvas.curScr is AccountData));

			string saved = GameMidlet.ServerOverride;
			try
			{
				Harness.ToLoginScreen();
				// Nothing is expected to answer on port 1, so the next login should fail to
				// connect.
				Run(() => { Session_ME.GetInstance().close(); GameMidlet.ServerOverride = "127.0.0.1:1"; });
				// the closed session may still be winding down (its reader returns to this screen): a
				// tap then starts nothing, as on a phone
				Harness.Frames(30);
				Harness.Until(() => CCanvas.curScr is AccountData && CCanvas.ActiveDialog == null, 5, "the login screen after the close");
				bool shown = false;
				// Up to three taps, each polled for up to 5 seconds for the connection-failed text
				// (CString.bC), in case a tap is swallowed.
				for (int tries = 0; tries < 3 && !shown; tries++)
				{
					Harness.TapCommand(() => CCanvas.curScr.center);
					var watch = System.Diagnostics.Stopwatch.StartNew();
					// The empty body makes the loop keep polling until the dialog appears or 5
					// seconds pass.
					while (!(shown = Harness.Run(() => Harness.DialogText() == CString.bC)) && watch.Elapsed.TotalSeconds < 5)
					{
					}
				}
				Assert.True(shown, "the connection-failed dialog: " + Harness.Run(() => Harness.State()));
				Harness.TapCommand(() => CCanvas.ActiveDialog.CenterCommand);
				Harness.Until(() => CCanvas.curScr is AccountData && CCanvas.ActiveDialog == null, 5, "the way back to the login screen");
			}
			finally
			{
				// Put the server setting back even when an assert fails, so later tests connect
				// normally.
				Run(() => GameMidlet.ServerOverride = saved);
			}
		}

		[Fact]
		public void Job3_ARegisterFormCreatesTheAccountAndTheLoginFormTakesIt()
		{
			string user = Harness.NewName("reg");
			Harness.ToLoginScreen();
			// Action 2005 opens the register form; the name, password and e-mail fields are filled
			// in that order.
			Run(() => ((AccountData)CCanvas.curScr).perform(2005, null));
			Harness.Type(user, 40);
			Harness.Key(-2);
			Harness.Type("pass9", 40);
			Harness.Key(-2);
			Harness.Type("a@b.c", 40);
			Harness.TapCommand(() => CCanvas.curScr.center);
			Harness.Until(() => Harness.DialogText().Contains(user), 10, "the server's answer to the register form");
			// The registered name is now in AccountData.c, and the next tap on the center command
			// logs in with that name and password.
			Assert.Equal(user, Harness.Run(() => AccountData.c));
			Harness.Run(() => CCanvas.ActiveDialog = null);
			Harness.TapCommand(() => CCanvas.curScr.center);
			Harness.Until(() => CCanvas.curScr is CreateCharScr || CCanvas.curScr is ChoseCharScr, 10, "the list after logging in with the registered pair");

			// the forgotten password goes to the registered e-mail; an unknown name is refused
			foreach (string name in new[] { user, "x" + user })
			{
				Harness.ToLoginScreen();
				Run(() => ((AccountData)CCanvas.curScr).perform(2008, null));
				Harness.Type(name, 40);
				Harness.TapCommand(() => CCanvas.curScr.center);
				// A registered name gets an answer containing its e-mail; the unknown name gets
				// the refusal text.
				Harness.Until(() => Harness.DialogText().Contains(name == user ? "a@b.c" : "khong ton tai"), 10, "the answer to the forgotten password of " + name);
			}

			// the ID card form: the second password must differ; then the account is made
			string card = Harness.NewName("card");
			// The first pass uses a second password equal to the first and must be refused ("cap
			// 2"); the second uses a different one and succeeds under the same card name.
			foreach (string pass2 in new[] { "pass9", "other9" })
			{
				Harness.ToLoginScreen();
				Run(() => ((AccountData)CCanvas.curScr).perform(2007, null));
				// The five fields are filled in order, each followed by -2 to move on.
				foreach (string text in new[] { card, "pass9", pass2, "123456789", "Ha Noi" })
				{
					Harness.Type(text, 40);
					Harness.Key(-2);
				}
				Harness.TapCommand(() => CCanvas.curScr.center);
				Harness.Until(() => Harness.DialogText().Contains(pass2 == "pass9" ? "cap 2" : "thanh cong"), 10, "the answer to the ID card form");
			}
		}

		/// <summary>
		/// Play now: a temporary "tmpusr" account (118) that goes on as a login; at level 3 the game
		/// menu offers its verification, whose form gives the account its own name.
		/// </summary>
		[Fact]
		public void Job3_PlayNowMakesATemporaryAccountThatIsVerifiedInTheGame()
		{
			Harness.ToLoginScreen();
			// Action 2009 is play now; it skips the form and goes straight to the character list.
			Run(() => ((AccountData)CCanvas.curScr).perform(2009, null));
			Harness.Until(() => CCanvas.curScr is CreateCharScr || CCanvas.curScr is ChoseCharScr, 10, "the list after play now");
			string tmp = Harness.Run(() => AccountData.fa);
			Assert.StartsWith("tmpusr", tmp);
			// The temporary name is stored as the saved account, as for a normal login.
			Assert.Equal(tmp, Harness.Run(() => Rms.loadRMSString("acc")));
			Harness.EnterGame(Harness.CreateChar());

			Harness.Run(() => GameScr.gI().DispatchCommand(11000, null));
			// Scans the rows of the menu opened by command 11000 for the verification action
			// 1100181.
			Assert.False(Harness.Run(() => { var rows = Harness.MenuRows(); for (int i = 0; i < rows.size(); i++) if (rows.elementAt(i).ActionId == 1100181) return true; return false; }), "no verification below level 3");
			// 300 experience (the stand-in's level 3, reached by the two main quests) read through the
			// downloaded table as the exp message (5) reads it; the row asks for level 3
			Harness.Run(() => { CCanvas.MenuScreen.IsActive = false; GameScr.a(300, true); GameScr.gI().DispatchCommand(11000, null); });
			Harness.PickMenu(1100181);
			Assert.True(Harness.Run(() => CCanvas.curScr is SecondaryScreen));
			string user = Harness.NewName("ver");
			foreach (string text in new[] { user, "pass8", "v@b.c" })
			{
				Harness.Type(text, 40);
				Harness.Key(-2);
			}
			Harness.TapCommand(() => CCanvas.curScr.center);
			// The wait needs all of these: back in the game, the account field renamed to the new
			// name, AccountData.b() false, and a notice that mentions the name.
			Harness.Until(() => CCanvas.curScr is GameScr && AccountData.fa == user && !AccountData.b() && Harness.DialogText().Contains(user), 10, "the verified account (118), its notice and the game");
			Assert.Equal(user, Harness.Run(() => Rms.loadRMSString("acc")));
		}

		[Fact]
		public void Job4_CreateRefusesAnEmptyOrTakenNameAndListsTheNewOne()
		{
			Harness.Login();
			string name = Harness.CreateChar();

			// Tapping the center command with the name field still empty must show CString.ht.
			Run(() => CreateCharScr.b().show());
			Harness.TapCommand(() => CCanvas.curScr.center);
			Assert.Equal(CString.ht, Harness.Run(() => Harness.DialogText()));

			Harness.Run(() => CCanvas.ActiveDialog = null);
			Harness.Type(name);
			Harness.TapCommand(() => CCanvas.curScr.center);
			Harness.Until(() => Harness.DialogText().Contains(name), 10, "the server refusing a taken name");
			// The refused name must still appear only once in the list.
			Assert.Equal(1, Harness.Run(() => ChoseCharScr.GetInstance().Names.Count(n => n == name)));
		}

		[Fact]
		public void Job5_SelectEntersTheMapWithPlayerNpcsAndMonsters()
		{
			string name = Harness.NewPlayer();
			// A new player enters map 8 with its tile data loaded.
			Assert.True(Harness.Run(() => CCanvas.curScr == GameScr.gI() && Maps.TileMap.mapID == 8 && Maps.TileMap.data != null));
			Assert.True(Harness.Run(() => player.Char.myChar().x > 0 && player.Char.myChar().y > 0));
			Assert.True(Harness.Run(() => GameScr.npcVector.size() > 0 && GameScr.bosses.size() > 0));
			Harness.Frames(3);
			// Three more frames must draw without recording an error.
			Assert.Null(Harness.LastFrameError);
		}

		/// <summary>
		/// Shorthand for Harness.Run with an Action, to keep the multi-statement lambdas above
		/// short.
		/// </summary>
		static void Run(Action a)
		{
			Harness.Run(a);
		}
	}
}
