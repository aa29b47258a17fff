using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Library;
using Maps;
using model;
using network;
using screen;
using Xunit;
using Char = player.Char;

namespace PeltaRa.Tests
{
	/// <summary>The own player's movement rules on a small tile map (walk, wall, jump, ledge) and the
	/// attack's range check, without a server: the map is loaded as the -28/-109 replies load one,
	/// and what the client sends is caught in a fresh send queue.</summary>
	[Collection("Game")]
	public class CharRulesTests
	{
		// 10 x 6 tiles of 24 px; '#' is tile 1, ground in a type 1 tile set. Platform top y 48
		// (x 0-71), block top y 96 (x 168-215), floor top y 120.
		static readonly string[] Rows =
		{
			"..........",
			"..........",
			"###.......",
			"..........",
			".......##.",
			"##########",
		};

		const short MapId = 149;

		/// <summary>Runs body on the game thread with a new own player standing at (x, y) on the
		/// test map, then puts the game's map, player and send queue back.</summary>
		static void OnTestMap(int x, int y, Action<Char, ElementVector<Message>> body)
		{
			Harness.Run(() =>
			{
				FieldInfo meField = typeof(Char).GetField("myCharz", BindingFlags.Static | BindingFlags.NonPublic);
				FieldInfo dataField = typeof(TileMap).GetField("mapData", BindingFlags.Static | BindingFlags.NonPublic);
				FieldInfo senderField = typeof(Session_ME).GetField("sender", BindingFlags.Instance | BindingFlags.NonPublic);
				Session_ME session = Session_ME.GetInstance();
				object me = meField.GetValue(null), sender = senderField.GetValue(session), auto = player.AutoMNG.currAuto;
				byte[][] mapData = (byte[][])dataField.GetValue(null);
				byte[] slot = mapData[MapId];
				short mapId = TileMap.mapID;
				int mapType = TileMap.MapType, width = TileMap.width, height = TileMap.height, rWidth = TileMap.rWidth, rHeight = TileMap.rHeight;
				ushort[] data = TileMap.data;
				int[] flags = TileMap.TileFlags;
				var labels = TileMap.TileLabels;
				try
				{
					object queue = Activator.CreateInstance(senderField.FieldType, session);
					senderField.SetValue(session, queue);
					player.AutoMNG.currAuto = null;
					var layout = new MemoryStream();
					layout.WriteByte((byte)Rows[0].Length);
					layout.WriteByte((byte)Rows.Length);
					foreach (string row in Rows)
					{
						foreach (char ch in row) layout.WriteByte((byte)(ch == '#' ? 1 : 0));
					}
					TileMap.mapID = MapId;
					TileMap.MapType = 1;
					TileMap.saveMapData(MapId, new MyDataInputStream(new MemoryStream(layout.ToArray())));
					TileMap.loadMap();
					TileMap.TileLabels = new KeyedTable<int, string>();
					TileMap.LoadTileFlags(TileMap.MapType);
					meField.SetValue(null, null);
					Char c = Char.myChar();
					c.x = c.preX = x;
					c.y = c.preY = y;
					c.state = 1;
					body(c, (ElementVector<Message>)queue.GetType().GetField("sendingMessage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(queue));
				}
				finally
				{
					meField.SetValue(null, me);
					senderField.SetValue(session, sender);
					player.AutoMNG.currAuto = (player.Auto)auto;
					mapData[MapId] = slot;
					dataField.SetValue(null, mapData);
					TileMap.mapID = mapId;
					TileMap.MapType = mapType;
					TileMap.width = width;
					TileMap.height = height;
					TileMap.rWidth = rWidth;
					TileMap.rHeight = rHeight;
					TileMap.data = data;
					TileMap.TileFlags = flags;
					TileMap.TileLabels = labels;
				}
			});
		}

		/// <summary>One tick with the right arrow held, as GameScr sets it while the player stands or walks.</summary>
		static void HoldRight(Char c)
		{
			if (c.state == 1 || c.state == 2)
			{
				c.moveLR = 1;
				c.state = 2;
				c.speedX = c.Speed;
			}
			c.update();
		}

		[Fact]
		public void AStepMovesBySpeedAndAWallTileStopsTheWalk()
		{
			OnTestMap(100, 120, (c, sent) =>
			{
				c.speed = 6;
				HoldRight(c);
				Assert.Equal(new[] { 106, 120, 2 }, new[] { c.x, c.y, c.state });
				c.update();
				Assert.Equal(new[] { 106, 120, 1 }, new[] { c.x, c.y, c.state });
				for (int i = 0; i < 20; i++) HoldRight(c);
				// the body's front edge (x + 12) stays short of the block at x 168
				Assert.Equal(new[] { 154, 120 }, new[] { c.x, c.y });
				Assert.Contains(sent.ToArray(), m => m.command == 1);
			});
		}

		[Fact]
		public void AJumpRisesFallsAndLandsOnATileTop()
		{
			OnTestMap(100, 120, (c, sent) =>
			{
				// the jump key: ResetMoveState(0)
				c.speedY = -8;
				c.speedX = 0;
				c.state = 3;
				int top = c.y;
				for (int i = 0; i < 40 && c.state != 1; i++)
				{
					c.update();
					top = Math.Min(top, c.y);
				}
				Assert.Equal(new[] { 84, 100, 120, 1 }, new[] { top, c.x, c.y, c.state });

				// a jump forward from beside the block lands on its top
				c.x = 140;
				c.speedY = -8;
				c.speedX = 4;
				c.state = 3;
				for (int i = 0; i < 40 && c.state != 1; i++) c.update();
				Assert.Equal(new[] { 192, 96, 1 }, new[] { c.x, c.y, c.state });
				c.update();
				Assert.Equal(new[] { 192, 96, 1 }, new[] { c.x, c.y, c.state });
			});
		}

		[Fact]
		public void WalkingOffALedgeFallsFasterEachTickToTheGroundBelow()
		{
			OnTestMap(60, 48, (c, sent) =>
			{
				for (int i = 0; i < 10 && c.state != 4; i++) HoldRight(c);
				Assert.Equal(new[] { 72, 48, 4 }, new[] { c.x, c.y, c.state });
				var ys = new List<int>();
				for (int i = 0; i < 30 && c.state != 1; i++)
				{
					c.update();
					ys.Add(c.y);
				}
				Assert.Equal(new[] { 49, 51, 54, 58, 63, 69, 76, 84, 93, 103, 113, 120 }, ys);
				Assert.Equal(new[] { 120, 120, 1 }, new[] { c.x, c.y, c.state });
			});
		}

		[Fact]
		public void AnAttackOutOfRangeWalksToTheMonsterFirstAndInRangeSendsTheHit()
		{
			object[] chatBoxes = Harness.Run(() => GameScr.ChatBoxes);
			BossInfo[] infos = Harness.Run(() => Boss.infos);
			ElementVector<Boss> bosses = Harness.Run(() => GameScr.bosses);
			bool countdown = Harness.Run(() => Notice.IsCountingDown), w2 = Harness.Run(() => Char.w2);
			MethodInfo attack = typeof(GameScr).GetMethod("RunAutoAttack", BindingFlags.Instance | BindingFlags.NonPublic);
			try
			{
				OnTestMap(60, 120, (c, sent) =>
				{
					object effect = new object();
					GameScr.ChatBoxes = new[] { effect };
					Boss.infos = new[] { new BossInfo { Images = new javax.microedition.lcdui.Image[0] } };
					Notice.IsCountingDown = false;
					Char.w2 = false;
					Boss mob = new Boss(7, false, false, false, false, false, 0, 0, 100, 1, 100, 120, 120, 5, 0, false, false);
					GameScr.bosses = new ElementVector<Boss>();
					GameScr.bosses.addElement(mob);
					c.mp = 50;
					c.itemBodys[1] = new Item();
					c.actSkill = new player.Skill { info = new player.SkillInfo { id = 0, lvMax = 1 }, level = 1, mpUse = 5, RangeX = 40, RangeY = 30, Impact = 1 };
					c.actBossTD = mob;

					attack.Invoke(GameScr.gI(), new object[] { false });
					Assert.Null(c.attackEffect);
					Assert.DoesNotContain(sent.ToArray(), m => m.command == 60);
					Assert.Equal(132, c.myMove.x);
					for (int i = 0; i < 40 && c.myMove != null; i++) c.update();
					Assert.Equal(new[] { 132, 120, 1 }, new[] { c.x, c.y, c.state });

					attack.Invoke(GameScr.gI(), new object[] { false });
					Assert.Same(effect, c.attackEffect);
					Assert.Null(c.myMove);
					Assert.Equal(-1, c.moveLR);
					Message hit = Array.Find(sent.ToArray(), m => m.command == 60);
					Assert.Equal(new byte[] { 7 }, hit.Data);
				});
			}
			finally
			{
				Harness.Run(() =>
				{
					GameScr.ChatBoxes = chatBoxes;
					Boss.infos = infos;
					GameScr.bosses = bosses;
					Notice.IsCountingDown = countdown;
					Char.w2 = w2;
				});
			}
		}
	}
}
