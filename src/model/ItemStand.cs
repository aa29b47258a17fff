using System;

namespace model
{
	
	/// <summary>
	/// A slot with a position, an index and a stored item. Label starts empty.
	/// </summary>
	public sealed class ItemStand
	{
		public Item Stored;
		
		public int PosX;
		
		public int PosY;
		
		public int Index;
		public string Label = "";
	}
}
