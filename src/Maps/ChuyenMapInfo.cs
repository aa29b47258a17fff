/*
 * Holds four short edge values set by the constructor and left public for later changes.
 */
namespace Maps
{
	public sealed class ChuyenMapInfo
	{
		public short Left;

		public short Top;

		public short Right;

		public short Bottom;

		/// <summary>
		/// Stores the values as given, without checking their order.
		/// </summary>
		public ChuyenMapInfo(short left, short top, short right, short bottom)
		{
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}
	}
}
