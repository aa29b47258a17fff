/*
 * Movement of a flying effect kept in GameScr.ActiveEffects. While State is 1 to 3 it arcs under
 * gravity with its horizontal speed damped toward plus or minus 2; after that it steers and speeds
 * up toward the first character in GameScr.charVector, and it removes itself once inside that
 * character's body box.
 */
using System;
using Library;
using Game3;
using player;
using Char = player.Char;
using screen;

namespace model
{
	
	
	public sealed class ShopItem
	{
		private int X;
		private int Y;
		private int SpeedX;
		private int SpeedY;
		private int Frame;
		private int TargetX;
		private int TargetY;
		private int Speed;
		private int State;
		private static int[] FrameCounts;

		public void  Step()
		{
			if (this.State > 0 && this.State < 4)
			{
				this.X += this.SpeedX;
				this.Y += this.SpeedY;
				this.SpeedY += 2;
				if (this.SpeedX < - 2)
				{
					this.SpeedX++;
				}
				if (this.SpeedX > 2)
				{
					this.SpeedX--;
				}
				// SpeedY grows by 2 per step, so the switch fires only when it equals 6 exactly;
				// State 2 then becomes 0, states 1 and 3 become 4, and the speed restarts at 11,
				// aimed at the target.
				if (this.SpeedY == 6)
				{
					if (this.State == 2)
					{
						this.State = 0;
					}
					else
					{
						this.State = 4;
					}
					this.Speed = 11;
					this.SpeedX = CRes.CosScaled(CRes.Atan2(this.TargetX - this.X, this.TargetY - this.Y), this.Speed);
					this.SpeedY = CRes.SinScaled(CRes.Atan2(this.TargetX - this.X, this.TargetY - this.Y), this.Speed);
				}
			}
			else
			{
				Char k = GameScr.charVector.elementAt(0);
				this.TargetX = k.x;
				this.TargetY = k.y - k.bodyHalfHeight;
				this.X += this.SpeedX;
				this.Y += this.SpeedY;
				this.Speed++;
				this.SpeedX = CRes.CosScaled(CRes.Atan2(this.TargetX - this.X, this.TargetY - this.Y), this.Speed);
				this.SpeedY = CRes.SinScaled(CRes.Atan2(this.TargetX - this.X, this.TargetY - this.Y), this.Speed);
				// Frame wraps at FrameCounts[0], which is 4, so it cycles 0 to 3.
				this.Frame++;
				if (this.Frame == ShopItem.FrameCounts[0])
				{
					this.Frame = 0;
				}
				if (this.X < this.TargetX + k.bodyHalfWidth && this.X > this.TargetX - k.bodyHalfWidth && this.Y < this.TargetY + k.bodyHalfHeight && this.Y > this.TargetY - k.bodyHalfHeight)
				{
					GameScr.ActiveEffects.removeElement(this);
				}
			}
		}
		
		static ShopItem()
		{
			ShopItem.FrameCounts = new int[]{4, 1, 4};
		}
	}
}
