using System;
using Game3;
using Library;
using model;
using network;
using Maps;

namespace screen
{
	/// <summary>
	/// The login screen (CCanvas.LoadingScreen), shown after the splash or the language screen and
	/// again whenever the game returns to the start. It holds one form at a time: the login form
	/// (account and password), the three register forms (-29/-123 with e-mail, -29/120 with phone,
	/// -29/-121 with a second password and an ID card) and the forgotten-password form (-29/-126).
	/// The left key opens the menu with the server choice, the other forms, "play now" (-29/-122)
	/// and the local settings (LoginScr, id 1004).
	/// </summary>
	public class AccountData : CScreen, IActionListener
	{
		/// <summary>
		/// The account and password in use: read from RMS "acc"/"pass" on the first show, set by
		/// the login command and by message 118. The reconnect thread logs in again with them.
		/// </summary>
		public static string fa;
		public static string fb;

		/// <summary>
		/// Account and password sent by a register form, not yet confirmed. The login form shows
		/// them in place of fa/fb; message 118 clears them, because it brings the confirmed pair.
		/// </summary>
		public static string c = "";
		public static string k = "";

		/// <summary>
		/// Chosen entry of the parallel server arrays in GameMidlet.
		/// </summary>
		public static int ServerIndex = 0;

		/// <summary>
		/// Client version sent with the login; the reconnect thread sends the same value.
		/// </summary>
		public const string Version = "1.4.3";

		/// <summary>
		/// TField input types: 0 any text, 1 digits only, 2 hidden text (passwords).
		/// </summary>
		public const int InputAny = 0;
		public const int InputNumeric = 1;
		public const int InputPassword = 2;

		private const int FormLogin = 0;
		private const int FormRegisterEmail = 1;
		private const int FormRegisterPhone = 2;
		private const int FormRegisterCard = 3;
		private const int FormForgotPassword = 4;

		private int form;
		private TField[] fields;
		private int focus;
		private int x;
		private int y;
		private int w;
		private int h;

		/// <summary>
		/// True while the account is a temporary one that the server made for "play now" (its name
		/// starts with "tmpusr"): only then does the game menu offer the account verification.
		/// </summary>
		public static bool b()
		{
			return fa != null && fa.StartsWith("tmpusr");
		}

		public override void show()
		{
			GameScr.ScreenHeight = CCanvas.ScreenHeight;
			if (CCanvas.BgType < 0)
			{
				CCanvas.SetBackgroundType((int)TileMap.SignedState);
			}
			base.show();
			GameScr.CameraX = 100;
			LoginScr.c = false;
			if (fa == null)
			{
				fa = Rms.loadRMSString("acc");
				fb = Rms.loadRMSString("pass");
			}
			SetForm(FormLogin);
		}

