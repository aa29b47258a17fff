namespace player
{
	/// <summary>
	/// A pending walk target of the own character (Char.myMove). Char.update walks toward x and
	/// drops the target on arrival; any held key drops it too.
	/// </summary>
	public class MoveAct
	{
		public MoveAct(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public int x;

		public int y;
	}
}
