/*
 * A pickup effect kept in GameScr.FxList that removes itself when it finishes. Mode 1 rises from
 * its spawn point and then homes in on an owner character, while mode 2 floats five particles
 * upward, each swinging sideways within 20 pixels of the origin. Draw switches between two
 * BigImage frames based on CCanvas.nRun.
 */
using player;
using Char = player.Char;
using System;
using Library;
using Game3;
using screen;

namespace model
{
	public sealed class ItemTemplate
	{
		public ItemTemplate(int x, int y, Char owner)
		{
			this.X = x;
			this.Y = y;
			this.OriginX = x;
			this.TargetY = y - (CRes.RandomNext(40) + 20);
			this.Phase = 1;
			this.Mode = 1;
			this.Owner = owner;
		}
		
		public ItemTemplate(int x, int y)
		{
			this.Phase = 1;
			this.Mode = 2;
			this.OriginX = x;
			this.TargetY = y;
			this.ParticleX = new int[5];
			this.ParticleY = new int[5];
			this.ParticleDir = new int[5];
			this.Life = 300;
			for (int l = 0; l < this.ParticleX.Length; l++)
			{
				this.ParticleX[l] = CRes.RandomRange(x - 20, x + 20);
				this.ParticleY[l] = y - 10;
				this.ParticleDir[l] = (l % 2 == 0?1:- 1);
			}
		}
		
		public void  Update()
		{
			if (this.Mode == 1)
			{
				if (this.Owner == null)
				{
					GameScr.FxList.removeElement(this);
					return ;
				}
				// While rising, x wobbles by 1 - nRun % 3, which is +1, 0 or -1, and Life is held
				// at 100, so the homing phase starts with that budget.
				if (this.Phase == 1)
				{
					if (this.Y > this.TargetY)
					{
						this.Y -= 2;
						this.X += 1 - CCanvas.nRun % 3;
					}
					else
					{
						this.Phase = 2;
					}
					this.Life = 100;
					return ;
				}
				this.Life--;
				// The slow tenth-of-distance step is used only when both axes are 50 or more away;
				// if either axis is closer, a quarter step is taken.
				if (CRes.abs(this.Owner.x - this.X) >= 50 && CRes.abs(this.Owner.y - this.Y) >= 50)
				{
					this.X += (this.Owner.x - this.X) / 10;
					this.Y += (this.Owner.y - this.Y) / 10;
				}
				else
				{
					this.X += (this.Owner.x - this.X) / 4;
					this.Y += (this.Owner.y - this.Y) / 4;
				}
				// Once Life runs out the effect snaps to the owner's mid-body and is removed after
				// Life passes -5; before that it ends as soon as it is within 10 pixels on both
				// axes.
				if (this.Life < 0)
				{
					this.X = this.Owner.x;
					this.Y = this.Owner.y - this.Owner.bodyHeight / 2;
					if (this.Life < - 5)
					{
						GameScr.FxList.removeElement(this);
					}
				}
				else if (CRes.abs(this.Owner.x - this.X) < 10 && CRes.abs(this.Owner.y - this.Y) < 10)
				{
					GameScr.FxList.removeElement(this);
					return ;
				}
			}
			else if (this.Mode == 2)
			{
				for (int l = 0; l < this.ParticleX.Length; l++)
				{
					this.ParticleY[l] -= CCanvas.nRun % 5;
					if (this.ParticleDir[l] == - 1)
					{
						this.ParticleX[l]--;
					}
					else
					{
						this.ParticleX[l]++;
					}
					if (this.ParticleX[l] <= this.OriginX - 20 || this.ParticleX[l] >= this.OriginX + 20)
					{
						this.ParticleDir[l] = - this.ParticleDir[l];
					}
					// A single particle rising above y 0 removes the whole effect.
					if (this.ParticleY[l] < 0)
					{
						GameScr.FxList.removeElement(this);
					}
				}
			}
		}
		
		public void  Draw(mGraphics g)
		{
			if (this.Mode == 1)
			{
				// An nRun % 5 of 3 or 4 draws image 1433, and 0 to 2 draws 1434.
				if (CCanvas.nRun % 5 > 2)
				{
					BigImage.Draw(g, 1433, this.X, this.Y, 0, 3);
				}
				else
				{
					BigImage.Draw(g, 1434, this.X, this.Y, 0, 3);
				}
			}
			else
			{
				for (int l = 0; l < this.ParticleX.Length; l++)
				{
					if (CCanvas.nRun % 5 > 2)
					{
						BigImage.Draw(g, 1433, this.ParticleX[l], this.ParticleY[l], 0, 3);
					}
					else
					{
						BigImage.Draw(g, 1434, this.ParticleX[l], this.ParticleY[l], 0, 3);
					}
				}
			}
		}
		private int X;
		private int Y;
		private int OriginX;
		private int TargetY;
		private int Phase;
		private int Life;
		private int Mode;
		private Char Owner;
		private int[] ParticleX;
		private int[] ParticleY;
		private int[] ParticleDir;
	}
}
