using System;
using System.Reflection;
using Game3;
using Maps;
using screen;
using Xunit;
using Xunit.Abstractions;
using Char = player.Char;

namespace PeltaRa.Tests
{
	[Collection("Game")]
	public class MovingTests
	{
		readonly ITestOutputHelper o;
		public MovingTests(ITestOutputHelper o) { this.o = o; }
		static System.Text.StringBuilder sb = new System.Text.StringBuilder();
		static void W(string s) { sb.AppendLine(s); }

		static void Call(string m, params object[] a) { typeof(CCanvas).GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(Harness.Game, a); }

		static string Extra()
		{
			var t = typeof(GameScr);
			var sb2 = new System.Text.StringBuilder();
			sb2.Append(" cd=" + Notice.IsCountingDown + " menu=" + CCanvas.MenuScreen.IsActive + " w2=" + Char.w2 + " v2=" + Char.v2_Renamed_Field + " bD2=" + Char.myChar().bD2 + " bF2=" + Char.myChar().bF2 + " paused=" + CCanvas.IsPaused);
			foreach (var n in new[] { "HasBlockingOverlay", "HasActivePanel", "IsBossSkillReady" }) sb2.Append(" " + n + "=" + t.GetMethod(n, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null));
			sb2.Append(" dO=" + t.GetField("dO", BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(GameScr.gI()));
			sb2.Append(" mapID=" + TileMap.mapID + " moveLR=" + Char.myChar().moveLR);
			return sb2.ToString();
		}

		[Fact]
		public void Probe()
		{
			Harness.NewPlayer();
			W(Harness.Run(() => "x=" + Char.myChar().x + " y=" + Char.myChar().y + " st=" + Char.myChar().state + " dlg=" + CCanvas.ActiveDialog + " w=" + TileMap.rWidth + " h=" + TileMap.rHeight + " ts=" + TileMap.TileSize));
			Harness.Run(() => Call("onKeyPressed", -4));
			for (int i = 0; i < 20; i++) { Harness.Frames(1); W(Harness.Run(() => "x=" + Char.myChar().x + " y=" + Char.myChar().y + " st=" + Char.myChar().state + " kp6=" + CCanvas.keyPressed[6] + " bJ2=" + Char.myChar().bJ2 + " maAm=" + Char.myChar().maAm + Extra())); }
			Harness.Run(() => Call("onKeyReleased", -4));
			W(Harness.Run(() => { Char.myChar().state = 2; Char.myChar().bX2 = 4; Char.myChar().update(); return "after update x=" + Char.myChar().x + " st=" + Char.myChar().state + " ag=" + Char.myChar().ag + " flags=" + TileMap.GetFlagsAtPixel(204, 239) + "/" + TileMap.GetFlagsAtPixel(204, 240); }));
			W(Harness.Run(() => { CCanvas.keyPressed[6] = true; GameScr.gI().input(); return "after input st=" + Char.myChar().state + " bX2=" + Char.myChar().bX2; }));
			W(Harness.State()); Assert.Fail(sb.ToString());
		}
	}
}
