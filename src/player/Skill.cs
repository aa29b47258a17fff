/*
 * Holds one skill level's data and shows its cooldown on the icon. paint draws the icon and, while
 * the cooldown runs, a dark box that shrinks as time passes. dangHoi applies the same cooldown
 * test.
 */
using System;
using System.Runtime.CompilerServices;
using Auth;
using Library;
using Game3;
using model;
using screen;

namespace player
{
	public sealed class Skill
	{
		public int RangeX
		{
			get
			{
				return this.phamViX;
			}
			set
			{
				this.phamViX = value;
			}
		}

		public int RangeY
		{
			get
			{
				return this.phamViY;
			}
			set
			{
				this.phamViY = value;
			}
		}

		public int Impact
		{
			get
			{
				return this.nAnhHuong;
			}
			set
			{
				this.nAnhHuong = value;
			}
		}

		public int RawRangeX
		{
			get
			{
				return this.phamViX;
			}
		}

		public int RawRangeY
		{
			get
			{
				return this.phamViY;
			}
		}

		public void paint(int x, int y, mGraphics g)
		{
			BigImage.Draw(g, (int)this.info.isBigImg, x, y, 0, (int)AnchorFlags.g);
			long num;
			// The time is in milliseconds since 1970, using local time; lastTimeUse must use the
			// same units. With timeSpeed 1000 and 250 ms elapsed, num2 is 4, so the box covers the
			// lower 14 of 18 pixels.
			if ((num = (DateTime.Now.Ticks - 621355968000000000L) / 10000L - this.lastTimeUse) < (long)this.timeSpeed)
			{
				g.setColor(3355443);
				// The box flashes lighter while isUse is set.
				if (this.isUse && Game3.CCanvas.nRun % 6 > 2)
				{
					g.setColor(4473924);
				}
				int num2 = (int)(num * 18L / (long)this.timeSpeed);
				g.fillRect(x - 9, y - 9 + num2, 18, 18 - num2);
				return;
			}
			this.isUse = false;
		}

		public bool dangHoi()
		{
			return (DateTime.Now.Ticks - 621355968000000000L) / 10000L - this.lastTimeUse < (long)this.timeSpeed;
		}

		public SkillInfo info;

		public short id;

		public int level;

		public int RequiredLevel;

		public int timeSpeed;

		public long lastTimeUse;

		private int phamViX;

		private int phamViY;

		private int nAnhHuong;

		public int mpUse;

		public SkillPro[] propertis;

		public bool isUse;
	}
}
