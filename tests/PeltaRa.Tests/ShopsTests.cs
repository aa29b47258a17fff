using System;
using System.Reflection;
using Game3;
using Library;
using model;
using network;
using screen;
using Xunit;
using Xunit.Abstractions;
using Char = player.Char;

namespace PeltaRa.Tests
{
	// Shops and trade and crafting against the stand-in
	// (stubs/Handlers.Shops.cs): Ba Hoa (NPC 0) menus 0 potions, 1 sell, 2 stall, 3 card flip, 4 wheel;
	// Ong Ren (NPC 1) 0 equipment, 1 sell, 2 upgrade, 3 combine, 4 transfer.
	[Collection("Game")]
	public class ShopsTests
	{
		readonly ITestOutputHelper o;
		public ShopsTests(ITestOutputHelper o) { this.o = o; }

		static GameScr G { get { return GameScr.gI(); } }

		// A new character in the game with no panel left open by an earlier test.
		static void Fresh()
		{
			Harness.NewPlayer();
			Harness.Run(() => { G.ClearState(); CCanvas.ActiveDialog = null; });
		}
		static Char Me { get { return Char.myChar(); } }

		// What the NPC menu sends (CCanvas 88820-88822): op 29 npc, menu, sub.
		static void Npc(int npc, int menu, int sub = 0)
		{
			Harness.Run(() => { G.ClearState(); GameService.GetInstance().SendThreeBytesOp29(npc, menu, sub); });
		}

		// Stands next to Ong Ren (x 450) as the walk does (op 1).
		static void ToSmith()
		{
			Harness.Run(() => { Me.x = 450; GameService.GetInstance().moveTo(450, Me.y); });
			Harness.Frames(5);
		}

		// Picks a row of the open command menu, as fire on that row does.
		static void Pick(int row)
		{
			Harness.Until(() => CCanvas.MenuScreen.IsActive, 5, "the menu");
			Harness.Run(() =>
			{
				var l = Harness.MenuRows();
				CCanvas.MenuScreen.IsActive = false;
				l.elementAt(row).Perform();
			});
			Harness.Frames(2);
		}

		// Types into the open input dialog and confirms it.
		static void Enter(string text)
		{
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.InputDialog, 5, "the input dialog");
			Harness.Type(text);
			Harness.TapCommand(() => CCanvas.InputDialog.CenterCommand);
		}

		static void Select(int focus, int tab, int slot)
		{
			Harness.Run(() => { GameScr.TabIndex = tab; GameScr.FocusDepth = focus; GameScr.select = slot; G.BuildSoftKeys(); });
		}

		static int Count(int tpl) { return Harness.Run(() => { int n = 0; foreach (var it in Me.bagItems) if (it != null && it.info.index == tpl) n += it.numb; return n; }); }
		static long Money() { return Harness.Run(() => Me.xu + Me.yen); }

		static string Said() { return Harness.Run(() => Harness.DialogText()); }

		static int CharId(string name)
		{
			Harness.Until(() => { for (int i = 0; i < GameScr.charVector.size(); i++) if (GameScr.charVector.elementAt(i).name == name) return true; return false; }, 10, name + " on the map");
			return Harness.Run(() => { for (int i = 0; i < GameScr.charVector.size(); i++) if (GameScr.charVector.elementAt(i).name == name) return GameScr.charVector.elementAt(i).playerId; return 0; });
		}

		// Ba Hoa's first menu opens the potion panel (30 -> -30/-103 -> 33); the left key
		// offers buy one (op 13) or buy several (quantity, op 13 with a count).
		[Fact]
		public void BuyOneAndSeveralFromTheShopPanel()
		{
			Fresh();
			Npc(0, 0);
			Harness.Until(() => GameScr.cW_Renamed_Field && GameScr.BagTabOneItems != null, 10, "the potion shop");
			Assert.Equal(4, Harness.Run(() => GameScr.BagTabOneItems.Length));
			int hp = Count(24); long money = Money();
			Select(1, 0, 0);
			Harness.TapCommand(() => G.left);
			Pick(0);
			Harness.Until(() => Count(24) == hp + 1, 10, "one potion");
			Assert.Equal(money - 20, Money());
			Select(1, 0, 0);
			Harness.TapCommand(() => G.left);
			Pick(1);
			Enter("3");
			Harness.Until(() => Count(24) == hp + 4, 10, "three more potions");
			Assert.Equal(money - 80, Money());
		}

