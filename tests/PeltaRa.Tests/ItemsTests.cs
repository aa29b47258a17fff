using System;
using Game3;
using screen;
using Xunit;
using Xunit.Abstractions;
using Char = player.Char;

namespace PeltaRa.Tests
{
	[Collection("Game")]
	public class ItemsTests
	{
		readonly ITestOutputHelper o;
		public ItemsTests(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Probe()
		{
			Harness.NewPlayer();
			Harness.Run(() => GameScr.gI().b(1100011, null));
			Harness.Frames(5);
			Harness.Run(() => { GameScr.select = 1; GameScr.cG_Renamed_Field = 1; GameScr.gI().b(11040, null); });
			Harness.Frames(5);
			o.WriteLine(Harness.Run(() => "menu=" + CCanvas.MenuScreen.IsActive + " n=" + Char.myChar().bagItems[1].numb + " tab=" + GameScr.TabIndex));
			o.WriteLine(Harness.Run(() => { var it = Char.myChar().bagItems[1]; return "g=" + it.info.gtinh + " lv=" + it.info.lvRequire + " idx=" + it.info.index + " k=" + it.info.Kind + " my=" + Char.myChar().cd2 + "/" + Char.myChar().level + " sel=" + GameScr.select + " eq=" + it.Eqiup + " pv=" + it.IsPreview; }));
			Harness.Run(() => { try { GameScr.gI().b(11026, null); } catch (Exception e) { o.WriteLine(e.ToString()); } });
			Harness.Frames(60);
			o.WriteLine(Harness.Run(() => " n=" + Char.myChar().bagItems[1].numb));
			Harness.Run(() => { GameScr.select = 2; GameScr.gI().b(11026, null); });
			o.WriteLine(Harness.DialogText());
			Harness.Run(() => { GameScr.gI().b(11051, null); });
			Harness.Frames(60);
			o.WriteLine(Harness.Run(() => " body1=" + (Char.myChar().itemBodys[1] == null ? "-" : Char.myChar().itemBodys[1].info.name) + " bag2=" + Char.myChar().bagItems[2]));
			o.WriteLine(Harness.State());
			var sl = Harness.ServerLog; o.WriteLine(sl.Substring(Math.Max(0, sl.Length - 3000)));
			var cl = Harness.ClientLog; o.WriteLine(cl.Substring(Math.Max(0, cl.Length - 6000)));
			Assert.Fail("probe");
		}
	}
}
