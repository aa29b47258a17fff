using System;
using Game3;
using screen;
using Xunit;
using Xunit.Abstractions;
using Char = player.Char;

namespace PeltaRa.Tests
{
	[Collection("Game")]
	public class CharacterTests
	{
		readonly ITestOutputHelper o;
		public CharacterTests(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Probe()
		{
			Harness.NewPlayer();
			Harness.Frames(20);
			o.WriteLine(Harness.State());
			o.WriteLine(Harness.Run(() => "left=" + (GameScr.gI().left == null ? "null" : GameScr.gI().left.ActionId + " " + GameScr.gI().left.X + "," + GameScr.gI().left.Y) + " err=" + Harness.LastFrameError));
			Harness.Key(-6);
			Harness.Frames(5);
			o.WriteLine(Harness.Run(() => "menu=" + CCanvas.MenuScreen.IsActive + " err=" + Harness.LastFrameError));
		}
	}
}