		// More than the money covers is refused with the server's message; nothing changes.
		[Fact]
		public void BuyingMoreThanTheMoneyIsRefused()
		{
			Fresh();
			Npc(0, 0);
			Harness.Until(() => GameScr.BagTabOneItems != null, 10, "the potion shop");
			int hp = Count(24); long money = Money();
			Select(1, 0, 0);
			Harness.TapCommand(() => G.left);
			Pick(1);
			Enter("100");
			Harness.Until(() => Said().Contains("Khong du tien"), 10, "the refusal");
			Assert.Equal(hp, Count(24));
			Assert.Equal(money, Money());
		}

		// The store's bag tab sells one of a stack, a typed amount, the rest of the stack, and
		// a single item (op 14); yen grows by a quarter of the price for each.
		[Fact]
		public void SellOneAmountAllAndASingleItem()
		{
			Fresh();
			Npc(0, 1);
			Harness.Until(() => GameScr.cY_Renamed_Field && GameScr.ArmorItems != null, 10, "the store");
			int hp = Count(24); long yen = Harness.Run(() => Me.yen);
			Select(1, 1, 0);
			Assert.Equal(11072, Harness.Run(() => G.left.ActionId));
			Harness.TapCommand(() => G.left);
			Pick(0);
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => Count(24) == hp - 1, 10, "one sold");
			Select(1, 1, 0);
			Harness.TapCommand(() => G.left);
			Pick(2);
			Enter("9");
			Harness.Until(() => Said().Length > 0, 5, "the count check");
			Assert.Equal(hp - 1, Count(24));
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			Harness.TapCommand(() => G.left);
			Pick(2);
			Enter("2");
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => Count(24) == hp - 3, 10, "two sold");
			Select(1, 1, 0);
			Harness.TapCommand(() => G.left);
			Pick(1);
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => Count(24) == 0, 10, "the rest sold");
			Assert.Equal(yen + hp * 5, Harness.Run(() => Me.yen));
			Select(1, 1, 2);
			Assert.Equal(11073, Harness.Run(() => G.left.ActionId));
			Harness.TapCommand(() => G.left);
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => Me.bagItems[2] == null, 10, "the sword sold");
			Assert.Equal(yen + hp * 5 + 37, Harness.Run(() => Me.yen));
		}

		// A request (43) the other side refuses (56), then one it accepts (44): both offer,
		// lock (45) and confirm (46); the bags change only after the second confirm (58).
		[Fact]
		public void TradeRefusedThenDone()
		{
			Fresh();
			using (var two = new RawPlayer().Join())
			{
				int other = CharId(two.Name);
				Harness.Run(() => { Me.actChar = GameScr.GetCharById(other); });
				Id(110392);
				int me = two.WaitFor(43).reader().readInt();
				two.Send(56, o => { });
				Harness.Until(() => Said().Contains("tu choi"), 10, "the refusal");
				Harness.Run(() => { CCanvas.ActiveDialog = null; });

				two.Send(43, o => o.writeInt(me));
				Harness.Until(() => Said().Length > 0, 10, "the request");
				Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
				Harness.Until(() => GameScr.IsTradeWindowOpen, 10, "the trade window");
				two.WaitFor(37);
				long xu = Harness.Run(() => Me.xu); int hp = Count(24);
				Select(1, 1, 2);
				Harness.TapCommand(() => G.left);
				Assert.NotNull(Harness.Run(() => GameScr.OwnTradeItems[0]));
				Select(1, 1, 20);
				Harness.TapCommand(() => G.left);
				Enter("100");
				Select(1, 0, 0);
				Harness.TapCommand(() => G.left);
				Pick(1);
				var offer = two.WaitFor(45).reader();
				Assert.Equal(100, offer.readInt());
				Assert.Equal(1, offer.readByte());
				Assert.Equal(18, offer.readShort());
				two.Send(45, o => { o.writeInt(0); o.writeByte(1); o.writeByte(0); });
				Harness.Until(() => GameScr.PartnerTradeItems[0] != null && G.PartnerTradeStage == 1, 10, "the other offer");
				Harness.Until(() => { G.BuildSoftKeys(); return G.left != null && G.left.ActionId == 11033; }, 10, "the confirm key");
				Harness.TapCommand(() => G.left);
				two.WaitFor(46);
				Harness.Frames(10);
				Assert.Equal(hp, Count(24));
				two.Send(46, o => { });
				Harness.Until(() => !GameScr.IsTradeWindowOpen && Count(24) == hp + 5, 10, "the goods");
				Assert.Equal(xu - 100, Harness.Run(() => Me.xu));
				Assert.Equal(0, Count(18));
				two.WaitFor(8, match: m => m.reader().readByte() >= 0 && m.reader().readShort() == 18);
			}
		}

		// The store (Ba Hoa / Ong Ren "Ban vat pham", panel 20): 0-3 stones 0-3 (tiers 1-4), 4 Kiem bac,
		// 5 Ao da, 6-8 scrolls 269-271, 9 ticket 340, 10 rune 454, 11-13 charms 455-457, 14 Kiem vang (level 50).
		static void Store(int npc)
		{
			Npc(npc, 1);
			Harness.Until(() => GameScr.cY_Renamed_Field && GameScr.ArmorItems != null, 10, "the store");
		}

		static void Buy(int index, int n)
		{
			long money = Money();
			Select(1, 0, index);
			Harness.TapCommand(() => G.left);
			Pick(n == 1 ? 0 : 1);
			if (n > 1) Enter(n.ToString());
			Harness.Until(() => Money() < money, 10, "the purchase");
		}

		static int Slot(int tpl, int level = -1)
		{
			return Harness.Run(() => { for (int i = 0; i < Me.bagItems.Length; i++) { var it = Me.bagItems[i]; if (it != null && it.info.index == tpl && (level < 0 || it.level == level)) return i; } return -1; });
		}

		// Opens a crafting panel from Ong Ren's menu.
		static void Form(int menu, int sub)
		{
			Npc(1, menu, sub);
			Harness.Frames(10);
		}

		// Moves bag slot i onto the open form (its bag-tab "Choose" key).
		static void Put(int i)
		{
			Select(1, 1, i);
			// equipment is taken once its details (42) have come, as a user sees them first
			Harness.Until(() => !Me.bagItems[i].Eqiup || Me.bagItems[i].Options != null, 10, "the item's details");
			Harness.TapCommand(() => G.left);
		}

		// Ba Tin's side quest (three Tho trang) takes a new character's 1000 xu to the 5000
		// the put-up key (102) needs. Another player's stall items are listed by tab (103; the tabs
		// ask with 29: 28, 0, tab), sorting by price is local and flips, buying (105) pays the
		// seller; the other player buys the own stall the same way.
		[Fact]
		public void StallListTabsSortBuyAndPutUp()
		{
			Fresh();
			CharacterTests.Talk(5);
			CharacterTests.Pick("Nhiem vu phu");
			CharacterTests.Pick("Diet 3 Tho trang");
			for (int i = 0; i < 3; i++) CharacterTests.Kill(i);
			CharacterTests.Talk(5);
			CharacterTests.Pick("Nhiem vu phu");
			CharacterTests.Pick("Tra");
			Harness.Until(() => Me.xu == 5000, 10, "the side quest's 4000 xu");
			CharacterTests.Talk(0);
			CharacterTests.Pick("Sap hang");
			CharacterTests.Pick("Bay ban");
			Harness.Until(() => GameScr.IsStallFormOpen, 10, "the stall form");
			Put(3);
			Assert.NotNull(Harness.Run(() => GameScr.CraftItem));
			Harness.Run(() => { G.InputField.Text = "10"; });
			Select(2, 0, 0);
			Assert.Equal(15002, Harness.Run(() => G.left.ActionId));
			Harness.TapCommand(() => G.left);
			Harness.Until(() => GameScr.CraftItem == null && Me.xu == 5000 - 500, 10, "the stall put up");
			Assert.Equal(-1, Slot(13));
			using (var two = new RawPlayer().Join())
			{
				two.Send(102, o => { o.writeByte(0); o.writeInt(30); });
				two.WaitFor(102);
				two.Send(102, o => { o.writeByte(1); o.writeInt(20); });
				two.WaitFor(102);
				Npc(0, 2, 1);
				Harness.Until(() => GameScr.IsFetchingSecond && GameScr.StallListings != null, 10, "the stall list");
				Assert.Empty(Harness.Run(() => GameScr.StallListings));
				Harness.Key(-3);
				Harness.Until(() => GameScr.TabIndex == 3 && GameScr.StallListings != null && GameScr.StallListings.Length == 2, 10, "the others tab");
				Select(1, 3, 0);
				Harness.TapCommand(() => G.left);
				Pick(0);
				Pick(0);
				Assert.Equal(30, Harness.Run(() => GameScr.StallListings[0].Price));
				Select(1, 3, 0);
				Harness.TapCommand(() => G.left);
				Pick(0);
				Pick(0);
				Assert.Equal(20, Harness.Run(() => GameScr.StallListings[0].Price));
				long xu = Harness.Run(() => Me.xu); int mp = Count(26);
				Select(1, 3, 0);
				Harness.TapCommand(() => G.left);
				Pick(1);
				Harness.Until(() => Count(26) == mp + 5, 10, "the bought potions");
				Assert.Equal(xu - 20, Harness.Run(() => Me.xu));
				two.WaitFor(13, match: m => m.reader().readInt() == 20);
				// the clothes tab lists the own coat; the other player buys it with the 20 xu it got
				string me = Harness.Run(() => Me.name);
				two.Send(29, o => { o.writeByte(28); o.writeByte(0); o.writeByte(1); });
				var l = two.WaitFor(103).reader();
				l.readByte();
				int n = l.readInt(), id = -1;
				for (int k = 0; k < n; k++) { int sid = l.readInt(); l.readInt(); l.readUnsignedShort(); if (l.readUTF() == me) id = sid; l.readInt(); l.readShort(); }
				two.Send(105, o => o.writeInt(id));
				Harness.Until(() => Me.xu == xu - 20 + 10, 10, "the price of the sold coat");
			}
		}

		// The stones' points against the level's table give the chance the form shows;
		// over 250 % asks first, and the stand-in answers 21 from the same chance (100 % here).
		// Then the coins of the next level are short: the form sends nothing.
		[Fact]
		public void UpgradeOverTheLimitConfirmThenTooPoor()
		{
			Fresh();
			ToSmith();
			Store(1);
			Buy(4, 1);
			Buy(0, 6);
			Form(2, 0);
			Harness.Until(() => GameScr.IsAddingItems, 10, "the upgrade form");
			Put(Slot(94));
			for (int k = 0; k < 6; k++) Put(Slot(0));
			Select(2, 0, 10);
			Assert.Equal(110981, Harness.Run(() => G.left.ActionId));
			Harness.TapCommand(() => G.left);
			Harness.Until(() => Said().Length > 0, 5, "the over-250 % question");
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => GameScr.UpgradeItem.level == 1, 10, "level 1");
			Assert.Equal(1500 - 600 - 180 - 250, Money());
			Assert.Equal(-1, Slot(0));
			Harness.Run(() => G.ClearState());
			Assert.NotEqual(-1, Slot(94, 1));
			Store(1);
			Buy(0, 1);
			Form(2, 0);
			Put(Slot(94)); Put(Slot(0));
			Select(2, 0, 10);
			Harness.TapCommand(() => G.left);
			Harness.Frames(5);
			Assert.Null(Harness.Run(() => CCanvas.ActiveDialog));
			Assert.Equal(440, Money());
		}

		// The gold-protected choice (panel 31) multiplies the chance by 1.5 and costs the
		// level's luong: free at level 0, refused at level 1 with no luong. Unprotected, the result
		// the stand-in sends decides the level.
		[Fact]
		public void UpgradeProtectedThenNoLuongThenPlain()
		{
			Fresh();
			ToSmith();
			Store(1);
			Buy(4, 1);
			Buy(0, 2);
			Form(2, 1);
			Harness.Until(() => GameScr.IsAddingItems && GameScr.BonusActive, 10, "the protected form");
			Put(Slot(94)); Put(Slot(0)); Put(Slot(0));
			Select(2, 0, 10);
			Harness.TapCommand(() => G.left);
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => GameScr.UpgradeItem.level == 1, 10, "level 1");
			Store(1);
			Buy(0, 1);
			Form(2, 1);
			Put(Slot(94)); Put(Slot(0));
			Select(2, 0, 10);
			Harness.TapCommand(() => G.left);
			Harness.Frames(5);
			Assert.Null(Harness.Run(() => CCanvas.ActiveDialog));
			Assert.NotNull(Harness.Run(() => GameScr.UpgradeMaterials[0]));
			Form(2, 0);
			Put(Slot(94)); Put(Slot(0));
			Select(2, 0, 10);
			Harness.TapCommand(() => G.left);
			Harness.Until(() => GameScr.UpgradeMaterials[0] == null, 10, "the stones used");
			int level = Harness.Run(() => GameScr.UpgradeItem.level);
			Assert.True(level == 1 || level == 2);
			Assert.Equal(1500 - 600 - 90 - 250 - 500, Money());
		}

		// Three stones of tier 1 (template 0) make one of tier 2 (template 1): the form shows
		// 30 * 100 / aW[1] = 100 % and the stand-in follows it (19, price ba[1] in xu). Two on the
		// xu-and-yen form (12 asks first, then 20) show 66 %: the stones and the price go either way.
		// With one stone alone the form offers no key.
		[Fact]
		public void CombineStones()
		{
			Fresh();
			ToSmith();
			Store(1);
			Buy(0, 5);
			Form(3, 0);
			Harness.Until(() => GameScr.IsListOpen && GameScr.CombineXuOnly, 10, "the combine form");
			Put(Slot(0));
			Select(1, 0, 5);
			Assert.Null(Harness.Run(() => G.left));
			Put(Slot(0)); Put(Slot(0));
			long xu = Harness.Run(() => Me.xu);
			Select(1, 0, 5);
			Harness.TapCommand(() => G.left);
			Harness.Until(() => Count(1) == 1, 10, "a tier 2 stone");
			Assert.Equal(2, Count(0));
			Assert.Equal(xu - 100, Harness.Run(() => Me.xu));
			Form(3, 1);
			Harness.Until(() => GameScr.IsListOpen && !GameScr.CombineXuOnly, 10, "the second combine form");
			Put(Slot(0)); Put(Slot(0));
			long money = Money();
			Select(1, 0, 5);
			Harness.TapCommand(() => G.left);
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => Money() == money - 100 && (Count(1) == 2 || Said().Contains("that bai")), 10, "the second combine");
			Assert.Equal(0, Count(0));
		}

		// Taking an upgrade apart (13 -> 22) gives back half its stones and level 0, and a
		// level-0 item is refused there with its details drawn whole; the three-slot form (33 ->
		// -28/-88) moves a level onto a level-0 item of the same kind with a scroll; the charm form
		// (44) offers the stage of the item's option 85 (111, with its charms and fee in yen); the
		// rune form (45) takes only items above level 11 (112, with twenty runes).
		[Fact]
		public void DismantleMoveLevelAndCharms()
		{
			Fresh();
			ToSmith();
			Store(1);
			Buy(5, 2);
			Buy(0, 2);
			Buy(8, 1);
			Form(2, 0);
			Put(Slot(95)); Put(Slot(0)); Put(Slot(0));
			Select(2, 0, 10);
			Harness.TapCommand(() => G.left);
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => GameScr.UpgradeItem.level == 1, 10, "level 1");

			Form(4, 3);
			Harness.Until(() => GameScr.IsFilterOpen, 10, "the three-slot form");
			Put(Slot(95, 1));
			// the level-0 coat looked at in the bag stays shown on the form's empty second slot
			Select(1, 1, Slot(95, 0));
			Harness.Until(() => Me.bagItems[Slot(95, 0)].Options != null, 10, "the coat's details");
			Select(1, 0, 1);
			ItemsTests.Paint();
			Put(Slot(95, 0)); Put(Slot(271));
			Select(1, 0, 0);
			Harness.TapCommand(() => G.left);
			Pick(1);
			Harness.Until(() => Slot(95, 1) != -1 && Slot(95, 0) != -1 && Slot(271) == -1, 10, "the level moved");
			int upgraded = Slot(95, 1);

			Form(4, 0);
			Harness.Until(() => GameScr.IsBagOpen, 10, "the dismantle form");
			Put(upgraded);
			Assert.Equal(0, Harness.Run(() => GameScr.aA_Renamed_Field[0].info.index));
			Select(1, 0, 0);
			Harness.TapCommand(() => G.left);
			Pick(1);
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => Count(0) == 1 && GameScr.aI_Renamed_Field.level == 0, 10, "the stone back");
			Harness.Run(() => G.ClearState());
			Assert.Equal(2, Count(95));
			Assert.Equal(-1, Slot(95, 1));
			// a level-0 coat, focused on the form's bag tab, shows its details whole; its Choose
			// key (F1) is refused
			Form(4, 0);
			int plain = Slot(95);
			Select(1, 1, plain);
			Harness.Until(() => Me.bagItems[plain].Options != null, 10, "the coat's details");
			ItemsTests.Paint();
			Harness.TapCommand(() => G.left);
			Harness.Until(() => Said() == CString.eh, 5, "the refusal");
			Harness.TapCommand(() => CCanvas.DialogBox.CenterCommand);
			Assert.NotNull(Harness.Run(() => Me.bagItems[plain]));

			// Ong Do's crafting gift (150,000 yen and the level-50 sword at +12): the charm form (44)
			// draws the sword's stage 0 (option 85: 60 %, 150,000 yen, three grade 1 charms); the
			// materials' key (1604) sends the item and its charms (111), answered 112 from the same stage
			Fresh();
			CharacterTests.Talk(4);
			CharacterTests.Pick("Phan thuong");
			CharacterTests.Pick("150000 yen");
			Harness.Until(() => Slot(96, 12) != -1, 10, "Ong Do's sword");
			ToSmith();
			Store(1);
			// the runes need twenty bag slots: the wooden sword is sold
			Select(1, 1, 2);
			Harness.TapCommand(() => G.left);
			Harness.TapCommand(() => CCanvas.DialogBox.LeftCommand);
			Harness.Until(() => Me.bagItems[2] == null, 10, "the sword sold");
			Buy(11, 3);
			Form(4, 1);
			Harness.Until(() => GameScr.IsMenuOpen, 10, "the charm form");
			Put(Slot(96));
			for (int k = 0; k < 3; k++) Put(Slot(455));
			Harness.Until(() => { var o = GameScr.aI_Renamed_Field.Options; return o != null && o.size() > 0 && o.elementAt(o.size() - 1).Value.index == 85; }, 10, "the sword's option 85");
			Assert.Equal(0, Harness.Run(() => GameScr.aI_Renamed_Field.Options.elementAt(GameScr.aI_Renamed_Field.Options.size() - 1).Hits));
			ItemsTests.Paint();
			Select(2, 0, 0);
			Harness.TapCommand(() => G.left);
			Harness.Until(() => Slot(96, 13) != -1 || Said().Contains("that bai"), 10, "the charm upgrade (112)");
			Assert.Equal(0, Count(455));
			Assert.True(Harness.Run(() => Me.yen) < 1000);
			int level = Harness.Run(() => Me.bagItems[Slot(96)].level);

			// the rune form (45) refuses an item at +11 or below, then takes the sword with twenty
			// runes (112): one level up
			Store(1);
			Buy(10, 20);
			Form(4, 2);
			Harness.Until(() => GameScr.IsPanelOpen, 10, "the rune form");
			Put(3);
			Harness.Until(() => Said() == CString.in_Renamed, 5, "the refusal");
			Assert.Null(Harness.Run(() => GameScr.aI_Renamed_Field));
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			Put(Slot(96));
			for (int k = 0; k < 20; k++) Put(Slot(454));
			Select(2, 0, 0);
			Harness.TapCommand(() => G.left);
			Harness.Until(() => Slot(96, level + 1) != -1, 10, "the rune upgrade (112)");
			Assert.Equal(0, Count(454));
		}

		// Ong Do's gift stone (template 10, tier 11) with three grade 1 charms makes a grade
		// 2 charm (43 -> 110; the stone is used up).
		[Fact]
		public void CharmCraftWithAStone()
		{
			Fresh();
			CharacterTests.Talk(4);
			CharacterTests.Pick("Phan thuong");
			CharacterTests.Pick("Da cap 11");
			Harness.Until(() => Slot(10) != -1, 10, "Ong Do's stone");
			ToSmith();
			Store(1);
			Buy(11, 4);
			Form(3, 2);
			Put(Slot(10));
			for (int k = 0; k < 3; k++) Put(Slot(455));
			Select(1, 0, 5);
			Harness.TapCommand(() => G.left);
			Harness.Until(() => Count(456) == 1, 10, "a grade 2 charm");
			Assert.Equal(-1, Slot(10));
			Assert.Equal(1, Count(455));
		}

		// The wheel (53 "typemoi") takes a bet (92: 100), refreshes (92: 101) and closes
		// (92: 102 -> 57); a bet over the xu is refused. With the wheel closed, 92: 100 is a gift code.
		[Fact]
		public void WheelBetRefreshAndClose()
		{
			Fresh();
			Npc(0, 4);
			Harness.Until(() => GameScr.IsScreenLocked && G.center != null, 10, "the wheel");
			long xu = Harness.Run(() => Me.xu);
			Harness.TapCommand(() => G.center);
			Enter("5000");
			Harness.Until(() => Said().Contains("Khong du xu"), 10, "the refusal");
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			Harness.TapCommand(() => G.center);
			Enter("100");
			Harness.Until(() => Me.xu == xu - 100 && G.DialogCount >= 1 && G.DialogHeading.Contains("100"), 10, "the bet");
			Harness.TapCommand(() => G.right);
			Harness.Until(() => !GameScr.IsScreenLocked, 10, "the wheel closed");
			// the General menu's gift code sends the same 92: 100, now a gift code
			Id(1100034);
			Enter("QUA123");
			Harness.Until(() => Said().Contains("Ma qua tang"), 10, "the gift code answer");
			Assert.False(Harness.Run(() => GameScr.IsScreenLocked));
		}

		// A flip needs a ticket (340): refused without, with one the nine cards come (-28/-72)
		// and the chosen one is added to the bag.
		[Fact]
		public void CardFlipNeedsATicket()
		{
			Fresh();
			Npc(0, 3);
			Harness.Until(() => GameScr.IsFetchingFirst, 10, "the cards");
			Select(1, 0, 4);
			Harness.TapCommand(() => G.left);
			Harness.Until(() => Said().Contains("The lat bai"), 10, "no ticket");
			Harness.Run(() => { CCanvas.ActiveDialog = null; G.ClearState(); });
			Store(0);
			Buy(9, 1);
			Assert.Equal(1, Harness.Run(() => G.FlipTicketCount));
			Harness.Run(() => G.ClearState());
			Npc(0, 3);
			Harness.Until(() => GameScr.IsFetchingFirst, 10, "the cards");
			int items = Harness.Run(() => { int n = 0; foreach (var it in Me.bagItems) if (it != null) n += it.numb; return n; });
			Select(1, 0, 4);
			Harness.TapCommand(() => G.left);
			Harness.Until(() => GameScr.ItemCodes != null && Slot(340) == -1, 10, "the cards turned");
			short card = Harness.Run(() => GameScr.ItemCodes[4]);
			Harness.Until(() => Slot(card) != -1, 10, "the prize");
			Assert.Equal(0, Harness.Run(() => G.FlipTicketCount));
		}

		static void Id(int id, object p = null)
		{
			Harness.Run(() => new Command("", id, p).Perform());
			Harness.Frames(2);
		}
	}
}
