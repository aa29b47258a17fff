using System;
using System.Reflection;
using Game3;
using model;
using network;
using screen;
using Xunit;
using Char = player.Char;

namespace PeltaRa.Tests
{
	/// <summary>
	/// Map chat, channels, private chat, name lists, party, clan. The second player
	/// is a raw connection (RawPlayer) on the same map.
	/// </summary>
	[Collection("Game")]
	public class SocialTests
	{
		static GameScr G { get { return GameScr.gI(); } }

		static int MyId() { return Harness.Run(() => Char.myChar().playerId); }

		static int IdOf(RawPlayer two) { return Harness.Run(() => IdOfRun(two.Name)); }

		static RawPlayer Second()
		{
			var two = new RawPlayer().Join();
			Harness.Until(() => IdOfRun(two.Name) >= 0, 10, "the second player on the map");
			return two;
		}

		static int IdOfRun(string name) { for (int i = 0; i < GameScr.charVector.size(); i++) if (GameScr.charVector.elementAt(i).name == name) return GameScr.charVector.elementAt(i).playerId; return -1; }

		static string Text(Message m) { return m.reader().readUTF(); }

		static int Listed(string name) { int n = 0; for (int i = 0; i < GameScr.PendingInvites.size(); i++) if (GameScr.PendingInvites.elementAt(i).Name == name) n++; return n; }

		// the lines the open chat tab draws (DrawChatPanel), "" while none is drawn
		static string ShownRun() { return GameScr.DialogVisible && G.ChatLines != null ? string.Join("|", G.ChatLines.ToArray()) : ""; }

		static string Shown() { return Harness.Run(() => ShownRun()); }

		// ---- 37: map chat ----

		[Fact]
		public void MapChatOpensByTypingAndShowsOverEverySpeaker()
		{
			string me = Harness.NewPlayer();
			using (var two = Second())
			{
				Harness.Key('h');
				Assert.True(Harness.Run(() => ChatScreen.GetInstance().IsOpen), "a typed letter opens the map chat");
				foreach (char ch in "ello") Harness.Key(ch);
				Harness.TapCommand(() => ChatScreen.GetInstance().SendCommand);
				var m = two.WaitFor(-23);
				Assert.Equal(MyId(), m.reader().readInt());
				Assert.Equal("hello", Text(m));
				Harness.Until(() => Char.myChar().chatBubble != null, 10, "the bubble over the sender");
				Assert.False(Harness.Run(() => ChatScreen.GetInstance().IsOpen));

				two.Send(-23, o => o.writeUTF("chao ban"));
				int id = IdOf(two);
				Harness.Until(() => GameScr.GetCharById(id).chatBubble != null, 10, "the bubble over the other speaker");
				// a word wider than the bubble is broken across lines with no letter lost
				string word = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
				two.Send(-23, o => o.writeUTF(word));
				FieldInfo lines = typeof(effect.ChatEff).GetField("lines", BindingFlags.Instance | BindingFlags.NonPublic);
				Harness.Until(() => ((string[]) lines.GetValue(GameScr.GetCharById(id).chatBubble))[0].StartsWith("abc"), 10, "the long word's bubble");
				Assert.Equal(word, Harness.Run(() => string.Concat((string[]) lines.GetValue(GameScr.GetCharById(id).chatBubble))));
				// and in the Map tab (Menu > Messages, row 0)
				Harness.Run(() => G.DispatchCommand(12001, 0));
				Assert.Contains("chao ban", Shown());
				Harness.Run(() => G.DispatchCommand(11066, null));
			}
		}

		[Fact]
		public void EmptyChatTextIsNotSent()
		{
			Harness.NewPlayer();
			using (var two = Second())
			{
				Harness.Run(() => { G.SendChat("", CString.gC[0]); G.SendChat("second", CString.gC[0]); });
				Assert.Equal("second", Text(SkipId(two.WaitFor(-23))));
			}
		}

		static Message SkipId(Message m) { m.reader().readInt(); return m; }

		// ---- 38: party, world, clan channels ----

