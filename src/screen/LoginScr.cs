using System;
using Game3;
using Library;
using model;

namespace screen
{
	/// <summary>
	/// The local settings (CCanvas.LoginScreen), opened by id 1004 from the game menu and from the
	/// login menu. Rows: the window size kept in RMS "bounds" (read at start-up by TCanvas: 1 =
	/// 480x320, 2 = 640x480, 3 = 1024x768), the sound switch (Music.isSound) and, on devices
	/// without touch, the low-graphics switch kept in RMS "lowGraphic". Back returns to the screen
	/// it was opened from.
	/// </summary>
	public class LoginScr : CScreen, IActionListener
	{
		/// <summary>
		/// True from the moment a login or "play now" is sent until the character list arrives.
		/// </summary>
		public static bool c;

		private static readonly string[] sizeNames = new string[] { "480x320", "640x480", "1024x768" };

		private CScreen previous;
		private int selected;
		private int sizeIndex;
		private int x;
		private int y;
		private int w;
		private int h;

		/// <summary>
		/// The listener of id 1004: the settings screen of the canvas (made at once when the screens
		/// have not been made yet).
		/// </summary>
		public static IActionListener b()
		{
			if (CCanvas.LoginScreen == null)
			{
				CCanvas.LoginScreen = new LoginScr();
			}
			return CCanvas.LoginScreen;
		}

		private int RowCount
		{
			get
			{
				return CCanvas.HasPointerEvents ? 2 : 3;
			}
		}

		public override void show()
		{
			if (CCanvas.curScr != this)
			{
				previous = CCanvas.curScr;
			}
			base.show();
			sizeIndex = TCanvas.bounds - 1;
			if (sizeIndex < 0 || sizeIndex > 2)
			{
				sizeIndex = 1;
			}
			selected = 0;
			w = 200;
			if (CCanvas.ScreenWidth < 220)
			{
				w = CCanvas.ScreenWidth - 10;
			}
			h = 50 + RowCount * 30;
			x = CCanvas.HalfWidth - w / 2;
			y = (CCanvas.ScreenHeight - CmdHeight - h) / 2;
			left = null;
			center = new Command(CCanvas.HasPointerEvents ? "" : CString.SELECT, this, 1005, null);
			right = new Command(CString.cO, this, 1006, null);
			AccountData.PlaceCommands(left, center, right);
		}

		private string RowText(int row)
		{
			switch (row)
			{
			case 0:
				return CString.ScreenSizeText + sizeNames[sizeIndex];
			case 1:
				return CString.SoundText + (Music.isSound ? CString.OnText : CString.OffText);
			}
			return CString.LowGraphicsText + (CCanvas.IsLowGraphics ? CString.OnText : CString.OffText);
		}

		/// <summary>
		/// Changes one row. The window size is kept for the next start; the sound and graphics
		/// switches act at once.
		/// </summary>
		private void Toggle(int row)
		{
			switch (row)
			{
			case 0:
				sizeIndex = (sizeIndex + 1) % sizeNames.Length;
				Rms.saveRMSInt("bounds", sizeIndex + 1);
				CCanvas.ShowMessage(CString.getString(CString.ScreenSizeNoticeText, sizeNames[sizeIndex]));
				break;
			case 1:
				Music.isSound = !Music.isSound;
				if (!Music.isSound)
				{
					Music.stopAll();
				}
				break;
			case 2:
				CCanvas.IsLowGraphics = !CCanvas.IsLowGraphics;
				Rms.saveRMSInt("lowGraphic", CCanvas.IsLowGraphics ? 1 : 0);
				break;
			}
		}

		public override void paint(mGraphics g)
		{
			g.setColor(0);
			g.fillRect(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
			CCanvas.DrawBackground(g);
			Auth.UiPainter.DrawFrame(x, y, w, h, g);
			mFont.Tahoma8BBold.drawString(g, CString.hk, CCanvas.HalfWidth, y + 10, 2);
			for (int i = 0; i < RowCount; i++)
			{
				int rowY = y + 35 + i * 30;
				if (i == selected)
				{
					Auth.UiPainter.FillHighlight(x + 10, rowY, w - 20, 24, g);
				}
				else
				{
					Auth.UiPainter.FillPanel(x + 10, rowY, w - 20, 24, g);
				}
				Auth.UiPainter.DrawFrameOutline(x + 10, rowY, w - 20, 24, g);
				mFont.Tahoma7BWhite.drawString(g, RowText(i), x + w / 2, rowY + 6, 2);
			}
			base.paint(g);
		}

		/// <summary>
		/// Over the start screens the background drifts as it does there; the game's camera is
		/// left alone.
		/// </summary>
		public override void update()
		{
			if (previous != GameScr.instance && ++GameScr.CameraX > CCanvas.ScreenWidth * 3 + 100)
			{
				GameScr.CameraX = 100;
			}
		}

		public override void input()
		{
			if (CCanvas.ActiveDialog != null)
			{
				return;
			}
			if (CCanvas.keyHold[2])
			{
				if (--selected < 0)
				{
					selected = RowCount - 1;
				}
			}
			if (CCanvas.keyHold[8])
			{
				if (++selected >= RowCount)
				{
					selected = 0;
				}
			}
			// A tap on a row selects and changes it at once.
			if (CCanvas.isPointerJustRelease && CCanvas.IsPointerClick && CCanvas.IsPointerInRectStrict(x + 10, y + 35, w - 20, RowCount * 30))
			{
				int row = (CCanvas.PointerY - (y + 35)) / 30;
				if (row >= 0 && row < RowCount)
				{
					selected = row;
					Toggle(row);
				}
				CCanvas.isPointerJustRelease = false;
			}
			base.input();
			CCanvas.ClearKeyHold();
		}

		public void perform(int idAction, object p)
		{
			switch (idAction)
			{
			case 1004:
				show();
				break;
			case 1005:
				Toggle(selected);
				break;
			case 1006:
				if (previous != null && previous != this)
				{
					previous.show();
				}
				else
				{
					CCanvas.LoadingScreen.show();
				}
				break;
			}
		}
	}
}
