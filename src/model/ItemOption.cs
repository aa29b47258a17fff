namespace model
{
	/// <summary>
	/// One piece of a body part: the BigImage id of the piece and its x and y offsets. Dx and Dy
	/// are signed bytes, -128 to 127.
	/// </summary>
	public sealed class ItemOption
	{
		public short ImageId;
		public sbyte Dx;
		public sbyte Dy;
	}
}
