using System;
using System.Reflection;
using Game3;
using Maps;
using model;
using screen;
using Xunit;
using Char = player.Char;

namespace PeltaRa.Tests
{
	/// <summary>Walk and jump, change map, change zone, the go-to items, the map screen.</summary>
	[Collection("Game")]
	public class MovingTests
	{
		static void Call(string method, params object[] args)
		{
			typeof(CCanvas).GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Harness.Game, args);
		}

		/// <summary>Holds a key (TCanvas codes: -1 up, -3 left, -4 right) for some frames.</summary>
		static void Hold(int key, int frames)
		{
			Harness.Run(() => Call("onKeyPressed", key));
			Harness.Frames(frames);
			Harness.Run(() => Call("onKeyReleased", key));
			Harness.Frames(1);
		}

		/// <summary>
		/// Drags the held on-screen pad, pressed at game point (50, 200), towards 50 + dx in 2 px steps
		/// for 25 frames, with a drag every frame as TCanvas.Update reports a held mouse button.
		/// </summary>
		static void Drag(int dx)
		{
			for (int i = 1; i <= 25; i++)
			{
				int px = 50 + Math.Sign(dx) * Math.Min(Math.Abs(dx), 2 * i);
				Harness.Run(() => Call("onPointerDragged", px, 200));
				Harness.Frames(1);
			}
		}

		static T Me<T>(Func<Char, T> f)
		{
			return Harness.Run(() => f(Char.myChar()));
		}

		/// <summary>Runs a dispatcher id as a listener-less command does.</summary>
		static void Id(int id, object p = null)
		{
			Harness.Run(() => new Command("", id, p).Perform());
			Harness.Frames(2);
		}

		/// <summary>Picks a row of the open command menu, as the menu does when it closes on it.</summary>
		static void PickRow(int row, int expectedId)
		{
			Harness.Run(() =>
			{
				var menu = CCanvas.MenuScreen;
				var list = Harness.MenuRows();
				Assert.True(menu.IsActive, "no menu open");
				Assert.Equal(expectedId, list.elementAt(row).ActionId);
				menu.indexRow = row;
				menu.IsActive = false;
				list.elementAt(row).Perform();
			});
			Harness.Frames(2);
		}

		static int RowOf(int id)
		{
			return Harness.Run(() =>
			{
				var list = Harness.MenuRows();
				for (int i = 0; i < list.size(); i++)
				{
					if (list.elementAt(i).ActionId == id) return i;
				}
				return -1;
			});
		}

		static void WaitMap(int map, int zone = -1)
		{
			Harness.Until(() => TileMap.mapID == map && (zone < 0 || TileMap.SignedCounter == zone) && !Char.isLoadingMap && !CCanvas.IsPaused && CCanvas.curScr is GameScr, 15, "map " + map + (zone >= 0 ? " zone " + zone : ""));
		}

		static string Dialog()
		{
			Harness.Until(() => CCanvas.ActiveDialog != null, 10, "a message");
			string text = Harness.Run(() => Harness.DialogText());
			Harness.Run(() => { CCanvas.ActiveDialog = null; });
			return text;
		}

		static bool Sees(string name)
		{
			for (int i = 0; i < GameScr.charVector.size(); i++)
			{
				if (GameScr.charVector.elementAt(i).name == name) return true;
			}
			return false;
		}

		// ---------------- walk and jump ----------------

