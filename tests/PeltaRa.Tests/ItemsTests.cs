using System;
using System.Reflection;
using Game3;
using Library;
using model;
using network;
using screen;
using Xunit;
using Char = player.Char;

namespace PeltaRa.Tests
{
	/// <summary>
	/// Items: pick up, use, equip and mounts, drop/sort/split, details, storage chest.
	/// A new character (female) has in the bag (stubs/World.cs NewChar): 0 five HP potions, 1 five MP
	/// potions, 2 a wooden sword, 3 a women's coat, 4 a mount, 5-7 teleport items, 8 a men's coat,
	/// 9 a level-5 sword; worn: a coat (body slot 2) and trousers (6).
	/// </summary>
	[Collection("Game")]
	public class ItemsTests
	{

		static Char Me { get { return Char.myChar(); } }

		/// <summary>A new player in the game, with no panel left open by an earlier test.</summary>
		static void NewPlayer()
		{
			Harness.NewPlayer();
			Close();
		}

		/// <summary>Leaves the game screen as a new player finds it: no dialog, no panel.</summary>
		static void End()
		{
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			Close();
		}

		/// <summary>Opens the own panel at a tab (menu "Bản thân") and puts the focus on a cell, as a tap does.</summary>
		static void Focus(int tab, int cell)
		{
			Harness.Run(() =>
			{
				if (GameScr.TabIndex != tab || !GameScr.IsCharPanelOpen) GameScr.gI().DispatchCommand(1100011 + tab, null);
				GameScr.select = cell;
				GameScr.FocusDepth = 1;
			});
		}

		/// <summary>The bag item's action menu (the left key on a selected bag cell), then one of its rows.</summary>
		static void BagAction(int cell, int id)
		{
			Focus(0, cell);
			Harness.Run(() => GameScr.gI().DispatchCommand(11022, null));
			Harness.PickMenu(id);
		}

		/// <summary>Closes the own panel with its right key (11086) and the menu that follows.</summary>
		static void Close()
		{
			Harness.Run(() => { GameScr.gI().DispatchCommand(11086, null); CCanvas.MenuScreen.IsActive = false; });
			Harness.Frames(5);
		}

		/// <summary>Paints the game screen once; the canvas's own paint would hide what it throws.</summary>
		internal static void Paint()
		{
			Harness.Run(() => { var g = CCanvas.instance.Graphics; g.Begin(); try { GameScr.gI().paint(new mGraphics(g)); } finally { g.End(); } });
		}

		static void Confirm()
		{
			Harness.Until(() => CCanvas.ActiveDialog == CCanvas.DialogBox, 5, "the confirm dialog");
			Harness.Run(() => CCanvas.DialogBox.LeftCommand.Perform());
		}

		static int Numb(int i) { return Harness.Run(() => Me.bagItems[i] == null ? 0 : Me.bagItems[i].numb); }

		/// <summary>Runs act and waits for a ground item of this template that was not there before.</summary>
		static ItemRoi NewGround(int template, Action act)
		{
			var old = Harness.Run(() => { var l = new System.Collections.Generic.List<int>(); for (int i = 0; i < GameScr.itemRoiVector.size(); i++) l.Add(GameScr.itemRoiVector.elementAt(i).id); return l; });
			act();
			ItemRoi roi = null;
			Harness.Until(() => (roi = Ground(r => r.info.index == template && !old.Contains(r.id))) != null, 10, "a new ground item " + template);
			return roi;
		}

		static ItemRoi Ground(Func<ItemRoi, bool> f)
		{
			return Harness.Run(() => { for (int i = 0; i < GameScr.itemRoiVector.size(); i++) if (f(GameScr.itemRoiVector.elementAt(i))) return GameScr.itemRoiVector.elementAt(i); return null; });
		}

		// ---------------- pick up ----------------

		/// <summary>Walks the own character there (op 1), as the client's movement does.</summary>
		static void MoveTo(int x, int y)
		{
			Harness.Run(() => { Me.x = (short) x; Me.y = (short) y; GameService.GetInstance().moveTo(x, y); });
		}

		/// <summary>
		/// Selects the ground item as a tap on it does and presses fire (op -14 once the character
		/// stands at it), until done.
		/// </summary>
		static void PickUp(ItemRoi roi, Func<bool> done, string what)
		{
			MoveTo(roi.x, roi.y);
			var watch = System.Diagnostics.Stopwatch.StartNew();
			while (!Harness.Run(done))
			{
				Assert.True(watch.Elapsed.TotalSeconds < 10, "timed out waiting for " + what + " (" + Harness.State() + ")");
				Harness.Run(() => { Me.actBossTD = null; Me.q2(); Me.actChar = null; Me.actItemRoi = roi; Char.x2 = true; });
				Harness.Key(-5);
				Harness.Frames(10);
			}
		}

