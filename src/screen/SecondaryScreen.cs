using System;
using Game3;
using Library;
using model;
using network;
using Auth;

namespace screen
{
	/// <summary>
	/// Account verification (CCanvas.SecondaryScreen). The game screen shows it while the server
	/// asks for it (message 123 type 0 sets CCanvas.Q2; type 1 clears it, and the game screen comes
	/// back); the game menu opens it too. A temporary "play now" account (AccountData.b()) gets a
	/// name, a password and an e-mail of its own through message 118, whose answer shows the game
	/// again; any other account sends the seven verification fields as message 123.
	/// </summary>
	public class SecondaryScreen : CScreen, IActionListener
	{
		private TField[] fields;
		private int focus;
		private bool temporary;
		private int x;
		private int y;
		private int w;
		private int h;

		public override void show()
		{
			base.show();
			temporary = AccountData.b();
			if (temporary)
			{
				fields = AccountData.CreateFields(new string[] { CString.AccountText, CString.PasswordText, CString.EmailText },
					new int[] { AccountData.InputAny, AccountData.InputPassword, AccountData.InputAny });
			}
			else
			{
				fields = AccountData.CreateFields(new string[] { CString.AccountText, CString.PasswordText, CString.Password2Text, CString.IdCardText, CString.IssuePlaceText, CString.FullNameText, CString.IssueDateText },
					new int[] { AccountData.InputAny, AccountData.InputPassword, AccountData.InputPassword, AccountData.InputNumeric, AccountData.InputAny, AccountData.InputAny, AccountData.InputAny });
				fields[0].Text = AccountData.fa != null ? AccountData.fa : "";
			}
			focus = 0;
			w = 230;
			if (CCanvas.ScreenWidth < 250)
			{
				w = CCanvas.ScreenWidth - 10;
			}
			h = AccountData.LayoutHeight(fields.Length) + 32;
			x = CCanvas.HalfWidth - w / 2;
			y = (CCanvas.ScreenHeight - CmdHeight - h) / 2;
			if (y < 0)
			{
				y = 0;
			}
			AccountData.LayoutFields(fields, x, y + 26, w);
			left = null;
			center = new Command(CString.VerifyText, this, 1000, null);
			// While the server demands the verification there is no way back to the game.
			right = CCanvas.ShowSecondaryInfo ? null : new Command(CString.cO, this, 1001, null);
			AccountData.PlaceCommands(left, center, right);
		}

		public override void keyPressed(int keyCode)
		{
			if (fields != null)
			{
				fields[focus].keyPressed(keyCode);
			}
		}

		public override void paint(mGraphics g)
		{
			g.setColor(0);
			g.fillRect(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
			UiPainter.DrawFrame(x, y, w, h, g);
			mFont.Tahoma8BBold.drawString(g, CString.VerifyAccountText, CCanvas.HalfWidth, y + 6, 2);
			AccountData.PaintFields(g, fields);
			base.paint(g);
		}

		/// <summary>
		/// Once the server has dropped its demand (and no reply is awaited) the game comes back.
		/// </summary>
		public override void update()
		{
			if (right == null && !CCanvas.ShowSecondaryInfo)
			{
				CCanvas.ResetDialogInput();
				GameScr.gI().show();
			}
		}

		public override void input()
		{
			if (CCanvas.ActiveDialog != null)
			{
				return;
			}
			focus = AccountData.UpdateFields(fields, focus);
			base.input();
			CCanvas.ClearKeyHold();
		}

		public void perform(int idAction, object p)
		{
			switch (idAction)
			{
			case 1000:
				for (int i = 0; i < fields.Length; i++)
				{
					if (fields[i].Text.Equals(""))
					{
						CCanvas.ShowMessage(CString.MissingFieldText + fields[i].title);
						return;
					}
				}
				if (temporary)
				{
					GameService.GetInstance().SendRegisterInfo(fields[0].Text, fields[1].Text, fields[2].Text);
				}
				else
				{
					GameService.GetInstance().SendSevenStringsOp123(fields[0].Text, fields[1].Text, fields[2].Text, fields[3].Text, fields[4].Text, fields[5].Text, fields[6].Text);
				}
				CCanvas.ShowNoticeDialog();
				break;
			case 1001:
				GameScr.gI().show();
				break;
			}
		}
	}
}
