namespace Auth
{
	/// <summary>
	/// One animation frame of a big boss, as parallel arrays with one entry per drawn part: a is the
	/// x offset, b the y offset and c the index into BossInfo.Parts.
	/// </summary>
	public class BossMove
	{
		public short[] a;

		public short[] b;

		public sbyte[] c;
	}
}
