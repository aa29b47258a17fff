using System;
using Game3;
using screen;
using Xunit;
using Xunit.Abstractions;
using Char = player.Char;

namespace PeltaRa.Tests
{
	[Collection("Game")]
	public class SocialTests
	{
		readonly ITestOutputHelper o;
		public SocialTests(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Probe()
		{
			Harness.NewPlayer();
			o.WriteLine(Harness.Run(() => {
				byte[] b = Convert.FromHexString("000003e9000000000000000a000442657461000000910000009101ffff00020004ff00c800f000000000000000ffffffffffffffff");
				var m = new network.Message(3, b); var c = new Char(); c.cc2 = m.reader().readInt();
				var mi = typeof(network.MessageHandler).GetMethod("ReadPlayerInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
				try { return "ok=" + mi.Invoke(null, new object[] { c, m }); } catch (Exception e) { return e.ToString(); } }));
			using (var two = new RawPlayer().Join())
			{
				Harness.Frames(20);
				two.Send(-23, w => w.writeUTF("hi there"));
				Harness.Frames(20);
				o.WriteLine(Harness.ClientLog); o.WriteLine(Harness.Run(() => { string s = "n=" + GameScr.charVector.size(); for (int i = 0; i < GameScr.charVector.size(); i++) { var c = GameScr.charVector.elementAt(i); s += " " + c.name + "/" + c.cc2 + "/" + (c.bS2 != null) + "@" + c.x + "," + c.y; } return s; }));
			}
		}
	}
}