		[Fact]
		public void GroundItemsGoToTheBagOrToAnotherPlayer()
		{
			NewPlayer();
			using (var two = new RawPlayer().Join())
			{
				// the own HP potions go to the ground (op -12); the other player picks them: -13 takes them away
				var hp = NewGround(24, () => BagAction(0, 110244));
				Assert.Null(Harness.Run(() => Me.bagItems[0]));
				two.WaitFor(6, 999, m => m.reader().readShort() == hp.id);
				two.Send(-14, o => o.writeShort(hp.id));
				Harness.Until(() => Ground(r => r.id == hp.id) == null, 10, "the potions gone to the other player");
				// the other player's MP potions (op 6) join the own stack (-14, then 9)
				Close();
				PickUp(NewGround(26, () => two.Send(-12, o => o.writeByte(1))), () => Numb(1) == 10, "ten MP potions");
				// the sword dropped and picked again comes into a free slot (8)
				var sword = NewGround(18, () => BagAction(2, 110244));
				Close();
				PickUp(sword, () => Me.bagItems[0] != null && Me.bagItems[0].info.index == 18, "the sword back in the bag");
			}
			End();
		}

		[Fact]
		public void MoneyFromAMonsterGoesToTheYen()
		{
			NewPlayer();
			long yen = Harness.Run(() => Me.yen);
			ItemRoi money = null;
			for (int k = 0; k < 150 && (money = Ground(r => r.info.Kind == 19)) == null; k++)
			{
				// hit the first living monster from where it stands (op 60)
				Harness.Run(() =>
				{
					for (int i = 0; i < GameScr.bosses.size(); i++)
					{
						var b = GameScr.bosses.elementAt(i);
						if (b.hp <= 0 || b.x < 100) continue;
						Me.x = (short) b.x; Me.y = (short) b.y;
						GameService.GetInstance().moveTo(b.x, b.y);
						var l = new ElementVector<Maps.Boss>(); l.addElement(b);
						GameService.GetInstance().SendHitBosses(l, new ElementVector<Char>(), 1);
						return;
					}
				});
				Harness.Frames(6);
			}
			Assert.NotNull(money);
			PickUp(money, () => Me.yen > yen, "the yen picked up");
			End();
		}

		// ---------------- use ----------------

		[Fact]
		public void PotionsAndTheHpKeyTakeOneAndGenderAndLevelAreChecked()
		{
			NewPlayer();
			// with full HP the '*' key sends nothing
			Harness.Key(42);
			Harness.Frames(20);
			Assert.Equal(5, Numb(0));
			// the women's coat raises hpmax by 5 (op 11 answers with the new stat block)
			BagAction(3, 11026);
			Confirm();
			Harness.Until(() => Me.itemBodys[2] != null && Me.itemBodys[2].info.index == 13, 10, "the coat worn");
			Assert.Equal(150, Harness.Run(() => Me.hpmax));
			Assert.Equal(145, Harness.Run(() => Me.hp));
			Close();
			// '*' drinks an HP potion: 18 takes one from the stack, -30/-122 sets hp
			Harness.Key(42);
			Harness.Until(() => Numb(0) == 4 && Me.hp == 150, 10, "the HP potion drunk");
			// an MP potion from the item menu
			BagAction(1, 11026);
			Harness.Until(() => Numb(1) == 4, 10, "the MP potion used");
			// the men's coat and the level-5 sword are refused by the client, nothing is sent
			BagAction(8, 11026);
			Assert.Contains(CString.fa, Harness.DialogText());
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			BagAction(9, 11026);
			Assert.Contains(CString.fc, Harness.DialogText());
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			Harness.Frames(20);
			Assert.True(Harness.Run(() => Me.bagItems[8] != null && Me.bagItems[9] != null && Me.itemBodys[1] == null));
			End();
		}

		// ---------------- equip, unequip, mount ----------------