		[Fact]
		public void ChannelsSendOnlyWhereAllowed()
		{
			string me = Harness.NewPlayer();
			using (var two = Second())
			{
				// the Party tab (Menu > Messages, row 1) and its Chat key: without a party the notice fA shows in the tab
				Harness.Run(() => G.DispatchCommand(12001, 1));
				Harness.TapCommand(() => G.left);
				foreach (char ch in "to party") Harness.Key(ch);
				Harness.TapCommand(() => ChatScreen.GetInstance().SendCommand);
				Assert.Contains(CString.fA, Shown());
				Harness.Run(() => { G.SendChat("to clan", CString.gF[0]); G.SendChat("to world", CString.gE[0]); });
				var w = two.WaitFor(-21);
				Assert.Equal(me, Text(w));
				Assert.Equal("to world", Text(w));
				Assert.Contains(CString.fF, Shown());
				// in a party the party channel reaches the other member
				Harness.Run(() => G.DispatchCommand(110791, two.Name));
				int inviter = two.WaitFor(79).reader().readInt();
				two.Send(80, o => o.writeInt(inviter));
				Harness.Until(() => GameScr.BagItems.size() == 2, 10, "the party of two");
				Harness.Run(() => G.SendChat("to party", CString.gD[0]));
				var p = two.WaitFor(-20);
				Assert.Equal(me, Text(p));
				Assert.Equal("to party", Text(p));
				// the other member's line shows in the open Party tab, which raises no alert for it
				two.Send(-20, o => o.writeUTF("from two"));
				Harness.Until(() => ShownRun().Contains("from two"), 10, "the party line in the Party tab");
				Assert.False(Harness.Run(() => MenuController.IsNarrowLayout));
				Harness.Run(() => { G.DispatchCommand(11066, null); G.DispatchCommand(11071, null); });
				Harness.Until(() => GameScr.BagItems.size() == 0, 10, "leaving the party");
			}
		}

		// ---- 39: private chat and the tab list ----

		[Fact]
		public void PrivateChatToANameAndItsTab()
		{
			string me = Harness.NewPlayer();
			using (var two = Second())
			{
				Harness.Run(() => G.SendChat("psst", two.Name));
				var m = two.WaitFor(-22);
				Assert.Equal(me, Text(m));
				Assert.Equal("psst", Text(m));
				two.Send(-22, o => { o.writeUTF(me); o.writeUTF("answer"); });
				Harness.Until(() => MenuController.GetInstance().HasLabel(two.Name), 10, "the label of the new private message");
				// the tab list (110018) and a tab's view (12001)
				int tab = Harness.Run(() => { G.DispatchCommand(110018, null); return MenuController.GetInstance().MenuItems.indexOf(MenuController.GetInstance().FindEntry(two.Name)); });
				Assert.True(tab >= 4);
				Harness.Run(() => { CCanvas.MenuScreen.IsActive = false; G.DispatchCommand(12001, tab); });
				Assert.Contains("answer", Shown());
				Assert.False(Harness.Run(() => MenuController.GetInstance().HasLabel(two.Name)));
				// a line to the open tab shows there without a label; its View key shows the other's info
				two.Send(-22, o => { o.writeUTF(me); o.writeUTF("again"); });
				Harness.Until(() => ShownRun().Contains("again"), 10, "the private line in its open tab");
				Assert.False(Harness.Run(() => MenuController.GetInstance().HasLabel(two.Name)));
				Harness.TapCommand(() => G.center);
				Harness.Until(() => GameScr.IsCharPanelOpen && GameScr.CurrentPlayer.name == two.Name, 10, "the info of " + two.Name);
				Harness.Run(() => G.ClearState());
			}
			Harness.Run(() => G.SendChat("anyone there", "Nobody" + Harness.Port));
			Harness.Until(() => Harness.DialogText().Contains("khong truc tuyen"), 10, "the server's message for a name not online");
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
		}

		// ---- 40: name lists and the op 59 requests ----

