/*
 * A button or menu entry holding a caption, optional icon, position, action id and payload.
 * Perform sends the id and payload to Listener when one is set, otherwise to GameScr's
 * DispatchCommand, and does nothing for ids of 0 or below. Paint draws the icon if present, else
 * the button background and caption.
 */
using System;
using Library;
using screen;
using javax.microedition.lcdui;

namespace model
{
	public sealed class Command
	{
		public string Caption;

		public string[] Options;

		public IActionListener Listener;

		public int ActionId;

		public Image Icon;

		public int X;

		public int Y;

		public bool Highlighted;

		public object Data;

		public Command(string caption, IActionListener listener, int actionId, object data, int x, int y)
		{
			this.Highlighted = false;
            this.Caption = caption;
			this.ActionId = actionId;
			this.Listener = listener;
        	this.Data = data;
			this.X = x;
			this.Y = y;
		}

		public Command(string caption, IActionListener listener, int actionId, object data)
		{
			this.Highlighted = false;
			this.Caption = caption;
			this.ActionId = actionId;
			this.Listener = listener;
			this.Data = data;
		}

		public Command(string caption, int actionId, object data)
		{
			this.Highlighted = false;
			this.Caption = caption;
			this.ActionId = actionId;
			this.Data = data;
		}

		public Command(string caption, int actionId)
		{
			this.Highlighted = false;
			this.Caption = caption;
			this.ActionId = actionId;
		}

		public Command(string caption, int kind, int x, int y)
		{
			this.Highlighted = false;
			this.Caption = caption;
			// The kind argument is ignored, and ActionId 0 makes Perform a no-op for commands
			// built this way.
			this.ActionId = 0;
			this.X = x;
			this.Y = y;
		}

		public void Perform()
		{
			if (this.ActionId > 0)
			{
				if (this.Listener != null)
				{
					this.Listener.perform(this.ActionId, this.Data);
					return;
				}
				GameScr.gI().DispatchCommand(this.ActionId, this.Data);
			}
		}

		public void Paint(mGraphics g)
		{
			if (this.Icon != null)
			{
                // Anchor 3 centres the image, so adding half its size puts its top-left corner at
                // X, Y.
                g.drawImage(this.Icon, this.X + mGraphics.getWidth(this.Icon) / 2,
                                    this.Y + mGraphics.getHeight(this.Icon) / 2, 
                                    3);
			}
			else
			{
				// With no icon, Caption must be non-null; an empty caption skips the background
				// but is still passed to drawString.
				if (!this.Caption.Equals(""))
				{
					if (!this.Highlighted)
					{
						g.drawImage(GameScr.LeftButtonImage, this.X,
                                                     this.Y, 
                                                     0);
					}
					else
					{
						g.drawImage(GameScr.LeftButtonFocusImage, this.X, 
                                                     this.Y, 
                                                     0);
					}
				}
				mFont.Tahoma7BYellow.drawString(g, this.Caption, this.X + 36, 
                                              this.Y + 6, 2);
			}
		}
	}
}
