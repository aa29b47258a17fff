using System;

namespace model
{
	
	
	public sealed class Point
	{
		/// <summary>
		/// Both constructors leave DriftX, Layer, Phase and Period at 0. Weather particles use Layer
		/// for depth, DriftX for sideways drift, and Phase counting up to Period for animation.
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
		public int DriftX;
		public int Layer;
		public int Phase;
		public int Period;
	}
}
