namespace screen
{
	/// <summary>
	/// Entry of GameScr.ad2, a short-lived link between boss 0 and the first character: ticks counts
	/// ticks (the entry goes at 5), startX/startY is the start and endX/endY the end.
	/// </summary>
	public class BossLink
	{
		public int ticks;

		public int startX;

		public int startY;

		public int endX;

		public int endY;
	}
}
