namespace Auth
{
	/// <summary>
	/// Status effect template: its id, its type (Mode) and the BigImage id of its icon. sbyte
	/// fields hold only -128 to 127.
	/// </summary>
	public sealed class Slot
	{
		public sbyte Id;
		public sbyte Mode;
		public int IconId;
	}

}
