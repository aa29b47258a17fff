using System;
using Game3;
using Library;
using model;
using network;
using Auth;

namespace screen
{
	/// <summary>
	/// Character creation, opened from ChoseCharScr on an empty slot. Three rows: the name, the
	/// gender (0 or 1, the class value the character list sends, named as items name it) and the hair (0..2). Create sends
	/// -28/-125 (name, gender, hair); the server answers with a new character list or a message.
	/// </summary>
	public class CreateCharScr : CScreen, IActionListener
	{
		private static CreateCharScr instance;

		private const int HairCount = 3;

		private TField nameField;
		private int selected;
		private int gender;
		private int hair;
		private int x;
		private int y;
		private int w;
		private int h;
		private int rowY;

		public static CreateCharScr b()
		{
			if (instance == null)
			{
				instance = new CreateCharScr();
			}
			return instance;
		}

		public override void show()
		{
			base.show();
			w = 200;
			if (CCanvas.ScreenWidth < 220)
			{
				w = CCanvas.ScreenWidth - 10;
			}
			h = 150;
			x = CCanvas.HalfWidth - w / 2;
			y = (CCanvas.ScreenHeight - CmdHeight - h) / 2;
			if (y < 0)
			{
				y = 0;
			}
			rowY = y + 30;
			nameField = AccountData.CreateFields(new string[] { CString.fL[0] }, new int[] { AccountData.InputAny })[0];
			AccountData.LayoutFields(new TField[] { nameField }, x, rowY, w);
			selected = 0;
			gender = 0;
			hair = 0;
			left = null;
			center = new Command(CString.CreateText, this, 1000, null);
			right = new Command(CString.cO, this, 1001, null);
			AccountData.PlaceCommands(left, center, right);
		}

		public override void keyPressed(int keyCode)
		{
			if (selected == 0 && nameField != null)
			{
				nameField.keyPressed(keyCode);
			}
		}

		private static void DrawPart(mGraphics g, BodyPart part, int frame, int px, int py)
		{
			var info = player.Char.poseTable[0][frame];
			var piece = part.Slots[info[0]];
			BigImage.Draw(g, piece.ImageId, px + info[1] + piece.Dx, py - info[2] + piece.Dy, 0, 0);
		}

		/// <summary>
		/// The figure of the chosen gender with the default parts the character list uses for an
		/// empty slot (hair 10 and leg 9 for gender 0, else hair 1 and leg 0; weapon 15).
		/// </summary>
		private void PaintFigure(mGraphics g, int px, int py)
		{
			try
			{
				BodyPart body = player.Char.c2((sbyte)gender);
				BodyPart leg = GameScr.BodyParts[gender == 0 ? 9 : 0];
				BodyPart hairPart = GameScr.BodyParts[gender == 0 ? 10 : 1];
				BodyPart weapon = GameScr.BodyParts[15];
				DrawPart(g, weapon, 3, px, py);
				DrawPart(g, body, 0, px, py);
				DrawPart(g, leg, 1, px, py);
				DrawPart(g, hairPart, 2, px, py);
			}
			catch (Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}

		public override void paint(mGraphics g)
		{
			g.setColor(0);
			g.fillRect(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
			CCanvas.DrawBackground(g);
			UiPainter.DrawFrame(x, y, w, h, g);
			mFont.Tahoma8BBold.drawString(g, CString.CreateCharText, CCanvas.HalfWidth, y + 8, 2);
			AccountData.PaintFields(g, new TField[] { nameField });
			for (int i = 1; i < 3; i++)
			{
				int ry = rowY + i * (LineHeight + 6);
				if (selected == i)
				{
					UiPainter.FillHighlight(x + 10, ry, w - 70, LineHeight + 2, g);
				}
				else
				{
					UiPainter.FillPanel(x + 10, ry, w - 70, LineHeight + 2, g);
				}
				UiPainter.DrawFrameOutline(x + 10, ry, w - 70, LineHeight + 2, g);
				string text = i == 1 ? "< " + CString.fw[gender] + " >" : "< " + CString.HairText + (hair + 1) + " >";
				mFont.Tahoma7BWhite.drawString(g, text, x + 10 + (w - 70) / 2, ry + 5, 2);
			}
			PaintFigure(g, x + w - 30, rowY + 3 * (LineHeight + 6));
			base.paint(g);
		}

		public override void update()
		{
			if (++GameScr.CameraX > CCanvas.ScreenWidth * 3 + 100)
			{
				GameScr.CameraX = 100;
			}
		}

		/// <summary>
		/// Up and down pick a row; on the gender and hair rows left and right change the value. A
		/// tap on the name takes the focus, a tap on another row picks and changes it.
		/// </summary>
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
					selected = 2;
				}
			}
			if (CCanvas.keyHold[8])
			{
				if (++selected > 2)
				{
					selected = 0;
				}
			}
			if (selected > 0 && (CCanvas.keyHold[4] || CCanvas.keyHold[6]))
			{
				Change(selected, CCanvas.keyHold[6] ? 1 : -1);
			}
			if (CCanvas.isPointerJustRelease && CCanvas.IsPointerClick)
			{
				if (CCanvas.IsPointerInRectStrict(nameField.x, nameField.y, nameField.width, nameField.height))
				{
					selected = 0;
					nameField.doChangeToTextBox();
					CCanvas.isPointerJustRelease = false;
				}
				for (int i = 1; i < 3; i++)
				{
					if (CCanvas.IsPointerInRectStrict(x + 10, rowY + i * (LineHeight + 6), w - 70, LineHeight + 2))
					{
						selected = i;
						Change(i, 1);
						CCanvas.isPointerJustRelease = false;
					}
				}
			}
			nameField.isFocus = selected == 0;
			if (selected == 0)
			{
				nameField.update();
			}
			base.input();
			CCanvas.ClearKeyHold();
		}

		private void Change(int row, int step)
		{
			if (row == 1)
			{
				gender = (gender + 2 + step) % 2;
			}
			else
			{
				hair = (hair + HairCount + step) % HairCount;
			}
		}

		public void perform(int idAction, object p)
		{
			switch (idAction)
			{
			case 1000:
				if (nameField.Text.Equals(""))
				{
					CCanvas.ShowMessage(CString.ht);
					return;
				}
				GameService.GetInstance().SendStringAndTwoBytes(nameField.Text, gender, hair);
				CCanvas.ShowNoticeDialog();
				break;
			case 1001:
				// With no character yet the selection screen would come straight back here, so
				// back then leaves the account as ChoseCharScr's own back does.
				if (ChoseCharScr.GetInstance().AllSlotsEmpty)
				{
					Session_ME.GetInstance().close();
					CCanvas.instance.ReturnToCharSelect();
				}
				else
				{
					ChoseCharScr.GetInstance().show();
				}
				break;
			}
		}
	}
}