		[Fact]
		public void FriendRequestAnswerListAndDelete()
		{
			string me = Harness.NewPlayer();
			using (var two = Second())
			{
				Harness.Run(() => G.DispatchCommand(110803, two.Name));
				Assert.Equal(me, Text(two.WaitFor(59)));
				Harness.Until(() => GameScr.PendingInvites.size() == 1 && GameScr.PendingInvites.elementAt(0).Code == 0, 10, "the one-way friend");
				// the answer: the second player adds back; the list shows a mutual friend online
				two.Send(59, o => o.writeUTF(me));
				var a = two.WaitFor(84);
				Assert.Equal(me, Text(a));
				Assert.Equal(1, a.reader().readByte());
				Harness.Run(() => G.DispatchCommand(1100063, null));
				Harness.Until(() => GameScr.PendingInvites.size() == 1 && GameScr.PendingInvites.elementAt(0).Code == 1, 10, "the friend list (-30/-85)");
				// delete: the confirm's command sends -30/-83 and the answer removes the name
				Harness.Run(() => G.DispatchCommand(1107921, two.Name));
				Harness.Until(() => GameScr.PendingInvites.size() == 0, 10, "the deleted friend");
				Harness.Run(() => G.ClearState());
			}
			Harness.Run(() => G.DispatchCommand(110803, "Nobody" + Harness.Port));
			Harness.Until(() => Harness.DialogText().Contains("Khong tim thay"), 10, "the answer for an unknown name");
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
		}

		[Fact]
		public void IncomingFriendRequestIsAcceptedFromTheList()
		{
			string me = Harness.NewPlayer();
			using (var two = Second())
			{
				two.Send(59, o => o.writeUTF(me));
				Harness.Until(() => GameScr.PendingRequests.size() > 0 && GameScr.PendingRequests.lastElement().Name == two.Name, 10, "the request (59)");
				// the list (-30/-85) holds the request once
				Harness.Run(() => G.DispatchCommand(1100063, null));
				Harness.Until(() => Listed(two.Name) > 0, 10, "the friend list (-30/-85)");
				Harness.Frames(2);
				Assert.Equal(1, Harness.Run(() => Listed(two.Name)));
				Harness.Run(() => G.DispatchCommand(1107931, two.Name));
				Harness.Until(() => GameScr.PendingInvites.size() > 0 && GameScr.PendingInvites.elementAt(0).Code == 3, 10, "the mutual friend (84)");
				Harness.Run(() => G.ClearState());
			}
		}

		[Fact]
		public void EnemyListNamesWhoKilledMe()
		{
			Harness.NewPlayer();
			using (var two = Second())
			{
				// the second player kills me outside a duel (fight mode 3, op 68, then hits 61)
				int id = MyId();
				two.Send(-30, o => o.writeByte(3), -93);
				two.Send(68, o => o.writeInt(id));
				two.WaitFor(69);
				for (int i = 0; i < 100 && Harness.Run(() => Char.myChar().hp > 0); i++)
				{
					two.Send(61, o => o.writeInt(id));
					Harness.Frames(3);
				}
				Harness.Run(() => G.DispatchCommand(1100064, null));
				Harness.Until(() => GameScr.Records.size() == 1 && GameScr.Records.elementAt(0).Name == two.Name && GameScr.Records.elementAt(0).Code == 1, 10, "the enemy list (-30/-84)");
				// the row's menu: invite to the party (79), then delete, confirmed (-30/-82)
				Harness.Run(() => { GameScr.CursorRow = 0; G.DispatchCommand(11078, null); });
				Harness.PickMenu(11076);
				Assert.Equal(MyId(), two.WaitFor(79).reader().readInt());
				Harness.Run(() => G.DispatchCommand(11078, null));
				Harness.PickMenu(11077);
				Harness.Until(() => CCanvas.ActiveDialog == CCanvas.DialogBox, 5, "the delete confirm");
				Harness.Run(() => CCanvas.DialogBox.LeftCommand.Perform());
				Harness.Until(() => GameScr.Records.size() == 0, 10, "the deleted enemy (-30/-82)");
				Harness.Run(() => G.ClearState());
			}
		}

		// ---- 41: party ----

