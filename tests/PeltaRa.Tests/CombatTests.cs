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
	public class CombatTests
	{
		readonly ITestOutputHelper o;
		public CombatTests(ITestOutputHelper o) { this.o = o; }

		string S() { return Harness.Run(() => { var m = Char.myChar(); return "x=" + m.x + " y=" + m.y + " st=" + m.state + " hp=" + m.hp + " mp=" + m.mp + " act=" + (m.actSkill == null ? "null" : m.actSkill.info.id + "/" + m.actSkill.RangeX) + " boss=" + (m.actBossTD == null ? "-" : m.actBossTD.index + ":" + m.actBossTD.x + ":" + m.actBossTD.state + ":" + m.actBossTD.hp) + " mv=" + (m.myMove == null ? "-" : m.myMove.x + "") + " w=" + (m.itemBodys[1] != null) + " nb=" + GameScr.bosses.size() + " skills=" + m.mySkills.size() + F(); }); }

		static string F()
		{
			var t = typeof(GameScr); var g = GameScr.gI();
			Func<string, object> sf = n => { var f = t.GetField(n, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); if (f != null) return f.GetValue(f.IsStatic ? null : g); var pr = t.GetProperty(n, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); if (pr != null) return pr.GetValue(pr.GetMethod.IsStatic ? null : g); var mm = t.GetMethod(n, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null); return mm == null ? "?" : mm.Invoke(mm.IsStatic ? null : g, null); };
			return " dO=" + sf("dO") + " menu=" + CCanvas.MenuScreen.IsActive + " ov=" + sf("HasBlockingOverlay") + " w2=" + Char.w2 + " bJ2=" + Char.myChar().bJ2 + " maAm=" + Char.myChar().maAm + " cd=" + Notice.IsCountingDown + " cur=" + CCanvas.curScr + " dlg=" + CCanvas.ActiveDialog + " chat=" + ChatScreen.GetInstance().IsOpen;
		}

		[Fact]
		public void Probe()
		{
			Harness.NewPlayer();
			o.WriteLine(S());
			Harness.Run(() => network.GameService.GetInstance().UseBagPotion(2));
			Harness.Until(() => Char.myChar().itemBodys[1] != null, 10, "weapon");
			Harness.Run(() => { Char.myChar().actBossTD = GameScr.bosses.elementAt(0); });
			Harness.Key(-5);
			for (int i = 0; i < 40; i++) { Harness.Frames(5); o.WriteLine(S()); if (i % 8 == 7) Harness.Key(-5); }
			o.WriteLine(Harness.State());
			var sl = Harness.ServerLog; o.WriteLine(sl.Substring(Math.Max(0, sl.Length - 3000)));
			o.WriteLine(Harness.Run(() => "cb=" + (GameScr.ChatBoxes == null ? "null" : GameScr.ChatBoxes.Length + " " + GameScr.ChatBoxes[0])));
		}
	}
}