		/// <summary>
		/// Builds the fields and soft keys of one form. The login form is filled with the pending
		/// register pair if there is one, else with the saved account.
		/// </summary>
		private void SetForm(int newForm)
		{
			form = newForm;
			string[] titles;
			int[] types;
			switch (form)
			{
			case FormRegisterEmail:
				titles = new string[] { CString.AccountText, CString.PasswordText, CString.EmailText };
				types = new int[] { InputAny, InputPassword, InputAny };
				break;
			case FormRegisterPhone:
				titles = new string[] { CString.AccountText, CString.PasswordText, CString.PhoneText };
				types = new int[] { InputAny, InputPassword, InputNumeric };
				break;
			case FormRegisterCard:
				titles = new string[] { CString.AccountText, CString.PasswordText, CString.Password2Text, CString.IdCardText, CString.IssuePlaceText };
				types = new int[] { InputAny, InputPassword, InputPassword, InputNumeric, InputAny };
				break;
			case FormForgotPassword:
				titles = new string[] { CString.AccountText };
				types = new int[] { InputAny };
				break;
			default:
				titles = new string[] { CString.AccountText, CString.PasswordText };
				types = new int[] { InputAny, InputPassword };
				break;
			}
			fields = CreateFields(titles, types);
			if (form == FormLogin)
			{
				if (c != null && !c.Equals(""))
				{
					fields[0].Text = c;
					fields[1].Text = k;
				}
				else
				{
					fields[0].Text = fa != null ? fa : "";
					fields[1].Text = fb != null ? fb : "";
				}
			}
			focus = 0;
			w = 220;
			if (CCanvas.ScreenWidth < 240)
			{
				w = CCanvas.ScreenWidth - 10;
			}
			h = LayoutHeight(fields.Length) + 40;
			x = CCanvas.HalfWidth - w / 2;
			y = (CCanvas.ScreenHeight - CmdHeight - h) / 2;
			if (y < 0)
			{
				y = 0;
			}
			LayoutFields(fields, x, y + 32, w);
			if (form == FormLogin)
			{
				left = new Command(CString.v, this, 2002, null);
				center = new Command(CString.LoginText, this, 2001, null);
				right = new Command(CString.BACK, CCanvas.instance, 8885, null);
			}
			else
			{
				left = null;
				center = new Command(form == FormForgotPassword ? CString.au : CString.RegisterText, this, 2010, null);
				right = new Command(CString.cO, this, 2011, null);
			}
			PlaceCommands(left, center, right);
		}

		private string FormTitle()
		{
			switch (form)
			{
			case FormRegisterEmail:
			case FormRegisterPhone:
			case FormRegisterCard:
				return CString.RegisterText;
			case FormForgotPassword:
				return CString.ForgotPasswordText;
			}
			return "Server " + (GameMidlet.ServerIndexes[ServerIndex] + 1);
		}

		/// <summary>
		/// New fields with the given titles and input types, none focused yet.
		/// </summary>
		internal static TField[] CreateFields(string[] titles, int[] types)
		{
			TField[] result = new TField[titles.Length];
			for (int i = 0; i < titles.Length; i++)
			{
				result[i] = new TField();
				result[i].title = titles[i];
				result[i].IputType = types[i];
				result[i].Text = "";
			}
			return result;
		}

		/// <summary>
		/// Height taken by n stacked fields, one row of LineHeight + 6 each.
		/// </summary>
		internal static int LayoutHeight(int n)
		{
			return n * (LineHeight + 6);
		}

		/// <summary>
		/// Stacks the fields from top inside a panel at left with the given width. The labels take
		/// the width of the widest title, as in TextDialog2.
		/// </summary>
		internal static void LayoutFields(TField[] fields, int left, int top, int width)
		{
			int labelWidth = 0;
			for (int i = 0; i < fields.Length; i++)
			{
				int titleWidth = mFont.Tahoma7BWhite.getWidth(fields[i].title + ":");
				if (titleWidth > labelWidth)
				{
					labelWidth = titleWidth;
				}
			}
			for (int i = 0; i < fields.Length; i++)
			{
				fields[i].x = left + labelWidth + 12;
				fields[i].y = top + i * (LineHeight + 6);
				fields[i].width = width - labelWidth - 20;
				fields[i].height = LineHeight + 2;
			}
		}

