/*
 * Holds the ItemOption slots of one body part; the constructor sizes the array by type (0 to 8, 1
 * to 18, 2 to 10, 3 to 2), and any other type leaves Slots null.
 */
using Library;
using Game3;

namespace model
{
	public sealed class BodyPart
	{
		public BodyPart(int type)
		{
			if (type == 0)
			{
				this.Slots = new ItemOption[8];
			}
			if (type == 1)
			{
				this.Slots = new ItemOption[18];
			}
			if (type == 2)
			{
				this.Slots = new ItemOption[10];
			}
			if (type == 3)
			{
				this.Slots = new ItemOption[2];
			}
		}
		
		public ItemOption[] Slots;
	}
}