		[Fact]
		public void PartyInviteAcceptLockKickAndLists()
		{
			string me = Harness.NewPlayer();
			using (var two = Second())
			{
				// a player without a party creates one (-30/-88) from the party screen
				Harness.Run(() => { G.DispatchCommand(1100062, null); G.DispatchCommand(110471, null); });
				Harness.Until(() => GameScr.BagItems.size() == 1 && GameScr.BagItems.elementAt(0).Name == me, 10, "the new party (82)");
				// invite (79): a refusal (81) comes back as the server's message, then an accept (80)
				Harness.Run(() => G.DispatchCommand(110791, two.Name));
				int inviter = two.WaitFor(79).reader().readInt();
				two.Send(81, o => o.writeInt(inviter));
				Harness.Until(() => Harness.DialogText().Contains("tu choi"), 10, "the refusal");
				Harness.Run(() => { CCanvas.ActiveDialog = null; G.DispatchCommand(110791, two.Name); });
				two.WaitFor(79);
				two.Send(80, o => o.writeInt(inviter));
				Harness.Until(() => GameScr.BagItems.size() == 2, 10, "the party of two");
				// the nearby party list (-30/-77) shows this party's leader
				Harness.Run(() => G.DispatchCommand(1100061, null));
				Harness.Until(() => GameScr.NearbyPlayers.size() > 0 && GameScr.NearbyPlayers.elementAt(0).Name == me, 10, "the party list");
				// lock (-30/-76): the flag comes back on the leader's entry and keeps joiners out
				Harness.Run(() => G.DispatchCommand(110702, null));
				Harness.Until(() => GameScr.BagItems.elementAt(0).IsNew, 10, "the lock");
				using (var three = new RawPlayer().Join())
				{
					three.Send(23, o => o.writeUTF(me));
					Assert.Contains("khoa", Text(three.WaitFor(-26)));
				}
				Harness.Run(() => G.DispatchCommand(110703, null));
				Harness.Until(() => !GameScr.BagItems.elementAt(0).IsNew, 10, "the unlock");
				// kick the member under the cursor (-30/-86)
				Harness.Run(() => { G.DispatchCommand(1100062, null); GameScr.CursorRow = 1; G.DispatchCommand(110801, null); });
				two.WaitFor(-30, -86);
				Harness.Until(() => GameScr.BagItems.size() == 0, 10, "the party ended (83)");
				Harness.Run(() => G.ClearState());
			}
		}

		[Fact]
		public void PartyMemberLeavesAndLeaderPasses()
		{
			string me = Harness.NewPlayer();
			using (var two = Second())
			{
				two.Send(79, o => o.writeUTF(me));
				Harness.Until(() => CCanvas.ActiveDialog == CCanvas.DialogBox, 10, "the invitation dialog (79)");
				Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
				Harness.Until(() => GameScr.BagItems.size() == 2 && GameScr.BagItems.elementAt(0).Name == two.Name, 10, "the party led by the other");
				// the leader passes the lead to this player (-30/-87)
				two.Send(-30, o => o.writeByte(1), -87);
				Harness.Until(() => GameScr.BagItems.elementAt(0).Name == me, 10, "the new leader");
				Harness.Run(() => G.DispatchCommand(110701, null));
				Harness.Until(() => GameScr.BagItems.size() == 0, 10, "leaving (83)");
				two.WaitFor(83);
			}
		}

		// ---- 42: clan ----

