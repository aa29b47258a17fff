/*
 * Base class for modal dialogs with up to three soft-key commands. Paint resets translation and
 * clip, then draws the bottom bar and command labels, so subclasses draw their own content first
 * and call base.Paint last. HandleKey writes raw key codes into CCanvas key slots, and Update
 * turns those slots or pointer presses into a command's Perform call.
 */
using Library;
using Auth;
using Game3;
using screen;

namespace model
{
	public abstract class Dialog
	{
		public Command LeftCommand;
		public Command CenterCommand;
		public Command RightCommand;
		public virtual void  Paint(mGraphics g)
		{
			g.translate(- g.TranslateX, - g.TranslateY);
			g.setClip(0, 0, CCanvas.ScreenWidth, CCanvas.ScreenHeight);
			UiPainter.DrawBottomBar(g);
			UiPainter.DrawCommandLabels(g, this.LeftCommand, this.CenterCommand, this.RightCommand);
		}
		
		/// <summary>
		/// Each slot is fed by two raw codes; Update reads slot 5 for the center command, 12 for
		/// the left and 13 for the right, and TextDialog2 reads slots 2 and 8 to move focus.
		/// </summary>
		public virtual void  HandleKey(int keyCode)
		{
			switch (keyCode)
			{
				
				case - 2: 
				case - 39: 
					CCanvas.keyPressed[8] = true;
					CCanvas.keyHold[8] = true;
					break;
				
				case - 1: 
				case - 38: 
					CCanvas.keyPressed[2] = true;
					CCanvas.keyHold[2] = true;
					break;
				
				case - 7: 
				case - 22: 
					CCanvas.keyPressed[13] = true;
					CCanvas.keyHold[13] = true;
					break;
				
				case - 6: 
				case - 21: 
					CCanvas.keyPressed[12] = true;
					CCanvas.keyHold[12] = true;
					break;

				case - 5: 
				case 10: 
					CCanvas.keyPressed[5] = true;
					CCanvas.keyHold[5] = true;
					break;
			}
		}
		
		/// <summary>
		/// Commands are checked center, left, right, and each one found pressed clears its key
		/// slot, the pointer flags and soft-key focus, and plays sound 1 before Perform. The final
		/// clears wipe all key state on every call, so a press that is not consumed here does not
		/// carry into the next frame.
		/// </summary>
		public virtual void  Update()
		{
			if (this.CenterCommand != null && (CCanvas.keyHold[5] || CScreen.IsCommandPressed(this.CenterCommand)))
			{
				CCanvas.keyHold[5] = false;
				CCanvas.IsPointerClick = false;
				CScreen.SoftKeyFocus = - 1;
				CCanvas.isPointerJustRelease = false;
				if (this.CenterCommand != null)
				{
					Music.play(1, 10f);
					this.CenterCommand.Perform();
				}
				CScreen.SoftKeyFocus = - 1;
			}
			if (this.LeftCommand != null && (CCanvas.keyHold[12] || CScreen.IsCommandPressed(this.LeftCommand)))
			{
				CCanvas.keyHold[12] = false;
				CCanvas.IsPointerClick = false;
				CScreen.SoftKeyFocus = - 1;
				CCanvas.isPointerJustRelease = false;
				if (this.LeftCommand != null)
				{
					Music.play(1, 10f);
					this.LeftCommand.Perform();
				}
				CScreen.SoftKeyFocus = - 1;
			}
			if (this.RightCommand != null && (CCanvas.keyHold[13] || CScreen.IsCommandPressed(this.RightCommand)))
			{
				CCanvas.keyHold[13] = false;
				CCanvas.IsPointerClick = false;
				CCanvas.isPointerJustRelease = false;
				CScreen.SoftKeyFocus = - 1;
				if (this.RightCommand != null)
				{
					Music.play(1, 10f);
					this.RightCommand.Perform();
				}
				CScreen.SoftKeyFocus = - 1;
			}
			CCanvas.ClearKeyHold();
			CCanvas.ClearKeyPressed();
		}
	}
}
