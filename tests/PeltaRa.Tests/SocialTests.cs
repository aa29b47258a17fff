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
			Harness.Frames(30);
			o.WriteLine(Harness.Run(() => "menu=" + CCanvas.MenuScreen.IsActive + " notice=" + Notice.IsCountingDown + " w2=" + Char.w2 + " bJ2=" + Char.myChar().bJ2 + " maAm=" + Char.myChar().maAm + " st=" + Char.myChar().state + " dlg=" + CCanvas.ActiveDialog + " dO=" + GameScr.gI().dO));
			Harness.Key('h');
			o.WriteLine(Harness.Run(() => "open=" + ChatScreen.GetInstance().IsOpen + " text=" + ChatScreen.GetInstance().ChatField.Text));
			Harness.Type("ello");
			Harness.TapCommand(() => ChatScreen.GetInstance().SendCommand);
			Harness.Frames(5);
			o.WriteLine(Harness.Run(() => "open=" + ChatScreen.GetInstance().IsOpen + " text=" + ChatScreen.GetInstance().ChatField.Text + " pos=" + ChatScreen.GetInstance().SendCommand.X + "," + ChatScreen.GetInstance().SendCommand.Y + " ptr=" + CCanvas.HasPointerEvents + " aT=" + GameScr.aT_Renamed_Field));
			o.WriteLine(Harness.State());
		}
	}
}