		[Fact]
		public void EquipmentAndMountsMoveBetweenBagAndBody()
		{
			NewPlayer();
			using (var two = new RawPlayer().Join())
			{
				// the gear tab paints with no weapon worn
				Focus(4, 0);
				Paint();
				// the sword goes on after the confirm (op 11)
				BagAction(2, 11026);
				Confirm();
				Harness.Until(() => Me.itemBodys[1] != null && Me.bagItems[2] == null, 10, "the sword worn");
				// the worn coat comes off from the equipment tab: a tap on its cell (left column, second row)
				// focuses it (11082 -> 110821 -> op 15): hpmax drops by 15
				Focus(4, 0);
				var at = Harness.Run(() => new[] { GameScr.PopupX + 4 + GameScr.CellSize / 2, GameScr.PopupY + 35 + GameScr.CellSize * 3 / 2 });
				Harness.Tap(at[0], at[1]);
				Assert.Equal(2, Harness.Run(() => GameScr.select));
				Assert.Equal(11082, Harness.Run(() => GameScr.gI().left.ActionId));
				Harness.Run(() => GameScr.gI().left.Perform());
				Harness.PickMenu(110821);
				Harness.Until(() => Me.itemBodys[2] == null && Me.bagItems[2] != null && Me.bagItems[2].info.index == 19, 10, "the coat in the bag");
				Harness.Until(() => Me.hpmax == 130, 10, "hpmax without the coat");
				// the mount goes into mount slot 4 and is ridden; the other player sees it
				BagAction(4, 11026);
				Confirm();
				Harness.Until(() => Me.mountItems != null && Me.mountItems[4] != null && Me.thuCuoi != null && Me.bagItems[4] == null, 10, "the mount ridden");
				two.WaitFor(-30, -68, m => m.reader().readInt() == Me.playerId);
				// and comes off from the mount tab (1516 -> op 108), which paints its empty slots' captions
				Focus(5, 4);
				Paint();
				Harness.Run(() => GameScr.gI().UpdateSoftKeys());
				Assert.Equal(1516, Harness.Run(() => GameScr.gI().left.ActionId));
				Harness.Run(() => GameScr.gI().left.Perform());
				Harness.Until(() => Me.mountItems[4] == null && Me.thuCuoi == null && Me.bagItems[4] != null && Me.bagItems[4].info.index == 14, 10, "the mount in the bag");
			}
			End();
		}

		// ---------------- drop, sort, split ----------------

		[Fact]
		public void AStackSplitsSortsAndDrops()
		{
			NewPlayer();
			// split 2 off the HP potions: 7 for the old stack, 8 for the new one in the first free slot
			BagAction(0, 11024);
			Harness.Run(() => { CCanvas.InputDialog.Field.Text = "2"; CCanvas.instance.perform(88835, "0"); });
			Harness.Until(() => Numb(0) == 3 && Numb(10) == 2, 10, "the split stack");
			// a split of the whole stack is refused by the client
			BagAction(0, 11024);
			Harness.Run(() => { CCanvas.InputDialog.Field.Text = "3"; CCanvas.instance.perform(88835, "0"); });
			Assert.Contains(CString.hs, Harness.DialogText());
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			// drop the MP potions, then sort: the split stack moves up into the hole
			BagAction(1, 110244);
			Harness.Until(() => Me.bagItems[1] == null, 10, "the MP potions dropped");
			BagAction(0, 110221);
			Harness.Until(() => Numb(9) == 2 && Me.bagItems[10] == null && Me.bagItems[1] != null, 10, "the sorted bag");
			End();
		}

		// ---------------- item details ----------------