		[Fact]
		public void ArrowsWalkAndJumpAndTheMovesReachTheOthers()
		{
			Harness.NewPlayer();
			using (var two = new RawPlayer().Join())
			{
				int id = Me(c => c.playerId);
				Harness.Until(() => Sees(two.Name), 10, "the second player on the map");
				int x0 = Me(c => c.x);
				Hold(-4, 12);
				Harness.Until(() => Char.myChar().state == 1, 5, "standing again");
				int x1 = Me(c => c.x);
				Assert.True(x1 > x0 + 20, "walked from " + x0 + " to " + x1);
				two.WaitFor(1, match: m => m.reader().readInt() == id && m.reader().readShort() == x1);

				// the jump goes up from the ground and lands on it again
				int y0 = Me(c => c.y);
				Harness.Run(() => Call("onKeyPressed", -1));
				Harness.Frames(2);
				Harness.Run(() => Call("onKeyReleased", -1));
				int top = y0;
				for (int i = 0; i < 40 && (i < 3 || Me(c => c.state) != 1); i++)
				{
					top = Math.Min(top, Me(c => c.y));
					Harness.Frames(1);
				}
				Assert.True(top <= y0 - 20, "jumped only to " + top);
				Assert.Equal(y0, Me(c => c.y));

				// the on-screen pad, held as TCanvas reports a held mouse: a drag within 4 px does not
				// walk, a longer drag right, then left, from the lower-left corner walks until released
				int x2 = Me(c => c.x);
				Harness.Run(() => Call("onPointerPressed", 50, 200));
				Harness.Frames(1);
				Drag(4);
				Assert.Equal(x2, Me(c => c.x));
				Drag(30);
				Harness.Run(() => Call("onPointerReleased", 80, 200));
				Harness.Until(() => Char.myChar().state == 1, 5, "standing again");
				int x3 = Me(c => c.x);
				Assert.True(x3 > x2 + 20, "the pad walked right from " + x2 + " to " + x3);
				Harness.Frames(5);
				Assert.Equal(x3, Me(c => c.x));
				Harness.Run(() => Call("onPointerPressed", 50, 200));
				Harness.Frames(1);
				Drag(-30);
				Harness.Run(() => Call("onPointerReleased", 20, 200));
				Harness.Until(() => Char.myChar().state == 1, 5, "standing again");
				Assert.True(Me(c => c.x) < x3 - 20, "the pad walked left from " + x3 + " to " + Me(c => c.x));

				// the other player's move (op 1) moves its character here
				two.Send(1, o => { o.writeShort(x1 + 60); o.writeShort(y0); });
				Harness.Until(() => { Char c = GameScr.charVector.elementAt(0); return c.x == x1 + 60; }, 10, "the other player at " + (x1 + 60));

				// the ridden mount (bag slot 4) brings a higher speed (11): up again near the top of
				// the jump jumps once more, higher than the plain jump
				Harness.Run(() => network.GameService.GetInstance().UseBagPotion(4));
				Harness.Until(() => Char.myChar().Speed > 4, 10, "the mount's speed");
				Harness.Run(() => Call("onKeyPressed", -1));
				Harness.Frames(2);
				Harness.Run(() => Call("onKeyReleased", -1));
				Harness.Until(() => Char.myChar().state == 3 && Char.myChar().speedY > -4, 5, "the top of the jump");
				Harness.Run(() => Call("onKeyPressed", -1));
				Harness.Frames(1);
				Harness.Run(() => Call("onKeyReleased", -1));
				Assert.Equal(1, Me(c => c.airJumps));
				int high = y0;
				for (int i = 0; i < 60 && Me(c => c.state) != 1; i++)
				{
					high = Math.Min(high, Me(c => c.y));
					Harness.Frames(1);
				}
				Assert.True(high < top - 20, "the double jump reached " + high + ", the plain jump " + top);
				Assert.Equal(y0, Me(c => c.y));
			}
		}

		[Fact]
		public void LeftAtTheMapEdgeTheClosedExitPutsThePlayerBack()
		{
			Harness.NewPlayer();
			Hold(-3, 70);
			Assert.Contains("chua mo", Dialog());
			Assert.Equal(8, Harness.Run(() => (int) TileMap.mapID));
			Assert.True(Me(c => c.x) >= 24, "still in the exit");
		}

		// ---------------- change map ----------------

		[Fact]
		public void WalkingIntoTheExitLoadsTheNextMap()
		{
			Harness.NewPlayer();
			using (var two = new RawPlayer().Join())
			{
				int id = Me(c => c.playerId);
				Harness.Run(() => Char.myChar().moveTo(TileMap.rWidth - 60, Char.myChar().y));
				Harness.Run(() => Call("onKeyPressed", -4));
				WaitMap(9);
				Harness.Run(() => Call("onKeyReleased", -4));
				// beside the way back (x 72); the step under way when the map came may still land
				Assert.InRange(Me(c => c.x), 72, 76);
				Assert.Equal(2, Harness.Run(() => TileMap.chuyenMaps.size()));
				two.WaitFor(2, match: m => m.reader().readInt() == id);
			}
		}

		[Fact]
		public void TheMapScreenWalksTheRouteAcrossMaps()
		{
			Harness.NewPlayer();
			Harness.Run(() => MapScr.b().show());
			Harness.Run(() => MapScr.b().perform(1000, null));
			Assert.True(Harness.Run(() => CCanvas.curScr is GameScr), "the current map closes the map screen");
			Harness.Run(() => TileMap.moveMap(10));
			WaitMap(10);
			Assert.False(Harness.Run(() => TileMap.doMoveMap));

			// no route: the walk does not start
			Assert.Null(Harness.Run(() => TileMap.findWay(10, 0)));
			// from beside map 38 to map 39, and from the school map 72 to a cave
			Assert.NotNull(Harness.Run(() => TileMap.findWay(66, 39)));
			Assert.NotNull(Harness.Run(() => TileMap.findWay(72, 94)));
			Harness.Run(() => TileMap.moveMap(0));
			Harness.Until(() => !TileMap.doMoveMap && CCanvas.ActiveDialog == null, 5, "the walk to end");
			Assert.Equal(10, Harness.Run(() => (int) TileMap.mapID));
		}

		// ---------------- change zone ----------------

