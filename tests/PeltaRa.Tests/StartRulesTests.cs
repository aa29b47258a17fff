/*
 * Checks the rules the start-up tests depend on, one at a time: text field editing keys and
 * limits, placeholder filling and language switching in the string table, the four table loaders
 * reading hand-built records, the in-game command dispatcher, and the bytes the login sends. Work
 * that touches shared game state runs through Harness.Run, and each test restores the records or
 * settings it changes. The login test acts as the server on a loopback listener, so it can read
 * the exact messages the client sends.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Game3;
using Library;
using model;
using network;
using screen;
using Xunit;

namespace PeltaRa.Tests
{
	/// <summary>The rules the start jobs rest on: text field editing, the string table, the dispatcher, the table parsers, the login message.</summary>
	[Collection("Game")]
	public class StartRulesTests
	{
		[Fact]
		public void TextFieldTypesDeletesMovesTheCaretAndKeepsItsLimits()
		{
			TField f = new TField();
			foreach (char ch in "abd") f.keyPressed(ch);
			// Key -3 moves the caret one place left, so 'c' goes in before 'd' and the text
			// becomes "abcd".
			f.keyPressed(-3);
			f.keyPressed('c');
			Assert.Equal("abcd", f.Text);
			// Key 19 deletes the character before the caret, which removes the 'c' again.
			f.keyPressed(19);
			Assert.Equal("abd", f.Text);
			f.keyPressed(-4);
			f.keyPressed(-4);
			f.keyPressed(8);
			f.keyPressed(-3);
			f.keyPressed(-3);
			f.keyPressed(-3);
			// The 'x' below lands at the front, which shows the three -3 presses left the caret at
			// the start; this last 19 therefore deletes nothing.
			f.keyPressed(19);
			Assert.Equal("ab", f.Text);

			f.MaxTextLength = 3;
			// At the 3-character limit, 'x' fits ("xab") and 'y' is refused.
			f.keyPressed('x');
			f.keyPressed('y');
			Assert.Equal("xab", f.Text);

			// With IputType 1, letters are dropped and only digits are kept: "a1b2" becomes "12".
			TField digits = new TField { IputType = 1 };
			foreach (char ch in "a1b2") digits.keyPressed(ch);
			Assert.Equal("12", digits.Text);
		}

		[Fact]
		public void StringTableFillsPlaceholdersAndSwitchesLanguage()
		{
			// Every # is replaced by the one argument given, so both placeholders become "5".
			Assert.Equal("Lv 5 of 5", CString.getString("Lv # of #", "5"));
			Harness.Run(() =>
			{
				int was = CString.isLanguage;
				try
				{
					CString.isLanguage = 1;
					CString.init();
					Assert.Equal(new[] { "Exit", "Log in", "Account" }, new[] { CString.BACK, CString.LoginText, CString.AccountText });
					CString.isLanguage = 0;
					CString.init();
					Assert.Equal(new[] { "Thoát", "Đăng nhập", "Tài khoản" }, new[] { CString.BACK, CString.LoginText, CString.AccountText });
				}
				finally
				{
					CString.isLanguage = was;
					CString.init();
				}
			});
		}

		[Fact]
		public void TableParsersReadTheStoredLayouts()
		{
			var part = new MemoryStream();
			var o = new MyDataOutputStream(part);
			o.writeShort(2);
			// Two parts; the asserts read the second slot of the first part as image 8 at (3, 4).
			o.writeByte(3); o.writeShort(7); o.writeByte(1); o.writeByte(-2); o.writeShort(8); o.writeByte(3); o.writeByte(4);
			// The loop writes eight slots of (100 + i, i, -i), so slot 7 of the second part is
			// (107, 7, -7).
			o.writeByte(0); for (int i = 0; i < 8; i++) { o.writeShort(100 + i); o.writeByte(i); o.writeByte(-i); }
			var frames = new MemoryStream();
			o = new MyDataOutputStream(frames);
			// One group of two items, (30, 5, -5) and (31, 6, -6); the same bytes are stored under
			// both nj_effect and nj_arrow.
			o.writeShort(1); o.writeByte(2); o.writeShort(30); o.writeByte(5); o.writeByte(-5); o.writeShort(31); o.writeByte(6); o.writeByte(-6);
			var skill = new MemoryStream();
			o = new MyDataOutputStream(skill);
			// Three entries whose first shorts are 2, 0 and 1; each entry lands at that index, so
			// the values 44, 45 and 46 are read back in the order 45, 46, 44.
			o.writeShort(3); o.writeShort(2); o.writeShort(44); o.writeByte(1); o.writeShort(0); o.writeShort(45); o.writeByte(0); o.writeShort(1); o.writeShort(46); o.writeByte(2);

			Harness.Run(() =>
			{
				string[] names = { "nj_part", "nj_effect", "nj_arrow", "nj_skill" };
				// Keeps the current records so the finally block can restore them.
				byte[][] saved = Array.ConvertAll(names, Rms.loadRMS);
				try
				{
					Rms.saveRMS("nj_part", part.ToArray());
					Rms.saveRMS("nj_effect", frames.ToArray());
					Rms.saveRMS("nj_arrow", frames.ToArray());
					Rms.saveRMS("nj_skill", skill.ToArray());
					// The four loaders rebuild the tables from the records just saved.
					GameScr.j();
					GameScr.k();
					GameScr.l();
					GameScr.m();
					Assert.Equal(2, GameScr.BodyParts.Length);
					Assert.Equal(new int[] { 8, 3, 4 }, new int[] { GameScr.BodyParts[0].Slots[1].ImageId, GameScr.BodyParts[0].Slots[1].Dx, GameScr.BodyParts[0].Slots[1].Dy });
					Assert.Equal(new int[] { 107, 7, -7 }, new int[] { GameScr.BodyParts[1].Slots[7].ImageId, GameScr.BodyParts[1].Slots[7].Dx, GameScr.BodyParts[1].Slots[7].Dy });
					foreach (ItemGroup2[] table in new[] { GameScr.ItemImages, GameScr.Arrows })
					{
						Assert.Single(table);
						Assert.Equal(new[] { 31, 6, -6 }, new[] { table[0].Items[1].Primary, table[0].Items[1].Secondary, table[0].Items[1].Tertiary });
					}
					Assert.Equal(new[] { 45, 46, 44 }, Array.ConvertAll(GameScr.ChatBoxes, e => ((Auth.Counters)e).Secondary));
				}
				finally
				{
					for (int i = 0; i < names.Length; i++)
					{
						// A record that did not exist before is deleted again, and running the
						// loaders once more rebuilds the tables from the restored records.
						if (saved[i] != null) Rms.saveRMS(names[i], saved[i]); else Rms.deleteRMS(names[i]);
					}
					GameScr.j();
					GameScr.k();
					GameScr.l();
					GameScr.m();
				}
			});
		}

		[Fact]
		public void DispatcherRunsTheMenuIdsHelperAndIgnoresUnknownIds()
		{
			Harness.NewPlayer();
			// An unknown id must leave the screen, the dialog and the connection as they were.
			Harness.Run(() => GameScr.gI().DispatchCommand(424242, null));
			Assert.True(Harness.Run(() => CCanvas.curScr is GameScr && CCanvas.ActiveDialog == null && Session_ME.GetInstance().Connected));

			Harness.Run(() => { Maps.TileMap.SignedDirection = 0; GameScr.gI().DispatchCommand(110002, null); });
			Assert.True(Harness.Run(() => CCanvas.curScr is MapScr));

			Harness.Run(() => GameScr.gI().show());
			// Command 1100041 closes the session, and the client then returns to the login screen.
			Harness.Run(() => GameScr.gI().DispatchCommand(1100041, null));
			Assert.False(Harness.Run(() => Session_ME.GetInstance().Connected));
			Harness.Until(() => CCanvas.curScr is AccountData, 5, "the forced logout to reach the login screen");
		}

		[Fact]
		public void LoginRefusesEmptyFieldsAndSendsTheCredentials()
		{
			// Port 0 lets the system pick a free port, which is then given to the client as its
			// server.
			var host = new TcpListener(IPAddress.Loopback, 0);
			host.Start();
			string saved = GameMidlet.ServerOverride;
			try
			{
				Harness.ToLoginScreen();
				Harness.Run(() => { Session_ME.GetInstance().close(); GameMidlet.ServerOverride = "127.0.0.1:" + ((IPEndPoint)host.LocalEndpoint).Port; });
				foreach (string[] pair in new[] { new[] { "", "pw" }, new[] { "someone", "" } })
				{
					Harness.Type(pair[0], 40);
					Harness.Key(-2);
					Harness.Type(pair[1], 40);
					Harness.Key(-2);
					Harness.TapCommand(() => CCanvas.curScr.center);
					Assert.Equal(CString.EmptyLoginText, Harness.Run(() => Harness.DialogText()));
					Harness.Run(() => CCanvas.ActiveDialog = null);
				}
				Harness.Frames(10);
				// Neither empty name nor empty password may start a connection to the listener.
				Assert.False(host.Pending(), "an empty field must send nothing");

				Harness.Type("alice", 40);
				Harness.Key(-2);
				Harness.Type("pw", 40);
				Harness.TapCommand(() => CCanvas.curScr.center);
				using (TcpClient c = host.AcceptTcpClient())
				{
					c.ReceiveTimeout = 5000;
					var input = new MyDataInputStream(c.GetStream());
					var output = new MyDataOutputStream(c.GetStream());
					// The client first sends -27 with an empty body; the reply carries a key
					// length of 3 followed by the key.
					Assert.Equal(-27, input.readByte());
					Assert.Equal(0, input.readUnsignedShort());
					byte[] key = { 0x11, 0x22, 0x33 };
					output.writeByte(-27); output.writeShort(4); output.writeByte(3); output.write(key); output.flush();
					// Each key byte is XORed with the one before it: {0x11, 0x22, 0x33} becomes
					// {0x11, 0x33, 0x00}, and every byte after the key exchange is decoded with
					// this key, cycling through its three bytes.
					for (int i = 0; i < key.Length - 1; i++) key[i + 1] ^= key[i];
					int k = 0;
					Func<int> next = () => { int b = (input.readByte() ^ key[k]) & 255; k = (k + 1) % key.Length; return b; };
					byte[] body = null;
					// Two -29 messages follow, and only the body of the second one is kept.
					for (int m = 0; m < 2; m++)
					{
						Assert.Equal(-29, (sbyte)next());
						// C# evaluates the operands from left to right, so the first decoded byte
						// is the high byte of the length.
						body = new byte[(next() << 8) | next()];
						for (int i = 0; i < body.Length; i++) body[i] = (byte)next();
					}
					var login = new MyDataInputStream(new MemoryStream(body));
					// The kept body starts with -127, followed by six strings (name, password,
					// AccountData.Version, two empty strings, the stored "random" value) and then
					// GameMidlet.Level as a byte.
					Assert.Equal(-127, login.readByte());
					Assert.Equal(new[] { "alice", "pw", AccountData.Version, "", "", Harness.Run(() => Rms.loadRMSString("random")) },
						new[] { login.readUTF(), login.readUTF(), login.readUTF(), login.readUTF(), login.readUTF(), login.readUTF() });
					Assert.Equal(GameMidlet.Level, login.readByte());
				}
			}
			finally
			{
				// The session is closed and the server setting restored even when an assert fails.
				Harness.Run(() => { Session_ME.GetInstance().close(); GameMidlet.ServerOverride = saved; CCanvas.ActiveDialog = null; });
				host.Stop();
			}
		}
	}
}
