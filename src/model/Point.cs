using System;

namespace model
{
	
	
	public sealed class Point
	{
		/// <summary>
		/// Both constructors leave Width, Height, Tag and Flags at 0.
		/// </summary>
		public Point()
		{
			this.X = 0;
			this.Y = 0;
		}
		public Point(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public int Tag;
		public int Flags;
	}
}
