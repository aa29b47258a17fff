namespace model
{
	/// <summary>
	/// Plain record. Param and Value are signed bytes, -128 to 127.
	/// </summary>
	public sealed class ItemOption
	{
		public short OptionId;
		public sbyte Param;
		public sbyte Value;
	}
}
