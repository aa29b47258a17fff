/*
 * Base screen that owns three soft-key commands (left, center, right) and turns key and pointer
 * input into calls to them. show makes this instance CCanvas.curScr after clearing held and
 * pressed keys and calling OnHide on the previous screen. Each frame, input checks key slots 5, 12
 * and 13, or a pointer release over a command's area found by IsCommandPressed, and performs the
 * matching command. While chat is open, left and right go to the chat screen's send and back
 * commands. paint draws the bottom bar and the labels of whichever source currently owns it.
 */
using Game3;
using Library;
using model;
using Auth;
using Microsoft.Xna.Framework;


namespace screen
{
public class CScreen
	{
		public Command left;
		public Command center;
		public Command right;

		public static readonly int LineHeight;
		public static int CmdWidth;
		public static int CmdHeight;
		
		/// <summary>
		/// Which bottom soft key the pointer is over: -1 for none, 0 left, 1 center, 2 right, as
		/// set by IsCommandPressed; input resets it to -1 after a command fires.
		/// </summary>
		public static int SoftKeyFocus;

		static CScreen()
		{ 
			LineHeight = mFont.Tahoma8BBold.Height + 8;
			CmdWidth = 70;
			CmdHeight = 22;
			SoftKeyFocus = -1;
		}
		
		/// <summary>
		/// *
		///  * Show the screen
		///  *
		/// </summary>
		public virtual void show()
		{
			CCanvas.ClearKeyHold();
			CCanvas.ClearKeyPressed();
			if (CCanvas.curScr != null)
			{
				// The previous screen's OnHide runs before curScr is replaced, so it still sees
				// itself as current.
				CCanvas.curScr.OnHide();
			}
			CCanvas.curScr = this;
		}
		
		/// <summary>
		/// *
		///  * Hide the screen
		///  *
		/// </summary>
		public virtual void OnHide()
		{
		}
		
		/// <summary>
		/// *
		///  * Set the command height depending on platform
		///  *
		/// </summary>
		
		public static void ApplyCmdHeight()
		{
			// Overrides the 22 set by the static constructor, so hit areas use 24 or 26 only after
			// this has been called.
			if (CCanvas.HasPointerEvents)
			{
				CmdHeight = 26;
			}
			else
			{
				CmdHeight = 24;
			}
		}
		

		public virtual void keyPressed(int keyCode)
		{
		}
		

		public virtual void update()
		{
		}
		
		public virtual void input()
		{
			// Clearing the key slot and isPointerJustRelease consumes the event, so the same press
			// cannot also trigger the left or right checks below in this frame.
			if (CCanvas.keyHold[5] || IsCommandPressed(CCanvas.curScr.center))
			{
				CCanvas.keyHold[5] = false;
				SoftKeyFocus = -1;
				CCanvas.isPointerJustRelease = false;
				SupportClass.WriteLine("bat cam ung nut giua");
				if (this.center != null)
				{
					Music.play(1, 10f);
					this.center.Perform();
				}
			}
			if (CCanvas.keyHold[12] || IsCommandPressed(CCanvas.curScr.left))
			{
				CCanvas.keyHold[12] = false;
				SoftKeyFocus = -1;
				CCanvas.isPointerJustRelease = false;
				// While chat is open, the left soft key goes to the chat SendCommand instead of
				// this.left.
				if (ChatScreen.GetInstance().IsOpen)
				{
                    Music.play(1, 10f);
                    if (ChatScreen.GetInstance().SendCommand != null)
                    {
                        ChatScreen.GetInstance().SendCommand.Perform();
                    }
				}
				else
                {
					if (this.left != null)
					{
                        Music.play(1, 10f);
                        this.left.Perform();
					}
				}
			}

			if (CCanvas.keyHold[13] || IsCommandPressed(CCanvas.curScr.right))
			{
				CCanvas.keyHold[13] = false;
				SoftKeyFocus = -1;
				CCanvas.isPointerJustRelease = false;
				if (ChatScreen.GetInstance().IsOpen)
				{
                    Music.play(1, 10f);
                    if (ChatScreen.GetInstance().BackCommand != null)
                    {
                        ChatScreen.GetInstance().BackCommand.Perform();
                    }
				}
				else
                {
					if (this.right != null)
					{
                        Music.play(1, 10f);
                        this.right.Perform();
					}
				}
			}
		}
		