		/// <summary>
		/// Waits until the details panel (GameScr.ShowItemInfo, SelectedItem) holds the item named so
		/// with the reply's values in (replied), drawn inside the open panel; returns that item.
		/// </summary>
		static Item Shown(string name, Func<Item, bool> replied)
		{
			Func<string, int> at = f => (int) typeof(GameScr).GetField(f, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Item it = null;
			Harness.Until(() => GameScr.ShowItemInfo && (it = GameScr.gI().SelectedItem) != null && it.info.name == name && replied(it) && at("ItemTextWidth") > 0
				&& at("PanelX") >= GameScr.PopupX && at("PanelX") + at("ItemTextWidth") <= GameScr.PopupX + GameScr.PopupWidth, 10, name + "'s details on the panel");
			return it;
		}

		[Fact]
		public void DetailsOfOwnAnotherPlayersAndAStallsItems()
		{
			NewPlayer();
			using (var two = new RawPlayer().Join())
			{
				// own bag item: op 42 fills expiry, price and options
				Focus(0, 2);
				Harness.Run(() => GameScr.gI().DispatchCommand(11023, null));
				var it = Shown("Kiem go", x => x.ExpireMillis == -1 && x.Options != null);
				Assert.Equal(new[] { 0, 37, 5 }, Harness.Run(() => new[] { it.level, it.SellYen, it.Options.elementAt(0).Hits }));
				// without a pointer the details keep only their own key, Close (11025), which closes them
				Assert.True(Harness.Run(() =>
				{
					CCanvas.HasPointerEvents = false;
					try { GameScr.gI().DispatchCommand(11023, null); var key = GameScr.gI().center; key.Perform(); return key == GameScr.gz && !GameScr.ShowItemInfo; }
					finally { CCanvas.HasPointerEvents = true; }
				}));
				// the worn coat on the gear tab (op 42, where 5)
				Focus(4, 2);
				Harness.Run(() => GameScr.gI().UpdateSoftKeys());
				it = Shown("Ao vai", x => x.Options != null);
				Assert.Equal(new[] { 30, 3, 15 }, Harness.Run(() => new[] { it.SellYen, it.Options.elementAt(0).Hits, it.Options.elementAt(1).Hits }));
				Close();
				// Ba Hoa's potion shop: the focus on a stock item asks op 42 with the shop's list type, the buy price comes back
				Harness.Run(() => { GameScr.gI().ClearState(); GameService.GetInstance().SendThreeBytesOp29(0, 0, 0); });
				Harness.Until(() => GameScr.cW_Renamed_Field && GameScr.BagTabOneItems != null, 10, "the potion shop");
				Harness.Run(() => { GameScr.TabIndex = 0; GameScr.FocusDepth = 1; GameScr.select = 1; GameScr.gI().BuildSoftKeys(); });
				it = Shown("Binh HP vua", x => x.ExpireMillis == -1);
				Assert.Equal(60, Harness.Run(() => it.BuyYen));
				End();
				// another player's worn coat: op 93 shows the player, op 94 the item
				two.Send(11, o => o.writeByte(2));
				two.WaitFor(11);
				Harness.Run(() => GameService.GetInstance().SendStringAndByteOp93(two.Name, 0));
				Harness.Until(() => GameScr.CurrentPlayer.name == two.Name && GameScr.CurrentPlayer.itemBodys[2] != null, 10, "the other player's equipment");
				Harness.Run(() => { GameScr.TabIndex = 4; GameScr.select = 2; GameScr.gI().DispatchCommand(11083, null); });
				it = Shown("Ao vai", x => x.Options != null);
				Assert.True(Harness.Run(() => it == GameScr.CurrentPlayer.itemBodys[2] && it.SellYen == 30));
				// a stall's item: the second player puts its other sword up (op 102), the list comes with 103, the focus asks 104
				two.Send(102, o => { o.writeByte(9); o.writeInt(300); });
				two.WaitFor(102);
				int k = -1;
				for (int tab = 0; tab < 4 && k < 0; tab++)
				{
					Harness.Run(() => { GameScr.StallListings = null; GameService.GetInstance().SendThreeBytesOp29(28, 0, tab); });
					Harness.Until(() => GameScr.StallListings != null, 10, "the stall list");
					k = Harness.Run(() => Array.FindIndex(GameScr.StallListings, x => x.Label == two.Name));
				}
				Assert.True(k >= 0, "the second player's stall is listed");
				Harness.Run(() => { GameScr.FocusDepth = 1; GameScr.select = k; GameScr.gI().BuildSoftKeys(); });
				it = Shown("Kiem sat", x => x.Options != null);
				Assert.Equal(new[] { 0, 200, 15 }, Harness.Run(() => new[] { it.level, it.SellYen, it.Options.elementAt(0).Hits }));
			}
			End();
		}

		// ---------------- storage chest ----------------

		[Fact]
		public void TheChestTakesAndGivesItemsAndCoins()
		{
			NewPlayer();
			Harness.Run(() => GameScr.gI().PerformCommand(4));
			Harness.Until(() => Me.boxItems != null, 10, "the chest contents");
			// the sword into the chest (11113 -> op 17) and back (111101 -> op 16)
			Harness.Run(() => { GameScr.TabIndex = 1; GameScr.select = 2; GameScr.gI().DispatchCommand(11113, null); });
			Harness.Until(() => Me.bagItems[2] == null && Me.boxItems[0] != null && Me.boxItems[0].info.index == 18, 10, "the sword in the chest");
			Harness.Run(() => { GameScr.TabIndex = 0; GameScr.select = 0; GameScr.gI().DispatchCommand(111101, null); });
			Harness.Until(() => Me.boxItems[0] == null && Me.bagItems[2] != null && Me.bagItems[2].info.index == 18, 10, "the sword back in the bag");
			// 300 xu in from the bag tab's menu (11116 -> 11050 -> 11042, -30/-105), 100 out from the chest tab's (11115 -> 11049 -> 11043, -30/-104)
			Harness.Run(() => GameScr.gI().DispatchCommand(11116, null));
			Harness.PickMenu(11050);
			Harness.Run(() => { CCanvas.InputDialog.Field.Text = "300"; GameScr.gI().DispatchCommand(11042, null); });
			Harness.Until(() => Me.xu == 700 && Me.xuGui == 300, 10, "the deposit");
			Harness.Run(() => GameScr.gI().DispatchCommand(11115, null));
			Harness.PickMenu(11049);
			Harness.Run(() => { CCanvas.InputDialog.Field.Text = "100"; GameScr.gI().DispatchCommand(11043, null); });
			Harness.Until(() => Me.xu == 800 && Me.xuGui == 200, 10, "the withdrawal");
			// more than the chest holds is refused by the client
			Harness.Run(() => { CCanvas.InputDialog.Field.Text = "500"; GameScr.gI().DispatchCommand(11043, null); });
			Assert.Contains(CString.eM, Harness.DialogText());
			End();
		}
	}
}