		internal static void PaintFields(mGraphics g, TField[] fields)
		{
			for (int i = 0; i < fields.Length; i++)
			{
				g.setClip(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
				mFont.Tahoma7BWhite.drawString(g, fields[i].title + ":", fields[i].x - 6, fields[i].y + 5, 1);
				fields[i].paint(g);
			}
			g.setClip(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
		}

		/// <summary>
		/// Up and down move the focus, a tap on a field takes it; the focused field alone updates.
		/// Returns the new focus index.
		/// </summary>
		internal static int UpdateFields(TField[] fields, int focus)
		{
			if (CCanvas.keyHold[2])
			{
				CCanvas.keyHold[2] = false;
				if (--focus < 0)
				{
					focus = fields.Length - 1;
				}
			}
			if (CCanvas.keyHold[8])
			{
				CCanvas.keyHold[8] = false;
				if (++focus >= fields.Length)
				{
					focus = 0;
				}
			}
			if (CCanvas.isPointerJustRelease && CCanvas.IsPointerClick)
			{
				for (int i = 0; i < fields.Length; i++)
				{
					if (CCanvas.IsPointerInRectStrict(fields[i].x, fields[i].y, fields[i].width, fields[i].height))
					{
						focus = i;
						CCanvas.isPointerJustRelease = false;
						if (CCanvas.HasPointerEvents)
						{
							fields[i].doChangeToTextBox();
						}
					}
				}
			}
			for (int i = 0; i < fields.Length; i++)
			{
				fields[i].isFocus = i == focus;
			}
			fields[focus].update();
			return focus;
		}

		/// <summary>
		/// On touch screens of 320 px and wider the soft keys sit at fixed points above the bottom,
		/// as on the language screen.
		/// </summary>
		internal static void PlaceCommands(Command left, Command center, Command right)
		{
			if (CCanvas.HasPointerEvents && CCanvas.ScreenWidth >= 320)
			{
				if (left != null)
				{
					left.X = CCanvas.ScreenWidth / 2 - 160;
					left.Y = CCanvas.ScreenHeight - 26;
				}
				if (center != null)
				{
					center.X = CCanvas.ScreenWidth / 2 - 35;
					center.Y = CCanvas.ScreenHeight - 26;
				}
				if (right != null)
				{
					right.X = CCanvas.ScreenWidth / 2 + 88;
					right.Y = CCanvas.ScreenHeight - 26;
				}
			}
		}

		public override void keyPressed(int keyCode)
		{
			if (fields != null && !CCanvas.MenuScreen.IsActive)
			{
				fields[focus].keyPressed(keyCode);
			}
		}

		public override void paint(mGraphics g)
		{
			g.setColor(0);
			g.fillRect(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
			CCanvas.DrawBackground(g);
			Auth.UiPainter.DrawFrame(x, y, w, h, g);
			mFont.Tahoma8BBold.drawString(g, FormTitle(), CCanvas.HalfWidth, y + 10, 2);
			PaintFields(g, fields);
			// The spinner turns while a login is on its way and the session is still open.
			if (LoginScr.c && Session_ME.GetInstance().Connected)
			{
				CCanvas.DrawLoadingIcon(CCanvas.HalfWidth, y + h + 12, g, false);
			}
			base.paint(g);
		}

		public override void update()
		{
			if ((GameScr.CameraX = GameScr.CameraX + 1) > CCanvas.ScreenWidth * 3 + 100)
			{
				GameScr.CameraX = 100;
			}
		}

		public override void input()
		{
			if (CCanvas.ActiveDialog != null || CCanvas.MenuScreen.IsActive)
			{
				return;
			}
			focus = UpdateFields(fields, focus);
			base.input();
			CCanvas.ClearKeyHold();
		}

		/// <summary>
		/// Points the session at the chosen server (or at the address of Assets/server.txt) and
		/// connects; messages sent before the key arrives wait in the session's queue.
		/// </summary>
		private static void Connect()
		{
			GameMidlet.SelectServer(ServerIndex);
			CCanvas.ConnectServer();
		}

		/// <summary>
		/// The device's random value that the login sends (RMS "random"). It is made once and kept.
		/// </summary>
		private static string DeviceToken()
		{
			string token = Rms.loadRMSString("random");
			if (token == null || token.Equals(""))
			{
				token = Convert.ToString(new Random().Next(100000000, 999999999)) + Convert.ToString(new Random().Next(100000000, 999999999));
				Rms.saveRMSString("random", token);
			}
			return token;
		}

		private void DoLogin()
		{
			string user = fields[0].Text;
			string pass = fields[1].Text;
			if (user.Equals("") || pass.Equals(""))
			{
				CCanvas.ShowMessage(CString.EmptyLoginText);
				return;
			}
			fa = user;
			fb = pass;
			c = "";
			k = "";
			Rms.saveRMSString("acc", user);
			Rms.saveRMSString("pass", pass);
			DeviceToken();
			Connect();
			GameService.GetInstance().SendLoginCredentials(user, pass, Version);
			LoginScr.c = true;
			CCanvas.ShowNoticeDialog();
		}

		/// <summary>
		/// Sends the open form. Every field must be filled. A register form keeps its account and
		/// password in c/k, so the login form shows them after the server's answer.
		/// </summary>
		private void DoSendForm()
		{
			for (int i = 0; i < fields.Length; i++)
			{
				if (fields[i].Text.Equals(""))
				{
					CCanvas.ShowMessage(CString.MissingFieldText + fields[i].title);
					return;
				}
			}
			Connect();
			switch (form)
			{
			case FormRegisterEmail:
				GameService.GetInstance().SendThreeStringsOpMinus123(fields[0].Text, fields[1].Text, fields[2].Text);
				break;
			case FormRegisterPhone:
				GameService.GetInstance().SendThreeStringsOp120(fields[0].Text, fields[1].Text, fields[2].Text);
				break;
			case FormRegisterCard:
				GameService.GetInstance().SendFiveStringsOpMinus121(fields[0].Text, fields[1].Text, fields[2].Text, fields[3].Text, fields[4].Text);
				break;
			case FormForgotPassword:
				GameService.GetInstance().SendStringOpMinus126(fields[0].Text);
				SetForm(FormLogin);
				CCanvas.ShowNoticeDialog();
				return;
			}
			c = fields[0].Text;
			k = fields[1].Text;
			SetForm(FormLogin);
			CCanvas.ShowNoticeDialog();
		}

		/// <summary>
		/// "Play now": the server makes a temporary account for this device's token, answers with
		/// message 118 (saved as acc/pass) and goes on as after a login.
		/// </summary>
		private void DoPlayNow()
		{
			Connect();
			GameService.GetInstance().SendClientInfo();
			GameService.GetInstance().SendSessionToken(DeviceToken());
			LoginScr.c = true;
			CCanvas.ShowNoticeDialog();
		}

		private void OpenMenu()
		{
			ElementVector<Command> commands = new ElementVector<Command>();
			commands.addElement(new Command(CString.ChooseServerText, this, 2003, null));
			commands.addElement(new Command(CString.PlayNowText, this, 2009, null));
			commands.addElement(new Command(CString.RegisterEmailText, this, 2005, null));
			commands.addElement(new Command(CString.RegisterPhoneText, this, 2006, null));
			commands.addElement(new Command(CString.RegisterCardText, this, 2007, null));
			commands.addElement(new Command(CString.ForgotPasswordText, this, 2008, null));
			commands.addElement(new Command(CString.hk, LoginScr.b(), 1004, null));
			CCanvas.MenuScreen.Open(commands);
		}

		private void OpenServerMenu()
		{
			ElementVector<Command> commands = new ElementVector<Command>();
			for (int i = 0; i < GameMidlet.ServerAddresses.Length; i++)
			{
				commands.addElement(new Command("Server " + (GameMidlet.ServerIndexes[i] + 1), this, 2004, i));
			}
			CCanvas.MenuScreen.Open(commands);
		}

		public void perform(int idAction, object p)
		{
			switch (idAction)
			{
			case 2001:
				DoLogin();
				break;
			case 2002:
				OpenMenu();
				break;
			case 2003:
				OpenServerMenu();
				break;
			case 2004:
				ServerIndex = (int)p;
				break;
			case 2005:
				SetForm(FormRegisterEmail);
				break;
			case 2006:
				SetForm(FormRegisterPhone);
				break;
			case 2007:
				SetForm(FormRegisterCard);
				break;
			case 2008:
				SetForm(FormForgotPassword);
				break;
			case 2009:
				DoPlayNow();
				break;
			case 2010:
				DoSendForm();
				break;
			case 2011:
				SetForm(FormLogin);
				break;
			}
		}
	}
}
