/*
 * A single-line text input dialog. The constructor lays out one focused TField near the screen
 * bottom, Show sets the prompt, commands and input type and makes this the active dialog, and each
 * frame the field gets keys and updates before the base Dialog handles the soft keys.
 */
using System;
using javax.microedition.lcdui;
using Library;
using Game3;
using screen;

namespace model
{
	public sealed class InputDialog : Dialog
	{
		public InputDialog()
		{
			// Screens 176 pixels wide or narrower get a 10-pixel margin instead of 40, so on a
			// 176-wide screen the field spans 176 - 2*(10+10) = 136 pixels.
			if (CCanvas.ScreenWidth <= 176)
			{
				this.Margin = 10;
			}
			this.Field = new TField();
			this.Field.x = this.Margin + 10;
			this.Field.y = CCanvas.ScreenHeight - CScreen.LineHeight - 43;
			this.Field.width = CCanvas.ScreenWidth - 2 * (this.Margin + 10);
			this.Field.height = CScreen.LineHeight + 2;
			this.Field.isFocus = true;
			this.RightCommand = this.Field.cmdClear;
		}
		
		public void  Show(string text, Command okCommand, int inputType)
		{
			try
			{
				this.Field.Text = "";
				this.Field.IputType = inputType;
				// The prompt wraps to the screen width minus both margins, which is the same width
				// that Paint gives the dialog box.
				this.Lines = mFont.Tahoma8BBold.WrapToArray(text, CCanvas.ScreenWidth - (this.Margin << 1));
				this.LeftCommand = new Command(CString.D, CCanvas.GetInstance(), 8882, null);
				this.CenterCommand = okCommand;
				if (this.LeftCommand != null)
				{
					// The x positions are fixed offsets from the screen centre, so on a 320-wide
					// screen the left command sits at 0, the center at 125 and the right at 248.
					this.LeftCommand.X = CCanvas.ScreenWidth / 2 - 160;
					this.LeftCommand.Y = CCanvas.ScreenHeight - 26;
				}
				if (this.CenterCommand != null)
				{
					this.CenterCommand.X = CCanvas.ScreenWidth / 2 - 35;
					this.CenterCommand.Y = CCanvas.ScreenHeight - 26;
				}
				if (this.RightCommand != null)
				{
					this.RightCommand.X = CCanvas.ScreenWidth / 2 + 88;
					this.RightCommand.Y = CCanvas.ScreenHeight - 26;
				}
				CCanvas.ActiveDialog = this;
			}
			catch (System.Exception ex)
			{
				SupportClass.WriteStackTrace(ex);
			}
		}
		
		public override void  Paint(mGraphics g)
		{
			CCanvas.Config.DrawDialog(g, this.Margin, CCanvas.ScreenHeight - 77 - CScreen.CmdHeight, CCanvas.ScreenWidth - (this.Margin << 1), 69, this.Lines, null);
			this.Field.paint(g);
			base.Paint(g);
		}
		
		public override void  HandleKey(int keyCode)
		{
			this.Field.keyPressed(keyCode);
			base.HandleKey(keyCode);
		}
		
		public override void  Update()
		{
			this.Field.update();
			base.Update();
		}
		private string[] Lines;
		public TField Field;
		private int Margin = 40;
	}
}
