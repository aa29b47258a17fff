namespace Auth
{
	/// <summary>
	/// sbyte fields hold only -128 to 127.
	/// </summary>
	public sealed class Slot
	{
		public sbyte Direction;
		public sbyte Mode;
		public int Duration;
	}

}
