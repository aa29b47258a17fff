/*
 * Turns a drag in the lower-left part of the screen into held direction keys, acting as an
 * on-screen joystick. ProcessTouch anchors a knob at the first press point, keeps its drawn
 * position (targetX, targetY) within a 28-pixel radius, and sets one key index in keyPressed and
 * keyHold according to the drag angle. IsDragStable can suppress keys while recent drag points are
 * still moving. When no press is active, the knob returns to its rest position and any keys set by
 * the drag are cleared.
 */
using System;
using Library;
using Game3;

namespace screen
{
    /// <summary>Class for dragging my character.</summary>
	public sealed class TouchKeyMapper
	{
		/// <summary>
		/// Anchor of the current drag, set from the first press point.
		/// </summary>
		internal int startX;
		internal int startY;

		/// <summary>
		/// Drawn knob position, kept inside the square around the anchor that is twice the radius
		/// wide.
		/// </summary>
		internal int targetX;
		internal int targetY;

		private int pressX;
		private int pressY;

		/// <summary>
		/// Last knob position that fell inside that square, reused when a new one falls outside it.
		/// </summary>
		private int lastX;

		private int lastY;
		private int distance;
		private int dx;
		private int dy;
		private int distSq;
		private int angle;
		private bool isDragging;
		private int radius = 28;

		/// <summary>
		/// Returns false only when, between any two consecutive recent drag points, X and Y both
		/// changed by more than 2 pixels; it always returns true when the character's state is 3 or
		/// a point lookup throws.
		/// </summary>
		private static bool  IsDragStable(int i)
		{
			if (player.Char.myChar().state != 3)
			{
				// The argument is not read; the loop always checks the pairs 2-1 and 1-0.
				for (i = 2; i > 0; i--)
				{
					int diff;
					try
					{
						if (Library.CRes.abs(Game3.CCanvas.DragPoints[i].X - Game3.CCanvas.DragPoints[i - 1].X) <= 2)
						{
							continue;
						}
						diff = Library.CRes.abs(Game3.CCanvas.DragPoints[i].Y - Game3.CCanvas.DragPoints[i - 1].Y);
					}
					catch (System.Exception ex)
					{
						SupportClass.WriteStackTrace(ex);
						return true;
					}
					if (diff > 2)
					{
						return false;
					}
				}
			}
			return true;
		}
		private static void  reset()
		{
			Game3.CCanvas.keyPressed[1] = false;
			Game3.CCanvas.keyPressed[2] = false;
			Game3.CCanvas.keyPressed[3] = false;
			Game3.CCanvas.keyPressed[4] = false;
			Game3.CCanvas.keyPressed[6] = false;
		}
		public void  ProcessTouch()
		{
			if (Game3.CCanvas.IsPointerDown && !Game3.CCanvas.isPointerJustRelease)
			{
				this.pressX = Game3.CCanvas.PressX;
				this.pressY = Game3.CCanvas.PressY;
				// Only presses in the lower half and at least 100 pixels left of centre count: on
				// a 480-pixel-wide screen, pressX must be 140 or less.
				if (this.pressX <= (Game3.CCanvas.ScreenWidth >> 1) - 100 && this.pressY >= (Game3.CCanvas.ScreenHeight >> 1))
				{
                    if (!this.isDragging)
                    {
                        this.startX = this.targetX = this.pressX;
                        this.startY = this.targetY = this.pressY;
                    }
					this.isDragging = true;
					this.dx = Game3.CCanvas.PointerX - this.startX;
					this.dy = Game3.CCanvas.PointerY - this.startY;
					this.distSq = this.dx * this.dx + this.dy * this.dy;
					this.distance = Library.CRes.sqrt(this.distSq);
					// Moves of 4 pixels or less on both axes set no keys, leaving the dead zone
					// around the anchor.
					if (System.Math.Abs(this.dx) > 4 || System.Math.Abs(this.dy) > 4)
					{
						this.angle = Library.CRes.Atan2(this.dx, this.dy);
						// Inside the anchor square the knob follows the pointer; outside it is
						// scaled back onto the 28-pixel radius, so dx = 30, dy = 40 (distance 50)
						// places it at offset (16, 22).
						if (!Game3.CCanvas.IsPointerInRectStrict(this.startX - this.radius, this.startY - this.radius, this.radius << 1, this.radius << 1))
						{
							if (this.distance != 0)
							{
								this.targetY = this.dy * this.radius / this.distance;
								this.targetX = this.dx * this.radius / this.distance;
								this.targetX += this.startX;
								this.targetY += this.startY;
								if (!Library.CRes.inRect(this.startX - this.radius, this.startY - this.radius, this.radius << 1, this.radius << 1, this.targetX, this.targetY))
								{
									this.targetX = this.lastX;
									this.targetY = this.lastY;
								}
								else
								{
									this.lastX = this.targetX;
									this.lastY = this.targetY;
								}
							}
							else
							{
								this.targetX = this.lastX;
								this.targetY = this.lastY;
							}
						}
						else
						{
							this.targetX = Game3.CCanvas.PointerX;
							this.targetY = Game3.CCanvas.PointerY;
						}
						// Clears the previous direction before setting a new one, so only one key
						// index stays held.
						screen.TouchKeyMapper.reset();
						if (!screen.TouchKeyMapper.IsDragStable(2))
						{
							screen.TouchKeyMapper.reset();
						}
						else if ((this.angle <= 360 && this.angle > 340) || (this.angle >= 0 && this.angle <= 90))
						{
							GameScr.gI();
							GameScr.itemPickupState = 0;
							Game3.CCanvas.keyPressed[6] = true;
							Game3.CCanvas.keyHold[6] = true;
						}
						else if (this.angle > 290 && this.angle <= 340)
						{
							GameScr.itemPickupState = 0;
							Game3.CCanvas.keyPressed[3] = true;
							Game3.CCanvas.keyHold[3] = true;
						}
						else if (this.angle > 250 && this.angle <= 290)
						{
							GameScr.itemPickupState = 0;
							Game3.CCanvas.keyPressed[2] = true;
							Game3.CCanvas.keyHold[2] = true;
						}
						else if (this.angle > 200 && this.angle <= 250)
						{
							GameScr.gI();
							GameScr.itemPickupState = 0;
							Game3.CCanvas.keyPressed[1] = true;
							Game3.CCanvas.keyHold[1] = true;
						}
						else if (this.angle > 90 && this.angle <= 200)
						{
							GameScr.gI();
							GameScr.itemPickupState = 0;
							Game3.CCanvas.keyPressed[4] = true;
							Game3.CCanvas.keyHold[4] = true;
						}
						return;
					}
				}
			}
			else
			{
				// With no press, the knob rests at (50, height - 50); the direction keys a drag
				// pressed are released when it ends, so keys held on a keyboard stay down.
				this.startX = this.targetX = 50;
				this.startY = this.targetY = Game3.CCanvas.ScreenHeight - 50;
				if (this.isDragging)
				{
					screen.TouchKeyMapper.reset();
				}
				this.isDragging = false;
			}
		}
	}
}
