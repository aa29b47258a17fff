/*
 * A two-field input dialog. SetTitles sizes the label column and lays out both TFields, and Setup
 * clears them, wraps the prompt and makes this the active dialog. SetTitles has to run before
 * Setup and Paint, because it sets the Margin and field geometry they use. Each frame only the
 * focused field gets keys and updates, and the clear command follows focus.
 */
using model;
using System;
using Library;
using Game3;
using screen;
using javax.microedition.lcdui;
using Command = model.Command;

namespace model
{
	public sealed class TextDialog2 : Dialog, IActionListener
	{
		public void  SetTitles(string firstTitle, string secondTitle)
		{
			// The label column is as wide as the wider title in the bold font, and both fields
			// start 10 pixels to its right, so a 50-pixel title with margin 40 puts the fields at
			// x 100.
			this.LabelWidth = mFont.Tahoma8BBold.getWidth(firstTitle) > mFont.Tahoma8BBold.getWidth(secondTitle)?mFont.Tahoma8BBold.getWidth(firstTitle):mFont.Tahoma8BBold.getWidth(secondTitle);
			this.Margin = 40;
			this.FocusIndex = 0;
			if (CCanvas.ScreenWidth <= 176)
			{
				this.Margin = 10;
			}
			this.FirstField.x = this.Margin + this.LabelWidth + 10;
			this.FirstField.y = CCanvas.ScreenHeight - 2 * CScreen.LineHeight - 50;
			this.FirstField.width = CCanvas.ScreenWidth - 2 * this.Margin - this.LabelWidth - 20;
			this.FirstField.height = CScreen.LineHeight + 2;
			this.FirstField.isFocus = true;
			this.FirstField.title = firstTitle;
			this.SecondField.x = this.Margin + this.LabelWidth + 10;
			this.SecondField.y = CCanvas.ScreenHeight - CScreen.LineHeight - 43;
			this.SecondField.width = CCanvas.ScreenWidth - 2 * this.Margin - this.LabelWidth - 20;
			this.SecondField.height = CScreen.LineHeight + 2;
			this.SecondField.title = secondTitle;
			this.RightCommand = this.FirstField.cmdClear;
		}
		
		public void  Setup(string text, Command leftCommand, Command centerCommand, int firstInputType, int secondInputType)
		{
			this.FirstField.Text = "";
			this.FirstField.IputType = firstInputType;
			this.SecondField.Text = "";
			this.SecondField.IputType = secondInputType;
			this.Lines = mFont.Tahoma8BBold.WrapToArray(text, CCanvas.ScreenWidth - this.Margin * 3);
			// The line count sizes the box in Paint, where each line adds 13 pixels of height and
			// raises the top by 13.
			this.LineCount = mFont.Tahoma8BBold.WrapLines(text, CCanvas.ScreenWidth - this.Margin * 3).size();
			SupportClass.WriteLine("line value:" + this.LineCount);
			this.LeftCommand = leftCommand;
			this.CenterCommand = centerCommand;
			CCanvas.ActiveDialog = this;
		}
		
		public override void  Paint(mGraphics g)
		{
			CCanvas.Config.DrawDialog(g, this.Margin, CCanvas.ScreenHeight - 85 - CScreen.CmdHeight - this.LineCount * 13, CCanvas.ScreenWidth - (this.Margin << 1), 80 + this.LineCount * 13, this.Lines, null);
			// Each label ends 5 pixels left of its field, with ": " appended to the title.
			mFont.Tahoma8BBold.drawString(g, this.FirstField.title + ": ", this.FirstField.x - this.LabelWidth - 5, this.FirstField.y + 5, 0);
			this.FirstField.paint(g);
			g.setClip(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
			mFont.Tahoma8BBold.drawString(g, this.SecondField.title + ": ", this.SecondField.x - this.LabelWidth - 5, this.SecondField.y + 5, 0);
			this.SecondField.paint(g);
			base.Paint(g);
		}
		
		public TextDialog2()
		{
			new Command("", 1000, null);
			this.FirstField = new TField();
			this.SecondField = new TField();
		}
		
		/// <summary>
		/// Keys go only to the focused field, then to the base for soft-key mapping.
		/// </summary>
		public override void  HandleKey(int keyCode)
		{
			if (this.FocusIndex == 0)
			{
				this.FirstField.keyPressed(keyCode);
			}
			else
			{
				this.SecondField.keyPressed(keyCode);
			}
			base.HandleKey(keyCode);
		}
		
		public override void  Update()
		{
			// Up (slot 2) focuses the first field and down (slot 8) the second; these are read
			// here because base.Update clears all key state at its end.
			if (CCanvas.keyHold[2])
			{
				this.FocusIndex = 0;
			}
			if (CCanvas.keyHold[8])
			{
				this.FocusIndex = 1;
			}
			if (this.FocusIndex == 0)
			{
				this.FirstField.isFocus = true;
				this.SecondField.isFocus = false;
				this.RightCommand = this.FirstField.cmdClear;
				this.FirstField.update();
			}
			else
			{
				this.FirstField.isFocus = false;
				this.SecondField.isFocus = true;
				this.RightCommand = this.SecondField.cmdClear;
				this.SecondField.update();
			}
			// A click released inside a field moves focus there, but the field flags and clear
			// command only follow on the next Update, since they were set above.
			if (CCanvas.HasPointerEvents && CCanvas.isPointerJustRelease && CCanvas.IsPointerClick)
			{
				if (CCanvas.IsPointerInRectStrict(this.FirstField.x, this.FirstField.y, this.FirstField.width, this.FirstField.height))
				{
					this.FocusIndex = 0;
				}
				if (CCanvas.IsPointerInRectStrict(this.SecondField.x, this.SecondField.y, this.SecondField.width, this.SecondField.height))
				{
					this.FocusIndex = 1;
				}
			}
			// Positions are recomputed every frame because RightCommand switches between the two
			// fields' clear commands.
			if (this.LeftCommand != null)
			{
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
			base.Update();
		}
		
		public void  perform(int actionId, System.Object data)
		{
		}
		private string[] Lines;
		public TField FirstField;
		public TField SecondField;
		private int Margin;
		private int FocusIndex;
		private int LineCount;
		private int LabelWidth;
	}
}
