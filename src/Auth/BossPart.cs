namespace Auth
{
	/// <summary>
	/// One part of a big boss image: a, b, c, d are the x, y, width and height of the region in
	/// BossInfo.Images[0] that drawRegion copies.
	/// </summary>
	public class BossPart
	{
		public int a;

		public int b;

		public int c;

		public int d;
	}
}