		/// <summary>
		/// Pointer-only test; null gives false. A command with both X and Y nonzero is hit-tested
		/// at its own position with size CmdWidth by CmdHeight: it is highlighted while pressed and
		/// reports true on a click release. A command with X or Y of zero falls through to the
		/// fixed bottom-bar slots.
		/// </summary>
		public static bool IsCommandPressed(Command command)
		{
			if (command == null)
			{
				return false;
			}
			if (command.X != 0 && command.Y != 0)
			{
				command.Highlighted = false;
				if (CCanvas.IsPointerInRectStrict(command.X, command.Y, CmdWidth, CmdHeight))
				{
					if (CCanvas.IsPointerDown)
					{
						command.Highlighted = true;
					}
					if (CCanvas.isPointerJustRelease && CCanvas.IsPointerClick)
					{
						Music.play(1, 10f);
						return true;
					}
				}
				return false;
			}
			// With a dialog open, the slots test the dialog's commands. SoftKeyFocus follows the
			// pointer even when the command passed in is a different one.
			if (CCanvas.ActiveDialog != null)
			{
				// Subtraction binds tighter than the shift, so the center x is (ScreenWidth -
				// CmdWidth) >> 1. For width 240 that is 85. Slots are CmdHeight + 10 tall and
				// start 5 px above CmdHeight from the bottom, so with height 320 and CmdHeight 26
				// they span y 289 to 325.
				if (CCanvas.ActiveDialog.CenterCommand != null && CCanvas.IsPointerInRectStrict(CCanvas.ScreenWidth - CmdWidth >> 1, CCanvas.ScreenHeight - CmdHeight - 5, CmdWidth, CmdHeight + 10))
				{
					SoftKeyFocus = 1;
					if (command == CCanvas.ActiveDialog.CenterCommand && CCanvas.IsPointerClick && CCanvas.isPointerJustRelease)
					{
						return true;
					}
				}
				if (CCanvas.ActiveDialog.LeftCommand != null && CCanvas.IsPointerInRectStrict(0, CCanvas.ScreenHeight - CmdHeight - 5, CmdWidth, CmdHeight + 10))
				{
					SoftKeyFocus = 0;
					if (command == CCanvas.ActiveDialog.LeftCommand && CCanvas.IsPointerClick && CCanvas.isPointerJustRelease)
					{
						return true;
					}
				}
				if (CCanvas.ActiveDialog.RightCommand != null && CCanvas.IsPointerInRectStrict(CCanvas.ScreenWidth - CmdWidth, CCanvas.ScreenHeight - CmdHeight - 5, CmdWidth, CmdHeight + 10))
				{
					SoftKeyFocus = 2;
					if ((command == CCanvas.ActiveDialog.RightCommand || command == ChatScreen.GetInstance().BackCommand) && CCanvas.IsPointerClick && CCanvas.isPointerJustRelease)
					{
						return true;
					}
				}
			}
			else
			{
				if (command == CCanvas.curScr.left && CCanvas.IsPointerInRectStrict(0, CCanvas.ScreenHeight - CmdHeight - 5, CmdWidth, CmdHeight + 10))
				{
					SoftKeyFocus = 0;
					if (CCanvas.IsPointerClick && CCanvas.isPointerJustRelease)
					{
						return true;
					}
				}
				if (command == CCanvas.curScr.right && CCanvas.IsPointerInRectStrict(CCanvas.ScreenWidth - CmdWidth, CCanvas.ScreenHeight - CmdHeight - 5, CmdWidth, CmdHeight + 10))
				{
					SoftKeyFocus = 2;
					if (CCanvas.IsPointerClick && CCanvas.isPointerJustRelease)
					{
						return true;
					}
				}
				// The center slot also matches whenever a chat effect exists, whichever command is
				// passed.
				if ((command == CCanvas.curScr.center || effect.ChatEff.instance != null) && CCanvas.IsPointerInRectStrict(CCanvas.ScreenWidth - CmdWidth >> 1, CCanvas.ScreenHeight - CmdHeight - 5, CmdWidth, CmdHeight + 10))
				{
					SoftKeyFocus = 1;
					if (CCanvas.IsPointerClick && CCanvas.isPointerJustRelease)
					{
						return true;
					}
				}
			}
			return false;
		}
		

		public virtual void paint(mGraphics g)
		{
            // Undoes any translation left by a subclass so the bottom bar is drawn in screen
            // coordinates.
            g.translate(-g.TranslateX, -g.TranslateY);
			g.setClip(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight + 1);
			UiPainter.DrawBottomBar(g);
			// Label precedence runs chat effect, then open chat, then this screen. This screen's
			// labels are drawn only with no dialog and MenuScreen.IsActive false.
			if (effect.ChatEff.instance != null)
			{
				UiPainter.DrawCommandLabels(g, null, effect.ChatEff.instance.ActionCommand, null);
				return;
			}
			if (ChatScreen.GetInstance().IsOpen)
			{
				UiPainter.DrawCommandLabels(g, ChatScreen.GetInstance().SendCommand, ChatScreen.GetInstance().MenuCommand, ChatScreen.GetInstance().BackCommand);
				return;
			}
			if (CCanvas.ActiveDialog == null && !CCanvas.MenuScreen.IsActive)
			{
				UiPainter.DrawCommandLabels(g, this.left, this.center, this.right);
				return;
			}
		}
	}
}
