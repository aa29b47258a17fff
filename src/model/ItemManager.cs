/*
 * A static registry of item templates: Register stores each one under its index, and Find and
 * GetBigImageId look it up by that index.
 */
using Library;



namespace model
{
	public sealed class ItemManager
	{
		public static void  Register(ItemInfo info)
		{
			Items.put(info.index, info);
		}
		
		public static ItemInfo Find(short index)
		{
			return Items.get(index);
		}
		
		public static short GetBigImageId(int index)
		{
			return model.ItemManager.Find((short)index).idBigImg;
		}
		public static KeyedTable<short, ItemInfo> Items = new KeyedTable<short,ItemInfo>();
	}
}
