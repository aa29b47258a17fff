namespace screen
{
	/// <summary>
	/// Entry of GameScr.ad2, a short-lived link between boss 0 and the first character: a2 counts
	/// ticks (the entry goes at 5), b2/c2 are the start x/y and d2/e2 the end x/y.
	/// </summary>
	public class g2
	{
		public int a2;

		public int b2;

		public int c2;

		public int d2;

		public int e2;
	}
}
