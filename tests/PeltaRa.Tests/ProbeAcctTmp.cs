using System;
using Game3;
using screen;
using Xunit;
namespace PeltaRa.Tests
{
	[Collection("Game")]
	public class ProbeAcctTmp
	{
		[Fact]
		public void ProbeUpdate()
		{
			string name = Harness.NewPlayer();
			Harness.Run(() => { player.Char.autoReconnect = true; network.Session_ME.GetInstance().socket.close(); });
			Harness.Until(() => !(CCanvas.curScr is GameScr), 10, "the drop");
			Harness.Until(() => CCanvas.curScr is GameScr && player.Char.myChar().name == name && !CCanvas.IsPaused, 30, "the reconnect with " + name);
			Harness.Run(() => { player.Char.autoReconnect = false; });
			string pre = "";
			for (int i = 0; i < 10; i++) { pre += Harness.Run(() => CCanvas.curScr.GetType().Name + "," + CCanvas.IsPaused + "," + Harness.DialogText() + ";"); Harness.Frames(5); }
			Harness.Run(() => GameScr.gI().b(110004, null));
			Harness.Frames(2);
			string a = Harness.Run(() => "after 110004 dlg=" + CCanvas.ActiveDialog + " " + Harness.DialogText() + " menu=" + CCanvas.MenuScreen.IsActive);
			Harness.Run(() => GameScr.gI().b(1100041, null));
			Harness.Frames(2);
			a += Harness.Run(() => " | after 1100041 paused=" + Auth.AppState.Paused + " el=" + (Auth.AppState.Elapsed - (DateTime.Now.Ticks - 621355968000000000) / 10000) + " " + Harness.DialogText());
			System.Threading.Thread.Sleep(1500);
			Harness.Frames(5);
			a += Harness.Run(() => " | later paused=" + Auth.AppState.Paused + " scr=" + CCanvas.curScr + " " + Harness.DialogText());
			Assert.Fail(pre + "\n" + a);
		}
	}
}
