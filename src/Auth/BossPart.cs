namespace Auth
{
	/// <summary>
	/// One part of a big boss image: x, y, width and height give the region in
	/// BossInfo.Images[0] that drawRegion copies.
	/// </summary>
	public class BossPart
	{
		public int x;

		public int y;

		public int width;

		public int height;
	}
}