		[Fact]
		public void TheZoneGridBringsTheSameMapBackInTheChosenZone()
		{
			Harness.NewPlayer();
			using (var two = new RawPlayer().Join())
			{
				int id = Me(c => c.playerId);
				Harness.Until(() => Sees(two.Name), 10, "the second player on the map");
				Id(110016);
				Harness.Until(() => GameScr.IsAwaitingReply, 10, "the zone grid");
				Assert.Equal(10, Harness.Run(() => GameScr.ReceivedValues.Length));
				Assert.Equal(2, Harness.Run(() => GameScr.ReceivedValues[0]));
				Assert.Equal(0, Harness.Run(() => GameScr.select));
				// down and up move a row of the grid (Columns zones)
				Harness.Run(() => { CCanvas.keyHold[8] = true; });
				Harness.Frames(2);
				Assert.Equal(6, Harness.Run(() => GameScr.select));
				Harness.Run(() => { CCanvas.keyHold[2] = true; });
				Harness.Frames(2);
				Assert.Equal(0, Harness.Run(() => GameScr.select));
				for (int i = 0; i < 3; i++)
				{
					Harness.Run(() => { CCanvas.keyHold[6] = true; });
					Harness.Frames(2);
				}
				Assert.Equal(3, Harness.Run(() => GameScr.select));
				Harness.TapCommand(() => GameScr.gI().left);
				WaitMap(8, 3);
				Assert.False(Harness.Run(() => GameScr.IsAwaitingReply));
				Assert.False(Harness.Run(() => Sees(two.Name)), "the other zone's player is still shown");
				two.WaitFor(2, match: m => m.reader().readInt() == id);

				// the zone the player is in already
				Id(110016);
				Harness.Until(() => GameScr.IsAwaitingReply, 10, "the zone grid");
				Assert.Equal(1, Harness.Run(() => GameScr.ReceivedValues[3]));
				Assert.Equal(3, Harness.Run(() => GameScr.select));
				Harness.TapCommand(() => GameScr.gI().left);
				Assert.Contains("khu 3", Dialog());
				Assert.Equal(3, Harness.Run(() => (int) TileMap.SignedCounter));
			}
		}

		// ---------------- the go-to items ----------------

		static int Slot(int template)
		{
			return Harness.Run(() =>
			{
				var bag = Char.myChar().bagItems;
				for (int i = 0; i < bag.Length; i++)
				{
					if (bag[i] != null && bag[i].info.index == template) return i;
				}
				return -1;
			});
		}

		[Fact]
		public void TheGoToItemsAndTheScrollTeleport()
		{
			Harness.NewPlayer();
			int paper = Slot(35);
			Assert.True(paper >= 0, "no item 35 in the bag");
			Item item = Harness.Run(() => Char.myChar().bagItems[paper]);
			// from the bag: the cell's action menu, "use", then the go-to menu of item 35
			Harness.Run(() =>
			{
				GameScr.gI().DispatchCommand(1100011, null);
				GameScr.select = paper;
				GameScr.FocusDepth = 1;
			});
			Id(11022);
			PickRow(RowOf(11026), 11026);
			PickRow(2, 11052);
			WaitMap(9);
			Harness.Until(() => Char.myChar().bagItems[paper].numb == 2, 5, "one paper used");

			Id(11053, item);
			PickRow(0, 110531);
			WaitMap(8);
			Item lasting = Harness.Run(() => Char.myChar().bagItems[Slot(37)]);
			Id(11053, lasting);
			PickRow(0, 110531);
			Assert.Contains("Lang Tre", Dialog());

			// the scroll takes the player to the other one, once
			Id(11053, lasting);
			PickRow(2, 110531);
			WaitMap(9);
			using (var two = new RawPlayer().Join())
			{
				Id(14020, two.Name);
				WaitMap(8);
				Harness.Until(() => Sees(two.Name), 10, "the other player beside");
				Assert.Equal(-1, Slot(279));

				Id(11053, lasting);
				PickRow(2, 110531);
				WaitMap(9);
				Id(14020, two.Name);
				Harness.Frames(20);
				Assert.Equal(9, Harness.Run(() => (int) TileMap.mapID));
			}
		}

		// ---------------- the map screen ----------------

		[Fact]
		public void TheMapScreenOpensFromTheMiniMapAndTheMenu()
		{
			Harness.NewPlayer();
			int[] r = Harness.Run(() => new[] { TileMap.MiniMapX, TileMap.MiniMapY, TileMap.MiniMapWidth, TileMap.MiniMapHeight });
			Harness.Tap(r[0] + r[2] / 2, r[1] + r[3] / 2);
			Assert.True(Harness.Run(() => CCanvas.curScr is MapScr), "the mini-map tap shows " + Harness.State());
			Assert.Equal(12, Harness.Run(() => TileMap.mapNames.Length));
			Assert.Equal("Lang Tre", Harness.Run(() => TileMap.mapNames[TileMap.mapID]));
			Harness.Run(() => MapScr.b().perform(1001, null));
			Assert.True(Harness.Run(() => CCanvas.curScr is GameScr));

			Id(11000);
			PickRow(RowOf(110003), 110003);
			PickRow(0, 110002);
			Assert.True(Harness.Run(() => CCanvas.curScr is MapScr));
			Harness.Run(() => MapScr.b().perform(1001, null));

			// a map whose direction is 1 has no map screen
			Harness.Run(() => { TileMap.SignedDirection = 1; });
			Id(110002);
			Assert.True(Harness.Run(() => CCanvas.curScr is GameScr));
			Harness.Run(() => { TileMap.SignedDirection = 0; });
		}
	}
}