		[Fact]
		public void ClanFoundInviteTabsNoticeAndChat()
		{
			string me = Harness.NewPlayer();
			string clan = "Toc" + Harness.Port % 1000 + me.Length;
			using (var two = Second())
			{
				// the clan screen of a player without a clan asks for a new clan's name
				Harness.Run(() => G.DispatchCommand(1100033, null));
				Harness.Until(() => CCanvas.ActiveDialog == CCanvas.InputDialog, 10, "the name prompt (-28/-97)");
				Harness.Run(() => { CCanvas.InputDialog.Field.Text = "x"; CCanvas.InputDialog.CenterCommand.Perform(); });
				Harness.Until(() => Harness.DialogText().Contains("Ten gia toc"), 10, "the rule for the clan name");
				Harness.Run(() => { CCanvas.ActiveDialog = null; G.ClearState(); G.DispatchCommand(1100033, null); });
				Harness.Until(() => CCanvas.ActiveDialog == CCanvas.InputDialog, 10, "the name prompt again");
				Harness.Run(() => { CCanvas.InputDialog.Field.Text = clan; CCanvas.InputDialog.CenterCommand.Perform(); });
				Harness.Until(() => Char.myChar().giaToc == clan && Char.myChar().ae == 4, 10, "the founded clan (-28/-96)");
				// invite the other player (RunCharacterAction 8 -> -30/-63), who accepts (-30/-62)
				int id = IdOf(two);
				Harness.Run(() => { CCanvas.ActiveDialog = null; G.ClearState(); Char.myChar().actChar = GameScr.GetCharById(id); G.DispatchCommand(110398, null); });
				var inv = two.WaitFor(-30, -63).reader();
				int from = inv.readInt();
				Assert.Equal(clan, inv.readUTF());
				two.Send(-30, o => o.writeInt(from), -62);
				Harness.Until(() => GameScr.GetCharById(id).giaToc == clan, 10, "the member's clan on the map");
				// the clan screen and its tabs
				Harness.Run(() => G.DispatchCommand(1100033, null));
				Harness.Until(() => Char.af != null && Char.af.ClanName == clan && Char.af.n == 2, 10, "the clan info (-28/-113)");
				Harness.Key(-4);
				Harness.Until(() => GameScr.FriendList.size() == 2, 10, "the members tab (-28/-112)");
				Harness.Key(-4);
				// the store tab (-28/-111) lists what the clan holds; its view key (1509) shows an item's details (42, where 39)
				Harness.Until(() => Char.af.p != null && Char.af.p[0] != null && Char.af.p[0].numb == 10, 10, "the clan store (-28/-111)");
				Harness.Run(() => { GameScr.select = 0; G.DispatchCommand(1509, null); });
				Harness.Until(() => GameScr.ShowItemInfo && G.SelectedItem == Char.af.p[0] && Char.af.p[0].SellYen == 5, 10, "the store item's details (42)");
				Harness.Key(-4);
				Harness.Until(() => Char.af.l.Contains(two.Name), 10, "the log tab (-28/-114)");
				// the next icon slot (140044 -> -28/-62)
				Harness.Run(() => G.DispatchCommand(140044, null));
				Harness.Until(() => Char.af.e == 1, 10, "the first icon slot");
				// the panel's own Close, with the store loaded, closes it
				Harness.TapCommand(() => G.right);
				Harness.Until(() => !GameScr.IsStepActive && !CCanvas.MenuScreen.IsActive, 5, "the clan panel closed");
				// notice (140041 -> 88832 -> -28/-95) and the clan channel (-19)
				Harness.Run(() => { G.ClearState(); G.DispatchCommand(140041, null); CCanvas.InputDialog.Field.Text = "hop luc"; CCanvas.InputDialog.CenterCommand.Perform(); });
				Harness.Until(() => Char.af.m == "hop luc", 10, "the notice");
				Assert.Equal("hop luc", Text(two.WaitFor(-28, -95)));
				Harness.Run(() => G.SendChat("toc ta", CString.gF[0]));
				var c = two.WaitFor(-19);
				Assert.Equal(me, Text(c));
				Assert.Equal("toc ta", Text(c));
				// the other member's line shows in the open Clan tab (row 3), which raises no alert for it
				Harness.Run(() => G.DispatchCommand(12001, 3));
				two.Send(-19, o => o.writeUTF("toc ban"));
				Harness.Until(() => ShownRun().Contains("toc ban"), 10, "the clan line in the Clan tab");
				Assert.False(Harness.Run(() => MenuController.IsWideLayout));
				Harness.Run(() => G.DispatchCommand(11066, null));
				// expel (140094 -> -28/-93)
				Harness.Run(() => G.DispatchCommand(140094, two.Name));
				Harness.Until(() => GameScr.GetCharById(id).giaToc == "", 10, "the expelled member");
			}
		}

		[Fact]
		public void ClanRequestNeedsAClanOnTheOtherSide()
		{
			Harness.NewPlayer();
			using (var two = Second())
			{
				int id = IdOf(two);
				Harness.Run(() => { Char.myChar().actChar = GameScr.GetCharById(id); G.DispatchCommand(110399, null); });
				Harness.Until(() => Harness.DialogText().Contains("chua co gia toc"), 10, "the refusal of a request to a player without a clan");
				Harness.Run(() => { CCanvas.ActiveDialog = null; Char.myChar().actChar = null; });
			}
		}

