using System;

namespace model
{
	
	/// <summary>
	/// An item offered for sale with its price, the seconds it had left when received (Duration)
	/// and the time of receipt in seconds (StartTime). Label starts empty.
	/// </summary>
	public sealed class ItemStand
	{
		public Item Stored;
		
		public int Price;
		
		public int Duration;
		
		public int StartTime;
		public string Label = "";
	}
}
