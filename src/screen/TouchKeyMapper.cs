using System;
using lib;
using main;

namespace screen
{
    /// <summary>Class for dragging my character.</summary>
	public sealed class TouchKeyMapper
	{
		/// <summary>
		/// A virtual joystick: a drag starting in the lower-left zone is turned into direction keys
		/// on every update.
		/// </summary>
		internal int startX;
		internal int startY;

		internal int targetX;
		internal int targetY;

		private int pressX;
		private int pressY;

		private int lastX;

		private int lastY;
		private int distance;
		private int dx;
		private int dy;
		private int distSq;
		private int angle;
		private bool isDragging;
		/// <summary>
		/// The knob stays within a 56x56 square around the press point.
		/// </summary>
		private int radius = 28;

		/// <summary>
		/// Returns false only when some pair of the last drag samples jumped more than 2 px in both
		/// X and Y. It returns true in character state 3, or if reading the samples throws.
		/// </summary>
		private static bool  IsDragStable(int i)
		{
			if (player.Char.myChar().state != 3)
			{
				for (i = 2; i > 0; i--)
				{
					int diff;
					try
					{
						if (lib.CRes.abs(main.CCanvas.DragPoints[i].X - main.CCanvas.DragPoints[i - 1].X) <= 2)
						{
							continue;
						}
						diff = lib.CRes.abs(main.CCanvas.DragPoints[i].Y - main.CCanvas.DragPoints[i - 1].Y);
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
		/// <summary>
		/// Clears keyPressed for the five direction keys; keyHold is left as it is.
		/// </summary>
		private static void  reset()
		{
			main.CCanvas.keyPressed[1] = false;
			main.CCanvas.keyPressed[2] = false;
			main.CCanvas.keyPressed[3] = false;
			main.CCanvas.keyPressed[4] = false;
			main.CCanvas.keyPressed[6] = false;
		}
		public void  ProcessTouch()
		{
			if (main.CCanvas.IsPointerDown && !main.CCanvas.isPointerJustRelease)
			{
				this.pressX = main.CCanvas.PressX;
				this.pressY = main.CCanvas.PressY;
				// The zone is left of half the width minus 100 and in the lower half: on 800x480
				// that is x ≤ 300 and y ≥ 240.
				if (this.pressX <= (main.CCanvas.ScreenWidth >> 1) - 100 && this.pressY >= (main.CCanvas.ScreenHeight >> 1))
				{
                    // Anchors the joystick at the first press and keeps that anchor for the whole
                    // drag.
                    if (!this.isDragging)
                    {
                        this.startX = this.targetX = this.pressX;
                        this.startY = this.targetY = this.pressY;
                    }
					this.isDragging = true;
					this.dx = main.CCanvas.PointerX - this.startX;
					this.dy = main.CCanvas.PointerY - this.startY;
					this.distSq = this.dx * this.dx + this.dy * this.dy;
					this.distance = lib.CRes.sqrt(this.distSq);
					// A 4 px dead zone stops jitter from producing keys.
					if (System.Math.Abs(this.dx) > 4 || System.Math.Abs(this.dy) > 4)
					{
						this.angle = lib.CRes.Atan2(this.dx, this.dy);
						if (!main.CCanvas.IsPointerInRectStrict(this.startX - this.radius, this.startY - this.radius, this.radius << 1, this.radius << 1))
						{
							if (this.distance != 0)
							{
								// Projects the pointer onto the 28 px radius: dx 60, dy 80,
								// distance 100 give 16 and 22.
								this.targetY = this.dy * this.radius / this.distance;
								this.targetX = this.dx * this.radius / this.distance;
								this.targetX += this.startX;
								this.targetY += this.startY;
								if (!lib.CRes.inRect(this.startX - this.radius, this.startY - this.radius, this.radius << 1, this.radius << 1, this.targetX, this.targetY))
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
							this.targetX = main.CCanvas.PointerX;
							this.targetY = main.CCanvas.PointerY;
						}
						screen.TouchKeyMapper.reset();
						if (!screen.TouchKeyMapper.IsDragStable(2))
						{
							screen.TouchKeyMapper.reset();
						}
						else if ((this.angle <= 360 && this.angle > 340) || (this.angle > 0 && this.angle <= 90))
						{
							GameScr.gI();
							GameScr.itemPickupState = 0;
							main.CCanvas.keyPressed[6] = true;
							main.CCanvas.keyHold[6] = true;
						}
						else if (this.angle > 290 && this.angle <= 340)
						{
							GameScr.itemPickupState = 0;
							main.CCanvas.keyPressed[3] = true;
							main.CCanvas.keyHold[3] = true;
						}
						else if (this.angle > 250 && this.angle <= 290)
						{
							GameScr.itemPickupState = 0;
							main.CCanvas.keyPressed[2] = true;
							main.CCanvas.keyHold[2] = true;
						}
						else if (this.angle > 200 && this.angle <= 250)
						{
							GameScr.gI();
							GameScr.itemPickupState = 0;
							main.CCanvas.keyPressed[1] = true;
							main.CCanvas.keyHold[1] = true;
						}
						else if (this.angle > 90 && this.angle <= 200)
						{
							GameScr.gI();
							GameScr.itemPickupState = 0;
							main.CCanvas.keyPressed[4] = true;
							main.CCanvas.keyHold[4] = true;
						}
						return;
					}
				}
			}
			else
			{
				// With no press, the knob rests at (50, height - 50) and direction keys are
				// released.
				this.startX = this.targetX = 50;
				this.startY = this.targetY = main.CCanvas.ScreenHeight - 50;
				this.isDragging = false;
				screen.TouchKeyMapper.reset();
			}
		}
	}
}
