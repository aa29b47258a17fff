/*
 * A single shared chat-input overlay. It holds a text field, a send and a back Command, and the
 * listener that receives sent text. StartInput feeds a first key to the field and opens the
 * overlay only if that key produced text. Open shows it directly. Both refuse while
 * CCanvas.ActiveDialog is set. perform receives the command ids given in the constructor and
 * either sends (8000) or backs out (8001). Paint draws the frame, title and field only while
 * IsOpen is true.
 */
using System;
using Game3;
using model;
using Library;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
// using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace screen
{

	public sealed class ChatScreen : IActionListener
	{
		internal ChatScreen()
		{
			// The ids 8000 and 8001 are the cases perform switches on. Both buttons sit one pixel
			// inside the bottom command bar, at the left and right edges.
			this.SendCommand = new Command(CString.at, this, 8000, null, 1, CCanvas.ScreenHeight - CScreen.CmdHeight + 1);
			this.BackCommand = new Command(CString.S, this, 8001, null, CCanvas.ScreenWidth - CScreen.CmdWidth - 1, CCanvas.ScreenHeight - CScreen.CmdHeight + 1);
			this.MenuCommand = null;
			this.ChatField = new TField();
			this.ChatField.hint = "chat";
			this.ChatField.x = 16;
			this.ChatField.width = CCanvas.ScreenWidth - 32;
			this.ChatField.height = CScreen.LineHeight + 2;
			this.ChatField.isFocus = true;
			this.ChatField.MaxTextLength = 40;
		}

		/// <summary>
		/// Creates the shared instance on the first call and returns that same object afterward.
		/// </summary>
		public static ChatScreen GetInstance()
		{
			return ChatScreen.instance != null ? ChatScreen.instance : (ChatScreen.instance = new ChatScreen());
		}

		/// <summary>
		/// The key reaches the field whether or not the overlay opens. Callback is replaced only
		/// when it opens, so an empty result or an active dialog keeps the earlier listener.
		/// </summary>
		public void StartInput(int keyCode, Auth.IChatListener callback, string title)
		{
			this.BackCommand.Caption = CString.D;
			this.Title = title;
			this.ChatField.keyPressed(keyCode);
			if (!this.ChatField.Text.Equals("") && CCanvas.ActiveDialog == null)
			{
				this.Callback = callback;
				this.IsOpen = true;
			}
		}

		/// <summary>
		/// Open does not set Callback. Sends go to the listener last stored by StartInput, and with
		/// none the send command does nothing.
		/// </summary>
		public void Open(string title)
		{
			this.BackCommand.Caption = CString.D;
			this.Title = title;
			if (CCanvas.ActiveDialog == null)
			{
				this.IsOpen = true;
				if (CCanvas.HasPointerEvents)
				{
					this.ChatField.doChangeToTextBox();
				}
			}
		}

		public void Paint(mGraphics g)
		{
			if (this.IsOpen)
			{
				Auth.UiPainter.DrawFrame(this.ChatField.x - 14, this.ChatField.y - 18, this.ChatField.width + 28, this.ChatField.height + 26, g);
				mFont.Tahoma7BWhite.drawString(g, "Chat " + this.Title, this.ChatField.x, this.ChatField.y - 13, 0);
				this.ChatField.paint(g);
			}
		}

		public void perform(int index, object obj)
		{
			switch (index)
			{
			case 8000:
				if (this.Callback != null)
				{
					long num;
					// Subtracting the Unix-epoch tick count and dividing by 10000 gives
					// milliseconds. Sends are limited to one per 1000 ms. A press 800 ms after the
					// last send is ignored and keeps the text. lastSendTime starts at 0, so the
					// first send passes.
					if ((num = (DateTime.Now.Ticks - 621355968000000000L) / 10000L) - this.lastSendTime >= 1000L)
					{
						this.lastSendTime = num;
						this.Callback.SendChat(this.ChatField.Text, this.Title);
						this.ChatField.Text = "";
						this.BackCommand.Caption = CString.D;
						return;
					}
				}
				break;

			case 8001:
				// The overlay closes, and CancelChat is called, only once clear leaves the field
				// empty. Otherwise Back just edits the text.
				this.ChatField.clear();
				if (this.ChatField.Text.Equals(""))
				{
					this.IsOpen = false;
					if (this.Callback != null)
					{
						this.Callback.CancelChat();
					}
					return;
				}
				break;

			default:
				return;
			}
		}

		private static ChatScreen instance;
		public TField ChatField;
		public bool IsOpen;
		internal Auth.IChatListener Callback;
		private long lastSendTime;
		public Command SendCommand;
		public Command BackCommand;
		public Command MenuCommand;
		internal string Title;
	}

}