		// founds a clan (1100033 -> -28/-97 -> -28/-96) with the second player as member (-30/-63 -> -30/-62); its id
		static int ClanWith(RawPlayer two)
		{
			string clan = Harness.NewName("Toc");
			Harness.Run(() => G.DispatchCommand(1100033, null));
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.InputDialog, 10, "the name prompt (-28/-97)");
			Harness.Run(() => { CCanvas.InputDialog.Field.Text = clan; CCanvas.InputDialog.CenterCommand.Perform(); });
			Harness.Until(() => Char.myChar().giaToc == clan, 10, "the founded clan (-28/-96)");
			int id = IdOf(two);
			Harness.Run(() => { CCanvas.ActiveDialog = null; G.ClearState(); Char.myChar().actChar = GameScr.GetCharById(id); G.DispatchCommand(110398, null); });
			two.Send(-30, o => o.writeInt(two.WaitFor(-30, -63).reader().readInt()), -62);
			Harness.Until(() => GameScr.GetCharById(id).giaToc == clan, 10, "the member's clan on the map");
			return id;
		}

		static int ListedRankRun(string name) { for (int i = 0; i < GameScr.FriendList.size(); i++) if (GameScr.FriendList.elementAt(i).Text == name) return GameScr.FriendList.elementAt(i).PosY; return -1; }

		[Fact]
		public void ClanRanksSetByTheLeader()
		{
			Harness.NewPlayer();
			using (var two = Second())
			{
				int id = ClanWith(two);
				// Make deputy > first row (140091 -> -28/-94 rank 3): the member's ae (-30/-62) and the member list (-28/-112)
				Harness.Run(() => G.DispatchCommand(140091, two.Name));
				two.WaitFor(-30, -62, x => x.reader().readInt() == id && Text(x) != null && x.reader().readByte() == 3);
				Harness.Until(() => GameScr.GetCharById(id).ae == 3 && ListedRankRun(two.Name) == 3, 10, "the deputy");
				// Remove rank (140093 -> -28/-94 rank 0)
				Harness.Run(() => G.DispatchCommand(140093, two.Name));
				Harness.Until(() => GameScr.GetCharById(id).ae == 0 && ListedRankRun(two.Name) == 0, 10, "the rank removed");
			}
		}

		[Fact]
		public void ClanDisbandAndLeave()
		{
			Harness.NewPlayer();
			using (var two = Second())
			{
				int id = ClanWith(two);
				// Disband (140043 -> -28/-91): -28/-93 for every member
				Harness.Run(() => G.DispatchCommand(140043, null));
				Harness.Until(() => Char.myChar().giaToc == "" && Char.myChar().ae == -1 && GameScr.GetCharById(id).giaToc == "", 10, "the disbanded clan");
				// Leave clan (14008 -> -28/-92) from the clan the second player founds and invites to
				string clan = Harness.NewName("Toc");
				two.Send(-28, null, -113);
				int ask = two.WaitFor(-28, -97).reader().readInt();
				two.Send(-28, o => { o.writeInt(ask); o.writeUTF(clan); }, -97);
				two.WaitFor(-28, -96);
				two.Send(-30, o => o.writeInt(MyId()), -63);
				Harness.Until(() => Harness.DialogText().Contains(clan), 10, "the invitation (-30/-63)");
				Harness.Run(() => CCanvas.ActiveDialog.LeftCommand.Perform());
				Harness.Until(() => Char.myChar().giaToc == clan, 10, "the joined clan");
				Harness.Run(() => G.DispatchCommand(14008, null));
				Harness.Until(() => Char.myChar().giaToc == "" && Char.myChar().ae == -1, 10, "the clan left (-28/-93)");
			}
		}

		[Fact]
		public void ClanWarInvitation()
		{
			string me = Harness.NewPlayer();
			using (var two = Second())
			{
				ClanWith(two);
				// Invite to war (140095 -> -28/-70): the dialog reaches the member, its accept (-28/-68) is answered
				Harness.Run(() => G.DispatchCommand(140095, two.Name));
				Assert.Equal(me, Text(two.WaitFor(-28, -70)));
				two.Send(-28, null, -68);
				Assert.Contains("98", Text(two.WaitFor(-26)));
			}
		}
	}
}
