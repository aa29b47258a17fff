namespace Auth
{
	/// <summary>
	/// One animation frame of a big boss, as parallel arrays with one entry per drawn part: partX is the
	/// x offset, partY the y offset and partIndex the index into BossInfo.Parts.
	/// </summary>
	public class BossMove
	{
		public short[] partX;

		public short[] partY;

		public sbyte[] partIndex;
	}
}
